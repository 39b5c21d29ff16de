using System.Drawing;
using System.Linq;
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Secenes.MenuScenes
{
    /// <summary>
    /// メニュー項目の管理を行う
    /// </summary>
    class MenuItemManager
    {
        /// <summary>
        /// メニュー項目表示エリアの矩形
        /// </summary>
        public Rectangle DrawingArea { get; set; } = new Rectangle(new Point(0, 0), Program.WindowSize);

        /// <summary>
        /// 表示するメニュー項目のテキスト
        /// </summary>
        public string[] MenuItemTexts { get; set; }

        /// <summary>
        /// 表示するメニュー項目の数
        /// </summary>
        private int MenuItemCount => MenuItemTexts.Length;

        /// <summary>
        /// メニュー項目の配列
        /// </summary>
        private DxImage[] MenuItemImages;

        /// <summary>
        /// メニュー項目の文章の配列
        /// </summary>
        DxString[] MenuItemTextImages;

        /// <summary>
        /// メニュー項目の規定画像
        /// </summary>
        private readonly DxImage MenuItemImage = DxResources.MenuItemImage.Clone();

        /// <summary>
        /// メニュー項目の選択中の画像
        /// </summary>
        private readonly DxImage SelectMenuItemImage = DxResources.SelectMenuItemImage.Clone();

        
        /// <summary>
        /// メニュー項目の選択中の文章
        /// </summary>
        private readonly DxString SelectMenuItemTextImage = new DxString(DxStringSize.Default);

        /// <summary>
        /// 選択中の矢印
        /// </summary>
        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();

        /// <summary>
        /// メニュー項目が選択された際の画像
        /// </summary>
        private readonly DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();

        private int RotateNum = 0;

        /// <summary>
        /// 選択状態
        /// </summary>
        private int _SelectedIndex;
        /// <summary>
        /// メニュー項目の選択状態
        /// </summary>
        public int SelectedIndex
        {
            get => _SelectedIndex;
            set
            {
                _SelectedIndex = value;
                DxImage menuImage = MenuItemImages[value];
                DxString menuTextImage = MenuItemTextImages[value];

                SelectMenuItemImage.Location = menuImage.Location;

                SelectMenuItemTextImage.Location = menuTextImage.Location;
                SelectMenuItemTextImage.DrawingString = menuTextImage.DrawingString;

                SelectIconImage.Location = new Point(menuImage.X + 15, menuImage.Y + 8);

                PressMenuItemImage.Location = menuImage.Location;
            }
        }

        /// <summary>
        /// 各領域が使用未使用かどうか
        /// </summary>
        public bool[] ValidStates { get; private set; }

        public void SetMenuText(int index, string text)
        {
            DxString menu = MenuItemTextImages[index];
            menu.DrawingString = text;
            menu.SetCenter(menu.Y);
        }

        /// <summary>
        /// 押されたかどうか
        /// </summary>
        public bool IsPress { get; set; }

        /// <summary>
        /// 選択されたメニュー項目の座標
        /// </summary>
        public Point SelectMenuItemLocation => SelectMenuItemImage.Location;

        /// <summary>
        /// メニュー項目の描画横幅
        /// </summary>
        public int MenuItemWidth => SelectMenuItemImage.Width;

        /// <summary>
        /// メニュー項目の描画高さ
        /// </summary>
        public int MenuItemHeight => SelectMenuItemImage.Height;

        /// <summary>
        /// 無効状態の背景
        /// </summary>
        readonly DxRectangle GrayOutItem = new DxRectangle();

        /// <summary>
        /// 無効状態のテキスト
        /// </summary>
        readonly DxString GrayOutMenuItemTextImage = new DxString(DxStringSize.Default);

        /// <summary>
        /// 初期化部
        /// </summary>
        public void Init()
        {
            MenuItemImages = new DxImage[MenuItemCount];
            MenuItemTextImages = new DxString[MenuItemCount];

            // メニュー項目の総高さ
            int menuItemAllHeight = MenuItemImage.Height * MenuItemCount;

            // インターバルの高さ
            int intervalHeight = (DrawingArea.Height - menuItemAllHeight) / (MenuItemCount + 1);

            // インターバル＋メニュー項目の高さ
            int interAndMenuHeight = intervalHeight + MenuItemImage.Height;

            //** インターバル＋メニュー項目の高さ分
            //  それぞれのメニュー項目を等間隔に並べる
            //*
            // 最初のインターバル始点座標
            int topY = DrawingArea.Y + intervalHeight;

            for (int i = 0; i < MenuItemCount; i++)
            {
                DxImage menuItem = MenuItemImage.Clone();

                // インターバル終了座標＋メニューの長さで中央に持ってくる
                int itemY = topY + interAndMenuHeight * i;

                menuItem.DrawingArea = DrawingArea;
                menuItem.SetCenter(itemY);

                MenuItemImages[i] = menuItem;

                // 中央に持ってくる
                var txt = new DxString(MenuItemTexts[i], DxStringSize.Default) { DrawingArea = DrawingArea };
                txt.SetCenter(menuItem.Y + 15);
                MenuItemTextImages[i] = txt;
            }

            ValidStates = Enumerable.Repeat(true, MenuItemCount).ToArray();
            GrayOutItem.Size = MenuItemImage.Size;
            GrayOutItem.RectangleColor = DxColor.LightGray;

            GrayOutMenuItemTextImage.StringColor = DxColor.Gray;
            SelectMenuItemTextImage.StringColor = DxColor.Black;
        }

        /// <summary>
        /// 選択を一つ下に
        /// </summary>
        public void MoveSelectDown()
        {
            SelectedIndex = (SelectedIndex + 1) % MenuItemCount;
            if (!ValidStates[SelectedIndex]) MoveSelectDown();
        }

        /// <summary>
        /// 選択を一つ上に
        /// </summary>
        public void MoveSelectUp()
        {
            SelectedIndex = (MenuItemCount + SelectedIndex - 1) % MenuItemCount;
            if (!ValidStates[SelectedIndex]) MoveSelectUp();
        }
        
        /// <summary>
        /// 描画処理
        /// </summary>
        public void Draw()
        {
            // 全てのメニュー項目を描く
            for (int i = 0; i < MenuItemCount; i++)
            {
                if (ValidStates[i])
                {
                    MenuItemImages[i].Draw();
                    MenuItemTextImages[i].Draw();
                }
                else
                {
                    GrayOutItem.Location = MenuItemImages[i].Location;
                    GrayOutItem.Draw();

                    GrayOutMenuItemTextImage.DrawingString = MenuItemTextImages[i].DrawingString;
                    GrayOutMenuItemTextImage.Location = MenuItemTextImages[i].Location;
                    GrayOutMenuItemTextImage.Draw();
                }
            }

            // 押されていたら押された後の画像を
            // 平常ならマーカー画像を描く
            if (IsPress)
            {
                PressMenuItemImage.Draw();
                SelectMenuItemTextImage.Draw();
            }
            else
            {
                SelectMenuItemImage.Draw();
                SelectMenuItemTextImage.Draw();

                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }
        }
    }
}
