/*
 * Draws a filled anti-aliased rectangle from its own float position and size instead of the base
 * class's integer values.
 */
using System.Drawing;
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    internal class DxRectangleF : DxDrawing
    {
        /// <summary>
        /// The base centering and slide helpers change X and Y, which Draw here does not read, so
        /// this shape is positioned through LocationF.
        /// </summary>
        public PointF LocationF { get; set; }
        public SizeF SizeF { get { return new SizeF(WidthF, HeightF); } set { WidthF = value.Width; HeightF = value.Height; } }
        public float WidthF { get; set; }
        public float HeightF { get; set; }

        //プロパティ
        public DxColor RectangleColor { get; set; } = DxColor.White;

        public override void Draw()
        {
            if (EnabledDrawing)
            {
                DX.DrawBoxAA(LocationF.X, LocationF.Y, LocationF.X + WidthF, LocationF.Y + HeightF, RectangleColor.Handle, DX.TRUE);
            }
        }
    }
}
