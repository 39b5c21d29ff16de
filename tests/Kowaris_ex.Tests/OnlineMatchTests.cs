/*
 * Tests run the free-match and room-match services in-process through a class fixture that xUnit
 * creates once for the class and disposes at the end. The game side is driven through
 * FreeMatchManager, RoomMatchManager and OnlineMatchGameScene. The other players are extra
 * MatchConnector connections to which the test writes raw lobby lines and JSON play data. WaitFor
 * pumps RoomMatchManager.Update until a condition holds, while WaitLine and SkipRoomStates read a
 * connection's lines with time limits. Tests that reach a result keep the save file with
 * KeepSaveFile and restore it in finally, because a finished match records wins.
 */
using DxLibDLL;
using Kowaris_ex.Game;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.KeyInput;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.PlayData;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;
using KowarisServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Kowaris_ex.Tests.TestProgram;

namespace Kowaris_ex.Tests
{
    /// <summary>
    /// フリーマッチ（57352）とルームマッチ（57353）のサーバーの代役をテストの中で 127.0.0.1 に立て、
    /// ゲーム側はプログラムのクラスで、相手のプレイヤーは MatchConnector で直接ロビーの行を送って動かす。
    /// </summary>
    public class OnlineMatchTests : IClassFixture<OnlineMatchTests.MatchServices>
    {
        /// <summary>
        /// Holds both services for the whole class, so every test connects to already-started
        /// listeners.
        /// </summary>
        public sealed class MatchServices : IDisposable
        {
            private readonly FreeMatchService Free = new FreeMatchService();
            private readonly RoomMatchService Room = new RoomMatchService();

            public MatchServices()
            {
                Free.Start(57352);
                Room.Start(57353);
            }

            public void Dispose()
            {
                Free.Stop();
                Room.Stop();
            }
        }

        [Fact]
        public async Task FreeMatchPairsTwoSearchingPlayersAndTheGameSendsItsPlayDataToTheOther()
        {
            Start();
            var lobby = new FreeMatchLobbyScene();
            Assert.True(lobby.Enabled);
            BaseScene scene = Run(lobby, 30);
            scene = Run(scene, 1, DX.KEY_INPUT_RETURN); // 対戦相手を探す

            // A second client logs in and searches; the server answers "LoginOk", then a line
            // starting "Matched " once the two players are paired.
            var bob = MatchConnector.Connect(57352);
            bob.SendData("Login Bob");
            Assert.Equal("LoginOk", bob.ReceiveDataWait());
            bob.SendData("Search");
            Assert.StartsWith("Matched ", bob.ReceiveDataWait());

            // 相手役: 届いた初期データ（ID "0"）をそのまま自分のものとして返し、最初のプレイデータを待つ
            var bobPlay = Task.Run(() =>
            {
                // The first line received is the game's initial data, which is sent straight back
                // unchanged, keeping Id "0".
                bob.SendData(WaitLine(bob));
                // Reading stops when WaitLine returns null, on a closed connection or after 20
                // seconds; the first line containing "F": is parsed as play data.
                for (string line = WaitLine(bob); line != null; line = WaitLine(bob))
                {
                    if (line.Contains("\"F\":")) return JsonConvert.DeserializeObject<MatchPlayData>(line);
                }
                return null;
            });

            // Up to 600 frames for the lobby to reach the game scene, then up to 1200 for play
            // data to arrive.
            for (int i = 0; i < 600 && !(scene is OnlineMatchGameScene); i++) scene = Run(scene, 1);
            Assert.Equal("Bob", FreeMatchManager.PairName);
            Assert.IsType<OnlineMatchGameScene>(scene);
            for (int i = 0; i < 1200 && !bobPlay.IsCompleted; i++) scene = Run(scene, 1);

            // The game's play data carries the same Id "0" as the initial data it sent.
            Assert.Equal("0", (await bobPlay).Id);

            // 相手役のゲームオーバーで勝った結果画面で相手役が抜けると、再戦は始まらず切断を伝える
            Action restoreSave = KeepSaveFile();
            try
            {
                // Play data with "G":true ends the other side's game; frames run until the scene's
                // private IsFinished turns true, within 600 frames.
                bob.SendData("{\"I\":\"0\",\"F\":1,\"H\":[],\"JH\":[],\"JC\":[],\"G\":true}");
                for (int i = 0; i < 600 && !(bool)Field(scene.GetType(), scene, "IsFinished"); i++) scene = Run(scene, 1);
                // Closing the connection on the result screen shows the disconnect message instead
                // of starting a rematch.
                bob.CloseConnection();
                Assert.Contains("通信が切断されました", WithScreenLog(() => scene = Run(scene, 60)));
                // The win is counted in the record, which is why the save was kept beforehand.
                Assert.Equal(1, PlayData.Record.Data.Match.FreeMatchWinCount);
            }
            finally
            {
                restoreSave();
            }
            FreeMatchManager.Logout();
        }

