/*
 * Shows the credits text read from a file over a dimmed title image and lets the user scroll it up
 * and down with the menu keys. The constructor loads the text and lays out the overlay and the two
 * arrows. DrawWait paints the background, the text and whichever arrows mark parts that are off
 * screen. CheckKey either moves the text 8 pixels per call or ends the scene, and closing leads
 * back to the help menu with the credit item selected.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.KeyInput;

    using System;
    using System.Drawing;
    using System.IO;
    using System.Security;
    using System.Windows.Forms;

    /// <summary>
    /// クレジットシーンを表します。
    /// </summary>
    internal class CreditScene : FadeScene
    {
        /// <summary>
        /// クレジットファイルを取得します。
        /// </summary>
        private const string CreditFile = "Credit.txt";

        /// <summary>
        /// 背景の画像オブジェクトを取得します。
        /// </summary>
        private readonly DxImage BackImage = DxResources.TitleBaseImage.Clone();

        /// <summary>
        /// フィルター矩形オブジェクトを取得します。
        /// </summary>
        private readonly DxRectangle BackRect = new DxRectangle();

        /// <summary>
        /// クレジット文字列オブジェクトを取得します。
        /// </summary>
        private readonly DxString CreditText = new DxString(DxStringSize.VerySmall);

        /// <summary>
        /// 上矢印オブジェクトを取得します。
        /// </summary>
        private readonly DxImage UpArrow = DxResources.UpArrow.Clone();

        /// <summary>
        /// 下矢印オブジェクトを取得します。
        /// </summary>
        private readonly DxImage DownArrow = DxResources.DownArrow.Clone();

        /// <summary>
        /// サウンドオブジェクトを取得します。
        /// </summary>
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        /// <summary>
        /// <see cref="CreditScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public CreditScene()
        {
            // The black rectangle covers the whole window and is drawn with alpha 178 over the
            // background image, darkening it so the white-on-dark text is readable.
            BackRect.Size = Program.WindowSize;
            BackRect.RectangleColor = DxColor.Black;
            BackRect.Alpha = 178;

            // Both arrows share a drawing area equal to the window, and SetCenter takes a Y
            // position: the up arrow sits at the top edge and the down arrow sits flush with the
            // bottom edge.
            Rectangle drawingArea = new Rectangle(new Point(), Program.WindowSize);
            UpArrow.DrawingArea = drawingArea;
            UpArrow.SetCenter(0);

            DownArrow.DrawingArea = drawingArea;
            DownArrow.SetCenter(Program.WindowSize.Height - DownArrow.Height);

            try
            {
                // If the file is absent, the text keeps its constructed value and only the
                // background is shown. Carriage returns are stripped so CRLF line endings become
                // single newlines.
                if (File.Exists(CreditFile))
                {
                    CreditText.DrawingString = File.ReadAllText(CreditFile).Replace("\r", "");
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException || ex is SecurityException)
            {
                // Only the listed file errors are caught and shown in a dialog; the scene still
                // opens, just without credit text.
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        protected override void DrawWait()
        {
            BackImage.Draw();
            BackRect.DrawAlpha();

            CreditText.Draw();

            // 見えない部分があるときは上矢印を表示
            if (CreditText.Y < 0)
            {
                UpArrow.Draw();
            }

            // 見えない部分があるときは下矢印を表示
            if (CreditText.Y + CreditText.Height >= Program.WindowSize.Height)
            {
                DownArrow.Draw();
            }
        }

        /// <summary>
        /// キー入力チェック
        /// </summary>
        protected override void CheckKey()
        {
            // Either confirm key ends the scene, and the return skips any scrolling on the same
            // call.
            if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                CancelSound.Play();
                return;
            }

            if (KeyManager.MenuDown.IsPress && !KeyManager.MenuUp.IsPress) // 下キーを押しているとき
            {
                // 下に見えない部分があるとき
                if (CreditText.Y + CreditText.Height > Program.WindowSize.Height)
                {
                    // Scrolling down moves the text up 8 pixels, but only while its bottom edge is
                    // still below the window's bottom, so movement stops once the last line has
                    // come into view.
                    CreditText.Location = new Point(CreditText.X, CreditText.Y - 8);
                }
                return;
            }

            if (KeyManager.MenuUp.IsPress && !KeyManager.MenuDown.IsPress) // 上キーを押しているとき
            {
                // 上に見えない部分があるとき
                if (CreditText.Y < 0)
                {
                    // Scrolling up moves the text down 8 pixels only while its top is above the
                    // window, so it stops once Y reaches 0 or more.
                    CreditText.Location = new Point(CreditText.X, CreditText.Y + 8);
                }
                return;
            }
        }

        /// <summary>
        /// シーン終了処理
        /// </summary>
        public override void CloseScene()
        {
            // Index 5 is the credit entry in HelpMenuScene, so the cursor returns to where the
            // user left it.
            NextScene = new HelpMenuScene(5);
        }
    }
}
