/*
 * Provides the shared behaviour of a menu scene: a background, a title image with centred title
 * text, and a list of items drawn by a MenuItemManager in the window area below the title.
 * Subclasses supply the texts and images through the abstract properties, which the constructors
 * read at once. Each frame, CheckKey turns key state into a selection move, a confirm that calls
 * ClickMenuItem, or a cancel. DrawWait paints the background, then the title, then the items.
 */
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;

namespace Kowaris_ex.Secenes.MenuScenes
{
    abstract class BaseMenuScene : FadeScene
    {
        /// <summary>
        /// 表示するメニュー項目
        /// </summary>
        protected abstract string[] MenuItemTexts { get; set; }

        /// <summary>
        /// 背景
        /// </summary>
        protected abstract DxImage BackImage { get; set; }

        /// <summary>
        /// メニューのタイトル画像
        /// </summary>
        protected abstract DxImage MenuTitleImage { get; set; }

        /// <summary>
        /// メニュータイトルのテキスト
        /// </summary>
        protected abstract DxString MenuTitleText { get; set; }

        /// <summary>
        /// メニュー項目の選択状態
        /// </summary>
        protected MenuItemManager MenuItemMng { get; private set; } = new MenuItemManager();

        /// <summary>
        /// メニュー項目の選択インデックス
        /// </summary>
        protected int SelectedIndex => MenuItemMng.SelectedIndex;

        /// <summary>
        /// メニュー項目変更時のサウンド
        /// </summary>
        protected DxSound CursorMoveSound { get; private set; } = DxResources.CursorMoveSound.Clone();

        /// <summary>
        /// 項目決定時の音
        /// </summary>
        protected DxSound SelectItemSound { get; private set; } = DxResources.SelectItemSound.Clone();

        public BaseMenuScene()
        {
            // メニュー題名の初期化
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);
        }


        /// <summary>
        /// MenuTitleImage, MenuTitleText and MenuItemTexts are read during base construction,
        /// before any derived constructor body runs, so the overrides must already return usable
        /// objects then, for example from derived field initializers. The title text is confined to
        /// the title image's rectangle at the window origin.
        /// </summary>
        public BaseMenuScene(int selectedIndex)
        {
            // メニュー題名の初期化
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);

            // メニュー項目の初期化
            int titleHeight = MenuTitleImage.Height;
            int width = Program.WindowSize.Width;
            int height = Program.WindowSize.Height - titleHeight;
            MenuItemMng.DrawingArea = new Rectangle(0, titleHeight, width, height);
            // Texts must be assigned before Init, and the index is set after Init so the caller's
            // value is the one left once initialisation is done.
            MenuItemMng.MenuItemTexts = MenuItemTexts;
            MenuItemMng.Init();
            MenuItemMng.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Hook run after every cursor move and on cancel, once MenuItemMng already holds the new
        /// index; it does nothing by default.
        /// </summary>
        protected virtual void SetSelectedItem()
        {

        }

        protected override void DrawWait()
        {
            // Drawn first so the title and the items paint over it.
            BackImage.Draw();

            // メニュー題名
            MenuTitleImage.Draw();
            MenuTitleText.Draw();

            // メニュー項目
            MenuItemMng.Draw();
        }

        protected override void CheckKey()
        {
            // Confirm takes priority over every other key in the same frame. Each up/down branch
            // requires the opposite key not to be pressed, so holding both keys moves nothing.
            if (KeyManager.OK.IsNewPress)
            {
                // 選択された
                MenuItemMng.IsPress = true;

                // メニュー項目クリック時の処理
                ClickMenuItem();

                // 項目決定時の音を再生
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // メニュー項目を一つ下にズラす
                MenuItemMng.MoveSelectDown();
                SetSelectedItem();

                // カーソル移動の音を再生
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // メニュー項目を一つ上にズラす
                MenuItemMng.MoveSelectUp();
                SetSelectedItem();

                // カーソル移動の音を再生
                CursorMoveSound.Play();
            }
            // キャンセル時
            else if (KeyManager.Cancel.IsNewPress)
            {
                // Cancel forces the last item as the selection and ends the scene without calling
                // ClickMenuItem, so ChangeScene is not run on this path. An empty item array would
                // give index -1.
                MenuItemMng.SelectedIndex = MenuItemMng.MenuItemTexts.Length - 1;
                MenuItemMng.IsPress = true;

                SetSelectedItem();

                IsSceneChanging = true;

                SelectItemSound.Play();
            }
        }

        /// <summary>
        /// <para>メニュー項目が選択されたときに呼ばれる処理です。</para>
        /// </summary>
        protected virtual void ClickMenuItem()
        {
            // シーンを変える処理
            ChangeScene();

            // 他のシーンに非同期で遷移する
            IsSceneChanging = true;
        }

        /// <summary>
        /// <para>このメニューがキャンセルされた時の処理</para>
        /// <para>基本的にはキャンセルされても何もしない</para>
        /// </summary>
        protected void CancelClick()
        {
            // 何もしない
            // シーン終了後の選択状態のメニュー項目にアニメーション処理を
            // 与えないために指定する。
            MenuItemMng.IsPress = true;
        }
    }
}
