using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.Missions
{
    /// <summary>
    /// ミッション一覧に載るミッションの基本データ
    /// </summary>
    internal class MissionBaseData
    {
        /// <summary>
        /// ミッションID（詳細データのファイル名、クリア記録のキー）
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }

        /// <summary>
        /// クリア条件
        /// </summary>
        [JsonProperty]
        public MissionRequirement Requirement { get; private set; }

        /// <summary>
        /// Combo の条件のコンボ数
        /// </summary>
        [JsonProperty]
        public int ComboCount { get; private set; }

        /// <summary>
        /// Line の条件のライン数
        /// </summary>
        [JsonProperty]
        public int LineCount { get; private set; }

        /// <summary>
        /// ゲーム設定（変更しないなら null）
        /// </summary>
        [JsonProperty]
        public TrainingSettings Training { get; private set; }
    }
}
