/*
 * Adds to a recorded mino the cells where a mission shows its placement guide, as listed by
 * MissionDetails.
 */
using System.Drawing;
using Kowaris_ex.Game;

namespace Kowaris_ex.PlayData.ReplayData
{
    /// <summary>
    /// ミッションのミノ（置き場所のガイド付き）
    /// </summary>
    internal class MissionMinoHistory : MinoHistory
    {
        /// <summary>
        /// ガイド表示するブロックの位置（X 列、Y 行）。ガイドが無ければ null
        /// </summary>
        public Point[] Location { get; }

        /// <summary>
        /// The JSON key must be Location to reach this constructor, and a missing key leaves the
        /// guide null.
        /// </summary>
        public MissionMinoHistory(MinoType type, BlockColor color, Point[] location) : base(type, color)
        {
            Location = location;
        }
    }
}
