/*
 * Talks to the ranking server over a MatchConnector connection, using the one-line JSON protocol.
 * Each of the three public calls maps its game mode and option to a RankingGameMode through
 * GetRankingGameMode and builds anonymous request objects. It then hands them to Request, which
 * opens one connection per call and sends the requests in order, waiting for each reply, before
 * closing. Connection and transfer failures surface as null.
 */
using Kowaris_ex.Game;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.Properties;
using Newtonsoft.Json;
using System.Linq;

namespace Kowaris_ex.PlayData.Ranking
{
    /// <summary>
    /// ランキングサーバーへの記録の登録と、ランキング・詳細の取得。
    /// 要求は一行ずつの JSON {"C":"Post"|"List"|"Details","B":ランキング種別,"Id":プレイヤーID,"Name":プレイヤー名,"Data":GameData}、
    /// 応答は要求ごとに一行（Post: "OK"、List: RankingData の配列、Details: RankingGameData または null）。
    /// </summary>
    static class OnlineRanking
    {
        const int ServerPortNumber = 57351;

        /// <summary>
        /// Formatting.None keeps each request on one line as the protocol requires, and members at
        /// their default or null value are left out of the JSON.
        /// </summary>
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };

        /// <summary>
        /// 登録できる記録（未プレイやライン未達でないもの）をプレイヤーIDと名前とともに登録する。
        /// </summary>
        public static void PostData(params GameData[] data)
        {
            // Records that fail IsRegistrable are dropped first; for a 300-line marathon, 299
            // lines is dropped and 300 is sent. The remaining records go as separate Post requests
            // over one connection, and Record.Data.Id becomes the Id member by name inference. If
            // nothing is left, Request still connects and closes without sending. The result is
            // ignored either way, so a failed post stays silent.
            Request(data.Where(IsRegistrable)
                .Select(d => (object)new { C = "Post", B = GetRankingGameMode(d.Mode, d.Option), Record.Data.Id, Name = Settings.Default.PlayerName, Data = d })
                .ToArray());
        }

        /// <summary>
        /// ランキングを上位から取得する。
        /// </summary>
        /// <returns>失敗したらnull</returns>
        public static RankingData[] GetData(GameMode mode, object option)
        {
            var replies = Request(new { C = "List", B = GetRankingGameMode(mode, option) });
            // One request yields exactly one reply, so the answer is always at index 0.
            return replies == null ? null : JsonConvert.DeserializeObject<RankingData[]>(replies[0], JsonSettings);
        }

        /// <summary>
        /// プレイヤーIDの記録の詳細を取得する。
        /// </summary>
        /// <returns>失敗したらnull</returns>
        public static RankingGameData GetDetails(GameMode mode, object option, string id)
        {
            var replies = Request(new { C = "Details", B = GetRankingGameMode(mode, option), Id = id });
            return replies == null ? null : JsonConvert.DeserializeObject<RankingGameData>(replies[0], JsonSettings);
        }

        /// <summary>
        /// サーバーに接続して要求を一つずつ送り、応答を一行ずつ受け取る。
        /// </summary>
        /// <returns>接続・送受信に失敗したらnull</returns>
        static string[] Request(params object[] requests)
        {
            // Without a connection nothing is sent, and the caller sees null.
            var connector = MatchConnector.Connect(ServerPortNumber);
            if (connector == null) return null;

            try
            {
                var replies = new string[requests.Length];
                for (int i = 0; i < requests.Length; i++)
                {
                    // Each reply is read before the next request goes out, so replies[i] always
                    // answers requests[i].
                    if (!connector.SendData(JsonConvert.SerializeObject(requests[i], JsonSettings))) return null;
                    replies[i] = connector.ReceiveDataWait();
                    // A null or empty reply counts as a failed transfer and aborts the remaining
                    // requests.
                    if (string.IsNullOrEmpty(replies[i])) return null;
                }
                return replies;
            }
            finally
            {
                // This runs on every exit path, including the early null returns inside the loop.
                connector.CloseConnection();
            }
        }

        /// <summary>
        /// Numeric options match only when boxed as int, and endless records match by their
        /// sub-mode GameMode. Combo survival ignores its option. Anything else, such as score
        /// attack with 5 minutes, gives RankingGameMode.None.
        /// </summary>
        static RankingGameMode GetRankingGameMode(GameMode mode, object option) => (mode, option) switch
        {
            (GameMode.ScoreAttack, 1) => RankingGameMode.ScoreAttack1,
            (GameMode.ScoreAttack, 3) => RankingGameMode.ScoreAttack3,
            (GameMode.ScoreAttack, 10) => RankingGameMode.ScoreAttack10,
            (GameMode.LineMarathon, 50) => RankingGameMode.LineMarathon50,
            (GameMode.LineMarathon, 300) => RankingGameMode.LineMarathon300,
            (GameMode.LineMarathon, 1000) => RankingGameMode.LineMarathon1000,
            (GameMode.Endless, GameMode.ScoreAttack) => RankingGameMode.EndlessScoreAttack,
            (GameMode.Endless, GameMode.LineMarathon) => RankingGameMode.EndlessLineMarathon,
            (GameMode.ComboSurvival, _) => RankingGameMode.ComboSurvival,
            _ => RankingGameMode.None
        };

        /// <summary>
        /// ゲーム画面の登録条件と同じ: スコアは0より大きい、ラインマラソンは目標ライン以上、ほかは消去ラインが0より大きい。
        /// </summary>
        static bool IsRegistrable(GameData data) => GetRankingGameMode(data.Mode, data.Option) switch
        {
            RankingGameMode.ScoreAttack1 or RankingGameMode.ScoreAttack3 or RankingGameMode.ScoreAttack10 or RankingGameMode.EndlessScoreAttack => 0 < data.Score,
            RankingGameMode.LineMarathon50 or RankingGameMode.LineMarathon300 or RankingGameMode.LineMarathon1000 => (int)data.Option <= data.Lines,
            _ => 0 < data.Lines
        };
    }
}
