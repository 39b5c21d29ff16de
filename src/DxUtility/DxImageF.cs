/*
 * Single-handle image wrapper like DxImage, but positioned with floating-point coordinates and
 * drawn through DrawGraphF so sub-pixel placement survives. The inherited integer Location holds
 * the whole part and a private fraction holds the remainder; LocationF joins and splits them.
 */
using System.Drawing;
using System.IO;
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    internal class DxImageF : DxDrawing
    {
        private int Handle;
        /// <summary>
        /// Remainder after truncating LocationF: (10.75, 3.5) gives Location (10, 3) and fraction
        /// (0.75, 0.5); truncation goes toward zero, so -2.5 gives -2 and -0.5.
        /// </summary>
        private PointF Fraction;

        public PointF LocationF
        {
            get { return new PointF(X + Fraction.X, Y + Fraction.Y); }
            // Location is set first because the fraction is computed from the new X and Y.
            set { Location = Point.Truncate(value); Fraction = new PointF(value.X - X, value.Y - Y); }
        }
        public string FilePath { get; set; }
        public string FileName { get; private set; }
        public bool Enabled => Handle != -1;

        private DxImageF() { }

        public DxImageF(string filePath)
        {
            this.FilePath = filePath;
            this.FileName = Path.GetFileName(filePath);
            this.Handle = DX.LoadGraph(FilePath);
            DX.GetGraphSize(Handle, out var width, out var height);
            this.Size = new Size(width, height);
        }

        public DxImageF(string folderPath, string fileName)
        {
            this.FilePath = Path.Combine(folderPath, fileName);
            // FileName is taken as passed rather than extracted from the combined path.
            this.FileName = fileName;
            this.Handle = DX.LoadGraph(FilePath);
            DX.GetGraphSize(Handle, out var width, out var height);
            this.Size = new Size(width, height);
        }

        public override void Draw()
        {
            if (EnabledDrawing)
            {
                DX.DrawGraphF(LocationF.X, LocationF.Y, Handle, DX.TRUE);
            }
        }

        /// <summary>
        /// Shares the handle, so Release on either copy frees it for both; assigning LocationF
        /// restores the position and the fraction together.
        /// </summary>
        public DxImageF Clone()
        {
            return new DxImageF()
            {
                Handle = Handle,
                FilePath = FilePath,
                FileName = FileName,
                LocationF = LocationF,
                Size = new Size(Width, Height),
            };
        }

        public void Release()
        {
            DX.DeleteGraph(Handle);
        }
    }
}
