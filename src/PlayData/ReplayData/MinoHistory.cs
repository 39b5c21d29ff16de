/*
 * Records one mino's shape and color as it appeared, set once in the constructor;
 * MissionMinoHistory extends it with guide cells.
 */
using Kowaris_ex.Game;

namespace Kowaris_ex.PlayData.ReplayData
{
    /// <summary>
    /// 出現したミノの記録（リプレイ、対戦の送信データ、ミッションで使う）
    /// </summary>
    internal class MinoHistory
    {
        /// <summary>
        /// ミノの形
        /// </summary>
        public MinoType Type { get; }

        /// <summary>
        /// ミノの色
        /// </summary>
        public BlockColor Color { get; }

        /// <summary>
        /// With no setters, Newtonsoft.Json fills the properties through this constructor, matching
        /// parameter names to JSON keys.
        /// </summary>
        public MinoHistory(MinoType type, BlockColor color)
        {
            Type = type;
            Color = color;
        }
    }
}
