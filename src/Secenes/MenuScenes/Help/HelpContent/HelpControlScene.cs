/*
 * Runs the controls help pages over seven demo replays, switching replay at page boundaries;
 * closing a tutorial run marks the basic rule tutorial as done in the saved settings.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    class HelpControlScene : HelpContentScene
    {
        protected override string[] MessageTexts
        {
            get;
            set;
        } = {"操作方法について", //0
            "本ゲームでは、キーボードとゲームパッドに対応しています。",
            "キーやボタンの割り当てについては\n［オプション］→［キーコンフィグ］\nから設定できます。",
            $"操作ブロックの左右移動は\n{KeyInput.KeyManager.Left} と {KeyInput.KeyManager.Right} です。",
            $"操作ブロックを回転させるのは\n{KeyInput.KeyManager.LeftRotate} と {KeyInput.KeyManager.RightRotate} です。", //4
            $"{KeyInput.KeyManager.LeftRotate}は反時計回りに90度回転（左回転）、\n"
            + $"{KeyInput.KeyManager.RightRotate} は時計回りに90度回転（右回転）です。",
            $"操作ブロックを落下させるのは\n{KeyInput.KeyManager.SoftDrop} です。",
            "入力している間は加速度落下し、\n離すと元の速度に戻ります。",
            "加速度落下中にブロックがぶつかると\nブロックはダメージを受けます。",
            "ブロックを着地させた後も\n固定されるまでには少し時間があるため、\nその間に左右移動や回転ができます。", //9
            "操作ブロックを一瞬で落下させる\nハードドロップ系の操作は4種類あります。",
            $"通常のハードドロップの操作は\n{ KeyInput.KeyManager.HardDrop } です。",
            "入力した位置から加速度落下させた場合と同じだけ\nブロックにダメージが入ります。",
            $"ゼロハードドロップの操作は\n{ KeyInput.KeyManager.ZeroHardDrop } です。",
            "ゼロハードドロップはブロックに\n一切ダメージを与えずに落下させます。", //14
            $"クイックハードドロップの操作は\n{ KeyInput.KeyManager.QuickHardDrop } です。",
            "クイックハードドロップは\n操作ブロックが着地すると即固定されます。",
            $"ゼロクイックハードドロップの操作は\n{ KeyInput.KeyManager.ZeroQuickHardDrop } です。",
            "ゼロクイックハードドロップは\nブロックに一切ダメージを与えずに着地後即固定します。",
            "まとめると、\"ゼロ\"のつくタイプはダメージ無し、\n\"クイック\"のつくタイプは即固定です。", //19
            "なお、すべてのハードドロップの操作を\n使いこなせるようにする必要はありません。",
            $"ゲームを一時停止するのは\n{KeyInput.KeyManager.Pause} です。",
            $"「続ける」を選択するか再度 {KeyInput.KeyManager.Pause} を入力すると\nゲームを再開できます。" }; //22

        /// <summary>
        /// Starts with Control001; CanBackScene false removes Cancel only in tutorial use.
        /// </summary>
        public HelpControlScene(bool isTutorial) : base(isTutorial)
        {
            CanBackScene = false;
            LoadReplayData("Control001.dat");
        }

        protected override void DrawLayer()
        {

        }

        protected override void UpdateScene()
        {
            // Each replay loads when its first page is entered going forward and reloads when its
            // last page is re-entered going back. This gives Control001 for pages 0–3, 002 for
            // 4–5, 003 for 6–9, 004 for 10–12, 005 for 13–14, 006 for 15–16 and 007 from page 17
            // on.
            switch (SceneIndex)
            {
                case 3:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control001.dat");
                    break;

                case 4:
                    if (!IsPageNext) { break; }
                    LoadReplayData("Control002.dat");
                    break;

                case 5:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control002.dat");
                    break;

                case 6:
                    if (!IsPageNext) { break; }
                    LoadReplayData("Control003.dat");
                    break;

                // Pages inside a replay's range need no reload in either direction.
                case 7:
                case 8:
                    break;

                case 9:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control003.dat");
                    break;

                case 10:
                    if (!IsPageNext) { break; }
                    LoadReplayData("Control004.dat");
                    break;

                case 11:
                    break;

                case 12:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control004.dat");
                    break;

                case 13:
                    if (!IsPageNext) { break; }
                    LoadReplayData("Control005.dat");
                    break;

                case 14:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control005.dat");
                    break;

                case 15:
                    if (!IsPageNext) { break; }
                    LoadReplayData("Control006.dat");
                    break;

                case 16:
                    if (IsPageNext) { break; }
                    LoadReplayData("Control006.dat");
                    break;

                case 17:
                    // Going back onto page 17 needs nothing, since only pages from 17 on use
                    // Control007.
                    if (IsPageNext) { LoadReplayData("Control007.dat"); }
                    break;
            }

        }

        public override void CloseScene()
        {
            // Tutorial completion is stored as BasicRuleTutorial and saved before going to the
            // main menu; otherwise the scene returns to the basic rule help menu.
            if (IsTutorial)
            {
                var setting = Properties.Settings.Default;

                setting.BasicRuleTutorial = true;
                setting.Save();

                NextScene = new MainMenuScene();
                return;
            }

            NextScene = new HelpBasicRuleMenuScene(3);
        }
    }
}
