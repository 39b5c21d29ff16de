using System.Drawing;
using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.Missions
{
    /// <summary>
    /// ミッション開始時に置かれているブロック
    /// </summary>
    internal class BlockLog
    {
        /// <summary>
        /// 位置（X 列 0-9、Y 行 0-29。20-29 がメタルブロックの段）
        /// </summary>
        [JsonProperty]
        public Point Location { get; private set; }

        [JsonProperty]
        public BlockColor Color { get; private set; }

        [JsonProperty]
        public int BlockHP { get; private set; }
    }
}
