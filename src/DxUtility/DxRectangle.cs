/*
 * Draws a filled rectangle in one color from the base class's X, Y, Width and Height, but only
 * when drawing is enabled.
 */
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    internal class DxRectangle : DxDrawing
    {
        //プロパティ
        public DxColor RectangleColor { get; set; } = DxColor.White;

        public override void Draw()
        {
            if (EnabledDrawing)
            {
                DX.DrawBox(X, Y, X + Width, Y + Height, RectangleColor.Handle, DX.TRUE);
            }
        }
    }
}
