/*
 * Implements an options screen for editing block appearance: a template row, eight color rows and
 * a back row on the left, with a filter selector and A/R/G/B sliders on the right. The constructor
 * lays out every widget once and ends with SetTemplate, which loads the current template and
 * primes the sliders from the first color row. Update sends input to CheckKey while browsing rows,
 * or to CheckSettingKey while one row is being edited (IsSelected), then redraws through DrawWait.
 * Edits go through ChangeSetting or SetDefault into the selected MenuBlocks entry. ApplySetting
 * then copies all eight rows into the application settings and into Templates[0], and the settings
 * are saved only when the screen is left.
 */
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
    /// <summary>
    /// Scene derived from FadeScene. While a fade runs, Update defers entirely to the base class,
    /// so the input handling and drawing below happen only between fades.
    /// </summary>
    internal class BlockDesignMenuScene : FadeScene
    {
        /// <summary>
        /// Number of preview blocks in each preview row. Each preview gets a larger HP decrease
        /// than the one to its left, so the row shows successive damage stages.
        /// </summary>
        private const int CrackCount = 10;

        /// <summary>
        /// Arrow set for the template row. The gray copies are always drawn, and the colored ones
        /// are drawn on top only when the template index can still move in that direction.
        /// </summary>
        private DxImage TemplateLeftArrow = DxResources.LeftArrow.Clone();
        private DxImage TemplateGrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private DxImage TemplateRightArrow = DxResources.RightArrow.Clone();
        private DxImage TemplateGrayRightArrow = DxResources.GrayRightArrow.Clone();
        /// <summary>
        /// Labels of the editable rows. Their order matches MenuBlocks, whose entries get
        /// successive BlockColor values in the constructor, and ApplySetting relies on that order
        /// through indices 0 to 7.
        /// </summary>
        private string[] MenuItemTexts { get; set; } = new string[] 
        { 
            "カラー1", "カラー2", "カラー3", "カラー4", "カラー5", "カラー6", "カラー7", "メタル" 
        };
        /// <summary>
        /// Rows in the cursor cycle besides the back row: the template row plus one per label, so 9
        /// for eight labels. The back row is index MenuItemCount, which gives cursor indices 0 to
        /// 9.
        /// </summary>
        private int MenuItemCount => MenuItemTexts.Length + 1;
        private DxString TemplateText = new("テンプレート", DxStringSize.Default);
        /// <summary>
        /// Shows the selected template's display name; SetTemplate assigns its text.
        /// </summary>
        private DxString SelectedTemplateText = new(DxStringSize.Default);

        private DxImage BackImage = DxResources.GrayBackImage.Clone();
        private DxImage MenuTitleImage = DxResources.GrayMenuImage.Clone();
        private DxString MenuTitleText = new("ブロックデザイン設定", DxStringSize.Default);
        /// <summary>
        /// One label per color row, built in the constructor. SelectRect and SelectIconImage take
        /// their positions from these labels' drawing areas.
        /// </summary>
        private readonly DxString[] MenuItems;
        private DxRectangle SelectRect = new();
        /// <summary>
        /// Per-row blocks whose BlockRectColor and FilterName hold the values being edited. Cursor
        /// row i maps to MenuBlocks[i - 1].
        /// </summary>
        private readonly BlockData[] MenuBlocks;
        private DxImage CancelMenuItem = DxResources.MenuItemImage.Clone();
        private DxString CancelText = new("戻る", DxStringSize.Default);
        private DxImage SelectMenuItem = DxResources.SelectMenuItemImage.Clone();
        private DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
        private DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();
        /// <summary>
        /// Angle in degrees passed to the selection icon each frame. It advances by 6 and wraps at
        /// 360, so a full turn takes 60 frames.
        /// </summary>
        private int RotateNum = 0;

        /// <summary>
        /// Separate sounds for cursor moves, confirmations, value changes and leaving edit mode.
        /// </summary>
        private DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
        private DxSound CancelSound = DxResources.PauseSound.Clone();

        /// <summary>
        /// Cursor row while browsing: 0 is the template row, 1 to 8 are the color rows, and 9 is
        /// the back row.
        /// </summary>
        private int SelectedIndex = 0;
        /// <summary>
        /// True while a color row is being edited. It switches Update to CheckSettingKey and the
        /// key help to KeyInfoPanel.
        /// </summary>
        private bool IsSelected = false;

        /// <summary>
        /// Arrow set for the filter selector. The colored arrows are drawn only while editing
        /// setting 0.
        /// </summary>
        private DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private DxImage RightArrow = DxResources.RightArrow.Clone();
        private DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();

        /// <summary>
        /// Filter names taken from BlockData.Filters. When the list is empty, filter changes are
        /// ignored and the filter label is left blank.
        /// </summary>
        private readonly string[] FilterTexts;
        private DxString FilterText = new("ブロックデザイン", DxStringSize.Default);
        private DxString SelectedFilterText = new(DxStringSize.Default);
        /// <summary>
        /// Position of the current row's filter within FilterTexts, recomputed whenever a color row
        /// is selected.
        /// </summary>
        private int FilterSelectedIndex = 0;

        private DxString AlphaText = new("A", DxStringSize.Default);
        private DxString RedText = new("R", DxStringSize.Default);
        private DxString GreenText = new("G", DxStringSize.Default);
        private DxString BlueText = new("B", DxStringSize.Default);
        /// <summary>
        /// Each slider has a colored track rectangle plus a half-transparent black rectangle drawn
        /// over it from the knob to the right end. The uncovered part left of the knob therefore
        /// shows the value.
        /// </summary>
        private DxRectangle AlphaTrackRect = new();
        private DxRectangle AlphaTrackBackRect = new();
        private DxRectangle RedTrackRect = new();
        private DxRectangle RedTrackBackRect = new();
        private DxRectangle GreenTrackRect = new();
        private DxRectangle GreenTrackBackRect = new();
        private DxRectangle BlueTrackRect = new();
        private DxRectangle BlueTrackBackRect = new();
        /// <summary>
        /// Highlighted knob, drawn over the knob of the slider being edited.
        /// </summary>
        private DxImage BrightTrackBar = DxResources.BrightTrackBar.Clone();
        private DxImage AlphaTrackBar = DxResources.TrackBar.Clone();
        private DxImage RedTrackBar = DxResources.TrackBar.Clone();
        private DxImage GreenTrackBar = DxResources.TrackBar.Clone();
        private DxImage BlueTrackBar = DxResources.TrackBar.Clone();
        /// <summary>
        /// Label for editing row 5; pressing OK on that row restores the row's default color.
        /// </summary>
        private DxString DefaultRestore = new("カラーをデフォルトに戻す", DxStringSize.Default);
        private DxRectangle DefaultRestoreRect = new();

        /// <summary>
        /// Editing row on the right side: 0 filter, 1 A, 2 R, 3 G, 4 B, 5 restore default. It is
        /// not reset when edit mode is left, so re-entering resumes on the same row.
        /// </summary>
        private int SettingSelectedIndex = 0;
        /// <summary>
        /// Two rows of ten previews, normal and jamming. Both are recolored to the edited row's
        /// BlockColor after each selection or change.
        /// </summary>
        private readonly BlockData[] PreviewBlocks;
        private readonly BlockData[] PreviewJammingBlocks;

        /// <summary>
        /// Key help shown while browsing rows.
        /// </summary>
        private readonly KeyInfoMessagePanel BaseKeyInfoPanel = new($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更  {KeyManager.Cancel} 戻る");
        /// <summary>
        /// Key help shown while editing. It adds the page keys, which change slider values by 10.
        /// </summary>
        private readonly KeyInfoMessagePanel KeyInfoPanel = new($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更\n" + $"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} 10単位変更  {KeyManager.Cancel} 戻る");

        /// <summary>
        /// Lays out all widgets from fixed coordinates and the window size, builds the menu and
        /// preview blocks, then calls SetTemplate. That call leaves the cursor on the template row,
        /// with the sliders showing the first color row.
        /// </summary>
        public BlockDesignMenuScene()
        {
            MenuTitleText.DrawingArea = new(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);

            FilterTexts = BlockData.Filters;

            // The template block uses the left half of the window; the filter block further down
            // uses the right half.
            var halfWidth = Program.WindowSize.Width / 2;
            var templateDrawingArea = new Rectangle(0, 0, halfWidth, Program.WindowSize.Height);

            TemplateText.DrawingArea = templateDrawingArea;
            TemplateText.SetCenter(65);
            TemplateText.StringColor = DxColor.Black;

            // The name strip sits 20 pixels below the heading and is 50 pixels tall. Both template
            // arrows are placed inside it, 50 pixels in from its left and right edges.
            templateDrawingArea.Y = TemplateText.Y + 20;
            templateDrawingArea.Height = 50;
            SelectedTemplateText.DrawingArea = templateDrawingArea;
            SelectedTemplateText.StringColor = DxColor.Black;

            TemplateGrayLeftArrow.DrawingArea = templateDrawingArea;
            TemplateGrayLeftArrow.SetMiddle(templateDrawingArea.X + 50);
            // The colored arrow copies the gray arrow's position so it exactly overlays it when
            // drawn.
            TemplateLeftArrow.Location = TemplateGrayLeftArrow.Location;

            TemplateGrayRightArrow.DrawingArea = templateDrawingArea;
            TemplateGrayRightArrow.SetMiddle(templateDrawingArea.Right - TemplateGrayRightArrow.Width - 50);
            TemplateRightArrow.Location = TemplateGrayRightArrow.Location;

            MenuItems = new DxString[MenuItemTexts.Length];
            MenuBlocks = new BlockData[MenuItemTexts.Length];
            // Rows start 90 pixels below the title image and are 35 pixels tall and 220 wide. For
            // example, the third row (index 2) begins 70 pixels below the first.
            var drawingPointY = MenuTitleImage.Height + 90;
            var drawingHeight = 35;
            var boxWidth = 220;
            var blockColor = BlockColor.None;//ブロックの色の初期値はNoneで+=1で次の色に設定される

            //メニューの項目を生成
            for (int i = 0; i < MenuItemTexts.Length; i++)
            {
                var item = new DxString(MenuItemTexts[i], DxStringSize.Default) {
                    DrawingArea = new(0, drawingPointY + drawingHeight * i, boxWidth, drawingHeight),
                    StringColor = DxColor.Black };
                item.SetMiddleCenter();
                MenuItems[i] = item;

                // Incremented before use, so the first row gets the value right after None and
                // each later row gets the next one.
                blockColor++;
                // The block sits at x 180, vertically centered in its row: the row top plus half
                // the difference between row height and block height.
                var block = new BlockData { BlockColor = blockColor, Location = new Point(180, item.DrawingArea.Y + (item.DrawingArea.Height - BlockData.BlockSize.Height) / 2) };
                MenuBlocks[i] = block;
            }

            // The cursor highlight is drawn with DrawAlpha at 204 out of 255 before the labels, so
            // the labels stay on top.
            SelectRect.Alpha = 204;
            SelectRect.RectangleColor = DxColor.SelectedColor;
            SelectRect.Width = boxWidth;
            SelectRect.Height = drawingHeight;

            //確認用のプレビューブロック
            var maxhp = BlockData.BlockMaxHP;
            BlockData.BlockMaxHP = maxhp;
            PreviewBlocks = new BlockData[CrackCount];
            PreviewJammingBlocks = new BlockData[CrackCount];
            var baseLocation = new Point(380, 70);
            var jammingBlockLocation = baseLocation;
            jammingBlockLocation.Y += BlockData.BlockSize.Height;
            // HP per damage step, using integer division. With a maximum of 100 it would be 10,
            // and block i would lose 10*i+1: 1 for the first block and 91 for the tenth.
            var drawHp = maxhp / CrackCount;
            for (int i = 0; i < PreviewBlocks.Length; i++)
            {
                var block = new BlockData
                {
                    BlockColor = BlockColor.Color1,
                    Location = new Point(baseLocation.X + BlockData.BlockSize.Width * (i % CrackCount), baseLocation.Y),
                };
                var jammingBlock = new BlockData
                {
                    BlockColor = BlockColor.Color1,
                    Location = new((int)block.Location.X, jammingBlockLocation.Y),
                    IsJamming = true,
                };

                // The +1 makes even the first preview lose some HP.
                var decreaseHp = drawHp * (i % CrackCount) + 1;
                block.DecreaseHP(decreaseHp);
                jammingBlock.DecreaseHP(decreaseHp);

                PreviewBlocks[i] = block;
                PreviewJammingBlocks[i] = jammingBlock;
            }

            //設定の項目群を生成
            halfWidth = Program.WindowSize.Width / 2;
            // The filter and slider area covers the right half of the window.
            var filterDrawingArea = new Rectangle(halfWidth, 0, halfWidth, Program.WindowSize.Height);

            FilterText.DrawingArea = filterDrawingArea;
            FilterText.SetCenter(125);
            FilterText.StringColor = DxColor.Black;

            // As on the template side, the filter name strip is 50 pixels tall and 20 pixels below
            // its heading, with arrows 50 pixels in from each side.
            filterDrawingArea.Y = FilterText.Y + 20;
            filterDrawingArea.Height = 50;
            SelectedFilterText.DrawingArea = filterDrawingArea;
            SelectedFilterText.StringColor = DxColor.Black;

            GrayLeftArrow.DrawingArea = filterDrawingArea;
            GrayLeftArrow.SetMiddle(filterDrawingArea.X + 50);
            LeftArrow.Location = GrayLeftArrow.Location;

            GrayRightArrow.DrawingArea = filterDrawingArea;
            GrayRightArrow.SetMiddle(filterDrawingArea.Right - GrayRightArrow.Width - 50);
            RightArrow.Location = GrayRightArrow.Location;

            //バックの作成
            //トラックバーのX軸使える分だけを計算（横幅を決めるため255足しておく）
            var trackUsableWidth = RedTrackBar.Width + 255;
            //トラックバーの周りを囲む四角の物
            int barAlpha = 127;
            // A value of 0 puts the knob at the track's left edge and 255 puts it flush with the
            // right edge, because the knob's X is the track X plus the value. Sliders are 50
            // pixels apart, starting at y 200.
            AlphaTrackRect.Location = new(350, 200);
            AlphaTrackRect.Size = new Size(trackUsableWidth, RedTrackBar.Height);
            AlphaTrackRect.RectangleColor = DxColor.White;
            RedTrackRect.Location = new(350, 250);
            RedTrackRect.Size = new Size(trackUsableWidth, RedTrackBar.Height);
            RedTrackRect.RectangleColor = DxColor.Red;
            GreenTrackRect.Location = new(350, 300);
            GreenTrackRect.Size = new Size(trackUsableWidth, GreenTrackBar.Height);
            GreenTrackRect.RectangleColor = DxColor.Green;
            BlueTrackRect.Location = new(350, 350);
            BlueTrackRect.Size = new Size(trackUsableWidth, BlueTrackBar.Height);
            BlueTrackRect.RectangleColor = DxColor.Blue;
            // These overlay positions are replaced the first time SetAlpha, SetRed, SetGreen or
            // SetBlue runs, which moves each overlay onto its knob.
            AlphaTrackBackRect.Location = new(350, 220);
            AlphaTrackBackRect.Size = new Size(trackUsableWidth, AlphaTrackBar.Height);
            AlphaTrackBackRect.RectangleColor = DxColor.Black;
            AlphaTrackBackRect.Alpha = barAlpha;
            RedTrackBackRect.Location = new(350, 270);
            RedTrackBackRect.Size = new Size(trackUsableWidth, RedTrackBar.Height);
            RedTrackBackRect.RectangleColor = DxColor.Black;
            RedTrackBackRect.Alpha = barAlpha;
            GreenTrackBackRect.Location = new(350, 320);
            GreenTrackBackRect.Size = new Size(trackUsableWidth, GreenTrackBar.Height);
            GreenTrackBackRect.RectangleColor = DxColor.Black;
            GreenTrackBackRect.Alpha = barAlpha;
            BlueTrackBackRect.Location = new(350, 370);
            BlueTrackBackRect.Size = new Size(trackUsableWidth, BlueTrackBar.Height);
            BlueTrackBackRect.RectangleColor = DxColor.Black;
            BlueTrackBackRect.Alpha = barAlpha;

            // Zero-width area spanning the track's height, used to place the label beside its
            // slider. SetAlpha and its siblings later replace the text with a readout such as
            // A:255.
            AlphaText.DrawingArea = new(0, AlphaTrackRect.Y, 0, AlphaTrackRect.Height);
            AlphaText.SetMiddle(260);
            AlphaText.StringColor = DxColor.Black;

            RedText.DrawingArea = new(0, RedTrackRect.Y, 0, RedTrackRect.Height);
            RedText.SetMiddle(260);
            RedText.StringColor = DxColor.Red;

            GreenText.DrawingArea = new(0, GreenTrackRect.Y, 0, GreenTrackRect.Height);
            GreenText.SetMiddle(260);
            GreenText.StringColor = DxColor.Green;

            BlueText.DrawingArea = new(0, BlueTrackRect.Y, 0, BlueTrackRect.Height);
            BlueText.SetMiddle(260);
            BlueText.StringColor = DxColor.Blue;

            // Restore label on the right half. Its highlight gets a 5-pixel margin on each side
            // and is drawn only while editing row 5 is current.
            DefaultRestore.DrawingArea = new(halfWidth + 10, 420, halfWidth, DefaultRestore.Height);
            DefaultRestore.SetCenter(420);
            DefaultRestore.StringColor = DxColor.Black;
            DefaultRestoreRect.RectangleColor = DxColor.SelectedColor;
            DefaultRestoreRect.Location = new(DefaultRestore.X - 5, DefaultRestore.Y - 5);
            DefaultRestoreRect.Size = new(DefaultRestore.Width + 10, DefaultRestore.Height + 10);
            DefaultRestoreRect.Alpha = 204;

            //キャンセル項目
            CancelMenuItem.Location = new(0, Program.WindowSize.Height - CancelMenuItem.Height);
            // The back item sits at the bottom left; the selected and pressed images share its
            // location.
            CancelText.DrawingArea = new(CancelMenuItem.Location, CancelMenuItem.Size);
            CancelText.SetMiddleCenter();

            SelectMenuItem.Location = CancelMenuItem.Location;
            CancelText.DrawingArea = new(CancelMenuItem.Location, SelectMenuItem.Size);
            CancelText.SetMiddleCenter();

            PressMenuItemImage.Location = SelectMenuItem.Location;

            // Loads the current template and leaves SelectedIndex at 0.
            SetTemplate();
        }

        /// <summary>
        /// Moves the selection icon to the current row. For a color row, it also loads that row's
        /// filter and color into the right-hand widgets and the previews. It is called after every
        /// cursor move in either mode, but in edit mode it only repositions the icon.
        /// </summary>
        private void SetSelectedItem()
        {
            if (IsSelected)
            {
                switch (SettingSelectedIndex)
                {
                    case 0:
                        // The numbers passed to SetMiddle place the icon beside each editing row.
                        SelectIconImage.DrawingArea = SelectedFilterText.DrawingArea;
                        SelectIconImage.SetMiddle(310);
                        break;
                    case 1:
                        SelectIconImage.DrawingArea = AlphaText.DrawingArea;
                        SelectIconImage.SetMiddle(220);
                        break;
                    case 2:
                        SelectIconImage.DrawingArea = RedText.DrawingArea;
                        SelectIconImage.SetMiddle(220);
                        break;
                    case 3:
                        SelectIconImage.DrawingArea = GreenText.DrawingArea;
                        SelectIconImage.SetMiddle(220);
                        break;
                    case 4:
                        SelectIconImage.DrawingArea = BlueText.DrawingArea;
                        SelectIconImage.SetMiddle(220);
                        break;
                    case 5:
                        SelectIconImage.DrawingArea = DefaultRestore.DrawingArea;
                        SelectIconImage.SetMiddle(330);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (SelectedIndex == 0)
                {
                    // Template row: only the icon and the name text are repositioned, and the
                    // right-hand widgets keep whatever row was loaded last.
                    SelectIconImage.DrawingArea = SelectedTemplateText.DrawingArea;
                    SelectIconImage.SetMiddle(15);
                    SelectedTemplateText.SetMiddleCenter();
                }
                else if (SelectedIndex < MenuItemTexts.Length + 1) {
                    // Cursor rows are 1-based over MenuBlocks.
                    var targetBlock = MenuBlocks[SelectedIndex - 1];
                    var filterName = targetBlock.FilterName;
                    // An unknown filter name gives -1. The label then falls back to the first
                    // filter, or to an empty label if there are none, without changing the block's
                    // stored name.
                    FilterSelectedIndex = Array.IndexOf(FilterTexts, filterName);
                    if (FilterSelectedIndex == -1)
                    {
                        if (FilterTexts.Length != 0)
                        {
                            FilterSelectedIndex = 0;
                            filterName = FilterTexts[0];
                        }
                        else
                        {
                            filterName = "";
                        }
                    }
                    // The label shows the resolved name, which may differ from the block's own
                    // name after a fallback.
                    SelectedFilterText.DrawingString = filterName;
                    SelectedFilterText.SetMiddleCenter();

                    //設定値を各BlockDataのブロックの色に更新
                    SetAlpha();
                    SetRed();
                    SetGreen();
                    SetBlue();
                    foreach (var block in PreviewBlocks)
                    {
                        // Previews take the row's BlockColor value, so they render with the same
                        // color slot as the selected row.
                        block.BlockColor = targetBlock.BlockColor;
                    }
                    foreach (var block in PreviewJammingBlocks)
                    {
                        block.BlockColor = targetBlock.BlockColor;
                    }
                    // The highlight and icon follow the selected row's label.
                    SelectRect.Location = MenuItems[SelectedIndex - 1].DrawingArea.Location;
                    SelectIconImage.DrawingArea = MenuItems[SelectedIndex - 1].DrawingArea;
                    SelectIconImage.SetMiddle(15);
                }
                else
                {
                    // Back row: the icon moves onto the back item.
                    SelectIconImage.DrawingArea = new(CancelMenuItem.Location, CancelMenuItem.Size);
                    SelectIconImage.SetMiddle(15);
                }
            }
        }

        /// <summary>
        /// アルファ値の設定、色へデータを反映
        /// </summary>
        private void SetAlpha()
        {
            // Reads A from the current row, so SelectedIndex must be 1 to 8. The overlay starts at
            // the knob, and its width (knob width + 255 - A) ends it at the track's right edge.
            // For example, A of 100 gives an overlay starting at X+100 with width knob+155.
            int alpha = MenuBlocks[SelectedIndex - 1].BlockRectColor.A;
            AlphaText.DrawingString = string.Format("A:{0}", alpha);
            AlphaTrackBar.Location = new(AlphaTrackRect.X + alpha, AlphaTrackRect.Y);
            //色の値が大きくなるほどx幅が短くなるように設定”見た目のの操作”
            AlphaTrackBackRect.Location = AlphaTrackBar.Location;
            AlphaTrackBackRect.Width = AlphaTrackBar.Width + 255 - alpha;
        }
        /// <summary>
        /// 赤の設定、色へデータを反映
        /// </summary>
        private void SetRed()
        {
            // Same layout rule as SetAlpha, applied to R.
            var red = MenuBlocks[SelectedIndex - 1].BlockRectColor.R;
            RedText.DrawingString = string.Format("R:{0}", red);
            RedTrackBar.Location = new(RedTrackRect.X + red, RedTrackRect.Y);
            RedTrackBackRect.Location = RedTrackBar.Location;
            RedTrackBackRect.Width = RedTrackBar.Width + 255 - red;
        }
        /// <summary>
        /// 緑の設定、色へデータを反映
        /// </summary>
        private void SetGreen()
        {
            // Same layout rule as SetAlpha, applied to G.
            var green = MenuBlocks[SelectedIndex - 1].BlockRectColor.G;
            GreenText.DrawingString = string.Format("G:{0}", green);
            GreenTrackBar.Location = new(GreenTrackRect.X + green, GreenTrackRect.Y);
            GreenTrackBackRect.Location = GreenTrackBar.Location;
            GreenTrackBackRect.Width = GreenTrackBar.Width + 255 - green;
        }
        /// <summary>
        /// 青の設定、色へデータを反映
        /// </summary>
        private void SetBlue()
        {
            // Same layout rule as SetAlpha, applied to B.
            var blue = MenuBlocks[SelectedIndex - 1].BlockRectColor.B;
            BlueText.DrawingString = string.Format("B:{0}", blue);
            BlueTrackBar.Location = new(BlueTrackRect.X + blue, BlueTrackRect.Y);
            BlueTrackBackRect.Location = BlueTrackBar.Location;
            BlueTrackBackRect.Width = BlueTrackBar.Width + 255 - blue;
        }

        public override void Update()
        {
            // While fading, only the base update runs, so keys are ignored and DrawWait is not
            // called from here.
            if (IsFadeNow)
            {
                base.Update();
                return;
            }
            // Edit mode takes all input until Cancel returns to browsing.
            if (IsSelected)
            {
                CheckSettingKey();
            }
            else
            {
                CheckKey();
            }
            DrawWait();
        }

        /// <summary>
        /// Draws the whole screen back to front: background, title, help panel, previews, left and
        /// right widgets, then state-dependent cursors, rows and the back item. Finally it advances
        /// the icon rotation.
        /// </summary>
        protected override void DrawWait()
        {
            //背景の描画
            BackImage.Draw();

            //メニュータイトルの描画
            MenuTitleImage.Draw();
            MenuTitleText.Draw();

            //操作方法のメッセージを表示
            if(IsSelected)
            {
                KeyInfoPanel.Draw();
            }
            else
            {
                BaseKeyInfoPanel.Draw();
            }

            //プレビューブロックの描画
            foreach(var block in PreviewBlocks)
            {
                block.Draw();
            }
            foreach (var block in PreviewJammingBlocks)
            {
                block.Draw();
            }
            //テンプレートの描画
            TemplateText.Draw();
            TemplateGrayLeftArrow.Draw();
            TemplateGrayRightArrow.Draw();
            SelectedTemplateText.Draw();
            //設定項目を描画
            FilterText.Draw();
            GrayLeftArrow.Draw();
            GrayRightArrow.Draw();
            SelectedFilterText.Draw();
            AlphaText.Draw();
            RedText.Draw();
            GreenText.Draw();
            BlueText.Draw();
            AlphaTrackRect.Draw();
            RedTrackRect.Draw();
            GreenTrackRect.Draw();
            BlueTrackRect.Draw();
            // Overlays are drawn after the tracks so they darken the part right of each knob, and
            // knobs are drawn after the overlays so they stay visible.
            AlphaTrackBackRect.DrawAlpha();
            RedTrackBackRect.DrawAlpha();
            GreenTrackBackRect.DrawAlpha();
            BlueTrackBackRect.DrawAlpha();
            AlphaTrackBar.Draw();
            RedTrackBar.Draw();
            GreenTrackBar.Draw();
            BlueTrackBar.Draw();
            //カーソル位置の描画処理
            if (IsSelected)
            {
                // Only the current editing row gets emphasis: arrows for the filter, the bright
                // knob for a slider, or the restore highlight.
                switch (SettingSelectedIndex)
                {
                    case 0:
                        // Arrows appear only toward directions ChangeSetting would accept, so at
                        // either end only the gray arrow remains.
                        if (FilterTexts.Length != 0)
                        {
                            if (0 < FilterSelectedIndex)
                            {
                                LeftArrow.Draw();
                            }
                            if (FilterSelectedIndex < FilterTexts.Length - 1)
                            {
                                RightArrow.Draw();
                            }
                        }
                        break;
                    case 1:
                        BrightTrackBar.Location = AlphaTrackBar.Location;
                        BrightTrackBar.Draw();
                        break;
                    case 2:
                        BrightTrackBar.Location = RedTrackBar.Location;
                        BrightTrackBar.Draw();
                        break;
                    case 3:
                        BrightTrackBar.Location = GreenTrackBar.Location;
                        BrightTrackBar.Draw();
                        break;
                    case 4:
                        BrightTrackBar.Location = BlueTrackBar.Location;
                        BrightTrackBar.Draw();
                        break;
                    case 5:
                        DefaultRestoreRect.DrawAlpha();
                        break;
                    default:
                        break;
                }
            }
            DefaultRestore.Draw();
            // Per-row cursor drawing. The back item's text turns black only when the back row is
            // current.
            if (SelectedIndex == 0)
            {
                //テンプレート
                if (0 < BlockDesignTemplate.TemplateSelectedIndex)
                {
                    TemplateLeftArrow.Draw();
                }
                if (BlockDesignTemplate.TemplateSelectedIndex < BlockDesignTemplate.Templates.Length - 1)
                {
                    TemplateRightArrow.Draw();
                }

                //戻るメニューの描画
                CancelText.StringColor = DxColor.White;
                CancelMenuItem.Draw();
            }
            else if (SelectedIndex < MenuItemTexts.Length + 1)
            {
                //選択カーソルの描画
                SelectRect.DrawAlpha();
                //戻るメニューの描画
                CancelText.StringColor = DxColor.White;
                CancelMenuItem.Draw();
            }
            else
            {
                CancelText.StringColor = DxColor.Black;
                // After confirming, the pressed image replaces the selected image until the scene
                // changes.
                if (IsSceneChanging)
                {
                    PressMenuItemImage.Draw();
                }
                else
                {
                    SelectMenuItem.Draw();
                }
            }

            //メニュー項目群
            Array.ForEach(MenuItems, item => item.Draw());
            //色確認のブロックを描画
            Array.ForEach(MenuBlocks, block => block.Draw());

            CancelText.Draw();

            // The icon stops rotating once the scene is changing.
            if (!IsSceneChanging)
            {
                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }
        }

        /// <summary>
        /// Browsing-mode input. The branches are exclusive, so at most one action happens per
        /// frame, and each direction acts only while its opposite key is released.
        /// </summary>
        protected override void CheckKey()
        {
            if (KeyManager.OK.IsNewPress)
            {
                // Back row: save the settings and leave.
                if (SelectedIndex == MenuItemTexts.Length + 1)
                {
                    SelectItemSound.Play();
                    // Saving here persists everything ApplySetting and SetTemplate wrote during
                    // this visit.
                    Properties.Settings.Default.Save();
                    IsSceneChanging = true;
                    ChangeScene();
                }
                else if (BlockDesignTemplate.TemplateSelectedIndex == 0)
                {
                    //テンプレートが不特定数の時だけ、設定操作を実装する
                    if (SelectedIndex == 0)
                    {
                        return;
                    }
                    // Rows 0 and 9 are handled above, so SelectedIndex is 1 to 8 here and this
                    // enters edit mode. SetSelectedItem then places the icon on the current
                    // SettingSelectedIndex row.
                    IsSelected = 0 < SelectedIndex;
                    SetSelectedItem();
                    SelectItemSound.Play();
                }
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                SelectedIndex++;
                // Wraps over MenuItemCount + 1 = 10 rows, so 9 goes back to 0.
                SelectedIndex %= MenuItemCount + 1;
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // Adding 9 and then taking mod 10 steps back by one without going negative: 0
                // becomes 9 and 5 becomes 4.
                SelectedIndex = (MenuItemCount + SelectedIndex) % (MenuItemCount + 1);
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress)
            {
                // Left and right affect only the template row, and they stop at the ends of the
                // template list instead of wrapping.
                if (SelectedIndex == 0 && 0 < BlockDesignTemplate.TemplateSelectedIndex)
                {
                    BlockDesignTemplate.TemplateSelectedIndex--;
                    SetTemplate();
                    // SetTemplate has already refreshed the rows and cursor before the sound
                    // plays.
                    SubSelectSound.Play();
                }
            }
            else if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress)
            {
                if (SelectedIndex == 0 && BlockDesignTemplate.TemplateSelectedIndex < BlockDesignTemplate.Templates.Length - 1)
                {
                    BlockDesignTemplate.TemplateSelectedIndex++;
                    SetTemplate();
                    SubSelectSound.Play();
                }
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                Properties.Settings.Default.Save();
                // Cancel moves the cursor to the back row so its pressed image is drawn during the
                // transition.
                SelectedIndex = MenuItemTexts.Length + 1;
                IsSceneChanging = true;
                SetSelectedItem();
                ChangeScene();
                SelectItemSound.Play();
            }
        }

        /// <summary>
        /// Edit-mode input over the six editing rows. Value changes go through ChangeSetting in
        /// steps of 1 or 10.
        /// </summary>
        private void CheckSettingKey()
        {
            // OK acts only on the restore row and does nothing on the other rows.
            if (KeyManager.OK.IsNewPress && SettingSelectedIndex == 5)
            {
                SetDefault();
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                SettingSelectedIndex++;
                // Six editing rows, wrapping from 5 back to 0.
                SettingSelectedIndex %= 6;
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // Steps back one row, wrapping from 0 to 5.
                SettingSelectedIndex = (6 + SettingSelectedIndex - 1) % 6;
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress)
            {
                ChangeSetting(-1);
            }
            else if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress)
            {
                ChangeSetting(1);
            }
            else if (KeyManager.MenuPageLeft.IsKeepPressFast && !KeyManager.MenuPageRight.IsPress)
            {
                ChangeSetting(-10);
            }
            else if (KeyManager.MenuPageRight.IsKeepPressFast && !KeyManager.MenuPageLeft.IsPress)
            {
                ChangeSetting(10);
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                // Leaves edit mode. Every change made while editing was already written to the
                // settings through ApplySetting.
                CancelSound.Play();
                IsSelected = false;
                SetSelectedItem();
            }
        }

        /// <summary>
        /// Makes the template at BlockDesignTemplate.TemplateSelectedIndex current: stores its name
        /// in the settings, shows its display name, and grays the color rows unless it is the first
        /// template.
        /// </summary>
        private void SetTemplate()
        {
            var settings = Properties.Settings.Default;

            var textColor = BlockDesignTemplate.TemplateSelectedIndex == 0 ? DxColor.Black : DxColor.Gray;

            var targetTemplate = BlockDesignTemplate.SelectedTemplate;
            // The template name is written to the settings on every change, including the call
            // from the constructor.
            settings.BlockDesign = targetTemplate.TemplateName;
            SelectedTemplateText.DrawingString = targetTemplate.DisplayName;

            //以下は色設定項目の設定画面への反映処理
            Array.ForEach(MenuItems, item => item.StringColor = textColor);
            Array.ForEach(MenuBlocks, block => block.BlockColor = block.BlockColor);
            //選択項目をリセットして反映
            SelectedIndex = 1;
            SetSelectedItem();
            SelectedIndex = 0;
            SetSelectedItem();
        }

        /// <summary>
        /// 項目の設定を右左で反映する
        /// </summary>
        /// <param name="value">増減量、1で+1´-1で-1</param>
        private void ChangeSetting(int value)
        {
            var block = MenuBlocks[SelectedIndex - 1];
            switch (SettingSelectedIndex)
            {
                case 0://ブロックデザイン
                    // Filters move only in steps of 1, so the page keys have no effect here.
                    // Filter selection also stops at both ends rather than wrapping.
                    if (FilterTexts.Length == 0 || value != 1 && value != -1)
                    {
                        return;
                    }
                    else if (0 < value)
                    {
                        if (FilterSelectedIndex == FilterTexts.Length - 1)
                        {
                            return;
                        }
                        FilterSelectedIndex++;
                    }
                    else
                    {
                        if (FilterSelectedIndex == 0)
                        {
                            return;
                        }
                        FilterSelectedIndex--;
                    }
                    // The block and the label are both updated, and ApplySetting then copies the
                    // new name into the settings.
                    block.FilterName = FilterTexts[FilterSelectedIndex];
                    SelectedFilterText.DrawingString = block.FilterName;
                    SelectedFilterText.SetMiddleCenter();
                    break;

                case 1://A
                    //既に上限・下限の場合は何もしない
                    if (0 < value ? block.BlockRectColor.A == 255 : block.BlockRectColor.A == 0)
                    {
                        return;
                    }
                    //対象のデータへ変更
                    var alpha = block.BlockRectColor.A + value;
                    //規定値外だった場合、補正
                    alpha = 255 < alpha ? 255 : alpha < 0 ? 0 : alpha;
                    //色へ反映
                    block.BlockRectColor.A = alpha;
                    //項目設定へ反映
                    SetAlpha();
                    break;

                case 2://R
                    if (0 < value ? block.BlockRectColor.R == 255 : block.BlockRectColor.R == 0)
                    {
                        return;
                    }
                    // With R at 250 and value 10, the sum is 260 and is clamped to 255. The next
                    // press then hits the limit check above and returns early.
                    var red = block.BlockRectColor.R + value;
                    red = 255 < red ? 255 : red < 0 ? 0 : red;
                    block.BlockRectColor.R = red;
                    SetRed();
                    break;
                case 3://G
                    if (0 < value ? block.BlockRectColor.G == 255 : block.BlockRectColor.G == 0)
                    {
                        return;
                    }
                    var green = block.BlockRectColor.G + value;
                    green = 255 < green ? 255 : green < 0 ? 0 : green;
                    block.BlockRectColor.G = green;
                    SetGreen();
                    break;
                case 4://B
                    if (0 < value ? block.BlockRectColor.B == 255 : block.BlockRectColor.B == 0)
                    {
                        return;
                    }
                    var blue = block.BlockRectColor.B + value;
                    blue = 255 < blue ? 255 : blue < 0 ? 0 : blue;
                    block.BlockRectColor.B = blue;
                    SetBlue();
                    break;
                default:
                    return;
            }

            //設定値を設定へ反映
            ApplySetting();

            // Previews follow the edited row's color after each change.
            foreach (var blk in PreviewBlocks)
            {
                blk.BlockColor = block.BlockColor;
            }
            foreach (var blk in PreviewJammingBlocks)
            {
                blk.BlockColor = block.BlockColor;
            }

            SubSelectSound.Play();
        }

        /// <summary>
        /// Resets the selected row's A, R, G and B to the default for its BlockColor, then
        /// refreshes the sliders, settings and previews. The filter is left unchanged. A BlockColor
        /// outside the eight listed values returns with nothing changed.
        /// </summary>
        private void SetDefault()
        {
            var block = MenuBlocks[SelectedIndex - 1];
            DxColor defaultColor;
            switch (block.BlockColor)
            {
                case BlockColor.Color1:
                    defaultColor = DxColor.DefaultRedBlock;
                    break;
                case BlockColor.Color2:
                    defaultColor = DxColor.DefaultPurpleBlock;
                    break;
                case BlockColor.Color3:
                    defaultColor = DxColor.DefaultBlueBlock;
                    break;
                case BlockColor.Color4:
                    defaultColor = DxColor.DefaultGreenBlock;
                    break;
                case BlockColor.Color5:
                    defaultColor = DxColor.DefaultYellowBlock;
                    break;
                case BlockColor.Color6:
                    defaultColor = DxColor.DefaultBlackBlock;
                    break;
                case BlockColor.Color7:
                    defaultColor = DxColor.DefaultWhiteBlock;
                    break;
                case BlockColor.Metal:
                    defaultColor = DxColor.DefaultMetalBlock;
                    break;
                default:
                    return;
            }
            //デフォルトの色をブロックに反映
            block.BlockRectColor.A = defaultColor.A;
            block.BlockRectColor.R = defaultColor.R;
            block.BlockRectColor.G = defaultColor.G;
            block.BlockRectColor.B = defaultColor.B;
            //変更点を項目へ反映
            SetAlpha();
            SetRed();
            SetGreen();
            SetBlue();
            //変更点を設定へ反映
            ApplySetting();

            //プレビューブロックの色を反映
            foreach (var blk in PreviewBlocks)
            {
                blk.BlockColor = block.BlockColor;
            }
            foreach (var blk in PreviewJammingBlocks)
            {
                blk.BlockColor = block.BlockColor;
            }
        }
        /// <summary>
        /// Copies all eight rows into the application settings by fixed index, then rebuilds the
        /// first template's colors and filters from those settings. It does not save; Save is
        /// called only when leaving the scene.
        /// </summary>
        private void ApplySetting()
        {
            var settings = Properties.Settings.Default;
            settings.BlockColor1 = MenuBlocks[0].BlockRectColor.ToColor();
            settings.BlockColor2 = MenuBlocks[1].BlockRectColor.ToColor();
            settings.BlockColor3 = MenuBlocks[2].BlockRectColor.ToColor();
            settings.BlockColor4 = MenuBlocks[3].BlockRectColor.ToColor();
            settings.BlockColor5 = MenuBlocks[4].BlockRectColor.ToColor();
            settings.BlockColor6 = MenuBlocks[5].BlockRectColor.ToColor();
            settings.BlockColor7 = MenuBlocks[6].BlockRectColor.ToColor();
            settings.MetalBlockColor = MenuBlocks[7].BlockRectColor.ToColor();
            settings.ColorBlockFilter1 = MenuBlocks[0].FilterName;
            settings.ColorBlockFilter2 = MenuBlocks[1].FilterName;
            settings.ColorBlockFilter3 = MenuBlocks[2].FilterName;
            settings.ColorBlockFilter4 = MenuBlocks[3].FilterName;
            settings.ColorBlockFilter5 = MenuBlocks[4].FilterName;
            settings.ColorBlockFilter6 = MenuBlocks[5].FilterName;
            settings.ColorBlockFilter7 = MenuBlocks[6].FilterName;
            settings.MetalBlockFilter = MenuBlocks[7].FilterName;
            // Templates[0] is the template that CheckKey requires to be active before editing is
            // allowed.
            var temp = BlockDesignTemplate.Templates[0];
            temp.ColorBlock1.BlockColor = new(settings.BlockColor1);
            temp.ColorBlock2.BlockColor = new(settings.BlockColor2);
            temp.ColorBlock3.BlockColor = new(settings.BlockColor3);
            temp.ColorBlock4.BlockColor = new(settings.BlockColor4);
            temp.ColorBlock5.BlockColor = new(settings.BlockColor5);
            temp.ColorBlock6.BlockColor = new(settings.BlockColor6);
            temp.ColorBlock7.BlockColor = new(settings.BlockColor7);
            temp.MetalBlock.BlockColor = new(settings.MetalBlockColor);
            temp.ColorBlock1.BlockFilter = settings.ColorBlockFilter1;
            temp.ColorBlock2.BlockFilter = settings.ColorBlockFilter2;
            temp.ColorBlock3.BlockFilter = settings.ColorBlockFilter3;
            temp.ColorBlock4.BlockFilter = settings.ColorBlockFilter4;
            temp.ColorBlock5.BlockFilter = settings.ColorBlockFilter5;
            temp.ColorBlock6.BlockFilter = settings.ColorBlockFilter6;
            temp.ColorBlock7.BlockFilter = settings.ColorBlockFilter7;
            temp.MetalBlock.BlockFilter = settings.MetalBlockFilter;
        }

        /// <summary>
        /// Sets the scene to go to next: an OptionMenuScene constructed with 1.
        /// </summary>
        public override void CloseScene()
        {
            NextScene = new OptionMenuScene(1);
        }
    }
}
