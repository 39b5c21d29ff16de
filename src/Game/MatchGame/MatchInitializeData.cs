using Kowaris_ex.PlayData.ReplayData;
using Newtonsoft.Json;

namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// マッチング試合の開始カウント時に送信する初期化データ
    /// </summary>
    class MatchInitializeData
    {
        /// <summary> 穴 </summary>
        [JsonProperty("H")]
        public int[] HolePositions { get; set; } = null;

        /// <summary> ミノ </summary>
        [JsonProperty("M")]
        public MinoHistory[] Minos { get; set; } = null;

        /// <summary> 邪魔ブロックの穴位置 </summary>
        [JsonProperty("JH")]
        public int[] JammingHoles { get; set; } = null;

        /// <summary> 邪魔ブロックの色 </summary>
        [JsonProperty("JC")]
        public BlockColor[] JammingColors { get; set; } = null;

        /// <summary> プレイヤーID </summary>
        [JsonProperty("I")]
        public string Id { get; set; } = "";
    }
}
