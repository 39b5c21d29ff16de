/*
 * Loads one mission's playable content and ties it to its entry in the mission list. That content
 * is the minos with their optional placement guides, the hole positions for added metal rows, and
 * the starting blocks. Load first reads the list through MissionMasterData.Load and looks the ID
 * up there, and only then reads the mission's own file. Because of this order, an ID missing from
 * the list is refused even if its file exists. Every failure returns null with a message, and the
 * two arrays stay empty when the file omits them.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using Kowaris_ex.PlayData.ReplayData;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.Missions
{
    /// <summary>
    /// ミッション1つの詳細（Mission/&lt;Id&gt;.dat）
    /// </summary>
    internal class MissionDetails
    {
        /// <summary>
        /// ミッション一覧にある基本データ
        /// </summary>
        [JsonIgnore]
        public MissionBaseData BaseData { get; private set; }

        /// <summary>
        /// ミッション一覧での位置
        /// </summary>
        [JsonIgnore]
        public int Index { get; set; }

        /// <summary>
        /// 出てくるミノ（先頭の1つは開始前に表示されるだけで、開始時に次のミノへ進むので操作しない）
        /// </summary>
        [JsonProperty]
        public MissionMinoHistory[] Minos { get; private set; }

        /// <summary>
        /// 追加されるメタルブロックの段の穴の位置（1-8）。尽きたらランダム
        /// </summary>
        [JsonProperty]
        public int[] HolePositions { get; private set; } = new int[0];

        /// <summary>
        /// 開始時に置かれているブロック
        /// </summary>
        [JsonProperty]
        public BlockLog[] BlockLogs { get; private set; } = new BlockLog[0];

        /// <summary>
        /// ミッションを読み込む。一覧に無い ID や読み込みの失敗は null
        /// </summary>
        public static MissionDetails Load(string missionId, out string errorMessage)
        {
            // A failed list load has already set errorMessage, which is passed through unchanged.
            MissionMasterData master = MissionMasterData.Load(out errorMessage);
            if (master == null)
                return null;
            // FirstOrDefault stops at the first matching Id, so a duplicate later in the list is
            // never used.
            MissionBaseData baseData = master.MissionData.FirstOrDefault(data => data.Id == missionId);
            if (baseData == null)
            {
                errorMessage = $"ミッション {missionId} がありません。";
                return null;
            }
            try
            {
                // The file name is the ID plus .dat; for example, ID A01 reads A01.dat in the
                // mission folder.
                var details = JsonConvert.DeserializeObject<MissionDetails>(File.ReadAllText(Path.Combine(PublicFolders.MissionFolder, missionId + ".dat")));
                // BaseData is JsonIgnore and has a private setter, so it can only be attached
                // here, after deserialization; on success errorMessage keeps the empty value set
                // by the list load.
                details.BaseData = baseData;
                return details;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException || e is JsonException)
            {
                errorMessage = "ミッションデータの読み込みに失敗しました。\n" + e.Message;
                return null;
            }
        }
    }
}
