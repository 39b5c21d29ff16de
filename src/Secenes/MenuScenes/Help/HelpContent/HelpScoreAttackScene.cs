/*
 * Help page for score attack, with no illustrations and a replay file loaded in the constructor.
 * CloseScene opens the score attack menu in tutorial mode, otherwise returns to the game-mode help
 * menu at entry 0.
 */
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpScoreAttackScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "スコアアタックについて",
            "スコアアタックは制限時間内にたくさんのコンボを決めて\n高いスコアを目指すモードです。",
            "制限時間は1分、3分、10分のモードがあります。",
            "画面左のゲージは制限時間のゲージです。",
            "ゲージがいっぱいになるとゲーム終了となります。",
            "連鎖中に時間切れになった場合は\nその連鎖分の得点も加算されます。",
            "制限時間の前にゲームオーバーになった場合も\nそれまでに獲得したスコアが記録となります。",
        };

        public HelpScoreAttackScene(bool isTutorial) : base(isTutorial)
        {
            // Loaded at construction so the replay exists before the first frame; DrawLayer adds
            // nothing on top.
            LoadReplayData("ScoreAttack001.dat");
        }

        protected override void DrawLayer() { }

        protected override void UpdateScene() { }

        /// <summary>
        /// No images to release; the tutorial flag alone picks the next scene.
        /// </summary>
        public override void CloseScene()
        {
            if (IsTutorial)
            {
                NextScene = new ScoreAttackMenuScene();
            }
            else
            {
                NextScene = new HelpGameModeMenuScene(0);
            }
        }
    }
}
