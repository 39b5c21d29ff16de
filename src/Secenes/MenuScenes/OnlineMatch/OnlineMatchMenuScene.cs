/*
 * Shows the online-match menu with a strip that displays the current player name, and turns the
 * chosen item into the next scene. The constructor first requires a player name: if the saved one
 * is blank it opens the name dialog, and a cancelled dialog leaves EnabledPlayerName false and
 * skips all layout. CheckKey either flags a jump to the tutorial or hands the keys to the base
 * menu handling. CloseScene then reads IsTutorial and SelectedIndex to build the follow-up scene.
 * When an online scene reports itself not Enabled, or the name was edited, a fresh copy of this
 * menu is built with the same index so the cursor stays on that item.
 */
using System.Drawing;
using System.Windows.Forms;

using Kowaris_ex.DxUtility;
using Kowaris_ex.Prameters;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;

namespace Kowaris_ex.Secenes.MenuScenes.OnlineMatch
{
    internal class OnlineMatchMenuScene : BaseDescriptionMenuScene
    {
        /// <summary>
        /// Set only by the Option2 key in CheckKey; CloseScene tests it before SelectedIndex, so
        /// the tutorial wins over whatever item is highlighted.
        /// </summary>
        private bool IsTutorial;
        /// <summary>
        /// Stays false when the constructor returned early after a cancelled name dialog, and
        /// becomes true only once a name exists and the layout has run.
        /// </summary>
        public bool EnabledPlayerName { get; private set; }

        protected override KeyInfoMessagePanel KeyInfoPanel { get; set; } = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.Option2} チュートリアル\n" +
            $"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");

        protected override string[] MenuItemTexts { get; set; } = 
        {
            "フリーマッチ", 
            "ルーム作成", 
            "ルーム入室", 
            "プレイヤー名変更",
            "戻る",
        };
        protected override string[] MenuItemDetailTexts { get; set; } = 
        {
            "マッチングロビーにログインします。\n" +
            "フリーマッチでは対戦相手を探している\n" +
            "他のプレイヤーと1on1で対戦します。",

            "自分で対戦部屋を作成し、入室したプレイヤーと対戦します。\n" +
            "ルームマッチでは最大5人で対戦することができます。\n"+
            "また、対戦ルールを設定することができます。",

            "他のプレイヤーが作成した対戦部屋に入室し、\n"+
            "部屋に集まったプレイヤーと対戦します。",

            "プレイヤー名を変更します。",

            "メインメニューに戻ります。",
        };

        protected override DxImage BackImage { get; set; } = DxResources.GreenBlueBackImage.Clone();
        protected override DxImage MenuTitleImage { get; set; } = DxResources.GreenBlueMenuImage.Clone();
        protected override DxString MenuTitleText { get; set; } = new DxString("オンライン対戦", DxStringSize.Default);

        private readonly DxImage PlayerNamePanel = DxResources.LongWhitePanelImage.Clone();
        private readonly DxString PlayerNameText = new DxString(DxStringSize.Default);

        private readonly DxSound NoticeSound = DxResources.SingleLineSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        public OnlineMatchMenuScene() : this(0){}

        public OnlineMatchMenuScene(int selectedIndex) : base(selectedIndex)
        {
            var settings = Settings.Default;
            if (string.IsNullOrWhiteSpace(settings.PlayerName))
            {
                // Returning here leaves the name strip, its text and the shrunken menu area unset,
                // and the constructor's own SelectedIndex assignment is skipped too.
                if (!this.SetPlayerName()) return;
            }
            this.EnabledPlayerName = true;

            // The strip is placed directly below the title image; its Alpha is used by DrawAlpha
            // in DrawWait.
            this.PlayerNamePanel.Location = new Point(0, this.MenuTitleImage.Height);
            this.PlayerNamePanel.Alpha = 191;

            this.PlayerNameText.StringColor = DxColor.Black;
            this.PlayerNameText.DrawingString = "プレイヤー名 " + settings.PlayerName;
            this.PlayerNameText.DrawingArea = new Rectangle(this.PlayerNamePanel.Location, this.PlayerNamePanel.Size);
            this.PlayerNameText.SetMiddle(15);

            // The menu area is moved to start just under the strip and is shortened by the strip
            // height; for example, with a 60-pixel title and a 40-pixel strip the items start at Y
            // 100 and lose 40 pixels of height.
            var area = this.MenuItemMng.DrawingArea;
            area.Y = this.PlayerNamePanel.Y + this.PlayerNamePanel.Height;
            area.Height -= this.PlayerNamePanel.Height;
            this.MenuItemMng.DrawingArea = area;

            this.MenuItemMng.Init();
            this.MenuItemMng.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Opens the name dialog modally and returns true only when it closes with OK; the notice
        /// sound marks acceptance and the pause sound marks a cancel. The using block disposes the
        /// form on both paths.
        /// </summary>
        private bool SetPlayerName()
        {
            using (var form = new PlayerNameSettingForm())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.NoticeSound.Play();
                    return true;
                }
                this.CancelSound.Play();
                return false;
            }
        }

        /// <summary>
        /// The strip and name are drawn after the base content, so they land on top of it.
        /// </summary>
        protected override void DrawWait()
        {
            base.DrawWait();
            this.PlayerNamePanel.DrawAlpha();
            this.PlayerNameText.Draw();
        }

        protected override void CheckKey()
        {
            // Option2 is checked first, so a new press starts the scene change toward the tutorial
            // and the base key handling is skipped for that frame.
            if (KeyManager.Option2.IsNewPress)
            {
                this.IsSceneChanging = true;
                this.IsTutorial = true;
                this.SelectItemSound.Play();
            }
            else
            {
                base.CheckKey();
            }
        }

        public override void CloseScene()
        {
            if (this.IsTutorial)
            {
                base.NextScene = new HelpMatchRuleScene(true);
                return;
            }
            switch (this.SelectedIndex)
            {
                // Indexes 0 to 4 follow the MenuItemTexts order. If the lobby scene is not
                // Enabled, this menu is rebuilt with the cursor back on the same item instead.
                case 0:
                    var match = new FreeMatchLobbyScene();
                    if (match.Enabled) base.NextScene = match;
                    else base.NextScene = new OnlineMatchMenuScene(0);
                    break;
                case 1:
                    // Cases 1 and 2 differ only in the flag passed to RoomMatchScene; both fall
                    // back to this menu at their own index when the scene is not Enabled.
                    var roomMatch = new RoomMatchScene(true);
                    if (roomMatch.Enabled) base.NextScene = roomMatch;
                    else base.NextScene = new OnlineMatchMenuScene(1);
                    break;
                case 2:
                    roomMatch = new RoomMatchScene(false);
                    if (roomMatch.Enabled) base.NextScene = roomMatch;
                    else base.NextScene = new OnlineMatchMenuScene(2);
                    break;
                case 3:
                    // The dialog result is ignored: a new menu at index 3 is built either way, and
                    // its constructor rereads the saved name into the strip.
                    this.SetPlayerName();
                    base.NextScene = new OnlineMatchMenuScene(3);
                    break;
                // Index 4 and any other value return to the main menu with its online item
                // selected.
                default:
                    base.NextScene = new MainMenuScene(MainMenuScene.OnlineMatchIndex);
                    break;
            }
        }
    }
}
