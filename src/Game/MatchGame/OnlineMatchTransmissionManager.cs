/*
 * Exchanges play data with online opponents through a MatchConnector. The local game is serialized
 * to JSON and sent, while remote games, keyed by player id, are driven by replaying the data they
 * send. A round starts with SendInitData and ReceiveInitData, which seed each remote game's replay
 * details and jamming queues. During play, UpdateOpponentPlayData consumes incoming messages and
 * steps the remote games forward, while SendOwnPlayData sends the local frame only when it changed
 * or after a skip limit. Plain-text messages of the form "Empty", "Finished id", "Rematch id" and
 * "Remove id" share the channel with the JSON, and removing a member drops it from both the game
 * dictionary and the rematch set.
 */
using Kowaris_ex.OnlineMatch;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Kowaris_ex.PlayData.ReplayData;

namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// オンライン対戦通信クラス
    /// </summary>
    internal class OnlineMatchTransmissionManager
    {
        /// <summary>
        /// Keyed by PlayerId; entries are removed when a "Remove id" message arrives.
        /// </summary>
        private readonly Dictionary<string, GameManager> RightGameDictionary = new Dictionary<string, GameManager>();
        private readonly MatchConnector Connector;
        private readonly GameManager LeftGame;
        /// <summary>
        /// Appended on every actual send and cleared by SendInitData.
        /// </summary>
        private readonly List<MatchPlayData> MatchPlayDataHistory = new List<MatchPlayData>();
        /// <summary>
        /// Holds messages that failed to parse as init data in ReceiveInitData;
        /// UpdateOpponentPlayData reads these before new network data.
        /// </summary>
        private readonly Queue<string> FlyingData = new Queue<string>();
        private readonly bool IsTeamMatch;

        private const string RemoveString = "Remove";
        /// <summary>
        /// Null until the first send of a round; it is compared against the new frame to decide
        /// whether to send.
        /// </summary>
        private MatchPlayData BeforeFrameData;
        private int SkipFrameCount;
        /// <summary>
        /// With one opponent, three unchanged frames are skipped and the fourth is sent anyway.
        /// Example: SkipFrameCount goes 0 to 1 to 2 to 3, then 3 &lt;= 3 triggers a send.
        /// </summary>
        private const int SingleMaxFrameCount = 3;
        /// <summary>
        /// With more than one opponent, up to 15 unchanged frames are skipped before a forced send.
        /// </summary>
        private const int MultiMaxFrameCount = 15;

        /* 再戦 */

        private readonly HashSet<string> RematchIds = new HashSet<string>();

        /* 固定値 */

        /// <summary>
        /// Jsonのシリアライズ/デシリアライズ時の設定
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings()
        {
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };

        /// <summary>
        /// 空文字（何もしない）のデータを送信する際に使用する固定値
        /// </summary>
        private const string EmptyString = "Empty";

        /// <summary>
        /// 消去完了の際に使用する固定値
        /// </summary>
        private const string FinishedString = "Finished";

        /// <summary>
        /// 再戦の際に使用する固定値
        /// </summary>
        private const string RematchString = "Rematch";

        /* プロパティ */

        /// <summary>
        /// 対戦相手全員のプレイ画面
        /// </summary>
        public GameManager[] RightGames => RightGameDictionary.Values.ToArray();

        /* コンストラクタ */

        public OnlineMatchTransmissionManager(MatchConnector connector, GameManager leftGame, GameManager[] rightGames, bool isTeamMatch)
        {
            Connector = connector;
            LeftGame = leftGame;
            // Dictionary.Add throws if two remote games share a PlayerId.
            Array.ForEach(rightGames, game => RightGameDictionary.Add(game.PlayerId, game));
            IsTeamMatch = isTeamMatch;
        }

        /* メソッド */

        /// <summary>
        /// ラインレースの場合のライン数を求める
        /// </summary>
        /// <param name="targetGame">ゲーム</param>
        /// <returns>指定したゲームのライン数</returns>
        public long GetLineCount(GameManager targetGame)
        {
            // In team matches the result is the whole team's total: the local game counts when it
            // shares the target's team, and so does each remote game on that team.
            if (IsTeamMatch)
            {
                long lineCount = 0;
                // A game's count is its stored total plus the current game's lines while it is
                // still alive. Example: total 40, current 7, not over gives 47.
                if (targetGame.Team == LeftGame.Team) lineCount += LeftGame.TotalLineCount + (LeftGame.IsGameover ? 0 : LeftGame.NowGameData.Lines);

                foreach (var pair in RightGameDictionary)
                {
                    if (pair.Value.Team == targetGame.Team) lineCount += pair.Value.TotalLineCount + (pair.Value.IsGameover ? 0 : pair.Value.NowGameData.Lines);
                }
                return lineCount;
            }

            return targetGame.TotalLineCount + (targetGame.IsGameover ? 0 : targetGame.NowGameData.Lines);
        }

        /// <summary>
        /// リモートメンバーを削除するための文字列か確認
        /// </summary>
        /// <param name="response">サーバレスポンス</param>
        /// <returns>削除するための文字列（Remove）であればtrue</returns>
        private bool CheckRemoveMember(string response)
        {
            // Expects exactly "Remove id". Any other token count is ignored, and nothing is
            // removed.
            if (string.IsNullOrEmpty(response)) return false;
            if (response.StartsWith(RemoveString))
            {
                string[] splits = response.Split(' ');
                if (splits.Length != 2) return false;

                // Removing an id that is not present changes neither collection.
                RematchIds.Remove(splits[1]);
                RightGameDictionary.Remove(splits[1]);

                // True only when the last opponent has gone, so callers read true as everyone
                // having disconnected.
                return RightGameDictionary.Count == 0;
            }
            return false;
        }

        /// <summary>
        /// 対戦相手にInitDataを送信する
        /// </summary>
        /// <returns>送信に成功したらtrueを返す（対戦相手が切断した場合はfalseを返す）</returns>
        public bool SendInitData(bool isRevival)
        {
            // Resets the per-round send state, so the first frame of the new round is compared
            // against no earlier frame within the skip count.
            SkipFrameCount = 0;
            MatchPlayDataHistory.Clear();
            FlyingData.Clear();

            var initData = new MatchInitializeData()
            {
                Id = LeftGame.PlayerId,
                HolePositions = LeftGame.GetMatchHoleData(),
                Minos = LeftGame.GetMatchMinoData(),
                JammingHoles = LeftGame.JammingMng.HolePositions.ToArray(),
                JammingColors = LeftGame.JammingMng.Colors.ToArray()
            };

            string data;
            // On revival the init data is wrapped in MatchPlayData, so peers receive it through
            // the InitializeData branch of UpdateOpponentPlayData rather than through
            // ReceiveInitData.
            if (isRevival) data = JsonConvert.SerializeObject(new MatchPlayData() { Id = LeftGame.PlayerId, InitializeData = initData }, JsonSettings);
            else data = JsonConvert.SerializeObject(initData, JsonSettings);

            return Connector.SendData(data);
        }

        /// <summary>
        /// 対戦相手にInitDataを受信する
        /// </summary>
        /// <returns>受信に成功したらtrueを返す（対戦相手が切断した場合はfalseを返す）</returns>
        public bool ReceiveInitData()
        {
            // Accepts one valid init message per remaining opponent. Every rejected message
            // decrements i so it does not count, and the bound shrinks if members are removed.
            for (int i = 0; i < RightGameDictionary.Count; i++)
            {
                // Waits for a message; an empty result is treated as a lost connection.
                string data = Connector.ReceiveDataWait();
                if (string.IsNullOrEmpty(data)) return false;
                if (CheckRemoveMember(data) && RightGameDictionary.Count == 0) return false;

                MatchInitializeData initData;
                try
                {
                    initData = JsonConvert.DeserializeObject<MatchInitializeData>(data, JsonSettings);
                }
                catch (Exception ex) when (ex is JsonReaderException || ex is JsonSerializationException)
                {
                    // Text that is not valid JSON, such as control messages arriving early, is
                    // kept for UpdateOpponentPlayData instead of being lost.
                    FlyingData.Enqueue(data);
                    i--;
                    continue;
                }

                // Messages from unknown ids are dropped and not retried.
                if (!RightGameDictionary.TryGetValue(initData.Id, out GameManager game))
                {
                    i--;
                    continue;
                }
                // JSON that parses but carries no Minos is dropped and not counted.
                if (initData.Minos == null)
                {
                    i--;
                    continue;
                }

                // The remote game gets its piece and hole sequence from the sender's data, and its
                // jamming queues are refilled after ResetData.
                var rd = new ReplayDetails() { Minos = initData.Minos };
                rd.HolePositions.AddRange(initData.HolePositions);
                game.ReplayingData = rd;
                game.ResetData();

                foreach (int hole in initData.JammingHoles) game.JammingMng.HolePositions.Enqueue(hole);
                foreach (var color in initData.JammingColors) game.JammingMng.Colors.Enqueue(color);
            }
            return true;
        }

        /// <summary>
        /// 対戦相手にプレー画面を更新するデータを受信する
        /// </summary>
        /// <param name="isError">エラーはあったか？</param>
        /// <returns>受信状態がWaitの場合はfalseを返す</returns>
        public bool UpdateOpponentPlayData(out bool isError)
        {
            // Each pass handles one message. Only "Empty" loops again, and every other outcome
            // returns, so at most one play-data message is applied per call.
            isError = false;
            while (Connector.CheckConnecting())
            {
                string data;
                // Messages queued during init are consumed before new network data.
                if (0 < FlyingData.Count) data = FlyingData.Dequeue();
                else data = Connector.ReceiveData();

                // No pending data means nothing more for this frame, which the caller sees as
                // true.
                if (string.IsNullOrEmpty(data)) return true;     // Empty

                if (data == EmptyString) continue;               // Empty

                // Returns false only when the last opponent is removed. A removal that leaves
                // opponents falls through, fails the JSON parse below and returns true.
                if (CheckRemoveMember(data)) return false;       // 切断

                if (data.StartsWith(FinishedString))             // Finished
                {
                    string[] splits = data.Split(' ');
                    // A malformed message or an unknown id in "Finished id" is reported as an
                    // error.
                    if (splits.Length != 2 || !RightGameDictionary.TryGetValue(splits[1], out GameManager game))
                    {
                        isError = true;
                        return false;
                    }
                    game.IsFinishedReceived = true;
                    return true;
                }

                MatchPlayData recvData;
                try
                {
                    recvData = JsonConvert.DeserializeObject<MatchPlayData>(data, JsonSettings);
                }
                catch (Exception ex) when (ex is JsonReaderException || ex is JsonSerializationException)
                {
                    // An unparseable message is dropped without counting as an error.
                    return true;
                }

                if (!RightGameDictionary.TryGetValue(recvData.Id, out GameManager targetGame))
                {
                    isError = true;
                    return false;
                }

                // A revival re-seeds the remote game the same way ReceiveInitData does and ends
                // handling for this call.
                if (recvData.InitializeData != null)
                {
                    var rd = new ReplayDetails() { Minos = recvData.InitializeData.Minos };
                    rd.HolePositions.AddRange(recvData.InitializeData.HolePositions);
                    targetGame.ReplayingData = rd;
                    targetGame.ResetData();

                    foreach (int hole in recvData.InitializeData.JammingHoles) targetGame.JammingMng.HolePositions.Enqueue(hole);
                    foreach (var color in recvData.InitializeData.JammingColors) targetGame.JammingMng.Colors.Enqueue(color);
                    return true;
                }

                // ReplayingData must already exist from init data, because holes are appended to
                // it here.
                targetGame.ReplayingData.HolePositions.AddRange(recvData.Holes.ToArray());
                if (recvData.Mino != null) targetGame.AddMatchMinoData(recvData.Mino);

                foreach (int hole in recvData.JammingHoles) targetGame.JammingMng.HolePositions.Enqueue(hole);
                foreach (var color in recvData.JammingColors) targetGame.JammingMng.Colors.Enqueue(color);

                try
                {
                    while (targetGame.FrameCount < recvData.FrameCount - 1) targetGame.UpdateData();
                    // The loop above steps the remote game to one frame before the sender's frame;
                    // the sender's control code is then applied, and one more update lands on the
                    // sender's frame. Example: local 10, received 14 steps to 13, applies the
                    // code, then reaches 14.
                    RunOpponentCode(targetGame, recvData.Code);
                    targetGame.UpdateData();

                    // Jamming values are only synchronized on frames where the sender is not
                    // dropping jamming blocks.
                    if (!recvData.FallingJammingFrame)
                    {
                        if (recvData.JammingAddFrame)
                        {
                            // Sent jamming is added locally only while the local game is alive,
                            // and in team matches only when it comes from the other team.
                            if (!LeftGame.IsGameover && recvData.SendingJammingScore != 0)
                            {
                                if (!IsTeamMatch || LeftGame.Team != recvData.Team) LeftGame.JammingMng.JammingScore += recvData.SendingJammingScore;
                            }
                            if (targetGame.JammingMng.JammingScore != recvData.RemainingJammingScore)
                            {
                                // On jamming-add frames, the corrected remaining score is written
                                // with IsJammingCalc set to true.
                                targetGame.JammingMng.IsJammingCalc = true;
                                targetGame.JammingMng.JammingScore = recvData.RemainingJammingScore;
                                targetGame.JammingMng.IsJammingCalc = false;
                            }
                        }
                        else if (targetGame.JammingMng.JammingScore != recvData.RemainingJammingScore)
                        {
                            targetGame.JammingMng.JammingScore = recvData.RemainingJammingScore;
                        }

                        // The grace values are overwritten with the sender's values on every frame
                        // that is not a falling-jamming frame.
                        targetGame.JammingMng.GraceCount = recvData.JammingGraceCount;
                        targetGame.JammingMng.GraceTimeLimitFrame = recvData.JammingGraceTimeLimit;
                    }

                    if (recvData.IsExCharge)
                    {
                        // The remote gauge is filled here. When Charge reports activation, the
                        // sender's SkillType is run through RunSkill on the remote game's manager.
                        if (targetGame.ExSkill.Charge()) targetGame.ExSkill.RunSkill(recvData.SkillType);
                    }

                    // Line counts and the game-over flag are taken from the sender without change.
                    targetGame.TotalLineCount = recvData.Line;
                    targetGame.MinusLineCount = recvData.MinusLine;
                    targetGame.IsGameover = recvData.IsGameover;

                    if (0 < recvData.MinusLine && (!IsTeamMatch || targetGame.Team != LeftGame.Team))
                    {
                        int teamMateCount = 0;
                        if (IsTeamMatch) teamMateCount = RightGames.Count(member => member.Team == LeftGame.Team);
                        // Opponents' MinusLine is split evenly across the local team using integer
                        // division. Example: MinusLine 9 with two remote teammates gives 9 / 3 =
                        // 3.
                        LeftGame.TotalLineCount += recvData.MinusLine / (teamMateCount + 1);
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentOutOfRangeException)
                {
                    // Any failure while replaying closes the connection, so later calls see
                    // CheckConnecting fail.
                    isError = true;
                    Connector.CloseConnection();
                    return false;
                }
            }

            // Reached only when the connection is no longer active.
            return false;
        }

        /// <summary>
        /// 操作コードを更新する
        /// </summary>
        /// <param name="game">更新するゲーム</param>
        /// <param name="code">設定するオンライン用コード</param>
        private static void RunOpponentCode(GameManager game, ControlCode code)
        {
            // Moves and rotations cancel soft-drop gravity first. The hard-drop codes differ in
            // HardDropGravity's two flags: the Zero variants pass false first and the Quick
            // variants pass false second. Unknown codes only cancel gravity.
            switch (code)
            {
                case ControlCode.SoftDrop: game.DropGravity(); break;
                case ControlCode.Left:
                    game.DropGravityCancel();
                    game.MoveShift(false);
                    break;
                case ControlCode.Right:
                    game.DropGravityCancel();
                    game.MoveShift(true);
                    break;
                case ControlCode.LeftRotate:
                    game.DropGravityCancel();
                    game.Rotate(false);
                    break;
                case ControlCode.RightRotate:
                    game.DropGravityCancel();
                    game.Rotate(true);
                    break;
                case ControlCode.HardDrop: game.HardDropGravity(true, true); break;
                case ControlCode.ZeroHardDrop: game.HardDropGravity(false, true); break;
                case ControlCode.QuickHardDrop: game.HardDropGravity(true, false); break;
                case ControlCode.ZeroQuickHardDrop: game.HardDropGravity(false, false); break;
                default: game.DropGravityCancel(); break;
            }
        }

        /// <summary>
        /// 対戦相手にプレイ画面を更新するデータを送信する
        /// </summary>
        public void SendOwnPlayData()
        {
            // A mino is sent only when exactly one mino entry is pending; otherwise the Mino field
            // stays null and is left out of the JSON.
            var minos = LeftGame.GetMatchMinoData();

            int rightCount;
            // Sent jamming is divided among the opponents still playing: in team matches only
            // those on another team, and excluding games that are over or have sent Finished.
            if (IsTeamMatch) rightCount = RightGames.Count(game => game.Team != LeftGame.Team && !game.IsGameover && !game.IsFinishedReceived);
            else rightCount = RightGames.Count(game => !game.IsGameover && !game.IsFinishedReceived);
            // Prevents division by zero. Example: a score of 30 with three live opponents sends
            // 10, and with none left the whole 30 is sent.
            if (rightCount == 0) rightCount = 1;

            var currentFrameData = new MatchPlayData()
            {
                Id = LeftGame.PlayerId,
                FrameCount = (int)LeftGame.FrameCount,
                Code = LeftGame.GetMatchCodeData(),
                Holes = LeftGame.GetMatchHoleData(),
                Mino = minos.Length == 1 ? minos[0] : null,
                JammingAddFrame = LeftGame.IsJammingAddFrame,
                SendingJammingScore = LeftGame.SendingJammingScore / rightCount,
                Team = LeftGame.Team,
                RemainingJammingScore = LeftGame.JammingMng.JammingScore,
                JammingGraceCount = LeftGame.JammingMng.GraceCount,
                JammingGraceTimeLimit = LeftGame.JammingMng.GraceTimeLimitFrame,
                FallingJammingFrame = LeftGame.IsFallingJammingFrame,
                JammingHoles = LeftGame.JammingMng.GetStockHolePositions(),
                JammingColors = LeftGame.JammingMng.GetStockColors(),
                IsExCharge = LeftGame.ExSkill.IsChargeFrame,
                SkillType = LeftGame.ExSkill.ActivationSkill,
                Line = LeftGame.TotalLineCount,
                MinusLine = LeftGame.MinusLineCount,
                IsGameover = LeftGame.IsGameover
            };

            int maxFrameCount = 1 < RightGameDictionary.Count ? MultiMaxFrameCount : SingleMaxFrameCount;

            // 送信条件：一定フレーム数スキップした、またはバックアップと違う
            if (maxFrameCount <= SkipFrameCount || currentFrameData.HasUpdate(BeforeFrameData))
            {
                // The sent frame becomes the new comparison baseline, and the skip counter
                // restarts.
                SkipFrameCount = 0;
                BeforeFrameData = currentFrameData;
                MatchPlayDataHistory.Add(currentFrameData);

                string data = JsonConvert.SerializeObject(currentFrameData, JsonSettings);
                Connector.SendData(data);
                return;
            }

            // Counts consecutive unchanged frames toward the forced send.
            SkipFrameCount++;
        }

        /// <summary>
        /// 対戦相手に空文字（何もしない）のデータを送信する
        /// </summary>
        public void SendEmptyData()
        {
            // Receivers skip this message without applying any frame.
            Connector.SendData(EmptyString);
        }

        /// <summary>
        /// 対戦相手に消去完了の際に使用する文字列を送信する
        /// </summary>
        public void SendFinish()
        {
            // Receivers split on a space and require exactly two parts, so a player id must not
            // contain spaces.
            Connector.SendData(FinishedString + " " + LeftGame.PlayerId);
        }

        /// <summary>
        /// 対戦相手に再戦を許可する文字列を送信する
        /// </summary>
        public void SendRematch()
        {
            // Uses the same two-part format, checked by ReceiveRematch.
            Connector.SendData(RematchString + " " + LeftGame.PlayerId);
        }

        /// <summary>
        /// 再戦IDをリセットする
        /// </summary>
        public void ResetRematchIds()
        {
            // Rematch agreement has to be collected again after this call.
            RematchIds.Clear();
        }

        /// <summary>
        /// 引数のIDが再戦許可しているか
        /// </summary>
        /// <param name="playerId">プレイヤーのID</param>
        /// <returns>再戦を許可しているか</returns>
        public bool CheckRematchForId(string playerId)
        {
            return RematchIds.Contains(playerId);
        }

        /// <summary>
        /// 対戦相手から送られた再戦データを受信する
        /// </summary>
        /// <param name="canRematch">再戦状態に移行できるか</param>
        /// <returns>受信状態がWaitの場合と切断（Remove）の場合はfalseを返す</returns>
        public bool ReceiveRematch(out bool canRematch)
        {
            // Rematch is possible once every remaining opponent has sent "Rematch id". Example:
            // two opponents and two ids gives true.
            canRematch = RematchIds.Count == RightGameDictionary.Count;
            if (canRematch) return true;

            string data = Connector.ReceiveData();
            if (string.IsNullOrEmpty(data)) return true;
            // A removal returns false only if it leaves no opponents; the smaller count then also
            // lowers the number of ids needed.
            if (CheckRemoveMember(data)) return false;

            if (data.StartsWith(RematchString))
            {
                string[] splits = data.Split(' ');
                // A malformed or unknown-id rematch message returns false, the same as a
                // disconnect; any other message is ignored.
                if (splits.Length != 2 || !RightGameDictionary.TryGetValue(splits[1], out _)) return false;
                RematchIds.Add(splits[1]);
            }

            canRematch = RematchIds.Count == RightGameDictionary.Count;
            // Stays true while any opponent remains, even if not all of them have agreed yet.
            return 0 < RightGameDictionary.Count;
        }
    }
}
