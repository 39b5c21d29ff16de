/*
 * Plain data holder for one candidate mino placement, with no logic of its own. BottomHeight and
 * DamageIndex start at -1, the other members start at zero, null or false, and ContactBlockCount
 * is a public field rather than a property.
 */
using System.Drawing;

namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// CPUのミノ配置候補クラス
    /// </summary>
    internal class PositionCandidate
    {
        public int BottomHeight { get; set; } = -1;
        public int DamageIndex { get; set; } = -1;
        public int ContactBlockCount;
        public Point PoolLocation { get; set; }
        public Point[] Locations { get; set; }
        public int RotationCount { get; set; }
        public int Weight { get; set; }
        public bool IsGameover { get; set; }
        public bool IsPoolTop { get; set; }
    }
}
