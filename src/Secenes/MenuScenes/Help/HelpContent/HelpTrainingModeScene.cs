/*
 * Help page for training mode, with a replay file loaded in the constructor and no illustrations.
 * CloseScene opens the training menu in tutorial mode, otherwise returns to the game-mode help
 * menu at entry 4.
 */
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpTrainingModeScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "トレーニングモードについて",
            "トレーニングモードは\nゲームの設定を自由に変更してプレイできる\n練習用のゲームモードです。",
            "設定によっては一部の記録がつかない場合があるので\nご注意ください。",
        };

        public HelpTrainingModeScene(bool isTutorial) : base(isTutorial)
        {
            // Loaded at construction, before the scene is drawn.
            LoadReplayData("TrainingMode001.dat");
        }

        protected override void DrawLayer() { }

        protected override void UpdateScene() { }

        public override void CloseScene()
        {
            if (IsTutorial)
            {
                NextScene = new TrainingMenuScene();
            }
            else
            {
                NextScene = new HelpGameModeMenuScene(4);
            }
        }
    }
}
