/*
 * Shows the stored background images as a paged 3×3 grid of thumbnails over a live preview game
 * board and background, and lets the player choose, preview, add and delete images. The
 * constructor opens a file dialog if the list is empty, then lays out the grid, renders the
 * current page into nine off-screen screens and sizes the two side menus. SetPage redraws those
 * screens whenever the page or the list changes, and SetSelectItem moves the highlight and copies
 * SelectedIndex into the shared BackgroundImage instance. Each frame, DrawWait draws the view for
 * the current mode. CheckKey sends input to the first open mode in this order: preview, yes/no
 * confirmation, item menu, option menu, then grid navigation. CloseScene saves the chosen file
 * name to the settings, frees the thumbnail screens and sets the next scene.
 */
using DxLibDLL;
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Game;
using Kowaris_ex.Properties;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
    /// <summary>
    /// 背景イメージ一覧を表示するシーンを表すクラス
    /// </summary>
    class BackgroundListScene : FadeScene
    {
        /// <summary>
        /// 選択されている背景イメージのインデックス
        /// </summary>
        int SelectedIndex;

        /// <summary>
        /// メニューの表示は終了しているかどうか(true:表示している時 / false:表示していない時)
        /// </summary>
        bool IsShowMenu;

        /// <summary>
        /// オプションメニューの表示は終了しているかどうか(true:表示している時 / false:表示していない時)
        /// </summary>
        bool IsShowOptionMenu;

        /// <summary>
        /// 背景イメージをプレビューしているかどうか(true:プレビューしている時 / false:プレビューしていない時)
        /// </summary>
        bool IsPreview;

        /// <summary>
        /// 確認画面を表示中かどうか(true:表示中 / false:非表示中)
        /// </summary>
        bool IsDeleteConf;

        /// <summary>
        /// すべての背景イメージを削除しようとしているかどうか(true:すべて削除 / false:個別削除)
        /// </summary>
        bool IsAllDelete;

        /// <summary>
        /// 選択項目の背景イメージを削除しようとしているかどうか(true:選択項目 / false:個別削除 か すべて削除)
        /// </summary>
        bool IsSelectDelete;

        /// <summary>
        /// True while multi-select deletion mode is on: OK toggles each image's IsSelected mark,
        /// the Option key asks to delete the marked images and Cancel leaves the mode. It is set
        /// from the option menu and cleared only by Cancel or by a confirmed selected-delete.
        /// </summary>
        bool IsSelectMode;

        /// <summary>
        /// シーンが終了しているかどうか(true:シーンの終了処理済み / false:シーンの終了処理未済)
        /// </summary>
        bool IsClosed;

        /// <summary>
        /// Key help drawn in normal grid mode, that is, whenever IsSelectMode is false.
        /// </summary>
        readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown}{KeyManager.MenuLeft}{KeyManager.MenuRight} カーソル移動  {KeyManager.OK} 決定\n" +
            $"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} ページ送り  {KeyManager.Option} オプション\n" +
            $"{KeyManager.Cancel} 戻る");
        /// <summary>
        /// Key help drawn instead of KeyInfoPanel while IsSelectMode is true, where OK marks an
        /// image and Option deletes the marked ones.
        /// </summary>
        readonly KeyInfoMessagePanel SelectModeKeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown}{KeyManager.MenuLeft}{KeyManager.MenuRight} カーソル移動  {KeyManager.OK} 選択\n" +
            $"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} ページ送り  {KeyManager.Option} 削除\n" +
            $"{KeyManager.Cancel} キャンセル");

        /// <summary>縮小画像のサイズ</summary>
        static readonly Size ThumbnailSize = new Size(160, 120);

        /// <summary>背景イメージ管理クラスのインスタンス</summary>
        readonly BackgroundImage BackImages = BackgroundImage.BackImage;

        /// <summary>フィルター効果用の四角コントロール</summary>
        readonly DxRectangle FilterRect = new DxRectangle();

        /// <summary>メニュータイトルの表示コントロール</summary>
        readonly DxImage MenuTitleImage = DxResources.GrayMenuImage.Clone();

        /// <summary>メニュータイトル文字の表示コントロール</summary>
        readonly DxString MenuTitleText = new DxString("背景イメージマイリスト", DxStringSize.Default);

        /// <summary>選択されている背景イメージに重ねるアイコン</summary>
        readonly DxImage CheckIcon = DxResources.CircleCheckIcon.Clone();

        /// <summary>背景イメージに設定されているインデックス</summary>
        int CheckedIndex = -1;

        /// <summary>項目選択の方向を示す画像(左方向)</summary>
        readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();

        /// <summary>項目選択の方向を示す画像(左方向禁止)</summary>
        readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();

        /// <summary>項目選択の方向を示す画像(右方向)</summary>
        readonly DxImage RightArrow = DxResources.RightArrow.Clone();

        /// <summary>項目選択の方向を示す画像(右方向禁止)</summary>
        readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();

        /// <summary>項目選択の四角</summary>
        readonly DxRectangle SelectedRect = new DxRectangle();

        /// <summary>メニュー項目表示用のコントロール背景</summary>
        readonly DxRectangle MenuItemBack = new DxRectangle();

        /// <summary>メニュー項目表示用の文字列</summary>
        readonly string[] MenuItems = new string[] { "背景イメージに設定", "プレビュー", "背景イメージ追加", "削除", "キャンセル" };

        /// <summary>メニュー項目の管理クラスインスタンス</summary>
        readonly MenuItemManager MenuItemMng = new MenuItemManager();

        /// <summary>メニュー項目の背景四角を濃くしているかどうか(true:濃く / false:薄く)</summary>
        bool IsMenuBrightUp = true;

        /// <summary>オプションメニュー項目表示用のコントロール背景</summary>
        readonly DxRectangle OptionMenuItemBack = new DxRectangle();

        /// <summary>オプションのメニュー項目表示用の文字列</summary>
        readonly string[] OptionMenuItems = new string[] { "背景イメージ追加", "選択削除", "すべて削除", "キャンセル" };

        /// <summary>オプションのメニュー項目の管理クラスインスタンス</summary>
        readonly MenuItemManager OptionMenuItemMng = new MenuItemManager();

        /// <summary>オプションのメニュー項目の背景四角を濃くしているかどうか(true:濃く / false:薄く)</summary>
        bool IsOptionMenuBrightUp = true;

        /// <summary>プレビュー用のゲームのインスタンス</summary>
        readonly GameManager Game = new GameManager(BlockPoolOrigin);

        /// <summary>はい・いいえの選択コントロール</summary>
        readonly YesNoPanel YesNo = new YesNoPanel();

        /// <summary>カーソルを動かした時に鳴らす効果音</summary>
        readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();

        /// <summary>項目を選択した時に鳴らす効果音</summary>
        readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

        /// <summary>選択解除・サブメニュー展開した時に鳴らす効果音</summary>
        readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
        
        /// <summary>シーンをキャンセルした時に鳴らす効果音</summary>
        readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        /// <summary>背景イメージの縮小画像を描いた画像のハンドルリスト(シーン終了時に破棄)</summary>
        readonly int[] ThumbnailHandles = new int[9];

        /// <summary>背景イメージ描画場所のリスト</summary>
        readonly Point[] ThumbnailLocations = new Point[9];

        /// <summary>背景イメージ選択描画場所のリスト</summary>
        readonly Point[] SelectRectLocations = new Point[9];

        /// <summary>項目選択の四角</summary>
        readonly DxRectangle[] SelectedRects = new DxRectangle[9];

        /// <summary>背景イメージ選択描画場所の色を濃くしているかどうか(true:濃く / false:薄く)</summary>
        bool IsBrightUp = true;

        /// <summary>
        /// Static, so it is already set when the instance field initializer builds Game with it;
        /// the constructor also assigns it to Game.BlockPoolOrigin again.
        /// </summary>
        static Point BlockPoolOrigin = new Point(220, 70);

        /// <summary>
        /// 背景イメージ一覧シーンクラスのインスタンスを初期化する
        /// </summary>
        public BackgroundListScene()
        {
            // 背景イメージがなかった場合
            if (BackImages.ImageCount == 0)
            {
                // 背景イメージ追加
                if (!BackImages.OpenImageFile())
                {
                    // シーン破棄
                    NeedsChangeScene = true;
                    // Returning here skips all layout and the creation of the thumbnail screens
                    // below, so the scene is left for the scene change without a usable grid.
                    return;
                }
                // The newly added image is the only one, so the selection is pointed at it before
                // SelectedIndex is copied from BackImages further down.
                BackImages.SelectedIndex = 0;
            }

            // フィルター用のコントロール設定
            FilterRect.Size = Program.WindowSize;
            // A half-transparent white layer over the whole window washes out the background and
            // preview board behind the grid; DrawWait skips it during preview.
            FilterRect.RectangleColor = DxColor.White;
            // 127 is roughly half of the 0–255 alpha range.
            FilterRect.Alpha = 127;

            // メニュータイトル文字の設定
            MenuTitleText.DrawingArea = new Rectangle(new Point(), MenuTitleImage.Size);
            // The text area covers the whole title image, so SetMiddle positions the text relative
            // to that image rather than the window.
            MenuTitleText.SetMiddle(15);

            // Used for the two shading rates below and to find which listed image is the saved
            // background.
            Settings settings = Settings.Default;

            // ゲームを動かすために色々調整
            Game.IsSettingMode = true;
            // The rate is scaled by 2.55 into an alpha value; for example, a rate of 50 gives
            // (int)127.5 = 127.
            Game.GhostAlpha = (int)(2.55f * settings.GhostBlockShadingRate);
            Game.AssistAlpha = (int)(2.55f * settings.AssistShadingRate);
            // Assigned before ResetData and Start so that the preview board is set up at this
            // scene's origin.
            Game.BlockPoolOrigin = BlockPoolOrigin;
            // The order reset, start, update prepares the preview game before any block is
            // dropped.
            Game.ResetData();
            Game.Start();
            Game.UpdateData();

            // ブロックを落とす
            Game.HardDropGravity(false, false);
            // 状態更新
            Game.UpdateData();
            // These four updates, together with the one above, advance the preview game several
            // steps past the hard drop before the first frame is drawn.
            Game.UpdateData();
            Game.UpdateData();
            Game.UpdateData();

            // 画像が入る外枠の大きさを算出
            Size frameSize = new Size(ThumbnailSize.Width + 20, ThumbnailSize.Height + 20);
            
            // 最も外側の間隔を求める
            int OutSpace = 30;
            // 画像が入っている横の余っている長さを求める
            int ImgRemainWidth = (Program.WindowSize.Width - ThumbnailSize.Width * 3 - OutSpace * 2) / 4;
            // 画像が入っている縦の余っている長さを求める
            int ImgRemainHeight = (Program.WindowSize.Height - MenuTitleImage.Height - ThumbnailSize.Height * 3) / 4;
            // サムネイルの縮小画像の描画場所
            // →メニュー末端の間隔(外側感覚(αとする)) + 縮小画像の横幅(β) * (何列目か) + 横の余っている部分(γ) * (何列目+1か)
            // →メニュー末端の間隔(α) + メニュー項目の末端の高さ(δ) + 縮小画像の横幅(β) * (何列目か) + 横の余っている部分(γ) * (何列目+1か)

            for(int i = 0; i < ThumbnailLocations.Length; i++)
            {
                //                  メニュー末端の間隔(α) + 縮小画像の横幅(β) * (何列目か)                 + 横の余っている部分(γ) * (何列目+1か)
                ThumbnailLocations[i].X = OutSpace                      + ThumbnailSize.Width * (i % 3) + ImgRemainWidth * (1 + (i % 3));
                //                  メニュー末端の間隔(α) + メニュー項目の末端の高さ(δ) + 縮小画像の高さ(β) * (何列目か)                  + 横の余っている部分(γ) * (何列目+1か)
                ThumbnailLocations[i].Y = MenuTitleImage.Height + ThumbnailSize.Height  * (i / 3)         + ImgRemainHeight * (1 + (i / 3));

                // 項目選択の背景描画場所の調整 →項目選択の背景を大きくしたため調整
                // →縮小画像の描画場所の横 - (項目選択の背景の横の大きさの半分の差(ι))、縮小画像の描画場所の高さ - (項目選択の背景の縦の大きさの半分の差(ε))
                // →縮小画像の描画場所の横 - (横のサイズ(α) / 2 - 縮小画像の横幅(β) / 2)、縮小画像の描画場所の縦 - (縦のサイズ(γ) / 2 - 縮小画像の縦幅(δ) / 2)
                Point RectLocation = new Point(ThumbnailLocations[i].X - 10, ThumbnailLocations[i].Y - 10);
                // The frame is 20 px larger than the thumbnail in each direction (frameSize), so
                // moving it up and left by 10 centres the frame on the thumbnail.
                SelectRectLocations[i] = RectLocation;

                // 項目選択の背景のコントロール
                SelectedRects[i] = new DxRectangle()
                {
                    Location = RectLocation,
                    Size = frameSize,
                    RectangleColor = DxColor.Green,
                    Alpha = 102
                };

                // 背景イメージ設定された項目番号を求める
                if (i < BackImages.ImageCount && settings.SelectedBackgroundImage == BackImages.Images[i].FileName)
                {
                    // The loop runs over the nine grid slots, so only images 0–8 are compared with
                    // the saved file name; CheckedIndex stays -1 if none of them match.
                    CheckedIndex = i;
                }

                // 背景イメージのサムネイル画像
                // 項目のサイズと同じ透過画面を作成
                ThumbnailHandles[i] = DX.MakeScreen(ThumbnailSize.Width, ThumbnailSize.Height, 1);
            }

            // ページ送りの矢印
            LeftArrow.DrawingArea = new Rectangle(0, MenuTitleImage.Height, ThumbnailLocations[0].X, Program.WindowSize.Height - MenuTitleImage.Height);
            // The left arrow area is the strip from the window's left edge to the first
            // thumbnail's X, below the title, and the arrow is centred in it.
            LeftArrow.SetMiddleCenter();
            // The gray arrow takes the same position, so the enabled and disabled arrows swap in
            // place.
            GrayLeftArrow.Location = LeftArrow.Location;
            // The right strip mirrors the left one: it has the same width and height and sits
            // against the window's right edge.
            RightArrow.DrawingArea = new Rectangle(Program.WindowSize.Width - LeftArrow.DrawingArea.Width, MenuTitleImage.Height, LeftArrow.DrawingArea.Width, LeftArrow.DrawingArea.Height);
            // This must run after DrawingArea is set because centring uses that area, and
            // GrayRightArrow copies the resulting Location.
            RightArrow.SetMiddleCenter();
            GrayRightArrow.Location = RightArrow.Location;

            // 項目選択の背景色を設定
            SelectedRect.Size = frameSize;
            // SelectedRect is the single moving highlight; SelectedRects holds the per-slot marks
            // used only in select mode.
            SelectedRect.RectangleColor = DxColor.SelectedColor;
            // DrawWait pulses the highlight between this minimum and MaxAlpha when no menu is
            // open.
            SelectedRect.MinAlpha = 127;
            // Starting at full alpha makes the highlight begin fully visible, and the first fade
            // runs toward the minimum only after FadeIn reports true.
            SelectedRect.Alpha = SelectedRect.MaxAlpha;


            // マイリストで使っていた項目選択を設定する
            SelectedIndex = BackImages.SelectedIndex;
            // This must run after the loop above has created ThumbnailHandles, because SetPage
            // draws into those screens.
            SetPage();
            // This needs SelectRectLocations, which the loop filled; it also writes SelectedIndex
            // back into BackImages.
            SetSelectItem();

            // メニュー文字列を設定する
            MenuItemMng.MenuItemTexts = MenuItems;
            // メニューの大きさを算出
            int MenuWidth = MenuItemMng.MenuItemWidth + 10;
            // Each item takes its height plus 5 px, with 5 px more at the top; for example, an
            // item height of 30 and five items give 35*5+5 = 180.
            int MenuHeight = (MenuItemMng.MenuItemHeight + 5) * MenuItems.Length + 5;
            // The menu column is aligned to the window's right edge.
            int MenuPositionX = Program.WindowSize.Width - MenuWidth;
            // The column spans the full window height so that SetMiddleCenter places the menu box
            // vertically centred on the right side.
            Rectangle MenuRectangle = new Rectangle(MenuPositionX, 0, MenuWidth, Program.WindowSize.Height);
            // メニュー項目表示用の四角を設定する
            MenuItemBack.Size = new Size(MenuWidth, MenuHeight);
            // The box is centred inside this column, and the item manager below takes its area
            // from the box's resulting location.
            MenuItemBack.DrawingArea = MenuRectangle;
            MenuItemBack.SetMiddleCenter();
            MenuItemBack.RectangleColor = DxColor.SelectedColor;
            MenuItemBack.MinAlpha = 127;
            MenuItemBack.Alpha = MenuItemBack.MaxAlpha;
            // This is built after SetMiddleCenter, so the item area matches the centred box
            // exactly.
            Rectangle MenuItemRectangle = new Rectangle(MenuItemBack.Location, new Size(MenuWidth, MenuHeight));
            MenuItemMng.DrawingArea = MenuItemRectangle;
            // Init is called after MenuItemTexts and DrawingArea are set, because it works from
            // both.
            MenuItemMng.Init();
            // The menu opens on the first item; CheckKey resets this again each time the menu is
            // shown.
            MenuItemMng.SelectedIndex = 0;



            // オプション画面の設定
            // オプションメニューの文字列
            OptionMenuItemMng.MenuItemTexts = OptionMenuItems;
            // メニューと同じ幅で、オプションメニューの項目数分の高さにする
            OptionMenuItemBack.Size = new Size(MenuWidth, (OptionMenuItemMng.MenuItemHeight + 5) * OptionMenuItems.Length + 5);
            
            // This rectangle is the same as the one used for the item menu, so both menus share
            // the same right-side column.
            MenuRectangle = new Rectangle(MenuPositionX, 0, MenuWidth, Program.WindowSize.Height);
            // オプションメニュー項目表示用の四角
            OptionMenuItemBack.DrawingArea = MenuRectangle;
            // The option box is centred in that column; its height is computed from its own four
            // items.
            OptionMenuItemBack.SetMiddleCenter();
            // White distinguishes the option menu from the item menu, which uses SelectedColor.
            OptionMenuItemBack.RectangleColor = DxColor.White;
            OptionMenuItemBack.MinAlpha = 127;
            // The option box uses the same pulsing setup as MenuItemBack, starting at MaxAlpha and
            // bounded below by 127.
            OptionMenuItemBack.Alpha = OptionMenuItemBack.MaxAlpha;
            // オプションメニュー項目表示用の四角の場所
            MenuItemRectangle = new Rectangle(OptionMenuItemBack.Location, new Size(MenuWidth, (OptionMenuItemMng.MenuItemHeight + 5) * OptionMenuItems.Length + 5));
            // This is taken from the box's centred location so the items line up inside it.
            OptionMenuItemMng.DrawingArea = MenuItemRectangle;
            // As with the item menu, Init follows the assignment of texts and area.
            OptionMenuItemMng.Init();
            // The option menu also opens on its first item; CheckKey resets this each time Option
            // opens it.
            OptionMenuItemMng.SelectedIndex = 0;

            // はい・いいえの選択
            YesNo.YesText = "はい";
            // The message text is set separately before each confirmation in CheckKey and
            // CheckMenuKey.
            YesNo.NoText = "いいえ";

        }

        /// <summary>
        /// ページを設定する
        /// </summary>
        private void SetPage()
        {
            // 現在の項目番号から表示すべきページの最初の項目番目を求める
            int FirstIndex = SelectedIndex - SelectedIndex % ThumbnailHandles.Length;

            // 縮小画像の大きさ / 項目内に表示する大きさ
            float DrawAreaRate = (float)ThumbnailSize.Width / Program.WindowSize.Width;

            // ページ表示枠分の項目数を書き込む(ページを跨がないのであれば除算した余りの処理を行わないで良い)
            for(int i = 0; i < ThumbnailHandles.Length; i++)
            {
                // 描画対象の透過画面に描画を行う
                DX.SetDrawScreen(ThumbnailHandles[i]);
                // 描画されている図形を消す
                DX.ClearDrawScreen();
                // 最大輝度で設定する(ウィンドウを透過させた時にかけられてる)
                DxDrawing.SetMaxBright();

                // 総数を超えた場合は描画をしない
                int index = FirstIndex + i;
                // FirstIndex is the start of the page that holds SelectedIndex; for example,
                // SelectedIndex 13 gives 13 - 13 % 9 = 9, so slots show images 9–17. With 12
                // images, slots 3–8 (indices 12–17) fall past the end.
                if (index >= BackImages.ImageCount)
                {
                    // The slot was already cleared above, so skipping leaves it as an empty
                    // transparent screen on a partial last page.
                    continue;
                }

                // 縮小画像に背景が透過状態になるのは演出が微妙なため背景画像をつける
                DxRectangle ImgBackground = new DxRectangle()
                {
                    Size = ThumbnailSize,
                    RectangleColor = DxColor.Black
                };
                // A black base is painted first so that transparent parts of the image do not show
                // the scene behind the thumbnail.
                ImgBackground.Draw();

                // 縮小画像の描画に使用する画像のクローンを作成
                DxImage Image = BackImages.Images[index].Clone();
                // 縮小画像の大きさを求める
                Image.Location = new Point((int)(Image.Location.X * DrawAreaRate), (int)(Image.Location.Y * DrawAreaRate));
                // Position and size are both scaled by thumbnail width over window width. For an
                // 800-wide window the rate is 0.2, so an 800×600 image at (0,0) becomes 160×120 at
                // (0,0), which keeps its full-window layout in miniature.
                Image.Size = new Size((int)(Image.Width * DrawAreaRate), (int)(Image.Height * DrawAreaRate));
                // This draws into the thumbnail screen selected by SetDrawScreen above, not the
                // back buffer.
                Image.DrawExtend();
            }

            // 元の描画先に再設定する
            DX.SetDrawScreen(DX.DX_SCREEN_BACK);
        }

        /// <summary>
        /// 項目選択を設定する
        /// </summary>
        private void SetSelectItem()
        {
            // 余りを求めて描画をする必要がある縮小画像が何か求める
            int Mod = SelectedIndex % ThumbnailHandles.Length;
            // 項目選択の場所を変更
            SelectedRect.Location = SelectRectLocations[Mod];
            // 背景画像の表示場所を変える
            BackImages.SelectedIndex = SelectedIndex;
        }


        /// <summary>
        /// 描画待ち中の時に呼ばれる
        /// </summary>
        protected override void DrawWait()
        {
            // 背景を描画
            BackImages.Draw();

            // プレビュー用ゲームの描画
            Game.DrawBlocks(true);
            // The board is drawn before the preview check, so preview mode shows the background
            // and the game with nothing over them.
            Game.DrawNextMinos();
            // プレビュー表示をしていたらそのまま終了
            if (IsPreview)
            {
                // In preview the filter, grid, arrows and menus are all skipped.
                return;
            }

            // 白で薄くしたコントロールを表示する
            FilterRect.DrawAlpha();

            // メニュータイトル
            MenuTitleImage.Draw();
            // The title text is drawn after the image so it appears on top of it.
            MenuTitleText.Draw();

            // キー説明
            if (IsSelectMode)
            {
                // Only one of the two help panels is shown, depending on the mode.
                SelectModeKeyInfoPanel.Draw();
            }
            else
            {
                // This is the normal grid mode panel.
                KeyInfoPanel.Draw();
            }

            // メニューを表示している または 確認画面で項目の削除で無い場合
            if (IsShowMenu || IsDeleteConf && !IsAllDelete)
            {
                // !!背景イメージがある場合に描画する
                if(0 < BackImages.ImageCount)
                {
                    // 項目選択の背景を濃く表示
                    SelectedRect.Draw();
                }
            }
            else
            {
                // !!背景イメージがある場合に描画する
                if (0 < BackImages.ImageCount)
                {
                    // 背景イメージ選択表示を徐々に表示して行く
                    if (IsBrightUp ? SelectedRect.FadeIn(3) : SelectedRect.FadeOut(3))
                    {
                        // The fade direction flips whenever the current fade call returns true,
                        // which makes the highlight pulse. The highlight stays steady instead
                        // while the item menu or a single-item or selected-delete confirmation is
                        // open; a delete-all confirmation keeps it pulsing.
                        IsBrightUp = !IsBrightUp;
                    }
                }
            }

            // 現在の項目番号から表示すべきページの最初の項目番目を求める
            // → 余りのインデックスに変更して処理を行うため
            int FirstIndex = SelectedIndex - SelectedIndex % ThumbnailHandles.Length;

            // ページを描画枠分の項目数を書き込む(ページを跨がないのであれば除算した余りの処理を行わないで良い)
            for(int i = 0; i < ThumbnailHandles.Length; i++)
            {
                // 画像の描画場所を求める
                Point location = ThumbnailLocations[i];

                // 画像を描画
                DX.DrawGraph(location.X, location.Y, ThumbnailHandles[i], 1);

                // チェック画像を描かないといけない時
                int index = FirstIndex + i;
                // CheckedIndex is an absolute list index, so the check icon appears only on the
                // page that contains it.
                if(index == CheckedIndex)
                {
                    // チェック画像を描画
                    CheckIcon.Location = new Point(location.X - 5, location.Y - 5);
                    // The icon is shifted 5 px up and left so that it overlaps the thumbnail's
                    // corner.
                    CheckIcon.Draw();
                }

                // 選択モードかつ選択されたイメージがある場合
                if (IsSelectMode && index < BackImages.ImageCount && BackImages.Images[index].IsSelected)
                {
                    // 背景イメージ選択表示を表沖に表示
                    SelectedRects[i].DrawAlpha();
                }
            }

            // 最初のページの場合は左矢印を灰色にする
            if (SelectedIndex < 9)
            {
                // ページ送りの矢印
                GrayLeftArrow.Draw();
            }
            else
            {
                // ページ送りの矢印
                LeftArrow.Draw();
            }
            // 最後のページの場合は右矢印を灰色にする
            if (FirstIndex == (BackImages.ImageCount - 1) / 9 * 9)
            {
                // ページ送りの矢印
                GrayRightArrow.Draw();
            }
            else
            {
                // ページ送りの矢印
                RightArrow.Draw();
            }

            // メニュー表示中
            if (IsShowMenu)
            {
                // テーマ
                if (IsMenuBrightUp ? MenuItemBack.FadeIn(3) : MenuItemBack.FadeOut(3))
                {
                    // This uses the same flip-on-true pulsing as the grid highlight, but on the
                    // menu background.
                    IsMenuBrightUp = !IsMenuBrightUp;
                }

                // 項目
                MenuItemMng.Draw();
            }
            // オプションメニュー画面
            // オプションメニューのメニュー項目を表示
            else if (IsShowOptionMenu)
            {
                // テーマ
                if (IsOptionMenuBrightUp ? OptionMenuItemBack.FadeIn(3) : OptionMenuItemBack.FadeOut(3))
                {
                    // The option menu background pulses the same way; only one of item menu,
                    // option menu or confirmation is drawn at a time, checked in that order.
                    IsOptionMenuBrightUp = !IsOptionMenuBrightUp;
                }

                // 項目
                OptionMenuItemMng.Draw();
            }
            // 確認画面描画
            else if (IsDeleteConf)
            {
                // 確認画面を描画
                YesNo.Draw();
            }
        }

        /// <summary>
        /// キー入力時の処理
        /// </summary>
        protected override void CheckKey()
        {
            // プレビュー画面
            if (IsPreview)
            {
                // 決定(向きで切り替え) または　キャンセルキー
                if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
                {
                    // Either key leaves preview, and both play the cancel sound.
                    IsPreview = false;
                    // The sound plays only when preview actually closes, not on every frame in
                    // preview.
                    CancelSound.Play();
                }
                // While previewing, all other input is ignored.
                return;
            }

            // 確認画面を開いているかどうか
            if (IsDeleteConf)
            {
                // はい・いいえの選択
                YesNo.CheckKey();

                // 選択が完了しているかどうか
                if (YesNo.IsClose)
                {
                    // 「はい」が選択されているかどうか
                    if (YesNo.IsYes)
                    {
                        // 確認メニューがある背景設定が削除されているかどうか
                        // ！メニュー項目から削除しようとしていない
                        // そもそも設定されていなかった可能性があるため　確認しないと番号判定で申請動作が起こる
                        // 設定中の背景イメージはファイル名で覚えておき、削除後に番号を合わせ直す
                        string checkedFileName = CheckedIndex != -1 ? BackImages.Images[CheckedIndex].FileName : null;
                        // The set image's file name is captured before deletion because indices
                        // shift afterwards; it stays null when nothing is set.
                        if (IsAllDelete)
                        {
                            // すべての背景イメージを削除
                            BackImages.DeleteAllImageFiles();
                        }
                        else if (IsSelectDelete)
                        {
                            // 選択した背景イメージを削除
                            BackImages.DeleteSelectedImageFiles();

                            // 削除をしたら選択モードを終了する
                            IsSelectMode = false;
                        }
                        else
                        {
                            // メニュー項目で「削除」を有効にしていたら個別で背景イメージ削除
                            // ！BackImagesを使って現在設定されている項目番号を使って削除しても良いが
                            // オプション設定は保存するタイミングを一応置いているためここで一旦オプションクラスと項目番号を同じに合わせる処理を行う
                            // (BackImagesの方を操作しているため　選択項目以外で削除しようとしている場合正しい削除ができない)
                            BackImages.SelectedIndex = SelectedIndex;

                            // 背景イメージの削除
                            BackImages.DeleteImageFile();
                        }
                        // The set image is found again by file name. For example, if the set image
                        // was at 5 and image 2 is deleted, it moves to 4 and CheckedIndex becomes
                        // 4; if it was deleted or none was set, FindIndex gives -1.
                        CheckedIndex = BackImages.Images.FindIndex(image => image.FileName == checkedFileName);

                        // 背景イメージが空の場合はシーンを終了する
                        if(BackImages.ImageCount == 0)
                        {
                            // An empty list starts the scene change, since the grid has nothing
                            // left to show.
                            IsSceneChanging = true;
                        }

                        // 背景イメージを削除する描画を行う
                        SelectedIndex = BackImages.SelectedIndex;
                        // SelectedIndex is taken from whatever BackImages holds after the
                        // deletion, and the page is redrawn because images moved into new slots.
                        SetPage();
                        // This re-places the highlight for the adopted index and writes it back
                        // into BackImages.
                        SetSelectItem();
                    }

                    // 確認項目を消す
                    IsDeleteConf = false;
                    // All three deletion flags are cleared whether Yes or No was chosen.
                    // IsSelectMode is not cleared here, so declining a selected-delete returns to
                    // select mode with the marks kept.
                    IsAllDelete = false;
                    // Clearing this keeps a later single-item or delete-all confirmation from
                    // taking the selected-delete branch.
                    IsSelectDelete = false;
                }
                // While the confirmation is open, grid and menu keys are ignored even on the frame
                // it closes.
                return;
            }

            // メニューを開いている場合
            if (IsShowMenu)
            {
                // The item menu takes all input while it is open.
                CheckMenuKey();
                // Returning keeps grid navigation from also reacting to the same key press.
                return;
            }
            // オプションメニューを開いている場合
            else if (IsShowOptionMenu)
            {
                // The option menu takes all input while it is open.
                CheckOptionMenuKey();
                // Same reason as above: no grid handling runs while the option menu is open.
                return;
            }

            // 決定キー
            if (KeyManager.OK.IsNewPress)
            {
                // 選択モード中であるかどうか
                if (IsSelectMode)
                {
                    // 選択モードであれば反転させる
                    var item = BackImages.Images[SelectedIndex];
                    // The mark flips, so pressing OK again on the same image unmarks it.
                    item.IsSelected = !item.IsSelected;
                }
                else
                {
                    // 設定中である場合は「解除」にする (数字判定からすればいいがお粗末な処理)
                    // 通常モードならサブメニュー
                    string EnableStr = CheckedIndex == SelectedIndex ? "背景イメージ設定を解除" : "背景イメージに設定";
                    // The first item's text reflects whether the current image is the set one;
                    // case 0 in CheckMenuKey toggles either way.
                    MenuItemMng.SetMenuText(0, EnableStr);
                    MenuItemMng.SelectedIndex = 0;
                    // From the next frame, CheckKey routes input to CheckMenuKey.
                    IsShowMenu = true;
                }
                // The sound is shared by the select-mode toggle and opening the menu.
                SelectItemSound.Play();
            }
            // オプションキー
            else if (KeyManager.Option.IsNewPress)
            {
                // 選択モードであれば削除を行うかのポップアップを出す
                if (IsSelectMode)
                {
                    // This opens the yes/no prompt that deletes all marked images when confirmed.
                    IsDeleteConf = true;
                    // This routes a confirmed Yes to DeleteSelectedImageFiles and the exit from
                    // select mode.
                    IsSelectDelete = true;

                    // テキストを変更 かつ XXX画面を表示する
                    string text = "選択した背景イメージを削除しますか？";
                    // The message is replaced for each kind of deletion.
                    YesNo.SetMessageText(text);
                    // The prompt starts on No.
                    YesNo.IsYes = false;
                    // The sound confirms the prompt opened.
                    SelectItemSound.Play();
                }
                else
                {
                    // オプション画面を表示する
                    OptionMenuItemMng.SelectedIndex = 0;
                    // From the next frame, input goes to CheckOptionMenuKey.
                    IsShowOptionMenu = true;
                    // Opening the option menu uses the sub-select sound, unlike the item menu.
                    SubSelectSound.Play();
                }
            }
            // カーソル左入力中 かつ カーソル右が押されていない時
            else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
            {
                // 項目が一番左の列であるか
                if (SelectedIndex % 3 == 0)
                {
                    // 最初のページであれば
                    if (SelectedIndex < ThumbnailHandles.Length)
                    {
                        // The leftmost column of the first page has nowhere to go left.
                        return;
                    }

                    // 前のページの同じ行の一番右の列に移動する
                    // → (n - 9) + 2 = n - 7
                    SelectedIndex -= ThumbnailHandles.Length - 2;
                    // Subtracting 7 moves to the previous page's same row, right column; for
                    // example, 12 (page 1, row 1, column 0) becomes 5 (page 0, row 1, column 2).
                    // SetPage runs because the page changed.
                    SetPage();
                }
                else
                {
                    // 通常は左のインデックスに戻る
                    SelectedIndex--;
                }
                // Both branches need the highlight moved and BackImages synced.
                SetSelectItem();
                // This sound is reached only when the cursor actually moved.
                CursorMoveSound.Play();
            }
            // カーソル右入力中 かつ カーソル左が押されていない時
            else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
            {
                // 項目が一番右の列であるか
                if (SelectedIndex % 3 == 2)
                {
                    // 最後のページであれば
                    if (SelectedIndex / ThumbnailHandles.Length == (BackImages.ImageCount - 1) / ThumbnailHandles.Length)
                    {
                        // The rightmost column of the last page stops here.
                        return;
                    }

                    // 次のページの同じ行の一番左の列に移動する
                    // → (n + 9) - 2 = n + 7
                    SelectedIndex += ThumbnailHandles.Length - 2;
                    // 超えているかもしれないので即座に修正する
                    while (BackImages.ImageCount <= SelectedIndex)
                    {
                        // Adding 7 can pass the end of a partial next page, so the index steps
                        // back one row (3) at a time until it is valid. For example, with 11
                        // images, 5 becomes 12, and since 12 ≥ 11 it steps back to 9.
                        SelectedIndex -= ThumbnailHandles.Length / 3;
                    }
                    // The page changed, so the thumbnails are redrawn before the highlight moves.
                    SetPage();
                }
                else
                {
                    // 最後の項目の場合
                    if (SelectedIndex == BackImages.ImageCount - 1)
                    {
                        // The last image may sit in the left or middle column of a partial row;
                        // right is blocked there.
                        return;
                    }

                    // 通常は右のインデックスに進む
                    SelectedIndex++;
                }
                // This runs after both the page jump and the in-row step.
                SetSelectItem();
                // The sound plays only when the cursor moved.
                CursorMoveSound.Play();

            }
            // カーソル上入力中 かつ カーソル下が押されていない時
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // 1列目にいたら何もしない
                if (SelectedIndex % ThumbnailHandles.Length < ThumbnailHandles.Length / 3)
                {
                    // Positions 0–2 of a page form its top row, and up does not change pages.
                    return;
                }

                // 1列/3上に移動
                SelectedIndex -= ThumbnailHandles.Length / 3;
                // Moving up one row stays on the same page, so no SetPage is needed.
                SetSelectItem();
                // The sound plays only on an actual move.
                CursorMoveSound.Play();
            }

            // カーソル下入力中 かつ カーソル上が押されていない時
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // 3行目にいたら何もしない
                if (ThumbnailHandles.Length * 5 / 9 < SelectedIndex % ThumbnailHandles.Length)
                {
                    // Positions 6–8 are the bottom row (9*5/9 = 5), so down does not leave the
                    // page.
                    return;
                }

                // 項目が一番下であるか    / ！！！本来はmodでいいが背景がない時に描画しづらくなるため修正 ！！／
                if (SelectedIndex / ThumbnailHandles.Length == BackImages.ImageCount / ThumbnailHandles.Length)
                {
                    // 一番下であれば
                    if((SelectedIndex % ThumbnailHandles.Length < ThumbnailHandles.Length / 3 && ThumbnailHandles.Length * 2 / 9 < (BackImages.ImageCount - 1) % ThumbnailHandles.Length) ||
                        (SelectedIndex % ThumbnailHandles.Length < ThumbnailHandles.Length * 2 / 3 && ThumbnailHandles.Length * 5 / 9 < (BackImages.ImageCount - 1) % ThumbnailHandles.Length))
                    {
                        // 3/9(1行分)下に行ける場合進む
                        SelectedIndex += ThumbnailHandles.Length * 1 / 3;
                    }
                    else
                    {
                        // The row below holds no image at or under this column's reach, so the
                        // cursor stays.
                        return;
                    }
                    // 超えているかもしれないので即座に修正する
                    if (BackImages.ImageCount <= SelectedIndex)
                    {
                        // This clamps to the last image; for example, with 14 images (last
                        // position 4), index 11 plus 3 is 14, which clamps to 13.
                        SelectedIndex = BackImages.ImageCount - 1;
                    }
                }
                else
                {
                    // 3/9(1行分)下に進む
                    SelectedIndex += ThumbnailHandles.Length * 1 / 3;
                }
                // Vertical moves stay within the page, so only the highlight moves.
                SetSelectItem();
                // The sound plays only when the cursor moved.
                CursorMoveSound.Play();
            }

            // 前ページ移動キー
            else if (KeyManager.MenuPageLeft.IsKeepPress && !KeyManager.MenuPageRight.IsPress)
            {
                // 前ページが無い場合
                if (SelectedIndex / ThumbnailHandles.Length == 0)
                {
                    // Page 0 has no earlier page.
                    return;
                }

                // 1ページ前に戻る
                SelectedIndex -= ThumbnailHandles.Length;

                // Subtracting 9 keeps the same grid slot on the previous page, which always
                // exists.
                SetPage();
                // This moves the highlight to the same slot and syncs BackImages after the redraw.
                SetSelectItem();
                // The sound plays only when the page changed.
                CursorMoveSound.Play();
            }
            // 次ページ移動キー
            else if (KeyManager.MenuPageRight.IsKeepPress && !KeyManager.MenuPageLeft.IsPress)
            {
                // 次ページが無い場合
                if (SelectedIndex / ThumbnailHandles.Length == (BackImages.ImageCount - 1) / ThumbnailHandles.Length)
                {
                    // Same last-page test as the right-arrow branch.
                    return;
                }

                // 1ページ進める
                SelectedIndex += ThumbnailHandles.Length;

                // 総数を超えていたら最後の項目にする
                if (BackImages.ImageCount <= SelectedIndex)
                {
                    // On a partial last page the same slot may be empty; for example, with 14
                    // images, index 7 plus 9 is 16, which becomes 13.
                    SelectedIndex = BackImages.ImageCount - 1;
                }

                // The page changed, so the thumbnails are redrawn before the highlight moves.
                SetPage();
                // This runs after the clamp so the highlight lands on an existing image.
                SetSelectItem();
                // The sound plays only when the page actually changed.
                CursorMoveSound.Play();
            }
            // キャンセルキー
            else if (KeyManager.Cancel.IsNewPress)
            {
                // 選択モード中であるかどうか
                if (IsSelectMode)
                {
                    // 選択モードであれば通常モードに戻す
                    IsSelectMode = false;
                }
                else
                {
                    // 終了時に使用するシーンを作成
                    ChangeScene();
                    // ON_CLOSINGに移行
                    IsSceneChanging = true;
                }
                // The sound plays both when leaving select mode and when leaving the scene.
                CancelSound.Play();
            }
        }


        /// <summary>
        /// メニュー表示中のキー取得
        /// </summary>
        private void CheckMenuKey()
        {
            // 決定キー
            if (KeyManager.OK.IsNewPress)
            {
                // The sound plays for every item, including the last one, which has no case and
                // just closes the menu.
                SelectItemSound.Play();

                // メニュー項目の選択
                switch (MenuItemMng.SelectedIndex)
                {
                    // 背景イメージに設定
                    case 0:
                        // Choosing this on the set image unsets it (-1); otherwise the current
                        // image becomes the set one. It is saved only in CloseScene.
                        CheckedIndex = (CheckedIndex == SelectedIndex) ? -1 : SelectedIndex;
                        // The menu closes after the switch, like for every other item.
                        break;

                    // プレビュー
                    case 1:
                        // プレビュー表示する
                        IsPreview = true;
                        // From the next frame, CheckKey and DrawWait run in preview mode.
                        break;

                    // 背景イメージ追加
                    case 2:
                        // 画像を開けた場合
                        if (BackImages.OpenImageFile())
                        {
                            // 最後の背景イメージをプレビューする用に割り当ておよび項目番号調整処理を行う
                            SelectedIndex = BackImages.ImageCount - 1;
                            // The selection moves to the last index so that the new image's page
                            // and highlight are shown.
                            SetPage();
                            // This syncs BackImages to the new index so the scene background shows
                            // that image.
                            SetSelectItem();
                        }
                        // If the dialog fails, the selection is unchanged.
                        break;

                    // 削除
                    case 3:
                        // テキストを変更 かつ XXX画面を表示する
                        string text = "この背景イメージを削除しますか？";
                        // The single-item prompt shares the YesNo panel with the other deletions.
                        YesNo.SetMessageText(text);
                        // The prompt starts on No.
                        YesNo.IsYes = false;
                        // メニュー項目から削除しようとしているフラグを有効にする
                        IsDeleteConf = true;
                        // With both flags false, a confirmed Yes takes the single-delete branch
                        // for SelectedIndex.
                        IsAllDelete = false;
                        // Clearing this overrides any flag left from select mode.
                        IsSelectDelete = false;
                        // The item menu still closes after this so the confirmation is drawn
                        // instead.
                        break;
                }

                // メニューをしまう
                IsShowMenu = false;
            }
            // カーソル下入力中 かつ カーソル上が押されていない時
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // 下に移動
                MenuItemMng.MoveSelectDown();
                // The sound plays on every down press while the menu is open.
                CursorMoveSound.Play();
            }
            // カーソル上入力中 かつ カーソル下が押されていない時
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // 上に移動
                MenuItemMng.MoveSelectUp();
                // The sound plays on every up press while the menu is open.
                CursorMoveSound.Play();
            }
            // キャンセルキー
            else if (KeyManager.Cancel.IsNewPress)
            {
                // メニューをしまう
                IsShowMenu = false;
                // This closes the menu without acting on any item.
                CancelSound.Play();
            }
        }

        /// <summary>
        /// オプション表示中のキー取得
        /// </summary>
        private void CheckOptionMenuKey()
        {
            // 決定キー
            if (KeyManager.OK.IsNewPress)
            {
                // The sound plays for every option item, including the last one, which has no
                // case.
                SelectItemSound.Play();

                // メニュー項目の選択
                switch (OptionMenuItemMng.SelectedIndex)
                {
                    // 背景イメージ追加
                    case 0:
                        // 画像を開けた場合
                        if (BackImages.OpenImageFile())
                        {
                            // 最後の背景イメージをプレビューする用に割り当ておよび項目番号調整処理を行う
                            SelectedIndex = BackImages.ImageCount - 1;
                            // The selection moves to the last index so the new image's page is
                            // shown.
                            SetPage();
                            // This syncs BackImages so the new image becomes the displayed
                            // background.
                            SetSelectItem();
                        }
                        // If the dialog fails, the selection is unchanged.
                        break;

                    // 選択削除
                    case 1:
                        // 選択リストを解除する
                        BackImages.Images.ForEach(data => 
                        {
                            // Marks from any earlier select mode are cleared so each select
                            // session starts empty.
                            data.IsSelected = false;
                        });
                        // キー操作を変更かつ 選択削除であることを記録
                        IsSelectMode = true;
                        // Clearing this keeps the delete-all branch from taking precedence.
                        IsAllDelete = false;
                        // This is set again when Option confirms in select mode.
                        IsSelectDelete = true;
                        // The option menu then closes and select mode takes over input.
                        break;

                    // すべて削除
                    case 2:
                        // テキストを変更 かつ XXX画面を表示する
                        string text = "すべての背景イメージを削除しますか？";
                        // The message for deleting every image.
                        YesNo.SetMessageText(text);
                        // The prompt starts on No.
                        YesNo.IsYes = false;
                        // メニュー項目から削除しようとしているフラグを有効にする
                        IsDeleteConf = true;
                        // This sends a confirmed Yes to DeleteAllImageFiles.
                        IsAllDelete = true;
                        // Clearing this avoids a selected-delete taking the branch.
                        IsSelectDelete = false;
                        // The option menu closes so the confirmation is drawn.
                        break;
                }

                // オプションメニューをしまう
                IsShowOptionMenu = false;
            }
            // カーソル下入力中 かつ カーソル上が押されていない時
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // 下に移動
                OptionMenuItemMng.MoveSelectDown();
                // The sound plays on each down press in the option menu.
                CursorMoveSound.Play();
            }
            // カーソル上入力中 かつ カーソル下が押されていない時
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // 上に移動
                OptionMenuItemMng.MoveSelectUp();
                // The sound plays on each up press in the option menu.
                CursorMoveSound.Play();
            }
            // キャンセルキー または オプションキー
            else if (KeyManager.Cancel.IsNewPress || KeyManager.Option.IsNewPress)
            {
                // オプションメニューをしまう
                IsShowOptionMenu = false;
                // Option closes the menu as well as Cancel, since Option is also the key that
                // opens it.
                CancelSound.Play();
            }
        }


        /// <summary>
        /// シーンを終了する
        /// </summary>
        public override void CloseScene()
        {
            // The guard keeps the save and the handle release from running twice.
            if (!IsClosed)
            {
                // 2回以上処理しない
                IsClosed = true;

                // 一時設定を保存する
                Settings Settings = Settings.Default;
                // The final grid selection is pushed back before saving.
                BackImages.SelectedIndex = SelectedIndex;
                BackImages.SelectedImage = BackImages.SelectedImage;
                // The set image is saved by file name, or as an empty string when none is set.
                Settings.SelectedBackgroundImage = CheckedIndex != -1 ? BackImages.Images[CheckedIndex].FileName : "";
                // This writes the settings so that the choice persists.
                Settings.Save();

                // 縮小画像の透過画面を解放
                Array.ForEach(ThumbnailHandles, (int handle) =>
                {
                    // This frees each of the nine screens created by DX.MakeScreen in the
                    // constructor.
                    DX.DeleteGraph(handle);
                });

                // 使用する予定のシーンを変える
                NextScene = new DisplayMenuScene();
            }
        }
    }
}
