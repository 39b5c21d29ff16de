/*
 * Shows the trophies from Trophy.GetTrophyDetails as a list of rows, each row six drawables built
 * once in the constructor at ItemHeight spacing. Scroll moves the drawables themselves together
 * with TopIndex, and DrawWait draws only the MaxDisplay rows starting at TopIndex, so the two must
 * change in step. CheckKey handles one key per frame, Cancel first, and each scroll branch is
 * bounded by 0 and MaxTopIndex.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData.TrophyData;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Kowaris_ex.Secenes.MenuScenes.Collection
{
    /// <summary>
    /// トロフィー一覧シーンを表現するクラス
    /// </summary>
    internal class TrophyScene : FadeScene
    {
        private const int MaxDisplay = 5;
        /// <summary>
        /// Row pitch in pixels; each row's condition line sits 4 pixels under its panel, so this
        /// has to cover the panel height plus that line or rows would overlap.
        /// </summary>
        private const int ItemHeight = 72;

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} スクロール\n" +
            $"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} ページ送り  {KeyManager.Cancel} 戻る");
        private readonly DxImage BackImage = DxResources.YellowBackImage.Clone();
        private readonly DxImage MenuTitleImage = DxResources.YellowMenuImage.Clone();
        private readonly DxString MenuTitleText = new DxString("トロフィー", DxStringSize.Default);

        private readonly DxImage UpArrow = DxResources.UpArrow.Clone();
        private readonly DxImage GrayUpArrow = DxResources.GrayUpArrow.Clone();
        private readonly DxImage DownArrow = DxResources.DownArrow.Clone();
        private readonly DxImage GrayDownArrow = DxResources.GrayDownArrow.Clone();
        private readonly DxImage ScrollBar = DxResources.ScrollBar.Clone();
        private readonly DxRectangle ScrollBarBack = new DxRectangle();
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        // トロフィー毎の表示部品（パネル、画像、名前、分類、現在の記録、次の条件）
        private readonly List<DxDrawing[]> Items = new List<DxDrawing[]>();

        private int TopIndex;
        private readonly int MaxTopIndex;

        /// <summary>
        /// 新たな<see cref="TrophyScene"/>クラスのインスタンスを生成する
        /// </summary>
        public TrophyScene() : base()
        {
            // タイトル
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);
            MenuTitleText.StringColor = DxColor.Black;

            // 一覧の表示範囲とスクロールバー
            int listTop = MenuTitleImage.Height + MenuTitleImage.Height / 2;
            // The gray down arrow is placed from the list's bottom edge, five rows below listTop,
            // and each active arrow copies its gray twin's location so switching between them in
            // DrawWait keeps it in place.
            GrayUpArrow.SetCenter(MenuTitleImage.Height);
            UpArrow.Location = GrayUpArrow.Location;
            GrayDownArrow.SetCenter(listTop + ItemHeight * MaxDisplay);
            DownArrow.Location = GrayDownArrow.Location;
            ScrollBarBack.Location = new Point(Program.WindowSize.Width - ScrollBar.Width, listTop);
            ScrollBarBack.Size = new Size(ScrollBar.Width, ItemHeight * MaxDisplay);
            ScrollBarBack.Alpha = 127;
            ScrollBar.Location = ScrollBarBack.Location;

            // トロフィー毎の項目を生成（ランクのパネルに画像と名前、右に分類と現在の記録、下に次の条件）
            int right = ScrollBarBack.X - 10;
            foreach (var trophy in Trophy.GetTrophyDetails())
            {
                // The nth trophy starts n rows below listTop, so rows from the sixth on begin
                // below the visible area until scrolled up.
                int y = listTop + ItemHeight * Items.Count;
                var item = trophy.ItemImage.Clone();
                item.Location = new Point(0, y);
                var icon = trophy.TrophyImage.Clone();
                icon.Location = new Point(0, y + (item.Height - icon.Height) / 2);
                var name = new DxString(trophy.Name, DxStringSize.Small);
                name.Location = new Point(icon.Width + 4, y + (item.Height - name.Height) / 2);
                var category = new DxString(trophy.Category, DxStringSize.Small) { StringColor = DxColor.Black };
                // Category and record are right-aligned to 10 pixels left of the track by
                // subtracting their own widths.
                category.Location = new Point(right - category.Width, y + 2);
                var value = new DxString(trophy.ValueText, DxStringSize.Default) { StringColor = DxColor.Black };
                value.Location = new Point(right - value.Width, y + 22);
                // A null NextCondition is shown as all ranks achieved.
                var condition = new DxString(trophy.NextCondition == null ? "全ランク達成" : "次: " + trophy.NextCondition, DxStringSize.Small)
                {
                    Location = new Point(name.X, y + item.Height + 4),
                    StringColor = DxColor.Black
                };
                Items.Add(new DxDrawing[] { item, icon, name, category, value, condition });
            }
            // Largest TopIndex that still fills the view: 12 trophies give 7, showing rows 7 to
            // 11. With five or fewer it is zero or negative, so no scroll guard in CheckKey passes
            // and Scroll, which divides by it, is never reached.
            MaxTopIndex = Items.Count - MaxDisplay;
        }

        // 指定した行数だけ一覧をスクロールする
        private void Scroll(int rows)
        {
            TopIndex += rows;
            // Shifts all rows, drawn or not, up by ItemHeight per row, so the row at TopIndex
            // always sits at listTop.
            Items.ForEach(item => Array.ForEach(item, d => d.Y -= ItemHeight * rows));
            // The thumb moves over the track's free space in proportion: track 360, thumb 60,
            // TopIndex 3 of 6 puts it 150 pixels down; multiplying before dividing keeps integer
            // steps from rounding to zero.
            ScrollBar.Y = ScrollBarBack.Y + (ScrollBarBack.Height - ScrollBar.Height) * TopIndex / MaxTopIndex;
            CursorMoveSound.Play();
        }

        /// <summary>
        /// シーン毎のキー入力処理を行う
        /// </summary>
        protected override void CheckKey()
        {
            // Checked first, so Cancel wins over any scroll key held in the same frame.
            if (KeyManager.Cancel.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                CancelSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress && 0 < TopIndex)
            {
                // Each direction needs the opposite key released, so holding both scrolls neither
                // way.
                Scroll(-1);
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress && TopIndex < MaxTopIndex)
            {
                Scroll(1);
            }
            else if (KeyManager.MenuPageLeft.IsKeepPress && !KeyManager.MenuPageRight.IsPress && 0 < TopIndex)
            {
                // A page moves up to MaxDisplay rows but stops at the top: at TopIndex 3 it moves
                // 3.
                Scroll(-Math.Min(MaxDisplay, TopIndex));
            }
            else if (KeyManager.MenuPageRight.IsKeepPress && !KeyManager.MenuPageLeft.IsPress && TopIndex < MaxTopIndex)
            {
                // Likewise clipped at the bottom: MaxTopIndex 7 and TopIndex 4 give a move of 3.
                Scroll(Math.Min(MaxDisplay, MaxTopIndex - TopIndex));
            }
        }

        /// <summary>
        /// 待ち状態の描画
        /// </summary>
        protected override void DrawWait()
        {
            BackImage.Draw();
            for (int i = TopIndex; i < Math.Min(TopIndex + MaxDisplay, Items.Count); i++)
            {
                Array.ForEach(Items[i], d => d.Draw());
            }

            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            (0 < TopIndex ? UpArrow : GrayUpArrow).Draw();
            (TopIndex < MaxTopIndex ? DownArrow : GrayDownArrow).Draw();
            ScrollBarBack.DrawAlpha();
            ScrollBar.Draw();
            KeyInfoPanel.Draw();
        }

        public override void CloseScene()
        {
            NextScene = new CollectionMenuScene(2);
        }
    }
}
