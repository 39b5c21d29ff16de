/*
 * Builds the collection submenu from five labels and matching detail texts on pink background and
 * title images. When the scene closes, it turns the selected index into the next scene: indexes
 * 0–3 open their screens, and anything else returns to the main menu.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Secenes.MenuScenes.Collection
{
    /// <summary>
    /// コレクションメニューシーンを表現するクラス
    /// </summary>
    internal class CollectionMenuScene : BaseDescriptionMenuScene
    {
        /// <summary>
        /// Labels are matched by position with MenuItemDetailTexts and with the case numbers in
        /// CloseScene, so reordering one array means reordering the other array and the switch.
        /// </summary>
        protected override string[] MenuItemTexts { get; set; } = new string[]
        {
            "プレイレコード",
            "ミノ図鑑",
            "トロフィー",
            "リプレイデータ",
            "戻る"
        };
        protected override string[] MenuItemDetailTexts { get; set; } = new string[]
        {
            "これまでのプレイの累積記録を閲覧します。",
            "これまでに出現させたことのあるミノを閲覧します。",
            "これまでのプレイで達成した実績の記録を閲覧します。",
            "リプレイデータを再生または削除します。",
            "メインメニューに戻ります。",
        };
        protected override DxImage BackImage { get; set; } = DxResources.PinkBackImage.Clone();
        protected override DxImage MenuTitleImage { get; set; } = DxResources.PinkMenuImage.Clone();
        protected override DxString MenuTitleText { get; set; } = new DxString("コレクション", DxStringSize.Default);

        /// <summary>
        /// シーンが変わる時の処理を行う
        /// </summary>
        public override void CloseScene()
        {
            // Cases 0–3 follow the order of MenuItemTexts; the default covers index 4, the return
            // item, and any other value.
            switch (SelectedIndex)
            {
                case 0:
                    NextScene = new PlayRecordScene();
                    break;
                case 1:
                    NextScene = new MinoIllustratedBookScene();
                    break;
                case 2:
                    NextScene = new TrophyScene();
                    break;
                case 3:
                    NextScene = new ReplaySelectScene();
                    break;
                default:
                    // MainMenuScene.CollectionIndex is passed as the main menu's starting index.
                    NextScene = new MainMenuScene(MainMenuScene.CollectionIndex);
                    break;
            }
        }

        /// <summary>
        /// The parameterless constructor starts with the first item selected.
        /// </summary>
        public CollectionMenuScene() : this(0)
        {
        }

        /// <summary>
        /// Scenes that come back here pass their own entry's index, as the mino book does with 1,
        /// so the cursor returns to it.
        /// </summary>
        public CollectionMenuScene(int selectedIndex) : base(selectedIndex) { }
    }
}
