/*
 * Draws a vertical gauge: a wiped image, a translucent black overlay whose height marks the
 * unfilled share from the top, and optional gray divider lines. SetGaugeType sets image, width and
 * dividers, SetProgress sizes the overlay, and Draw renders them in that order.
 */
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;
using static Kowaris_ex.DxUtility.DxResources;

namespace Kowaris_ex.Game
{
    internal class GaugeManager
    {
        private readonly Point GaugeOrigin;
        private readonly DxRectangleF GaugeFilterRect = new DxRectangleF();
        private DxImage GaugeImage = DxResources.GaugeImage.Clone();
        private DxRectangleF[] GaugeScaleRect;

        public GaugeManager(Point gaugeOrigin)
        {
            GaugeOrigin = gaugeOrigin;

            GaugeImage = DxResources.GaugeImage.Clone();
            GaugeImage.Location = gaugeOrigin;
            GaugeImage.Alpha = 204;

            GaugeFilterRect.LocationF = gaugeOrigin;
            GaugeFilterRect.WidthF = GaugeImage.Width;
            GaugeFilterRect.RectangleColor = DxColor.Black;
            GaugeFilterRect.Alpha = 204;
        }


        public void SetGaugeType(bool isRedGauge, bool isHalfGauge, long delimiterCount)
        {
            GaugeImage = isRedGauge ? DxResources.GaugeImage.Clone() : Gauge2Image.Clone();
            GaugeImage.Location = GaugeOrigin;
            GaugeImage.Alpha = 204;

            // A half gauge uses half the image width, truncated by integer division. WipeWidth
            // limits the image to that same width, so the image and the overlay match.
            GaugeFilterRect.WidthF = isHalfGauge ? GaugeImage.Width / 2 : GaugeImage.Width;
            GaugeImage.WipeWidth = (int)GaugeFilterRect.WidthF;

            // Only a non-red half gauge moves to the right half; otherwise the overlay keeps its
            // current location.
            if (isHalfGauge && !isRedGauge)
            {
                GaugeFilterRect.LocationF = new PointF(GaugeOrigin.X + GaugeImage.Width / 2, GaugeOrigin.Y);
                GaugeImage.X = (int)GaugeFilterRect.LocationF.X;
            }

            // With 4 delimiters on a 200-pixel image, the segments are 50 pixels high, and three
            // 2-pixel lines sit at Y+49, Y+99 and Y+149. A count of 1 or less leaves the earlier
            // lines in place until ResetGaugeScale.
            if (delimiterCount > 1)
            {
                float segmentHeight = (float)GaugeImage.Height / delimiterCount;
                GaugeScaleRect = new DxRectangleF[delimiterCount - 1];

                for (int i = 0; i < GaugeScaleRect.Length; i++)
                {
                    GaugeScaleRect[i] = new DxRectangleF
                    {
                        LocationF = new PointF(GaugeImage.X, GaugeImage.Y + ((i + 1) * segmentHeight) - 1),
                        SizeF = new SizeF(GaugeImage.WipeWidth, 2),
                        Alpha = 204,
                        RectangleColor = DxColor.Gray
                    };
                }
            }
        }

        public void ResetGaugeScale()
            => GaugeScaleRect = null;


        /// <summary>
        /// percent is the filled fraction. At 0.75 on a 200-pixel image the overlay is 50 pixels
        /// tall, and an overlay under one pixel drops to zero.
        /// </summary>
        public void SetProgress(float percent)
        {
            var value = GaugeImage.Height * (1 - percent);
            GaugeFilterRect.HeightF = value < 1 ? 0 : value;
        }


        public void Draw()
        {
            GaugeImage.DrawWipeAlpha();
            GaugeFilterRect.DrawAlpha();

            if (GaugeScaleRect != null)
                Array.ForEach(GaugeScaleRect, rect => { rect.DrawAlpha(); });
        }
    }
}
