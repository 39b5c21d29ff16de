/*
 * Overlay that lets the user pick a room member to remove, or cancel, from a menu drawn over a
 * dimmed screen with an instruction panel at the bottom. The caller passes the members to
 * SetMembers, then calls Draw and CheckKey until IsClose turns true, and then reads IsSelected and
 * SelectedMemberId. The menu lists the member names followed by one cancel item, so an index equal
 * to the member count means no member was chosen.
 */
namespace Kowaris_ex.Secenes.MenuScenes.OnlineMatch
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.KeyInput;
    using Kowaris_ex.OnlineMatch;

    using System.Drawing;

    /// <summary>
    /// ルームメンバー削除シーンを表します。
    /// </summary>
    internal class RoomMemberRemove
    {
        /// <summary>
        /// 背景の矩形オブジェクトを取得します。
        /// </summary>
        private readonly DxRectangle BackRect = new DxRectangle();

        /// <summary>
        /// メッセージパネルを取得します。
        /// </summary>
        private readonly MessagePanel Panel = new MessagePanel();

        /// <summary>
        /// メニューアイテムマネージャを取得します。
        /// </summary>
        private readonly MenuItemManager MenuItemMng = new MenuItemManager();

        /// <summary>
        /// ルームメンバーを取得または設定します。
        /// </summary>
        private RoomInData[] Members;

        /// <summary>
        /// フォームが閉じられているかどうかを表す値を取得します。
        /// </summary>
        public bool IsClose { get; private set; }

        /// <summary>
        /// 退出するメンバーが選択されているかを表す値を取得します。
        /// </summary>
        public bool IsSelected
        {
            // This is true for any index below Members.Length. The trailing cancel item has index
            // Members.Length, so choosing it gives false. SetMembers must have been called before
            // this is read.
            get { return MenuItemMng.SelectedIndex < Members.Length; }
        }

        /// <summary>
        /// 選択されているメンバーのIDを取得します。
        /// </summary>
        public string SelectedMemberId
        {
            // Read this only while IsSelected is true, because the cancel index lies one past the
            // end of Members.
            get { return Members[MenuItemMng.SelectedIndex].Id; }
        }

        /// <summary>
        /// カーソル移動のサウンドオブジェクトを取得します。
        /// </summary>
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();

        /// <summary>
        /// 決定のサウンドオブジェクトを取得します。
        /// </summary>
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

        /// <summary>
        /// キャンセルのサウンドオブジェクトを取得します。
        /// </summary>
        private readonly DxSound CancelItemSound = DxResources.PauseSound.Clone();

        /// <summary>
        /// <see cref="RoomMemberRemove"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public RoomMemberRemove()
        {
            BackRect.Size = Program.WindowSize;
            BackRect.RectangleColor = DxColor.Black;
            BackRect.Alpha = 127;

            // The panel sits flush with the bottom of the window, and the menu's drawing area
            // takes the full width and the height left above it.
            Panel.Panel.SetCenter(Program.WindowSize.Height - Panel.Panel.Height);
            Panel.SetMessageText("退出させるメンバーを選択してください。");

            MenuItemMng.DrawingArea = new Rectangle(0, 0, Program.WindowSize.Width, Program.WindowSize.Height - Panel.Panel.Height);
        }

        /// <summary>
        /// 退出させるメンバーを設定します。
        /// </summary>
        /// <param name="members"></param>
        public void SetMembers(RoomInData[] members)
        {
            // The caller's array reference is stored as is, so SelectedMemberId reads from that
            // same array.
            Members = members;

            var menuTexts = new System.Collections.Generic.List<string>();
            System.Array.ForEach(members, (member) =>
            {
                menuTexts.Add(member.Name);
            });
            // Cancel comes last, at index members.Length; with an empty array it is the only item.
            menuTexts.Add("キャンセル");

            MenuItemMng.MenuItemTexts = menuTexts.ToArray();
            // Init runs after the texts are set. The cursor is then put on the cancel item, so
            // pressing OK straight away chooses cancel.
            MenuItemMng.Init();
            MenuItemMng.IsPress = false;
            MenuItemMng.SelectedIndex = menuTexts.Count - 1;

            // IsClose is cleared so the overlay can be shown again with a new list.
            IsClose = false;
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        public void Draw()
        {
            BackRect.DrawAlpha();

            MenuItemMng.Draw();

            Panel.Draw();
        }

        /// <summary>
        /// キー入力チェック
        /// </summary>
        public void CheckKey()
        {
            // OK closes the overlay with whatever item is under the cursor, which may be cancel.
            if (KeyManager.OK.IsNewPress)
            {
                IsClose = true;
                MenuItemMng.IsPress = true;
                SelectItemSound.Play();
                return;
            }
            if (KeyManager.Cancel.IsNewPress)
            {
                IsClose = true;
                MenuItemMng.IsPress = true;
                // Cancel forces the cancel index, so IsSelected reads false afterwards.
                MenuItemMng.SelectedIndex = Members.Length;
                CancelItemSound.Play();
                return;
            }
            
            // Moving uses IsKeepPress and only happens while the opposite key is not held, so
            // holding both keys does nothing.
            if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                MenuItemMng.MoveSelectDown();
                CursorMoveSound.Play();
                return;
            }
            if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                MenuItemMng.MoveSelectUp();
                CursorMoveSound.Play();
                return;
            }
        }
    }
}
