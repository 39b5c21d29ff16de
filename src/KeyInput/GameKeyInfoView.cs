/*
 * Shows a semi-transparent black box in the middle of the screen. It lists a title, each gameplay
 * action's description beside its assigned key, and a closing hint. All text is created once in
 * the constructor, positioned from the box's location, so the box must be centred before any text
 * is made. Key labels are read at construction, so a view built before a key is reassigned keeps
 * showing the old key.
 */
using Kowaris_ex.DxUtility;
using System.Drawing;
using System.Linq;

namespace Kowaris_ex.KeyInput
{
    /// <summary>
    /// ゲームの操作キーの一覧（ゲームやゲームメニューの「キー操作表示」）
    /// </summary>
    internal class GameKeyInfoView
    {
        private const int LineHeight = 26;

        private static readonly KeyInfo[] GameKeys =
        {
            KeyManager.Left, KeyManager.Right, KeyManager.LeftRotate, KeyManager.RightRotate, KeyManager.SoftDrop,
            KeyManager.HardDrop, KeyManager.QuickHardDrop, KeyManager.ZeroHardDrop, KeyManager.ZeroQuickHardDrop, KeyManager.Pause
        };

        /// <summary>
        /// The height has room for the title, one row per key, a blank row and the closing row.
        /// With 10 keys that is 13 rows: 26 × 13 + 20 = 358.
        /// </summary>
        private readonly DxRectangle Back = new DxRectangle()
        {
            Size = new Size(440, (LineHeight * (GameKeys.Length + 3)) + 20),
            RectangleColor = DxColor.Black,
            Alpha = 200
        };

        private readonly DxString[] Texts;

        public GameKeyInfoView()
        {
            // Must run before the texts are built, because NewText reads Back.X and Back.Y.
            Back.SetMiddleCenter();
            // Rows 1 to 10 hold the keys. Row 11 is left blank, and the closing hint goes on row
            // GameKeys.Length + 2, which is row 12.
            Texts = new[] { NewText("キー操作", 30, 0) }
                .Concat(GameKeys.SelectMany((key, i) => new[] { NewText(key.Text, 30, i + 1), NewText(key.ToString(), 300, i + 1) }))
                .Append(NewText($"{KeyManager.OK} {KeyManager.Cancel} 閉じる", 30, GameKeys.Length + 2))
                .ToArray();
        }

        /// <summary>row 行目の x の位置に文字列を置く</summary>
        private DxString NewText(string text, int x, int row)
            => new DxString(text, DxStringSize.Small) { Location = new Point(Back.X + x, Back.Y + 10 + (LineHeight * row)) };

        public void DrawWait()
        {
            Back.DrawAlpha();
            foreach (var text in Texts)
            {
                text.Draw();
            }
        }
    }
}