        [Fact]
        public void RoomMembersSeeEachOthersJoinRuleReadyFlagAndRemoval()
        {
            // A new room starts with no other members.
            Assert.True(RoomMatchManager.CreateRoom());
            Assert.Empty(RoomMatchManager.PairsData);

            var bob = MatchConnector.Connect(57353);
            // Joining sends the room id and a name; the reply is JSON holding the new member's Id
            // and the member list, with the creator flagged as owner.
            bob.SendData($"Enter {RoomMatchManager.RoomId} Bob");
            var joined = JObject.Parse(bob.ReceiveDataWait());
            string bobId = (string)joined["Id"];
            Assert.True((bool)joined["Members"].Single(member => (string)member["Id"] == RoomMatchManager.Id)["IsRoomOwner"]);
            // WaitFor calls Update so the manager processes the join before the check.
            WaitFor(() => RoomMatchManager.PairsData.ContainsKey(bobId));
            Assert.Equal("Bob", RoomMatchManager.PairsData[bobId].Name);

            // オーナーのルールとチームの変更がメンバーに届く
            RoomMatchManager.Rule = MatchRule.LineRace;
            RoomMatchManager.Line = 100;
            RoomMatchManager.IsTeamMatch = true;
            RoomMatchManager.PairsData[bobId].Team = TeamColor.Blue;
            RoomMatchManager.SendRule();
            var ruled = JObject.Parse(bob.ReceiveDataWait());
            Assert.Equal((1, 100, true), ((int)ruled["Rule"], (int)ruled["Line"], (bool)ruled["IsTeamMatch"]));
            Assert.Equal((int)TeamColor.Blue, (int)ruled["Members"].Single(member => (string)member["Id"] == bobId)["Team"]);

            // メンバーのハンデと準備OKがオーナーに届く
            bob.SendData("Handicap 3");
            bob.SendData("Ready True");
            WaitFor(() => RoomMatchManager.PairsData[bobId].IsMatchOk);
            Assert.Equal(3, RoomMatchManager.PairsData[bobId].HandicapLevel);

            // 退出させられたメンバーは接続を閉じられる
            RoomMatchManager.SendDisconnection(bobId);
            Assert.Empty(RoomMatchManager.PairsData);
            WaitFor(() => bob.ReceiveData() == null && !bob.CheckConnecting());
            RoomMatchManager.Logout();
        }

        [Fact]
        public void EnteringARoomThatDoesNotExistFails()
        {
            // Entering an id with no room fails instead of joining.
            Assert.False(RoomMatchManager.EnterRoom("000000"));
        }

        [Fact]
        public void WhenAllAreReadyTheRoomRelaysTheMatchAndReportsALostMember()
        {
            Assert.True(RoomMatchManager.CreateRoom());
            var bob = MatchConnector.Connect(57353);
            bob.SendData($"Enter {RoomMatchManager.RoomId} Bob");
            string bobId = (string)JObject.Parse(bob.ReceiveDataWait())["Id"];
            // Both sides ready, so the room moves into the match and begins relaying.
            bob.SendData("Ready True");
            RoomMatchManager.SendMatchOk(true);
            WaitFor(() => RoomMatchManager.PairsData.TryGetValue(bobId, out var data) && data.IsMatchOk);

            // 対戦中は行をそのまま他のメンバーだけに中継する
            var connector = RoomMatchManager.Connector;
            // During the match a line from one member is relayed unchanged to the other members
            // only; SkipRoomStates discards room-state JSON arriving first.
            connector.SendData("Empty");
            Assert.Equal("Empty", SkipRoomStates(bob));
            bob.SendData("Rematch " + bobId);
            Assert.Equal("Rematch " + bobId, SkipRoomStates(connector));
            // When a member's connection closes, the server sends "Remove " plus its Id to those
            // who remain.
            bob.CloseConnection();
            Assert.Equal("Remove " + bobId, WaitLine(connector));
            RoomMatchManager.Logout();
        }

        [Fact]
        public void InATeamLineRaceATeammateShowsTheLinesOfTheWholeTeam()
        {
            // Carol is on the opposing team and the returned game is Bob's, seen from this
            // player's screen.
            var (scene, bobGame, carol, carolId) = StartTeamMatch(MatchRule.LineRace);
            // 相手チームの Carol のゲームオーバーで減った 10 ラインを、自分と Bob のチームが半分ずつもらう
            carol.SendData($"{{\"I\":\"{carolId}\",\"F\":1,\"H\":[],\"JH\":[],\"JC\":[],\"ML\":10}}");
            for (int i = 0; i < 600 && bobGame.GameFrame.LineCountText != "5"; i++) scene = Run(scene, 1);

            Assert.Equal("5", bobGame.GameFrame.LineCountText);
            RoomMatchManager.Logout();
        }

