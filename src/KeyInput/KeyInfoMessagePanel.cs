/*
 * Draws a translucent box in the top-right corner with up to three lines of centred key hints. The
 * lines are laid out once in the constructor, and Draw paints the box and then the text on each
 * call.
 */
using Kowaris_ex.DxUtility;
using System.Drawing;
using System.Linq;

namespace Kowaris_ex.KeyInput
{
    /// <summary>
    /// 画面右上（メニュー題名の右）に出すキー操作の案内パネル（3 行まで）
    /// </summary>
    internal class KeyInfoMessagePanel
    {
        private const int LineHeight = 16;

        /// <summary>パネルの大きさ</summary>
        public static Size PanelSize { get; } = new Size(320, LineHeight * 3);

        /// <summary>
        /// The box's right edge touches the window's right edge, and its top is at y = 0.
        /// </summary>
        private readonly DxRectangle Panel = new DxRectangle()
        {
            Location = new Point(Program.WindowSize.Width - PanelSize.Width, 0),
            Size = PanelSize,
            RectangleColor = DxColor.Black,
            Alpha = 160
        };

        private readonly DxString[] Texts;

        /// <param name="text">案内の文字列（行は \n で区切る）</param>
        public KeyInfoMessagePanel(string text)
        {
            // Lines are split on '\n' only, so "\r\n" input keeps the '\r' at the end of each
            // line.
            var lines = text.Split('\n');
            // Centres the block of lines vertically. One line gives top = (48 - 16) / 2 = 16; two
            // lines give 8, and three lines give 0.
            var top = (PanelSize.Height - (LineHeight * lines.Length)) / 2;
            Texts = lines.Select((line, i) => new DxString(line, DxStringSize.VerySmall)
            {
                DrawingArea = new Rectangle(Panel.X, top + (LineHeight * i), PanelSize.Width, LineHeight)
            }).ToArray();
            foreach (var line in Texts)
            {
                line.SetMiddle(Panel.X + 10);
            }
        }

        public void Draw()
        {
            Panel.DrawAlpha();
            foreach (var line in Texts)
            {
                line.Draw();
            }
        }
    }
}
