/*
 * Shows the chain count and the added-score text in the upper half of the block pool for 60 draw
 * calls after each triggering frame. The draw methods are called every frame with a flag. A set
 * flag restarts the counter and updates the text, and each call after that draws the text and
 * counts down.
 */
using System.Drawing;

namespace Kowaris_ex.Game
{
    internal class ChainManager
    {
        private readonly DxUtility.DxString ChainText = new DxUtility.DxString(DxUtility.DxStringSize.Large);
        private readonly DxUtility.DxString AddingScoreText = new DxUtility.DxString(DxUtility.DxStringSize.Default);

        private int ChainVisibleFrameCount = 0;
        private int AddingScoreFrameCount = 0;

        public ChainManager(Point blockPoolOrigin)
        {
            Size size = new Size(GameManager.BlockPoolSize.Width, GameManager.BlockPoolSize.Height / 2);
            Rectangle drawingArea = new Rectangle(blockPoolOrigin, size);
            ChainText.DrawingArea = drawingArea;
            AddingScoreText.DrawingArea = drawingArea;
            AddingScoreText.StringColor = DxUtility.DxColor.Yellow;
        }

        public void Init()
        {
            AddingScoreFrameCount = 0;
            ChainVisibleFrameCount = 0;
        }

        /// <summary>
        /// Colour fades from white at 1 chain toward orange at 9, e.g. 5 chains gives (255, 199,
        /// 142). From 10 to 19 chains, green moves from 127 toward 0, e.g. 15 gives (255, 64, 0).
        /// At 20 or more the text is pure red.
        /// </summary>
        public void DrawChain(bool isChainFrame, int chainCount, int topPosition)
        {
            if (isChainFrame)
            {
                ChainVisibleFrameCount = 60;
                if (chainCount < 10)
                {
                    int color2 = 0xFF - (0xFF * (chainCount - 1) / 9 / 2);
                    int color3 = 0xFF - (0xFF * (chainCount - 1) / 9);
                    ChainText.StringColor = new DxUtility.DxColor(0xFF, color2, color3);
                }
                else if (chainCount < 20)
                {
                    int color2 = 0x7F - (0x7F * (chainCount - 10) / 10);
                    ChainText.StringColor = new DxUtility.DxColor(0xFF, color2, 0);
                }
                else
                {
                    ChainText.StringColor = new DxUtility.DxColor(0xFF, 0, 0);
                }
                ChainText.DrawingString = $"{chainCount} Chain" + (chainCount == 1 ? "" : "s");
            }
            if (0 < ChainVisibleFrameCount)
            {
                ChainVisibleFrameCount--;
                // The chain text is placed with topPosition - 50, which is 30 less than the value
                // used for the score text.
                ChainText.SetCenter(topPosition - 50);
                ChainText.Draw();
            }
        }

        /// <summary>
        /// The score is shown with a leading plus sign and stays until the next flagged call
        /// replaces it.
        /// </summary>
        public void DrawAddingScore(bool isAddingScoreFrame, long score, int topPosition)
        {
            if (isAddingScoreFrame)
            {
                AddingScoreFrameCount = 60;
                AddingScoreText.DrawingString = $"+{score}";
            }
            if (0 < AddingScoreFrameCount)
            {
                AddingScoreFrameCount--;
                AddingScoreText.SetCenter(topPosition - 20);
                AddingScoreText.Draw();
            }
        }
    }
}
