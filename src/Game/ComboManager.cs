/*
 * Shows a combo banner with sounds when a combo of at least 5 ends: a dark strip across the middle
 * of the block pool showing the combo count, which fades in and then out. Draw must be called
 * every frame with the finish flag. The timer and fade state live in the fields, and Init clears
 * them.
 */
using Kowaris_ex.DxUtility;
using System.Drawing;

namespace Kowaris_ex.Game
{
    internal class ComboManager
    {
        private bool IsShowComboText = false;
        private int ComboViewFrame = 0;

        private readonly DxRectangle ComboBack = new DxRectangle();
        private readonly DxString ComboText = new DxString(DxStringSize.Large);
        private readonly DxSound ComboSound1 = DxResources.ComboSound1.Clone();
        private readonly DxSound ComboSound2 = DxResources.ComboSound2.Clone();
        private readonly DxSound ComboSound3 = DxResources.ComboSound3.Clone();
        private readonly DxSound ComboSound4 = DxResources.ComboSound4.Clone();
        private readonly DxSound ComboSound5 = DxResources.ComboSound5.Clone();

        public ComboManager(Point blockPoolOrigin)
        {
            Rectangle drawingArea = new Rectangle(blockPoolOrigin, GameManager.BlockPoolSize);
            ComboBack.DrawingArea = drawingArea;
            ComboBack.Size = new Size(drawingArea.Width, 100);
            ComboBack.SetMiddleCenter();
            ComboBack.RectangleColor = DxColor.Black;
            ComboBack.MaxAlpha = 102;
            ComboText.DrawingArea = drawingArea;
        }

        public void Init()
        {
            IsShowComboText = false;
            ComboViewFrame = 0;
            ComboBack.Alpha = 0;
            ComboText.Alpha = 0;
        }

        /// <summary>
        /// Scales the current volumes, so calls compound. A rate of 0.5 applied twice gives a
        /// quarter, and each result is truncated, e.g. 255 becomes 127.
        /// </summary>
        public void SetSoundVolumeRate(float rate)
        {
            ComboSound1.Volume = (int)(ComboSound1.Volume * rate);
            ComboSound2.Volume = (int)(ComboSound2.Volume * rate);
            ComboSound3.Volume = (int)(ComboSound3.Volume * rate);
            ComboSound4.Volume = (int)(ComboSound4.Volume * rate);
            ComboSound5.Volume = (int)(ComboSound5.Volume * rate);
        }

        public void Draw(bool isComboFinishFrame,int comboCount)
        {
            // Sounds 1 and 2 play for every banner. Sound 3 is added from 10 combos, then sound 4
            // for 15 to 19 combos or sound 5 from 20.
            if (isComboFinishFrame && 5 <= comboCount)
            {
                IsShowComboText = true;
                ComboViewFrame = 0;
                ComboText.DrawingString = $"{comboCount} Combos";
                ComboText.SetMiddleCenter();
                ComboSound1.Play();
                ComboSound2.Play();
                if (10 <= comboCount)
                {
                    ComboSound3.Play();
                    if (20 <= comboCount)
                    {
                        ComboSound5.Play();
                    }
                    else if (15 <= comboCount)
                    {
                        ComboSound4.Play();
                    }
                }
            }
            if (IsShowComboText)
            {
                // The counter is raised before the test, so calls 1 to 59 after the trigger fade
                // in and later calls fade out. The banner ends when the text fade-out reports
                // completion.
                ComboViewFrame++;
                if (ComboViewFrame < 60)
                {
                    ComboBack.FadeIn(20);
                    ComboText.FadeIn(40);
                }
                else
                {
                    ComboBack.FadeOut(20);
                    if (ComboText.FadeOut(40))
                    {
                        IsShowComboText = false;
                    }
                }
            }
        }
    }
}
