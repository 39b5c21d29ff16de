/*
 * Client for a match room. CreateRoom or EnterRoom sends one command and waits for the first
 * reply, which must be a JSON room state for the call to succeed. After that, Update is polled and
 * applies each state line as it arrives. Every state rewrites all the rule fields and rebuilds the
 * member list, so local edits made through the public setters last only until the next state. The
 * owner pushes edits with SendRule. Connector stays open and is reused for the match.
 */
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// ルームマッチの部屋（ポート 57353）。
    /// 送信: "Create 名前"、"Enter ルームID 名前"、"Ready True|False"、"Handicap レベル"、"Kick メンバーID"、
    /// ルールとチームの JSON（オーナーのみ）。
    /// 受信: 部屋の状態の JSON {RoomId, Id（自分のID）, Rule, Line, Mode, ExSkill, IsTeamMatch, Members（自分を含む全員）}、
    /// 入室できなければ "NoRoom"。退出させられたときと解散のときはサーバが接続を閉じる。
    /// 全員が対戦準備OKになった状態を最後に、同じ接続で対戦データをやりとりする。
    /// </summary>
    internal static class RoomMatchManager
    {
        private const int Port = 57353;

        /// <summary>
        /// サーバとの接続（対戦もこの接続で行う）
        /// </summary>
        public static MatchConnector Connector { get; private set; }

        /// <summary>
        /// 自分のメンバーID
        /// </summary>
        public static string Id { get; private set; }

        /// <summary>
        /// ルームID
        /// </summary>
        public static string RoomId { get; private set; }

        /// <summary>
        /// 対戦ルール
        /// </summary>
        public static MatchRule Rule { get; set; }

        /// <summary>
        /// ラインレースの目標ライン数
        /// </summary>
        public static int Line { get; set; }

        /// <summary>
        /// 対戦モード
        /// </summary>
        public static MatchMode Mode { get; set; }

        /// <summary>
        /// EXスキルを使うか
        /// </summary>
        public static bool ExSkill { get; set; }

        /// <summary>
        /// チーム戦か
        /// </summary>
        public static bool IsTeamMatch { get; set; }

        /// <summary>
        /// 自分のチーム色
        /// </summary>
        public static TeamColor Team { get; set; }

        /// <summary>
        /// 自分以外のメンバー（キーはメンバーID）
        /// </summary>
        public static Dictionary<string, RoomInData> PairsData { get; } = new Dictionary<string, RoomInData>();

        /// <summary>
        /// 部屋を作ってオーナーとして入る
        /// </summary>
        /// <returns>作れたらtrue</returns>
        public static bool CreateRoom()
        {
            return Login("Create " + Settings.Default.PlayerName);
        }

        /// <summary>
        /// 指定の部屋に入る
        /// </summary>
        /// <returns>入れたらtrue</returns>
        public static bool EnterRoom(string roomId)
        {
            return Login($"Enter {roomId} {Settings.Default.PlayerName}");
        }

        /// <summary>
        /// Closes any previous room connection before opening a new one.
        /// </summary>
        private static bool Login(string command)
        {
            Logout();
            Connector = MatchConnector.Connect(Port);
            if (Connector == null || !Connector.SendData(command)) return false;

            string data = Connector.ReceiveDataWait();
            // "NoRoom", any reply not starting with '{', and a timeout all return false. In those
            // cases Connector stays set.
            if (data == null || !data.StartsWith("{")) return false;
            SetRoomState(data);
            return true;
        }

        /// <summary>
        /// サーバから届いた部屋の状態を一つ反映する
        /// </summary>
        /// <returns>切断されていたらfalse</returns>
        public static bool Update()
        {
            if (!Connector.CheckConnecting()) return false;

            string data = Connector.ReceiveData();
            // Every line after login is treated as a room state, and JObject.Parse throws on one
            // that is not a JSON object.
            if (data != null) SetRoomState(data);
            return true;
        }

        private static void SetRoomState(string data)
        {
            var state = JObject.Parse(data);
            RoomId = (string)state["RoomId"];
            Id = (string)state["Id"];
            // The rule and mode arrive as integers and are cast straight to the enums. A missing
            // key makes the cast throw.
            Rule = (MatchRule)(int)state["Rule"];
            Line = (int)state["Line"];
            Mode = (MatchMode)(int)state["Mode"];
            ExSkill = (bool)state["ExSkill"];
            IsTeamMatch = (bool)state["IsTeamMatch"];

            // Rebuilding from scratch drops members who are absent from the latest state.
            PairsData.Clear();
            foreach (var member in state["Members"].ToObject<RoomInData[]>())
            {
                // The member whose Id matches our own only sets Team and is not stored. A
                // duplicate Id among the other members makes Add throw ArgumentException.
                if (member.Id == Id) Team = member.Team;
                else PairsData.Add(member.Id, member);
            }
        }

        /// <summary>
        /// 対戦準備OKかどうかを送る
        /// </summary>
        public static void SendMatchOk(bool isOk)
        {
            // bool.ToString gives "True" or "False", matching the protocol's "Ready True|False".
            Connector.SendData("Ready " + isOk);
        }

        /// <summary>
        /// 自分のハンデのレベルを送る
        /// </summary>
        public static void SendHandicapLevel(int level)
        {
            Connector.SendData("Handicap " + level);
        }

        /// <summary>
        /// ルールと全員のチーム色を送る（オーナー）
        /// </summary>
        public static void SendRule()
        {
            // Our own entry is rebuilt with only Id and Team set, and the other RoomInData fields
            // keep their defaults.
            var members = PairsData.Values.Append(new RoomInData { Id = Id, Team = Team });
            // The anonymous object's property names become the JSON keys. Json.NET writes enums as
            // numbers by default, which matches the integer casts in SetRoomState.
            Connector.SendData(JsonConvert.SerializeObject(new { Rule, Line, Mode, ExSkill, IsTeamMatch, Members = members }));
        }

        /// <summary>
        /// メンバーを退出させる（オーナー）
        /// </summary>
        public static void SendDisconnection(string memberId)
        {
            // Removed locally first so the member list changes at once. The next state from the
            // server rebuilds the list anyway.
            PairsData.Remove(memberId);
            Connector.SendData("Kick " + memberId);
        }

        /// <summary>
        /// 部屋から出る。オーナーなら部屋は解散する（入っていなければ何もしない）
        /// </summary>
        public static void Logout()
        {
            // Connector keeps its reference after closing, so a later Update returns false instead
            // of throwing.
            Connector?.CloseConnection();
        }
    }
}
