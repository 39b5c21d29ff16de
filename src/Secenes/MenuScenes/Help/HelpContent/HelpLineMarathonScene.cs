/*
 * Help page for the line marathon mode, which has no illustrations and instead loads a replay file
 * in its constructor. CloseScene goes to the line marathon menu in tutorial mode, otherwise back
 * to the game-mode help menu at entry 1.
 */
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpLineMarathonScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "ラインマラソンについて",
            "ラインマラソンはとにかく早く\n目標のライン数だけラインを消すモードです。\nコンボを決める必要はありません。",
            "目標とするライン数は\n50 Lines、300 Lines、1000 Lines\nのモードがあります。",
            "画面左のゲージは目標のライン数までの進捗ゲージです。",
            "ゲージがいっぱいになるとクリアとなります。",
            "連鎖中かどうかに関わらず、\n目標のライン数に到達した時点でのタイムが\nクリアタイムとして記録されます。",
            "目標のライン数に到達する前に\nゲームオーバーになった場合は、\nそれまでに消したライン数が記録となります。",
        };

        public HelpLineMarathonScene(bool isTutorial) : base(isTutorial)
        {
            // Loaded when the scene is constructed, so the replay is ready before the first frame;
            // DrawLayer itself draws nothing extra.
            LoadReplayData("LineMarathon001.dat");
        }

        protected override void DrawLayer() { }

        protected override void UpdateScene() { }

        /// <summary>
        /// Tutorial mode leads straight into the mode's own menu, and there is no cancel branch
        /// here.
        /// </summary>
        public override void CloseScene()
        {
            if (IsTutorial)
            {
                NextScene = new LineMarathonMenuScene();
            }
            else
            {
                NextScene = new HelpGameModeMenuScene(1);
            }
        }
    }
}
