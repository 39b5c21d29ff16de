/*
 * Top-level help menu with seven entries: the three help submenus, a demo replay, the wiki prompt,
 * the credits, and a way back to the main menu. The base menu class handles navigation, and
 * CloseScene turns the chosen index into the next scene. The submenus, the credits and the wiki
 * prompt come back here with their own index preselected, so the cursor stays where the user left
 * it.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.KeyInput;

    /// <summary>
    /// ヘルプのメニューシーン
    /// </summary>
    internal class HelpMenuScene : BaseMenuScene
    {
        /// <summary>
        /// デフォルトのメニューに表示するテキスト
        /// </summary>
        protected override string[] MenuItemTexts { get; set; } = new string[7] { "基本ルール", "ゲームモード", "対戦", "デモプレイ", "壊リスex@wiki", "クレジット", "戻る" };

        /// <summary>
        /// 操作情報パネルを取得します。
        /// </summary>
        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
                                                                                 $"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");

        /// <summary>
        /// 背景画像
        /// </summary>
        protected override DxImage BackImage { get; set; } = DxResources.CyanBackImage.Clone();

        /// <summary>
        /// メニュー名背景画像
        /// </summary>
        protected override DxImage MenuTitleImage { get; set; } = DxResources.CyanMenuImage.Clone();

        /// <summary>
        /// メニュー名文字列
        /// </summary>
        protected override DxString MenuTitleText { get; set; } = new DxString("ヘルプ", DxStringSize.Default);


        /// <summary>
        /// <see cref="HelpMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public HelpMenuScene() : this(0) { }

        /// <summary>
        /// 指定した選択中のメニュー番号で<see cref="HelpMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="selectedIndex">選択中のメニュー番号</param>
        public HelpMenuScene(int selectedIndex) : base(selectedIndex)
        {
            // Black title text over the cyan title image, as in the other help menus.
            MenuTitleText.StringColor = DxColor.Black;
        }


        /// <summary>
        /// 待ち時間の描画
        /// </summary>
        protected override void DrawWait()
        {
            // The key guide is drawn last so that it overlays the menu.
            base.DrawWait();
            KeyInfoPanel.Draw();
        }


        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // Indexes follow MenuItemTexts. Index 6, the back item, and any other value go to the
            // main menu at its help entry.
            switch (SelectedIndex)
            {
                case 0:
                    NextScene = new HelpBasicRuleMenuScene();
                    break;
                case 1:
                    NextScene = new HelpGameModeMenuScene();
                    break;
                case 2:
                    NextScene = new HelpMatchMenuScene();
                    break;
                case 3:
                    // When LoadDemo returns null, no replay starts; the help menu is rebuilt with
                    // the demo item still selected.
                    var details = TitleScene.LoadDemo();
                    if (details == null)
                    {
                        NextScene = new HelpMenuScene(3);
                        break;
                    }
                    NextScene = new ReplayScene(details, false, null);
                    break;
                case 4:
                    NextScene = new WikiOpenScene();
                    break;
                case 5:
                    NextScene = new CreditScene();
                    break;
                default:
                    NextScene = new MainMenuScene(MainMenuScene.HelpIndex);
                    break;
            }
        }
    }
}
