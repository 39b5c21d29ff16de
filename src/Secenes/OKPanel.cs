/*
 * Shows a modal message box: a half-transparent black screen cover, a message panel, and an
 * optional OK button with a spinning selection icon. Update reads the OK and Cancel keys each
 * frame, plays a sound and sets IsClose on either, and draws only while not closed. Callers set
 * the message text before updating and check IsClose afterwards.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using System.Drawing;

namespace Kowaris_ex.Secenes
{
    class OKPanel
    {
        private readonly DxRectangle BackRect = new DxRectangle();
        private readonly MessagePanel Panel = new MessagePanel();

        private readonly DxImage OkImage = DxResources.SelectMenuItemImage.Clone();
        private readonly DxString OkTextImage = new DxString("OK");

        public bool OkVisible { get; set; } = true;

        private readonly DxImage SelectedIcon = DxResources.SelectIconImage.Clone();
        private int RotateNum = 0;

        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound CancelItemSound = DxResources.PauseSound.Clone();

        /// <summary>
        /// Setting the text re-centres it inside the button area.
        /// </summary>
        public string OkText { get => OkTextImage.DrawingString; set { OkTextImage.DrawingString = value; OkTextImage.SetMiddleCenter(); } }

        public OKPanel()
        {
            BackRect.Size = Program.WindowSize;
            BackRect.RectangleColor = DxColor.Black;
            // An alpha of 127 out of 255 makes the cover roughly half transparent.
            BackRect.Alpha = 127;

            Panel.Panel.SetMiddleCenter();
            var p = Panel.Panel;

            // The button row spans the window width directly below the panel, and the button is
            // then centred in that row.
            OkImage.DrawingArea = new Rectangle(0, p.Location.Y + p.Height, Program.WindowSize.Width, OkImage.Height);
            OkImage.SetMiddleCenter();

            OkTextImage.DrawingArea = new Rectangle(OkImage.Location, new Size(OkImage.Width, OkImage.Height));
            OkTextImage.StringColor = DxColor.Black;
            OkTextImage.SetMiddleCenter();

            SelectedIcon.DrawingArea = OkTextImage.DrawingArea;
            SelectedIcon.SetMiddle(OkImage.Location.X + 15);
        }

        public void SetMessageText(string text)
            => Panel.SetMessageText(text);

        public bool IsClose { get; private set; }

        public void Update()
        {
            CheckKey();

            if (!IsClose) Draw();
        }

        public void CheckKey()
        {
            // IsClose is reset on each check, so it is true only for the frame of the key press.
            IsClose = false;
            if (KeyManager.OK.IsNewPress)
            {
                IsClose = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                IsClose = true;
                CancelItemSound.Play();
            }
        }

        public void Draw()
        {
            BackRect.DrawAlpha();
            Panel.Draw();
            if (OkVisible)
            {
                OkImage.Draw();
                OkTextImage.Draw();
                SelectedIcon.Rotate(RotateNum);
                // The icon turns 6 degrees per draw and wraps at 360, so 354 becomes 0.
                RotateNum = (RotateNum + 6) % 360;
            }
        }
    }
}