        [Fact]
        public void AToppedOutPlayerWhoseTeammateOutlastsTheOtherTeamSeesTheTeamWin()
        {
            var (scene, _, carol, carolId) = StartTeamMatch(MatchRule.Battle);
            // The player's own game is private, so it is read through reflection; hard drops
            // repeat, up to 100 times, until it tops out.
            var left = (GameManager)Field(typeof(OnlineMatchGameScene), scene, "LeftGame");
            for (int i = 0; i < 100 && !left.IsGameover; i++) scene = Run(Press(scene, KeyManager.HardDrop.Code), 30);

            Action restoreSave = KeepSaveFile();
            try
            {
                // The other team's only player tops out while a teammate is still playing, so the
                // team wins.
                carol.SendData($"{{\"I\":\"{carolId}\",\"F\":1,\"H\":[],\"JH\":[],\"JC\":[],\"G\":true}}");
                string log = WithScreenLog(() => scene = Run(scene, 300));
                Assert.Contains("Your Team Wins!", log);
            }
            finally
            {
                restoreSave();
            }
            RoomMatchManager.Logout();
        }

        /// <summary>
        /// 自分と Bob（赤）対 Carol（青）のチーム戦のルームで rule の対戦を始め、操作できるまで進める。
        /// 相手役は届いた初期データを自分の ID にして返し、あとは読み捨てる。
        /// </summary>
        private static (BaseScene Scene, GameManager BobGame, MatchConnector Carol, string CarolId) StartTeamMatch(MatchRule rule)
        {
            Start();
            Assert.True(RoomMatchManager.CreateRoom());
            // Each member joins with its own connection and keeps the Id from the join reply.
            var members = new[] { "Bob", "Carol" }.Select(name =>
            {
                var connector = MatchConnector.Connect(57353);
                connector.SendData($"Enter {RoomMatchManager.RoomId} {name}");
                return (Connector: connector, Id: (string)JObject.Parse(connector.ReceiveDataWait())["Id"]);
            }).ToArray();
            Array.ForEach(members, member => member.Connector.SendData("Ready True"));
            RoomMatchManager.SendMatchOk(true);
            // WaitFor runs until both members are ready in PairsData.
            WaitFor(() => members.All(member => RoomMatchManager.PairsData.TryGetValue(member.Id, out var data) && data.IsMatchOk));
            foreach (var member in members)
            {
                // Each member answers on a background task: the first line after the room states
                // is the initial data, echoed back with its own Id in "I", then lines are read and
                // dropped until WaitLine returns null.
                Task.Run(() =>
                {
                    var init = JObject.Parse(SkipRoomStates(member.Connector));
                    init["I"] = member.Id;
                    member.Connector.SendData(init.ToString(Formatting.None));
                    while (WaitLine(member.Connector) != null) { }
                });
            }

            // Own initial data: team Red, 50 lines, default handicap.
            var own = new BattleInitializeData { Id = RoomMatchManager.Id, Rule = rule, Line = 50, IsTeamMatch = true, Team = TeamColor.Red, Handicap = new HandicapSettings() };
            // Members get teams cast from their index, 0 then 1, and the scene runs 200 frames so
            // play is under way.
            var scene = Run(new OnlineMatchGameScene(RoomMatchManager.Connector, own, members.Select((member, i) =>
                new BattleInitializeData { Id = member.Id, Name = member.Id, Team = (TeamColor)i, Handicap = new HandicapSettings() }).ToArray()), 200);
            // RightGames is reached through the private transmission manager; the first member's
            // game is picked by PlayerId.
            var games = ((OnlineMatchTransmissionManager)Field(typeof(OnlineMatchGameScene), scene, "MatchTrans")).RightGames;
            return (scene, games.Single(game => game.PlayerId == members[0].Id), members[1].Connector, members[1].Id);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // The condition is tested only on passes where Update returns true, for up to five
            // seconds; the final assert checks it once more.
            while (!(RoomMatchManager.Update() && condition()) && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        private static string WaitLine(MatchConnector connector)
        {
            var watch = Stopwatch.StartNew();
            string line = null;
            // Keeps reading while connected, for up to 20 seconds; returns null on a closed
            // connection or timeout.
            while (line == null && connector.CheckConnecting() && watch.ElapsedMilliseconds < 20000)
            {
                line = connector.ReceiveDataWait();
            }
            return line;
        }

        private static string SkipRoomStates(MatchConnector connector)
        {
            string line = WaitLine(connector);
            // Lines starting with {"RoomId" are room-state updates and are skipped; a null line
            // from WaitLine makes StartsWith throw.
            while (line.StartsWith("{\"RoomId\""))
            {
                line = WaitLine(connector);
            }
            return line;
        }
    }
}
