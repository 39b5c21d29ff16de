/*
 * Reads the ordered mission list from one file in the mission folder, which MissionDetails.Load
 * uses to turn an ID into its base data. On a file or JSON error Load returns null with a message,
 * and on success it leaves the message empty.
 */
using System;
using System.IO;
using System.Security;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.Missions
{
    /// <summary>
    /// ミッション一覧（Mission/MissionMaster.dat）
    /// </summary>
    internal class MissionMasterData
    {
        /// <summary>
        /// The path is built once, when the type is first used.
        /// </summary>
        private static readonly string MasterFile = Path.Combine(PublicFolders.MissionFolder, "MissionMaster.dat");

        /// <summary>
        /// ミッションの基本データ（一覧の順）
        /// </summary>
        [JsonProperty]
        public MissionBaseData[] MissionData { get; private set; }

        /// <summary>
        /// ミッション一覧を読み込む。失敗したら null
        /// </summary>
        public static MissionMasterData Load(out string errorMessage)
        {
            // The message is cleared first so that a successful load never returns a stale
            // message.
            errorMessage = "";
            try
            {
                return JsonConvert.DeserializeObject<MissionMasterData>(File.ReadAllText(MasterFile));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException || e is JsonException)
            {
                errorMessage = "ミッションデータの読み込みに失敗しました。\n" + e.Message;
                return null;
            }
        }
    }
}
