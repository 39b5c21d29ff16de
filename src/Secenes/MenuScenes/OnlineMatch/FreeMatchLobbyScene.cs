/*
 * Runs the free-match lobby screen: it logs in on construction, lays out a title bar, a
 * translucent player-name panel and a two-item menu, and from CheckKey drives searching,
 * cancelling, leaving and the pre-match countdown through FreeMatchManager. CheckKey's branches
 * are checked in a fixed priority, and each returns, so one call acts on at most one of them.
 * Flags set there (IsLogout, IsSearching, IsMatchingCompleted) are read later by DrawWait and
 * CloseScene. CloseScene uses IsLogout to pick between returning to the online menu and starting a
 * game over FreeMatchManager.Connector.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.OnlineMatch;
using System.Drawing;
using System.Windows.Forms;

namespace Kowaris_ex.Secenes.MenuScenes.OnlineMatch
{
    class FreeMatchLobbyScene : FadeScene
    {
        /// <summary>
        /// Set to true only after a successful login; when login fails the constructor returns
        /// before any layout is done.
        /// </summary>
        public bool Enabled = false;

        readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
            $"{KeyManager.OK} 決定  {KeyManager.Cancel} ロビーを抜ける");

        readonly string[] MenuItemTexts = new string[]
        {
            "対戦相手を探す",
            "ロビーを抜ける"
        };

        readonly MenuItemManager MenuItemMng = new MenuItemManager();
        readonly DxImage BackImage = DxResources.GreenBlueBackImage.Clone();
        readonly DxImage MenuTitleImage = DxResources.GreenBlueMenuImage.Clone();
        readonly DxString MenuTitleText = new DxString("フリーマッチロビー",
            DxStringSize.Default);
        readonly DxImage PlayerNamePanel = DxResources.LongWhitePanelImage.Clone();
        readonly DxString PlayerNameText = new DxString(DxStringSize.Default);
        readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        readonly DxSound ChimeSound = DxResources.ChimeSound.Clone();
        readonly DxSound FailureSound = DxResources.FailureSound.Clone();
        readonly DxSound CountDownSound = DxResources.ComboSound1.Clone();

        readonly OKPanel Ok = new OKPanel();

        int SelectedIndex => MenuItemMng.SelectedIndex;
        /// <summary>
        /// Read by CloseScene to choose the online menu instead of the game scene, so every leave
        /// or disconnect path sets it together with IsSceneChanging.
        /// </summary>
        bool IsLogout = false;
        /// <summary>
        /// While true the OK panel is drawn and receives all key input instead of the menu.
        /// </summary>
        bool IsSearching = false;
        bool IsMatchingCompleted = false;
        /// <summary>
        /// Counted up once per CheckKey call after matching completes and used to pace the
        /// countdown.
        /// </summary>
        int MatchStartCount = 0;

        public FreeMatchLobbyScene() : this(0)
        {
        }

        public FreeMatchLobbyScene(int selectedIndex)
        {
            // On failure the failure sound and an error box are shown, and the scene is left with
            // Enabled false.
            if (FreeMatchManager.Login() == false)
            {
                FailureSound.Play();
                MessageBox.Show("ログインできませんでした", Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Enabled = true;

            MenuTitleText.DrawingArea = new Rectangle(0, 0,
                MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);

            PlayerNamePanel.Location = new Point(0, MenuTitleImage.Height);
            PlayerNamePanel.Alpha = 191;

            PlayerNameText.StringColor = DxColor.Black;
            PlayerNameText.DrawingString = "プレイヤー名 " +
                Properties.Settings.Default.PlayerName;
            PlayerNameText.DrawingArea = new Rectangle(
                PlayerNamePanel.Location, PlayerNamePanel.Size);
            PlayerNameText.SetMiddle(15);

            // The menu starts right below the name panel and takes the rest of the window height.
            int itemTop = PlayerNamePanel.Y + PlayerNamePanel.Height;
            int width = Program.WindowSize.Width;
            int height = Program.WindowSize.Height - itemTop;
            MenuItemMng.DrawingArea = new Rectangle(0, itemTop, width, height);
            MenuItemMng.MenuItemTexts = MenuItemTexts;
            MenuItemMng.Init();
            // Set after Init so the given cursor position is kept.
            MenuItemMng.SelectedIndex = selectedIndex;
        }

        protected override void DrawWait()
        {
            BackImage.Draw();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();
            PlayerNamePanel.DrawAlpha();
            PlayerNameText.Draw();
            MenuItemMng.Draw();

            // Drawn last so the search panel lies over the menu.
            if (IsSearching)
            {
                Ok.Draw();
            }
        }

        protected override void CheckKey()
        {
            // Once matched, only the countdown runs and server updates are no longer polled.
            // Example: at count 60 the text shows 2, at 120 it shows 1, at 180 it shows 0, and at
            // 181 the scene change starts.
            if (IsMatchingCompleted)
            {
                MatchStartCount++;
                if (180 < MatchStartCount)
                {
                    IsSceneChanging = true;
                }
                if (MatchStartCount % 60 == 0)
                {
                    var count = 3 - (MatchStartCount / 60);
                    Ok.SetMessageText(
                        $"対戦を開始します {count}\nVS " +
                        FreeMatchManager.PairName);
                    CountDownSound.Play();
                }
                return;
            }

            // 通信に失敗したら切断
            if (FreeMatchManager.Update() == false)
            {
                IsLogout = true;
                IsSceneChanging = true;
                FailureSound.Play();
                MessageBox.Show("サーバエラーまたはタイムアウトにより切断されました",
                    Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // 対戦相手が見つかったら通知
            if (FreeMatchManager.IsMatchingCompleted)
            {
                IsMatchingCompleted = true;
                Ok.OkVisible = false;
                Ok.SetMessageText("対戦を開始します " +
                    3 + "\nVS " + FreeMatchManager.PairName);
                ChimeSound.Play();
                return;
            }

            if (IsSearching)
            {
                Ok.CheckKey();

                // Closing the panel cancels the search on the server and releases the pressed
                // state of the menu item.
                if (Ok.IsClose)
                {
                    IsSearching = false;
                    MenuItemMng.IsPress = false;
                    FreeMatchManager.SearchCancel();
                }
                return;
            }

            if (KeyManager.OK.IsNewPress)
            {
                MenuItemMng.IsPress = true;
                SelectItemSound.Play();

                // Index 0 starts a search; any other item logs out and leaves.
                if (SelectedIndex == 0)
                {
                    IsSearching = true;
                    Ok.SetMessageText("対戦相手を探しています……");
                    Ok.OkText = "キャンセル";
                    FreeMatchManager.SearchStart();
                    return;
                }

                IsLogout = true;
                IsSceneChanging = true;
                FreeMatchManager.Logout();
                return;
            }

            // Holding both directions moves nothing, since each move requires the opposite key to
            // be released.
            if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                MenuItemMng.MoveSelectDown();
                CursorMoveSound.Play();
                return;
            }
            if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                MenuItemMng.MoveSelectUp();
                CursorMoveSound.Play();
                return;
            }

            if (KeyManager.Cancel.IsNewPress)
            {
                // Moves the cursor to the last item, the leave entry, so the menu shows that item
                // as pressed while leaving.
                MenuItemMng.SelectedIndex = MenuItemMng.MenuItemTexts.Length - 1;
                MenuItemMng.IsPress = true;
                IsLogout = true;
                IsSceneChanging = true;
                FreeMatchManager.Logout();
                SelectItemSound.Play();
                return;
            }
        }

        public override void CloseScene()
        {
            if (IsLogout)
            {
                // The online menu is opened with its cursor at index 0.
                NextScene = new OnlineMatchMenuScene(0);
                return;
            }

            // キャラクタ表示用の設定を作成
            BattleInitializeData pairData = new BattleInitializeData()
            {
                Name = FreeMatchManager.PairName
            };

            // Only the opponent name is filled into the battle data; the connection comes from
            // FreeMatchManager.Connector.
            NextScene = new OnlineMatchGameScene(FreeMatchManager.Connector, pairData);
            MenuBackgroundMusic.Stop();
        }
    }
}
