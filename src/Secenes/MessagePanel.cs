/*
 * Lays out a multi-line message on a cloned panel image as one centred text line per
 * newline-separated part, and draws the panel first and then the lines.
 */
using Kowaris_ex.DxUtility;
using System.Collections.Generic;
using System.Drawing;

namespace Kowaris_ex.Secenes
{
    class MessagePanel
    {
        private readonly List<DxString> MessageTextImage = new List<DxString>();

        private DxColor _MessageColor = DxColor.Black;

        public DxColor MessageColor
        {
            get => _MessageColor;
            set
            {
                _MessageColor = value;
                // Recolours lines already laid out, so a colour change needs no new SetMessageText
                // call.
                MessageTextImage.ForEach(text => text.StringColor = value);
            }
        }

        public DxImage Panel { get; private set; } = DxResources.LongPanelImage.Clone();

        public void SetMessageText(string text)
        {
            MessageTextImage.Clear();

            string[] DrawingString = text.Split('\n');
            // The whole text, centred in the panel, only supplies the top Y where the first line
            // starts.
            DxString tempImage = new DxString(text)
            {
                DrawingArea = new Rectangle(Panel.Location, Panel.Size)
            };
            tempImage.SetMiddleCenter();
            int BeginY = tempImage.Y;
            const int OneLength = 24;
            for (int i = 0; i < DrawingString.Length; i++)
            {
                DxString TextImage = new DxString(DrawingString[i])
                {
                    DrawingArea = tempImage.DrawingArea,
                    StringColor = _MessageColor
                };
                // Each line sits 24 pixels below the previous one, so three lines starting at Y
                // 100 land at 100, 124 and 148.
                TextImage.SetCenter(BeginY + (OneLength * i));
                MessageTextImage.Add(TextImage);
            }
        }

        public void Draw()
        {
            Panel.Draw();
            MessageTextImage.ForEach(text => text.Draw());
        }

    }
}
