/*
 * Help submenu for the game modes. The base menu class drives cursor movement and selection, while
 * this class provides six item texts, the cyan artwork, a black title, a key-guide panel and the
 * mapping from index to scene. Each mode's help scene is opened with false, outside the tutorial
 * chain. The back item returns to the main help menu with its game-mode entry selected.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.KeyInput;
    using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;

    /// <summary>
    /// ヘルプのゲームモードメニューシーン
    /// </summary>
    internal class HelpGameModeMenuScene : BaseMenuScene
    {
        /// <summary>
        /// デフォルトのメニューに表示するテキスト
        /// </summary>
        protected override string[] MenuItemTexts { get; set; } = new string[6] { "スコアアタック", "ラインマラソン", "エンドレスモード", "ミッションモード", "トレーニングモード", "戻る" };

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
        protected override DxString MenuTitleText { get; set; } = new DxString("ヘルプ - ゲームモード", DxStringSize.Default);

        /// <summary>
        /// <see cref="HelpGameModeMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public HelpGameModeMenuScene() : this(0) { }

        /// <summary>
        /// 指定した選択中のメニュー番号で<see cref="HelpGameModeMenuScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="selectedIndex">選択中のメニュー番号</param>
        public HelpGameModeMenuScene(int selectedIndex) : base(selectedIndex)
        {
            // The title text is drawn in black over the cyan title image, matching the other help
            // menus.
            MenuTitleText.StringColor = DxColor.Black;
        }


        /// <summary>
        /// 待ち時間の描画
        /// </summary>
        protected override void DrawWait()
        {
            // The key guide is drawn after the base menu so that it overlays it.
            base.DrawWait();
            KeyInfoPanel.Draw();
        }


        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // Cases 0 to 4 follow the order of MenuItemTexts. Index 5, the back item, and any
            // other value fall to default, which returns to HelpMenuScene on item 1, the game-mode
            // entry.
            switch (SelectedIndex)
            {
                case 0:
                    NextScene = new HelpScoreAttackScene(false);
                    break;
                case 1:
                    NextScene = new HelpLineMarathonScene(false);
                    break;
                case 2:
                    NextScene = new HelpEndlessModeScene(false);
                    break;
                case 3:
                    NextScene = new HelpMissionModeScene(false);
                    break;
                case 4:
                    NextScene = new HelpTrainingModeScene(false);
                    break;
                default:
                    NextScene = new HelpMenuScene(1);
                    break;
            }
        }
    }
}
