/*
 * Help submenu that lists the basic-rule topics. The base menu class handles cursor movement and
 * selection, while this class supplies the item texts, the cyan artwork, a key-guide panel and the
 * mapping from the chosen index to the next scene. Each topic scene is opened with false, outside
 * the tutorial chain. The basic-rule and block topic scenes come back here with their own item
 * preselected.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.KeyInput;
    using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;

    /// <summary>
    /// ヘルプの基本ルールメニューシーンを表します。
    /// </summary>
    internal class HelpBasicRuleMenuScene : BaseMenuScene
    {
        /// <summary>
        /// デフォルトのメニューに表示するテキスト
        /// </summary>
        protected override string[] MenuItemTexts { get; set; } = new string[5] { "壊リスとは", "ブロックについて", "連鎖とコンボ", "操作方法", "戻る" };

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
        protected override DxString MenuTitleText { get; set; } = new DxString("ヘルプ - 基本ルール", DxStringSize.Default);

        /// <summary>
        /// <see cref="HelpBasicRuleMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public HelpBasicRuleMenuScene() : this(0) { }

        /// <summary>
        /// 指定した選択中のメニュー番号で<see cref="HelpBasicRuleMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="selectedIndex">選択中のメニュー番号</param>
        public HelpBasicRuleMenuScene(int selectedIndex) : base(selectedIndex)
        {
            // The title string is drawn in black over the cyan title image, as in the other help
            // menus.
            MenuTitleText.StringColor = DxColor.Black;
        }


        /// <summary>
        /// 待ち時間の描画
        /// </summary>
        protected override void DrawWait()
        {
            // The key guide is drawn after the base menu so that it sits on top of it.
            base.DrawWait();
            KeyInfoPanel.Draw();
        }


        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // Indexes 0 to 3 match the first four menu texts. Index 4, the back item, and any
            // other value fall to default, which returns to the help menu with its first entry,
            // basic rules, selected.
            switch (SelectedIndex)
            {
                case 0:
                    NextScene = new HelpBasicRuleScene(false);
                    break;
                case 1:
                    NextScene = new HelpBlockScene(false);
                    break;
                case 2:
                    NextScene = new HelpComboScene(false);
                    break;
                case 3:
                    NextScene = new HelpControlScene(false);
                    break;
                default:
                    NextScene = new HelpMenuScene(0);
                    break;
            }
        }
    }
}
