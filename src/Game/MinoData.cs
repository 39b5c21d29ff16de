/*
 * Models one piece as a set of blocks, with block 0 as the pivot. The constructor copies the shape
 * offsets for the type, places the other blocks around the pivot and measures the horizontal span
 * used for centering. Moving, fading and rotating act on every block relative to the pivot. The
 * offset copy is rotated along with the blocks. Ghost drawing borrows the blocks for a moment and
 * restores their position and alpha.
 */
using DxLibDLL;
using System;
using System.Drawing;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// ミノ情報
    /// </summary>
    internal class MinoData
    {
        /// <summary>
        /// 中心ブロック
        /// </summary>
        private readonly BlockData AxisBlock;

        /// <summary>
        /// 種類
        /// </summary>
        public MinoType Type { get; private set; }

        /// <summary>
        /// 色
        /// </summary>
        public BlockColor Color { get; private set; }

        /// <summary>
        /// ブロック
        /// </summary>
        public BlockData[] Blocks { get; private set; }

        /// <summary>
        /// 中心ブロックまでの距離
        /// </summary>
        public float CenterToAxis { get; private set; }

        /// <summary>
        /// 座標
        /// </summary>
        public PointF Location
        {
            // Reads only the pivot block, so this is where block 0 sits, not the centre of the
            // shape.
            get => AxisBlock.Location;
            set
            {
                // Every block shifts by the pivot's move, so the layout is kept; for example,
                // pivot (10,20) set to (30,20) moves each block 20 to the right.
                var prevLocation = AxisBlock.Location;
                float dx = value.X - prevLocation.X;
                float dy = value.Y - prevLocation.Y;

                Array.ForEach(Blocks, b =>
                {
                    b.Location = new PointF(b.Location.X + dx, b.Location.Y + dy);
                });
            }
        }

        /// <summary>
        /// 重畳表示
        /// </summary>
        public PointF GhostLocation { get; set; } = new PointF(-1000, -1000);

        /// <summary>
        /// The manager fills this from mission replay entries and leaves it null for other pieces;
        /// Clone hands on the same array reference.
        /// </summary>
        public Point[] GuideLocation { get; set; }

        /// <summary>
        /// 中心ブロックから散らばる配置
        /// </summary>
        public Point[] PoolPlacement { get; private set; }

        public float DroppingStart { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        public int Alpha
        {
            // Reports the pivot's alpha only; the setter writes every block, so the two agree
            // unless a block is changed directly.
            get => AxisBlock.Alpha;
            set
            {
                Array.ForEach(Blocks, b =>
                {
                    b.Alpha = value;
                });
            }
        }

        public MinoData(MinoType type, BlockColor color)
        {
            Type = type;
            Color = color;

            var points = MinoShape.TypeToPoints(type);
            PoolPlacement = new Point[points.Length];
            // Copied into a new array so rotating this piece never alters the shape table returned
            // for its type; Point is a value type, so the copy is independent.
            points.CopyTo(PoolPlacement, 0);

            Blocks = new BlockData[PoolPlacement.Length];
            for (int i = 0; i < Blocks.Length; i++)
            {
                Blocks[i] = new BlockData() { BlockColor = color };
            }
            // Block 0 is the pivot and keeps its default location until Location is set; the
            // others are placed relative to it.
            AxisBlock = Blocks[0];
            for (int i = 1; i < Blocks.Length; i++)
            {
                Blocks[i].Location = AxisBlock.GetShiftLocation(PoolPlacement[i]);
            }
            // Smallest and largest X offset, both starting at 0 so the pivot column is always
            // inside the span.
            float min = 0;
            float max = 0;
            foreach (var p in PoolPlacement)
            {
                if (p.X < min)
                {
                    min = p.X;
                }
                else if (max < p.X)
                {
                    max = p.X;
                }
            }
            // Half the span, measured from the pivot's left edge: offsets -1..2 give
            // Width*(2-1+1)/2, one block width, which UpdateNext subtracts to centre the piece in
            // the next panel.
            CenterToAxis = BlockData.BlockSize.Width * (max + min + 1) / 2;
        }

        /// <summary>
        /// 左回転
        /// </summary>
        public void RotateLeft()
        {
            // 見た目の回転
            var axis = AxisBlock.Location;
            foreach (var block in Blocks)
            {
                float dx = block.Location.X - axis.X;
                float dy = block.Location.Y - axis.Y;
                // Screen Y grows downward, so (dx,dy)->(dy,-dx) turns counter-clockwise on screen:
                // a block one right of the pivot ends one above it.
                block.Location = new PointF(axis.X + dy, axis.Y - dx);
            }

            // 配置の回転
            var basePoint = PoolPlacement[0];
            for (int i = 1; i < PoolPlacement.Length; i++)
            {
                float dx = PoolPlacement[i].X - basePoint.X;
                float dy = PoolPlacement[i].Y - basePoint.Y;
                // The same turn on the grid offsets, taken relative to element 0, which is left as
                // is: (1,0) becomes (0,-1).
                PoolPlacement[i] = new Point((int)dy, (int)-dx);
            }
        }

        /// <summary>
        /// 右回転
        /// </summary>
        public void RotateRight()
        {
            // 見た目の回転
            var axis = AxisBlock.Location;
            foreach (var block in Blocks)
            {
                float dx = block.Location.X - axis.X;
                float dy = block.Location.Y - axis.Y;
                // Clockwise on screen: (dx,dy)->(-dy,dx) moves a block one right of the pivot to
                // one below it.
                block.Location = new PointF(axis.X - dy, axis.Y + dx);
            }

            // 配置の回転
            var basePoint = PoolPlacement[0];
            for (int i = 1; i < PoolPlacement.Length; i++)
            {
                float dx = PoolPlacement[i].X - basePoint.X;
                float dy = PoolPlacement[i].Y - basePoint.Y;
                // Grid offsets turn the same way, so (1,0) becomes (0,1).
                PoolPlacement[i] = new Point((int)-dy, (int)dx);
            }
        }

        public void Draw()
        {
            Array.ForEach(Blocks, b => b.Draw());
        }

        public MinoData Clone()
        {
            // Rebuilt from type and colour, so the copy starts unrotated with default location and
            // alpha; only GuideLocation carries over.
            var clone = new MinoData(Type, AxisBlock.BlockColor);
            clone.GuideLocation = GuideLocation;
            return clone;
        }

        public void DrawGhost(int alpha)
        {
            // The pivot position is captured once so every block is offset from the same point
            // while blocks are moved one at a time.
            var axPoint = AxisBlock.Location;
            foreach (var block in Blocks)
            {
                var originalLocation = block.Location;
                var originalAlpha = block.Alpha;
                var gLoc = GhostLocation;
                // Each block is drawn at GhostLocation plus its offset from the pivot, then
                // position and alpha are put back so the real piece is unchanged.
                block.Location = new PointF(gLoc.X + originalLocation.X - axPoint.X, gLoc.Y + originalLocation.Y - axPoint.Y);
                block.Alpha = alpha;
                block.Draw();
                block.Alpha = originalAlpha;
                block.Location = originalLocation;
            }
        }
    }
}
