/*
 * Shows online leaderboards in two stages: a game-mode picker, then a paged list of ranking
 * entries with a pop-up score details view. When a mode is confirmed, SetRankingData downloads
 * that mode's ranking. The list then opens on the page and row of the player's own record, or on
 * the first row if the record is absent. Each page reuses the same 50 row images; only their text
 * and vertical positions change. CheckKey starts scroll animations through SetDownScroll and
 * SetUpScroll. DrawWait then moves the rows over four or five frames, and CheckKey ignores cursor
 * keys until the animation ends.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData.Ranking;
using Kowaris_ex.PlayData;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kowaris_ex.Secenes.MenuScenes
{
    internal class OnlineRankingScene : FadeScene
    {
        /// <summary>
        /// Key help shown while choosing a game mode.
        /// </summary>
        private readonly KeyInfoMessagePanel BaseKeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} ゲームモード切替\n" +
            $"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");
        /// <summary>
        /// Key help shown while the ranking list is open.
        /// </summary>
        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 詳細表示\n" +
            $"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} スクロール\n" +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ切替  {KeyManager.Cancel} 戻る");

        /// <summary>
        /// The top and bottom copies of the background are drawn with wipe regions after the rows.
        /// They hide rows that have scrolled under the header or footer bands.
        /// </summary>
        private readonly DxImage BackImage = DxResources.RedYellowBackImage.Clone();
        private readonly DxImage TopBackImage = DxResources.RedYellowBackImage.Clone();
        private readonly DxImage BottomBackImage = DxResources.RedYellowBackImage.Clone();
        private readonly DxImage MenuTitleImage = DxResources.RedYellowMenuImage.Clone();
        private readonly DxString MenuTitleText = new DxString("オンラインランキング", DxStringSize.Default);
        /// <summary>
        /// Translucent black filter drawn over the background below the title bar in mode-select
        /// view.
        /// </summary>
        private readonly DxRectangle BackFilterRect = new DxRectangle();

        /// <summary>
        /// Mode and Option are set together by SetRankingData and reused by GetDetails. The details
        /// request therefore asks about the same leaderboard that Ranking was loaded from.
        /// </summary>
        private GameMode Mode;
        /// <summary>
        /// Boxed extra key for the ranking: a minute count, a line count, or a GameMode for the
        /// endless modes.
        /// </summary>
        private object Option;
        /// <summary>
        /// The whole downloaded ranking across all pages. Entry n is rank n + 1, and page p shows
        /// entries p * 50 to p * 50 + 49.
        /// </summary>
        private RankingData[] Ranking;
        /// <summary>
        /// The order matters. SetModeMenu, SetRankingPage and SetRankingData each switch on the
        /// same index, so index 0 to 2 are score attack, 3 to 5 line marathon, 6 and 7 endless, and
        /// 8 combo survival.
        /// </summary>
        private readonly string[] ModeItemTexts = new string[]{
            "スコアアタック 1 分 ランキング",
            "スコアアタック 3 分 ランキング",
            "スコアアタック 10 分 ランキング",
            "ラインマラソン 50 Line ランキング",
            "ラインマラソン 300 Line ランキング",
            "ラインマラソン 1000 Line ランキング",
            "エンドレススコアアタック ランキング",
            "エンドレスラインマラソン ランキング",
            "10コンボサバイバル ランキング"
        };
        private int ModeItemCount => ModeItemTexts.Length;

        private readonly DxImage GreenMenuImage = DxResources.LongGreenMenuImage.Clone();
        private readonly DxImage BlueMenuImage = DxResources.LongBlueMenuImage.Clone();
        private readonly DxImage PurpleMenuImage = DxResources.LongPurpleMenuImage.Clone();
        private readonly DxString ModeTextImage = new DxString(DxStringSize.Default);
        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
        private readonly DxImage ScrollBar = DxResources.ScrollBar.Clone();
        private readonly DxRectangle ScrollBarBack = new DxRectangle();
        /// <summary>
        /// Pixels the scroll thumb moves per row of scroll: the free track length divided by
        /// MaxSlideCount.
        /// </summary>
        private readonly float ScrollBarSlideDistance;
        /// <summary>
        /// Thumb position kept as a float so that fractional per-frame steps add up without
        /// rounding loss. It is truncated only when assigned to ScrollBar.
        /// </summary>
        private float ScrollBarY;
        private readonly DxImage BeforeLeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage BeforeGrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxString BeforeText = new DxString(DxStringSize.Default);
        private readonly DxImage NextRightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage NextGrayRightArrow = DxResources.GrayRightArrow.Clone();
        private readonly DxString NextText = new DxString(DxStringSize.Default);
        private readonly DxImage UpArrow = DxResources.UpArrow.Clone();
        private readonly DxImage GrayUpArrow = DxResources.GrayUpArrow.Clone();
        private readonly DxImage DownArrow = DxResources.DownArrow.Clone();
        private readonly DxImage GrayDownArrow = DxResources.GrayDownArrow.Clone();

        /// <summary>
        /// Points at one of the three coloured mode banners, chosen by SetModeMenu.
        /// </summary>
        private DxImage ModeMenuImage;
        /// <summary>
        /// Largest value TopViewIndex may take: 50 - 7 = 43, so that the last seven rows fill the
        /// view.
        /// </summary>
        private readonly int MaxSlideCount;
        /// <summary>
        /// Number of rows the current scroll animation moves.
        /// </summary>
        private int SlideTimes;
        /// <summary>
        /// True while DrawWait is animating a scroll. CheckKey blocks cursor and page-scroll input
        /// during that time.
        /// </summary>
        private bool IsSlideNow;
        private bool IsSlideDown = true;
        /// <summary>
        /// Pixels moved so far in the current animation. It is compared with SlideTimes rows to
        /// detect the end.
        /// </summary>
        private int SlideDistance;
        /// <summary>
        /// Rows visible at once in the list area.
        /// </summary>
        private const int ViewDataCount = 7;
        /// <summary>
        /// Rows per page, and the size of the reused row arrays.
        /// </summary>
        private const int DataCount = 50;
        /// <summary>
        /// Page limit for paging. With 50 rows per page the list covers ranks 1 to 1000.
        /// </summary>
        private const int MaxPageCount = 20;

        private readonly DxImage[] DataItemImages;
        private readonly DxString[] DataItemTextImages;
        private readonly DxString[] DataItemValueImages;
        private readonly DxImage DataItemImage = DxResources.LongMenuItemImage.Clone();
        private readonly DxImage SelectDataItemImage = DxResources.LongSelectMenuItemImage.Clone();
        private readonly DxString SelectDataItemTextImage = new DxString(DxStringSize.Default);
        private readonly DxString SelectDataItemValueImage = new DxString(DxStringSize.Default);

        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();
        private readonly DxSound FailureSound = DxResources.FailureSound.Clone();

        /// <summary>
        /// Rotation angle of the selection icon in degrees, advanced by 6 every frame.
        /// </summary>
        private int RotateNum;

        /// <summary>
        /// Chooses between mode-select view (false) and ranking-list view (true) for both drawing
        /// and input.
        /// </summary>
        private bool IsViewRanking;
        private int ModeSelectedIndex;
        /// <summary>
        /// Zero-based page, row in the page, and first visible row of the page. SelectedIndex is
        /// always relative to the page, 0 to 49.
        /// </summary>
        private int PageSelectedIndex;
        private int SelectedIndex;
        private int TopViewIndex;
        private readonly ScoreDetailsView ScoreDetails = new ScoreDetailsView();
        /// <summary>
        /// When true, the details panel is drawn on top of the rest and takes all key input.
        /// </summary>
        private bool IsViewDetails;

        /// <summary>
        /// Lays out every fixed element once from image sizes and the window size. After this, only
        /// row positions, texts and the scroll thumb change.
        /// </summary>
        public OnlineRankingScene()
        {
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);

            Point Point = new Point(0, MenuTitleImage.Height);
            GreenMenuImage.Location = Point;
            BlueMenuImage.Location = Point;
            PurpleMenuImage.Location = Point;

            Rectangle ModeMenuRec = new Rectangle(Point,
                new Size(GreenMenuImage.Width, GreenMenuImage.Height));
            ModeTextImage.DrawingArea = ModeMenuRec;
            GrayLeftArrow.DrawingArea = ModeMenuRec;
            GrayRightArrow.DrawingArea = ModeMenuRec;

            // The left arrow is placed 100 pixels in and vertically centred in the banner. The
            // right arrow then gets the same margin from the banner's right edge.
            GrayLeftArrow.SetMiddle(100);
            GrayRightArrow.SetMiddle(GreenMenuImage.Width - GrayLeftArrow.X - GrayRightArrow.Width);
            // Coloured and gray arrows share one location, so that DrawWait can draw either
            // depending on whether movement is possible.
            LeftArrow.Location = GrayLeftArrow.Location;
            RightArrow.Location = GrayRightArrow.Location;

            BackFilterRect.Location = Point;
            BackFilterRect.Width = Program.WindowSize.Width;
            BackFilterRect.Height = Program.WindowSize.Height - MenuTitleImage.Height;
            BackFilterRect.RectangleColor = DxColor.Black;
            BackFilterRect.Alpha = 191;

            // Half-row band just below the mode banner that holds the previous/next page labels
            // and the up arrow. The list starts at its bottom.
            Rectangle RankingRec = new Rectangle(0, MenuTitleImage.Height + GreenMenuImage.Height,
                Program.WindowSize.Width, DataItemImage.Height / 2);
            // The top background copy paints from the top of the window down to this band's
            // bottom, covering rows that scroll above the list.
            TopBackImage.WipeHeight = RankingRec.Bottom;
            Rectangle BeforeRec = RankingRec;
            BeforeGrayLeftArrow.DrawingArea = BeforeRec;
            BeforeGrayLeftArrow.SetMiddle(0);
            BeforeLeftArrow.Location = BeforeGrayLeftArrow.Location;
            BeforeText.DrawingArea = BeforeRec;
            BeforeText.StringColor = DxColor.Black;

            Rectangle NextRec = RankingRec;
            NextGrayRightArrow.DrawingArea = NextRec;
            NextGrayRightArrow.SetMiddle(NextRec.Width - NextGrayRightArrow.Width);
            NextRightArrow.Location = NextGrayRightArrow.Location;

            GrayUpArrow.DrawingArea = RankingRec;
            GrayUpArrow.SetMiddleCenter();
            UpArrow.Location = GrayUpArrow.Location;
            NextText.DrawingArea = NextRec;
            NextText.StringColor = DxColor.Black;

            // Footer band holding the down arrow. The bottom background copy is wiped to only this
            // band so that it hides rows scrolled under it.
            Rectangle BottomRec = new Rectangle(0, Program.WindowSize.Height - MenuTitleImage.Height / 2,
                Program.WindowSize.Width, DataItemImage.Height / 2);
            BottomBackImage.Y = BottomRec.Top;
            BottomBackImage.WipeTop = BottomRec.Top;
            BottomBackImage.WipeHeight = BottomRec.Height;
            GrayDownArrow.DrawingArea = BottomRec;
            GrayDownArrow.SetMiddleCenter();
            DownArrow.Location = GrayDownArrow.Location;

            MaxSlideCount = DataCount - ViewDataCount;
            ScrollBarBack.Location = new Point(Program.WindowSize.Width - ScrollBar.Width, RankingRec.Bottom);
            ScrollBarBack.Width = ScrollBar.Width;
            // Scroll track spans exactly the seven visible rows.
            ScrollBarBack.Height = DataItemImage.Height * ViewDataCount;
            ScrollBarBack.Alpha = 127;
            ScrollBar.Location = ScrollBarBack.Location;
            // Example: a 350-pixel track and a 50-pixel thumb give (350 - 50) / 43, about 6.98
            // pixels per row of scroll.
            ScrollBarSlideDistance = (float)(ScrollBarBack.Height - ScrollBar.Height) / MaxSlideCount;
            ScrollBarY = ScrollBar.Y;

            DataItemImages = new DxImage[DataCount];
            DataItemTextImages = new DxString[DataCount];
            DataItemValueImages = new DxString[DataCount];
            // Rows are stacked one image height apart starting at the bottom of the top wipe
            // region. SetRankingPage later recomputes the same positions.
            int TopY = TopBackImage.WipeTop + TopBackImage.WipeHeight;
            int MenuHeight = DataItemImage.Height;
            for (int i = 0; i < DataCount; ++i)
            {
                DataItemImages[i] = DataItemImage.Clone();
                DataItemTextImages[i] = new DxString(DxStringSize.Default);
                DataItemValueImages[i] = new DxString(DxStringSize.Default);
                Rectangle TextRec = new Rectangle(0, TopY + MenuHeight * i,
                    DataItemImage.Width, DataItemImage.Height);
                DataItemTextImages[i].DrawingArea = TextRec;
                DataItemValueImages[i].DrawingArea = TextRec;
            }

            SelectDataItemTextImage.StringColor = DxColor.Black;
            SelectDataItemValueImage.StringColor = DxColor.Black;

            // Sets up the initial mode banner and icon position, so that the first frame draws
            // mode index 0.
            SetModeMenu();

            ChangeModeSelect();
        }

        /// <summary>
        /// Puts the rotating selection icon on the mode banner, 15 pixels right and 8 down from its
        /// corner.
        /// </summary>
        private void ChangeModeSelect()
        {
            SelectIconImage.Location = new Point(GreenMenuImage.X + 15, GreenMenuImage.Y + 8);
        }

        /// <summary>
        /// Picks the banner colour for the current mode group: green for score attack, blue for
        /// line marathon, purple otherwise. It also sets and centres the mode caption.
        /// </summary>
        private void SetModeMenu()
        {
            switch (ModeSelectedIndex)
            {
                case 0:
                case 1:
                case 2:
                    ModeMenuImage = GreenMenuImage;
                    break;
                case 3:
                case 4:
                case 5:
                    ModeMenuImage = BlueMenuImage;
                    break;
                default:
                    ModeMenuImage = PurpleMenuImage;
                    break;
            }

            ModeTextImage.DrawingString = ModeItemTexts[ModeSelectedIndex];
            ModeTextImage.SetMiddleCenter();
        }

        /// <summary>
        /// Fills the 50 rows for PageSelectedIndex from Ranking and moves every row back to its
        /// unscrolled position. It also resets scroll state, the highlight, the icon and the thumb
        /// to the top. It reads Ranking, so it runs only after SetRankingData has succeeded.
        /// Callers set SelectedIndex before calling it.
        /// </summary>
        private void SetRankingPage()
        {
            int TopY = TopBackImage.WipeTop + TopBackImage.WipeHeight;
            int MenuHeight = DataItemImage.Height;
            // Index into Ranking of this page's first row. Example: page 2 starts at entry 100,
            // shown as rank 101.
            int ofs = PageSelectedIndex * DataCount;
            for (int i = 0; i < DataCount; ++i)
            {
                DataItemImages[i].Location = new Point(0, TopY + MenuHeight * i);

                int TmpNum = ofs + i;
                if (TmpNum < Ranking.Length)
                {
                    RankingData TmpData = Ranking[TmpNum];
                    // Rank is right-aligned in four characters so that names line up for ranks up
                    // to 1000.
                    DataItemTextImages[i].DrawingString = $"{TmpNum + 1,4} {TmpData.Name}";
                    DataItemTextImages[i].SetMiddle(50);

                    DxString TmpValueImage = DataItemValueImages[i];
                    // The value column depends on the mode group: score for score attack and
                    // endless score attack, finish time for line marathon, and lines for the rest.
                    switch (ModeSelectedIndex)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 6:
                            TmpValueImage.DrawingString = $"{TmpData.Score} pt";
                            break;
                        case 3:
                        case 4:
                        case 5:
                            // Time is stored in milliseconds. Example: 83456 ms is shown as
                            // 00:01:23.456, and hours above 23 stay in the first field through
                            // TotalHours.
                            TimeSpan TmpTime = TimeSpan.FromMilliseconds(TmpData.Time);
                            TmpValueImage.DrawingString =
                                $"{(int)TmpTime.TotalHours:D2}:{TmpTime.Minutes:D2}:{TmpTime.Seconds:D2}.{TmpTime.Milliseconds:D3}";
                            break;
                        default:
                            TmpValueImage.DrawingString = $"{TmpData.Lines} Lines";
                            break;
                    }
                    // Right-aligns the value, keeping it 10 pixels left of the scroll bar.
                    TmpValueImage.SetMiddle(DataItemImage.Width - ScrollBar.Width - TmpValueImage.Width - 10);
                }
                else
                {
                    DataItemTextImages[i].DrawingString = $"{TmpNum + 1,4}";
                    DataItemTextImages[i].SetMiddle(50);

                    DxString TmpValueImage = DataItemValueImages[i];
                    TmpValueImage.DrawingString = "";
                    TmpValueImage.SetMiddle(DataItemImage.Width - ScrollBar.Width - TmpValueImage.Width - 10);
                }
            }

            if (0 < PageSelectedIndex)
            {
                // Label for the previous page range. Example: on page 1 it reads 1～50.
                BeforeText.DrawingString = $"{(PageSelectedIndex - 1) * DataCount + 1}～{PageSelectedIndex * DataCount}";
                BeforeText.SetMiddle(BeforeGrayLeftArrow.X + BeforeGrayLeftArrow.Width + 5);
            }
            else
            {
                BeforeText.DrawingString = "";
            }
            if (PageSelectedIndex < MaxPageCount - 1)
            {
                // Label for the next page range. Example: on page 0 it reads 51～100. The last
                // page, 19, has no next label.
                NextText.DrawingString = $"{(PageSelectedIndex + 1) * DataCount + 1}～{(PageSelectedIndex + 2) * DataCount}";
                NextText.SetMiddle(NextGrayRightArrow.X - NextText.Width - 5);
            }
            else
            {
                NextText.DrawingString = "";
            }

            // The rows were just put back at their unscrolled positions, so the view state must
            // also be reset to the top. Otherwise TopViewIndex and the thumb would disagree with
            // what is drawn.
            TopViewIndex = 0;
            IsSlideNow = false;
            SlideDistance = 0;
            SetSelectedData();
            DxImage TmpImage = SelectDataItemImage;
            SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
            ScrollBar.Location = ScrollBarBack.Location;
            ScrollBarY = ScrollBar.Y;
        }

        /// <summary>
        /// Copies the selected row's position and texts into the highlighted overlay, drawn over
        /// the plain rows. It must run again after any change to SelectedIndex or to row positions,
        /// or the highlight shows the old row or place.
        /// </summary>
        private void SetSelectedData()
        {
            DxImage TmpItemImage = DataItemImages[SelectedIndex];
            DxString TmpItemTextImage = DataItemTextImages[SelectedIndex];
            DxString TmpItemValueImage = DataItemValueImages[SelectedIndex];

            SelectDataItemImage.Location = TmpItemImage.Location;
            SelectDataItemTextImage.Location = TmpItemTextImage.Location;
            SelectDataItemTextImage.DrawingString = TmpItemTextImage.DrawingString;
            SelectDataItemValueImage.Location = TmpItemValueImage.Location;
            SelectDataItemValueImage.DrawingString = TmpItemValueImage.DrawingString;
        }

        /// <summary>
        /// Scrolls the freshly laid-out page straight to SelectedIndex with no animation. The
        /// selected row is kept fourth from the top where possible. It shifts rows relative to
        /// their current positions, so it must follow SetRankingPage.
        /// </summary>
        private void SetMyDataScroll()
        {
            if (3 < SelectedIndex)
            {
                int slide;
                // Near the end of the page the view clamps to the last seven rows. Example: row 48
                // gives TopViewIndex 43, while row 10 gives 7, which puts row 10 fourth in view.
                if (SelectedIndex > DataCount - 4)
                {
                    slide = DataItemImage.Height * MaxSlideCount;
                    TopViewIndex = MaxSlideCount;
                }
                else
                {
                    slide = DataItemImage.Height * (SelectedIndex - 3);
                    TopViewIndex = SelectedIndex - 3;
                }

                Array.ForEach(DataItemImages, img => img.Location = new Point(img.X, img.Y - slide));
                Array.ForEach(DataItemTextImages, img => img.Location = new Point(img.X, img.Y - slide));
                Array.ForEach(DataItemValueImages, img => img.Location = new Point(img.X, img.Y - slide));
            }

            SetSelectedData();
            DxImage TmpImage = SelectDataItemImage;
            SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
            ScrollBar.Y = ScrollBarBack.Y + (int)(ScrollBarSlideDistance * TopViewIndex);
            ScrollBarY = ScrollBar.Y;
        }

        /// <summary>
        /// Starts a downward scroll when SelectedIndex has moved below the last visible row.
        /// Otherwise it only moves the icon onto the new row. Callers set SelectedIndex and
        /// SlideTimes first.
        /// </summary>
        private void SetDownScroll()
        {
            DxImage TmpImage;
            // The last visible row is TopViewIndex + 6. Example: with the view at 0, moving to row
            // 7 gives 0 < 1, so the view scrolls.
            if (TopViewIndex < SelectedIndex - ViewDataCount + 1)
            {
                TopViewIndex += SlideTimes;
                // Near the page end the scroll is cut short. Example: view 39, page-down from 45
                // to 49 with SlideTimes 5 gives 44, so SlideTimes becomes 4 and the view becomes
                // 43. The icon then moves to row 45's current place, which is where row 49 will
                // arrive.
                if (TopViewIndex > MaxSlideCount)
                {
                    SlideTimes = MaxSlideCount - TopViewIndex + SlideTimes;
                    TopViewIndex = MaxSlideCount;

                    // Without clamping the icon stays put. The rows slide under it by the same
                    // amount the selection moved, so the selection ends at the icon's screen
                    // position.
                    TmpImage = DataItemImages[SelectedIndex - SlideTimes];
                    SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
                }
                IsSlideNow = true;
                IsSlideDown = true;
            }
            else
            {
                TmpImage = DataItemImages[SelectedIndex];
                SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
            }
        }

        /// <summary>
        /// Mirror of SetDownScroll for upward moves. The view scrolls only when SelectedIndex is
        /// now above the first visible row.
        /// </summary>
        private void SetUpScroll()
        {
            DxImage TmpImage;
            if (SelectedIndex < TopViewIndex)
            {
                TopViewIndex -= SlideTimes;
                // Only a seven-row page-up can overshoot, so 7 plus the negative value is the
                // distance back to the top. Example: view 4, page-up from 10 to 3 gives -3, so
                // SlideTimes becomes 4 and the view becomes 0.
                if (TopViewIndex < 0)
                {
                    SlideTimes = ViewDataCount + TopViewIndex;
                    TopViewIndex = 0;
                }

                // The icon goes to the row that now sits where the selected row will land once the
                // slide finishes.
                TmpImage = DataItemImages[SelectedIndex + SlideTimes];
                SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
                IsSlideNow = true;
                IsSlideDown = false;
            }
            else
            {
                TmpImage = DataItemImages[SelectedIndex];
                SelectIconImage.Location = new Point(TmpImage.X + 15, TmpImage.Y + 8);
            }
        }

        /// <summary>
        /// Draws one frame. In list view it first advances any scroll animation, then draws the
        /// rows, then the covering bands, and then the header and arrows on top. The icon rotation
        /// and the details overlay apply in both views.
        /// </summary>
        protected override void DrawWait()
        {
            if (IsViewRanking)
            {
                if (IsSlideNow)
                {
                    // Each frame moves a quarter of the whole slide in integer pixels. Example:
                    // with a row height of 50 and one row, the steps are 12, 12, 12, 12 and then a
                    // last step cut from 12 to 2. That adds up to exactly 50.
                    int slide = DataItemImage.Height / 4 * SlideTimes;
                    float slideY = ScrollBarSlideDistance / 4 * SlideTimes;

                    SlideDistance += slide;
                    if (SlideDistance >= DataItemImage.Height * SlideTimes)
                    {
                        IsSlideNow = false;
                        // Trims the final step by the overshoot, so the rows land exactly
                        // SlideTimes rows away.
                        slide -= SlideDistance - DataItemImage.Height * SlideTimes;
                        SlideDistance = 0;
                    }

                    if (!IsSlideDown)
                    {
                        slide *= -1;
                        slideY *= -1;
                    }

                    Array.ForEach(DataItemImages, img => img.Location = new Point(img.X, img.Y - slide));
                    Array.ForEach(DataItemTextImages, img => img.Location = new Point(img.X, img.Y - slide));
                    Array.ForEach(DataItemValueImages, img => img.Location = new Point(img.X, img.Y - slide));
                    // Keeps the highlighted overlay moving with its row during the animation.
                    SetSelectedData();

                    ScrollBarY += slideY;
                    ScrollBar.Location = new Point(ScrollBar.X, (int)ScrollBarY);
                }

                for (int i = 0; i < DataItemImages.Length; ++i)
                {
                    DxImage TmpItemImage = DataItemImages[i];
                    // Only rows with a top edge inside the window are drawn. Rows partly under the
                    // header or footer are then covered by the wipe images drawn next.
                    if (0 < TmpItemImage.Y && TmpItemImage.Y < Program.WindowSize.Height)
                    {
                        TmpItemImage.Draw();
                        DataItemTextImages[i].Draw();
                        DataItemValueImages[i].Draw();
                    }
                }
                SelectDataItemImage.Draw();
                SelectDataItemTextImage.Draw();
                SelectDataItemValueImage.Draw();
                // Drawn after the rows so that rows scrolled outside the list area are hidden. The
                // header pieces are then drawn over these bands.
                TopBackImage.DrawWipe();
                BottomBackImage.DrawWipe();
                KeyInfoPanel.Draw();

                MenuTitleImage.Draw();
                MenuTitleText.Draw();
                ModeMenuImage.Draw();
                ModeTextImage.Draw();
                // 上方向矢印描画
                if (0 < SelectedIndex)
                {
                    UpArrow.Draw();
                }
                else
                {
                    GrayUpArrow.Draw();
                }
                // 下方向矢印描画
                if (SelectedIndex < DataCount - 1)
                {
                    DownArrow.Draw();
                }
                else
                {
                    GrayDownArrow.Draw();
                }
                // Page arrows turn gray at page 0 and at the last page, matching the limits that
                // CheckKey enforces.
                if (0 < PageSelectedIndex)
                {
                    BeforeLeftArrow.Draw();
                    BeforeText.Draw();
                }
                else
                {
                    BeforeGrayLeftArrow.Draw();
                }
                if (PageSelectedIndex < MaxPageCount - 1)
                {
                    NextRightArrow.Draw();
                    NextText.Draw();
                }
                else
                {
                    NextGrayRightArrow.Draw();
                }
                ScrollBarBack.DrawAlpha();
                ScrollBar.Draw();
            }
            else
            {
                BackImage.Draw();
                MenuTitleImage.Draw();
                MenuTitleText.Draw();
                BaseKeyInfoPanel.Draw();
                BackFilterRect.DrawAlpha();
                ModeMenuImage.Draw();
                ModeTextImage.Draw();
                if (ModeSelectedIndex == 0)
                {
                    GrayLeftArrow.Draw();
                }
                else
                {
                    LeftArrow.Draw();
                }
                if (ModeSelectedIndex == ModeItemCount - 1)
                {
                    GrayRightArrow.Draw();
                }
                else
                {
                    RightArrow.Draw();
                }
            }

            // Six degrees per frame gives one full turn every 60 frames. The spinning stops once
            // the scene starts leaving.
            if (!IsSceneChanging)
            {
                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }

            if (IsViewDetails)
            {
                ScoreDetails.DrawWait();
            }
        }

        /// <summary>
        /// Handles one frame of input, checking the views in priority order: details overlay,
        /// ranking list, mode select. Within a view only the first matching branch acts, so a
        /// single key is handled per frame.
        /// </summary>
        protected override void CheckKey()
        {
            // The details view has two pages. Left on the first page, OK or Cancel closes it, and
            // left or right otherwise moves between its pages.
            if (IsViewDetails)
            {
                if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress ||
                    (KeyManager.MenuLeft.IsNewPress && ScoreDetails.PageIndex == 0))
                {
                    IsViewDetails = false;
                    SubSelectSound.Play();
                }
                else if (KeyManager.MenuLeft.IsNewPress && ScoreDetails.PageIndex == 1)
                {
                    --ScoreDetails.PageIndex;
                    SubSelectSound.Play();
                }
                else if (KeyManager.MenuRight.IsNewPress && ScoreDetails.PageIndex == 0)
                {
                    ++ScoreDetails.PageIndex;
                    SubSelectSound.Play();
                }
            }
            else if (IsViewRanking)
            {
                if (KeyManager.OK.IsNewPress)
                {
                    // Page and row make the index into Ranking. Empty rows past the end of the
                    // data do nothing on OK.
                    int TmpId = PageSelectedIndex * DataCount + SelectedIndex;
                    if (TmpId < Ranking.Length)
                    {
                        // Asks for details for the same Mode and Option the list was fetched with.
                        // A null result is treated as a failed request.
                        RankingGameData TmpGameData = OnlineRanking.GetDetails(Mode, Option, Ranking[TmpId].Id);
                        if (TmpGameData == null)
                        {
                            FailureSound.Play();
                            MessageBox.Show("詳細データの取得に失敗しました",
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            // Copies the downloaded fields into a GameData, which is the type
                            // ScoreDetailsView.Init takes.
                            GameData Data = new GameData()
                            {
                                GameStartDateTime = TmpGameData.GameStartDateTime,
                                PlayTime = TmpGameData.PlayTime,
                                ClearTime = TmpGameData.ClearTime,
                                Score = TmpGameData.Score,
                                Lines = TmpGameData.Lines,
                                MaxCombos = TmpGameData.MaxCombos,
                                Combo10Count = TmpGameData.Combo10Count,
                                Combo20Count = TmpGameData.Combo20Count,
                                Combo30Count = TmpGameData.Combo30Count,
                                TotalChain = TmpGameData.TotalChain,
                                MaxChain = TmpGameData.MaxChain,
                                TotalMino = TmpGameData.TotalMino,
                                CrushBlock = TmpGameData.CrushBlock,
                                LineIncludeBlock = TmpGameData.LineIncludeBlock
                            };
                            ScoreDetails.Init(Data);
                            IsViewDetails = true;
                            SelectItemSound.Play();
                        }
                    }
                }
                else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
                {
                    if (!IsSlideNow && SelectedIndex < DataCount - 1)
                    {
                        ++SelectedIndex;
                        // Updates the overlay before scrolling so that the new row is highlighted
                        // at once, even while the list slides.
                        SetSelectedData();
                        SlideTimes = 1;
                        SetDownScroll();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
                {
                    if (!IsSlideNow && 0 < SelectedIndex)
                    {
                        --SelectedIndex;
                        SetSelectedData();
                        SlideTimes = 1;
                        SetUpScroll();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.MenuPageRight.IsKeepPress && !KeyManager.MenuPageLeft.IsPress)
                {
                    if (!IsSlideNow && SelectedIndex < DataCount - 1)
                    {
                        // Rows left from the selection to the end of the page. Example: from row
                        // 45 that is 5, so the cursor jumps to row 49 and SlideTimes is 5.
                        int tmp = DataCount - SelectedIndex;
                        if (tmp > ViewDataCount)
                        {
                            SlideTimes = ViewDataCount;
                            SelectedIndex += SlideTimes;
                        }
                        else
                        {
                            SlideTimes = tmp;
                            SelectedIndex = DataCount - 1;
                            SetSelectedData();
                        }
                        SetDownScroll();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.MenuPageLeft.IsKeepPress && !KeyManager.MenuPageRight.IsPress)
                {
                    if (!IsSlideNow && 0 < SelectedIndex)
                    {
                        if (SelectedIndex > ViewDataCount)
                        {
                            SlideTimes = ViewDataCount;
                            SelectedIndex -= SlideTimes;
                        }
                        else
                        {
                            // Jumping to row 0 scrolls back by the whole current offset.
                            // SetUpScroll then starts that slide only if row 0 is off screen.
                            SlideTimes = TopViewIndex;
                            SelectedIndex = 0;
                            SetSelectedData();
                        }
                        SetUpScroll();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
                {
                    // Page changes stop at the first and last page and do not wrap. Each change
                    // puts the cursor back on row 0 and rebuilds the page.
                    if (PageSelectedIndex < MaxPageCount - 1)
                    {
                        PageSelectedIndex = (PageSelectedIndex + 1) % MaxPageCount;
                        SelectedIndex = 0;
                        SetRankingPage();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
                {
                    if (0 < PageSelectedIndex)
                    {
                        PageSelectedIndex = (MaxPageCount + PageSelectedIndex - 1) % MaxPageCount;
                        SelectedIndex = 0;
                        SetRankingPage();
                        CursorMoveSound.Play();
                    }
                }
                else if (KeyManager.Cancel.IsNewPress)
                {
                    // Goes back to mode select. Ranking is kept but is downloaded again on the
                    // next confirm.
                    IsViewRanking = false;
                    ChangeModeSelect();
                    CancelSound.Play();
                }
            }
            else
            {
                // 決定キー押下で次の選択肢へ
                if (KeyManager.OK.IsNewPress)
                {
                    SelectItemSound.Play();

                    // Nothing changes if the download fails. SetRankingData has already shown the
                    // error.
                    if (SetRankingData())
                    {
                        IsViewRanking = true;

                        // Looks for the player's own record by Id to open the list on it. Example:
                        // entry 123 gives page 2, row 23.
                        int index = Array.FindIndex(Ranking, data => data.Id == Record.Data.Id);
                        if (index == -1)
                        {
                            PageSelectedIndex = 0;
                            SelectedIndex = 0;
                        }
                        else
                        {
                            PageSelectedIndex = index / DataCount;
                            SelectedIndex = index % DataCount;
                        }
                        // This order is required: SetRankingPage resets positions and scroll
                        // state, then SetMyDataScroll shifts the view from that reset layout.
                        SetRankingPage();
                        SetMyDataScroll();
                    }
                }
                else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
                {
                    // Mode switching stops at both ends and does not wrap.
                    if (ModeSelectedIndex < ModeItemCount - 1)
                    {
                        ModeSelectedIndex = (ModeSelectedIndex + 1) % ModeItemCount;
                        SetModeMenu();
                        SubSelectSound.Play();
                    }
                }
                else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
                {
                    if (0 < ModeSelectedIndex)
                    {
                        ModeSelectedIndex = (ModeItemCount + ModeSelectedIndex - 1) % ModeItemCount;
                        SetModeMenu();
                        SubSelectSound.Play();
                    }
                }
                // キャンセルで次のシーンへ
                else if (KeyManager.Cancel.IsNewPress)
                {
                    // Cancel in mode select leaves the scene. IsSceneChanging also stops the icon
                    // from spinning.
                    ChangeScene();
                    IsSceneChanging = true;
                    CancelSound.Play();
                }
            }
        }

        /// <summary>
        /// Turns the mode index into the GameMode and Option sent to the server, then downloads
        /// that ranking into Ranking. Returns false and shows an error when the result is null.
        /// </summary>
        private bool SetRankingData()
        {
            switch (ModeSelectedIndex)
            {
                case 0:
                    Mode = GameMode.ScoreAttack;
                    // For score attack the option is the time limit in minutes. For line marathon
                    // it is the target line count.
                    Option = 1;
                    break;
                case 1:
                    Mode = GameMode.ScoreAttack;
                    Option = 3;
                    break;
                case 2:
                    Mode = GameMode.ScoreAttack;
                    Option = 10;
                    break;
                case 3:
                    Mode = GameMode.LineMarathon;
                    Option = 50;
                    break;
                case 4:
                    Mode = GameMode.LineMarathon;
                    Option = 300;
                    break;
                case 5:
                    Mode = GameMode.LineMarathon;
                    Option = 1000;
                    break;
                case 6:
                    // For endless modes the option is the GameMode whose rules are used, boxed as
                    // an object.
                    Mode = GameMode.Endless;
                    Option = GameMode.ScoreAttack;
                    break;
                case 7:
                    Mode = GameMode.Endless;
                    Option = GameMode.LineMarathon;
                    break;
                default:
                    Mode = GameMode.ComboSurvival;
                    break;
            }
            Ranking = OnlineRanking.GetData(Mode, Option);
            if (Ranking == null)
            {
                FailureSound.Play();
                MessageBox.Show("ランキングデータの取得に失敗しました",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Leaving this scene returns to the main menu with the online ranking entry selected.
        /// </summary>
        public override void CloseScene()
        {
            NextScene = new MainMenuScene(MainMenuScene.OnlineRankingIndex);
        }
    }
}
