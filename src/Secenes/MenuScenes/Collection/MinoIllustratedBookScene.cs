/*
 * Shows a paged gallery of every MinoType value, four per page in a 2x2 grid. Each type in the
 * record's AppearedMinos gets a randomly coloured, centred mino and its name, and each other type
 * gets a gray "????" placeholder. The constructor builds the appeared/not-appeared list, splits
 * the area below the title and arrow row into four boxes with a name strip at the bottom of each,
 * and computes the page count. SetMinoInfo rebuilds the per-slot MinoData and name texts for
 * PageIndex and is rerun by CheckKey whenever left or right changes the page; DrawWait only reads
 * that state. CloseScene returns to the collection menu.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Kowaris_ex.Secenes.MenuScenes.Collection
{
    /// <summary>
    /// Mino図鑑シーンを表現するクラス
    /// </summary>
    internal class MinoIllustratedBookScene : FadeScene
    {
        /// <summary>
        /// Slots per page; the arrays, the paging arithmetic and the fixed four-box rects array in
        /// the constructor all depend on this value.
        /// </summary>
        private const int ItemCount = 4;

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ送り  {KeyManager.Cancel} 戻る");
        private readonly DxImage BackImage = DxResources.OrangeBackImage.Clone();
        private readonly DxImage MenuTitleImage = DxResources.OrangeMenuImage.Clone();
        private readonly DxString MenuTitleText = new DxString("ミノ図鑑", DxStringSize.Default);

        private readonly DxString CompletedText = new DxString(DxStringSize.Default);
        private readonly DxString PageText = new DxString(DxStringSize.Default);

        private readonly DxImage[] NameItems = new DxImage[ItemCount];
        private readonly DxRectangle[] NoNameItems = new DxRectangle[ItemCount];
        private readonly DxString[] NameTexts = new DxString[ItemCount];

        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        // 所持有無リスト
        private readonly List<KeyValuePair<MinoType, bool>> MinoList = new List<KeyValuePair<MinoType, bool>>();
        // 色決定
        private readonly RandAdjustment ColorRand = new RandAdjustment(5);
        // Minoの表示情報
        private readonly MinoData[] MinoViews = new MinoData[ItemCount];

        // Minoの表示位置を指定するパネル
        private readonly Rectangle[] MinoDisplayArea = new Rectangle[ItemCount];

        /// <summary>
        /// Zero-based page, kept by CheckKey within 0 to MaxPageCount - 1.
        /// </summary>
        private int PageIndex;
        /// <summary>
        /// Ceiling of MinoList.Count / ItemCount, fixed once the constructor ends.
        /// </summary>
        private readonly int MaxPageCount;

        /// <summary>
        /// 新たな<see cref="MinoIllustratedBookScene"/>クラスのインスタンスを生成する
        /// </summary>
        public MinoIllustratedBookScene() : base()
        {
            // タイトル
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);
            MenuTitleText.StringColor = DxColor.Black;

            // 左右矢印パネル
            LeftArrow.Location = new Point(0, MenuTitleImage.Height);
            GrayLeftArrow.Location = LeftArrow.Location;
            // The right arrow sits flush with the window's right edge on the left arrow's row; the
            // gray variants share these positions so DrawWait can swap them.
            RightArrow.Location = new Point(Program.WindowSize.Width - RightArrow.Width, LeftArrow.Y);
            GrayRightArrow.Location = RightArrow.Location;

            // コンプリート率
            var appeared = PlayData.Record.Data.TotalRecord.AppearedMinos;
            var enums = (MinoType[])Enum.GetValues(typeof(MinoType));
            CompletedText.Location = new Point(LeftArrow.X + LeftArrow.Width, LeftArrow.Y);
            // The completion ratio compares the AppearedMinos count with the number of MinoType
            // values and is set only once, when the scene is built.
            CompletedText.DrawingString = $"コンプリート率 {appeared.Count}/{enums.Length}";
            CompletedText.StringColor = DxColor.Black;

            // ページ数
            PageText.Location = new Point(0, RightArrow.Y);
            PageText.StringColor = DxColor.Black;

            // リストを生成
            foreach (MinoType mino in Enum.GetValues(typeof(MinoType)))
            {
                // Pairs stay in enum declaration order, which is also the order in which they are
                // paged.
                var contains = appeared.Contains(mino);
                var pair = new KeyValuePair<MinoType, bool>(mino, contains);
                MinoList.Add(pair);
            }

            // 画面を４分割
            var displayArea = new Rectangle(0, MenuTitleImage.Height + LeftArrow.Height,
                Program.WindowSize.Width, Program.WindowSize.Height - MenuTitleImage.Height - LeftArrow.Height);
            // Integer halving: with a width of 801 each box is 400 wide, so the last pixel column
            // is left unused.
            var minoBoxSize = new Size(displayArea.Width / 2, displayArea.Height / 2);
            var box1 = new Rectangle(displayArea.Location, minoBoxSize);
            var box2 = new Rectangle(new Point(box1.Right, box1.Y), minoBoxSize);
            var box3 = new Rectangle(new Point(box1.X, box1.Bottom), minoBoxSize);
            var box4 = new Rectangle(new Point(box2.X, box2.Bottom), minoBoxSize);
            var rects = new Rectangle[] { box1, box2, box3, box4 };

            // Minoの名前描画するための部分を生成
            for (int i = 0; i < ItemCount; i++)
            {
                // 名前表示部分
                var nameItem = DxResources.MenuItemImage.Clone();
                var rect = rects[i];
                // The name strip is placed at the bottom edge of its box.
                nameItem.Location = new Point(rect.X, rect.Bottom - nameItem.Height);
                var noNameItem = new DxRectangle
                {
                    Location = nameItem.Location,
                    Size = nameItem.Size,
                    RectangleColor = DxColor.LightGray
                };
                var nameText = new DxString(DxStringSize.Default) { DrawingArea = new Rectangle(nameItem.Location, nameItem.Size) };
                NameItems[i] = nameItem;
                NoNameItems[i] = noNameItem;
                NameTexts[i] = nameText;

                // Rectangle is a struct, so rect is a copy; shrinking it leaves rects[i] intact
                // and makes the mino area end where the name strip begins.
                rect.Height -= nameItem.Height;
                MinoDisplayArea[i] = rect;
            }

            // 最大ページ数計算
            MaxPageCount = MinoList.Count / ItemCount;
            if (MinoList.Count % ItemCount != 0)
            {
                MaxPageCount++;
            }

            // 最初のミノを表示
            SetMinoInfo();
        }

        // 選択しているミノ一覧の設定
        private void SetMinoInfo()
        {
            // 選択しているミノ列の最初のインデックス番号
            var minoBeginIndex = ItemCount * PageIndex;

            PageText.DrawingString = $"ページ {PageIndex + 1}/{MaxPageCount}";
            PageText.Location = new Point(RightArrow.X - PageText.Width, PageText.Y);

            // ４ミノ分表示する
            for (int i = 0; i < ItemCount; i++)
            {
                var index = minoBeginIndex + i;
                // On the last page the loop stops at the end of the list. Later slots keep the
                // previous page's MinoViews and texts, but DrawWait stops at the same index, so
                // they are never drawn.
                if (MinoList.Count == index)
                {
                    break;
                }

                var text = NameTexts[i];
                var pair = MinoList[index];
                if (pair.Value)
                {
                    // カラーランダム
                    var color = (BlockColor)(ColorRand.GetRandValue() + 1);
                    var mino = new MinoData(pair.Key, color);

                    // 最小矩形位置を求める（複数ブロック回避）
                    var topLeft = new Point(0, 0);
                    var bottomRight = new Point(0, 0);
                    foreach (var p in mino.PoolPlacement)
                    {
                        if (p.X < topLeft.X)
                        {
                            topLeft.X = p.X;
                        }
                        if (p.Y < topLeft.Y)
                        {
                            topLeft.Y = p.Y;
                        }

                        if (bottomRight.X < p.X)
                        {
                            bottomRight.X = p.X;
                        }
                        if (bottomRight.Y < p.Y)
                        {
                            bottomRight.Y = p.Y;
                        }
                    }
                    // The increments make the largest offsets exclusive bounds, so subtracting
                    // topLeft counts blocks rather than gaps.
                    bottomRight.X++;
                    bottomRight.Y++;

                    // 中心位置計算
                    var area = MinoDisplayArea[i];
                    var blockSize = BlockData.BlockSize;
                    var minoSize = new Size((bottomRight.X - topLeft.X) * blockSize.Width, (bottomRight.Y - topLeft.Y) * blockSize.Height);
                    // Example: a 400x200 area at (0,100) with a 3x2 mino of 20-pixel blocks
                    // (60x40) gives (0+170, 100+80) = (170,180). The division is integer, before
                    // conversion to PointF.
                    var center = (PointF)new Point(area.X + ((area.Width - minoSize.Width) / 2), area.Y + ((area.Height - minoSize.Height) / 2));

                    // 補正済み座標（複数ブロック回避）
                    mino.Location = new PointF(center.X - (topLeft.X * blockSize.Width), center.Y - (topLeft.Y * blockSize.Height));

                    MinoViews[i] = mino;

                    text.DrawingString = MinoShape.TypeToName(pair.Key);
                    text.StringColor = DxColor.White;
                }
                else
                {
                    // A null here lets DrawWait skip the shape for types that have not appeared.
                    MinoViews[i] = null;

                    text.DrawingString = "????";
                    text.StringColor = DxColor.Gray;
                }
                // Re-centred for every slot because the text width changes with each name or
                // placeholder.
                text.SetMiddleCenter();
            }
        }

        /// <summary>
        /// シーン毎のキー入力処理を行う
        /// </summary>
        protected override void CheckKey()
        {
            // Left acts only while Right is not pressed, so holding both does nothing. Each branch
            // returns, so at most one action happens per call, even when the page is already at
            // its limit.
            if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
            {
                // 前
                if (0 < PageIndex)
                {
                    PageIndex--;
                    SetMinoInfo();
                    CursorMoveSound.Play();
                }
                return;
            }

            if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
            {
                // 後
                if (PageIndex < MaxPageCount - 1)
                {
                    PageIndex++;
                    SetMinoInfo();
                    CursorMoveSound.Play();
                }
                return;
            }

            // Cancel is checked last, so it is ignored in any call where a left or right branch
            // was entered.
            if (KeyManager.Cancel.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                CancelSound.Play();
                return;
            }
        }

        /// <summary>
        /// 待ち状態の描画
        /// </summary>
        protected override void DrawWait()
        {
            BackImage.Draw();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();

            // Arrows turn gray at the first and last pages, using the same bounds that CheckKey
            // checks.
            if (0 < PageIndex)
            {
                LeftArrow.Draw();
            }
            else
            {
                GrayLeftArrow.Draw();
            }

            if (PageIndex < MaxPageCount - 1)
            {
                RightArrow.Draw();
            }
            else
            {
                GrayRightArrow.Draw();
            }

            CompletedText.Draw();
            PageText.Draw();
            for (int i = 0; i < ItemCount; i++)
            {
                var index = PageIndex * ItemCount + i;
                // Same end-of-list stop as SetMinoInfo, so leftover slot data from a fuller page
                // is never shown.
                if (MinoList.Count == index)
                {
                    break;
                }
                var pair = MinoList[index];
                if (pair.Value)
                {
                    NameItems[i].Draw();
                }
                else
                {
                    NoNameItems[i].Draw();
                }
                NameTexts[i].Draw();
                // MinoViews is null for types that have not appeared, so only their name strip and
                // placeholder are drawn.
                MinoViews[i]?.Draw();
            }
        }

        public override void CloseScene()
        {
            // Index 1 is the mino book's position in CollectionMenuScene's item list, so the
            // cursor returns to that entry.
            NextScene = new CollectionMenuScene(1);
        }
    }
}
