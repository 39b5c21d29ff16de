/*
 * Runs the endless mode help pages over three demo replays and, on close, goes to the endless menu
 * or the game mode help menu.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Secenes.MenuScenes.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    class HelpEndlessModeScene : HelpContentScene
    {
        protected override string[] MessageTexts
        {
            get;
            set;
        } = {"エンドレスモードについて", //0
            "エンドレスモードは高難度のノルマをこなしながら\nエンドレスで続ける上級者向けのモードです。",
            "エンドレスモードはスコアアタック、ラインマラソン、\n10コンボサバイバルのモードがあります。",
            "エンドレススコアアタックでは、\nゲーム終了までに獲得したスコアが記録となります。",
            "画面左のゲージはゲーム終了までの残り時間を示し、\n時間経過と共に増加します。", //4
            "連鎖やコンボで得点すると、\nその得点に応じてゲージが回復します。",
            "残り時間は最長（ゲージが空の状態）で1分です。\nそれ以上延長することはできません。",
            "エンドレスラインマラソンでは、\nゲーム終了までに消したライン数が記録となります。",
            "画面左のゲージは使用できるブロックミノ数を示し、\nブロックミノを1つ消費する毎に増加します。",
            "ラインが発生すると、\n1Line毎にブロックミノ1つ分だけゲージが回復します。",
            "使用できるミノ数は最大（ゲージが空の状態）で3つです。\nそれ以上増やすことはできません。", //10
            "10コンボサバイバルでは、\nゲーム終了までに消したライン数が記録となります。",
            "時間制限などはありませんが、\n1度のコンボで10コンボ以上を決められないと即終了となります。" }; //12

        /// <summary>
        /// CanBackScene keeps its default of true, so Cancel works even in tutorial use.
        /// </summary>
        public HelpEndlessModeScene(bool isTutorial) : base(isTutorial)
        {
            LoadReplayData("EndlessMode001.dat");
        }

        protected override void DrawLayer()
        {

        }

        protected override void UpdateScene()
        {
            // Replays switch on the page being entered: EndlessMode001 for pages 0–6, 002 for
            // pages 7–10 and 003 from page 11 on, each reloaded when its range is re-entered going
            // back.
            switch (SceneIndex)
            {
                case 6:
                    if (IsPageNext) { break; }
                    LoadReplayData("EndlessMode001.dat");
                    break;

                case 7:
                    if (!IsPageNext) { break; }
                    LoadReplayData("EndlessMode002.dat");
                    break;

                case 8:
                case 9:
                    break;

                case 10:
                    if (IsPageNext) { break; }
                    LoadReplayData("EndlessMode002.dat");
                    break;

                case 11:
                    // Going back onto page 11 needs nothing, since only pages 11 and 12 use
                    // EndlessMode003.
                    if (IsPageNext) { LoadReplayData("EndlessMode003.dat"); }
                    break;
            }
        }

        public override void CloseScene()
        {
            // A tutorial goes to the endless menu whether it ended by Cancel or by paging past the
            // end.
            if (IsTutorial)
            {
                NextScene = new EndlessMenuScene();
                return;
            }

            NextScene = new HelpGameModeMenuScene(2);
        }
    }
}
