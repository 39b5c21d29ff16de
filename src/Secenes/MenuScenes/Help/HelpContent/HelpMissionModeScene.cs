/*
 * Help sequence on mission mode with one fixed illustration. The message list names the Option key
 * binding. CloseScene releases the image and then opens the mission menu in tutorial mode, or
 * returns to the game-mode help menu at entry 3.
 */
using System.IO;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpMissionModeScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "ミッションモードについて",
            "ミッションモードは限られたミノを使って\n指定の条件をクリアしてくモードです。",
            "ミッションのクリア状況とプレイ時間以外の記録はつきません。",
            "条件をクリアできないままミノを使いきってしまうか、\nゲームオーバーになってしまうと失敗となります。",
            $"ミッション選択画面で {KeyManager.Option} を押すと、\nガイド表示の設定を切り替えられます。",
            "ガイド表示をONにすると、\nミノを配置する場所を表示することができます。",
            "ガイド表示はあくまでもクリアパターンの一例であり、\n必ずしもガイドの通りに置く必要はありません。",
            "また、ミノを落下させる位置や\nブロックへのダメージの与え方は自分で調整する必要があるため、",
            "ガイドの通りに置いただけでクリアできるとは限りません。",
        };

        private readonly DxImage MissionImage = new DxImage(Path.Combine("Help", "MissionMode001.png"));

        public HelpMissionModeScene(bool isTutorial) : base(isTutorial) { }

        protected override void DrawLayer()
        {
            MissionImage.Draw();
        }

        protected override void UpdateScene() { }

        /// <summary>
        /// Releases the image before choosing the next scene; tutorial mode has no cancel branch
        /// here.
        /// </summary>
        public override void CloseScene()
        {
            MissionImage.Release();

            if (IsTutorial)
            {
                NextScene = new MissionMenuScene();
            }
            else
            {
                NextScene = new HelpGameModeMenuScene(3);
            }
        }
    }
}
