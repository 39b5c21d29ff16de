/*
 * Tests the client side of the version check, the online ranking and the line-based match
 * connection. Each test starts a KowarisServer service on fixed port 57350 or 57351, or opens a
 * TcpListener on a free loopback port. Every service is stopped in a finally block, which frees
 * the fixed port for the next test; the no-server test needs both ports to be free. Ranking posts
 * take the poster's Id from Record.Data, so the order of the Post calls decides whose record each
 * one is.
 */
using Kowaris_ex.Game;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.Ranking;
using Kowaris_ex.Properties;
using Kowaris_ex.VersionUpdate;
using KowarisServer;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Record = Kowaris_ex.PlayData.Record;

namespace Kowaris_ex.Tests
{
    /// <summary>
    /// バージョン確認（57350）、オンラインランキング（57351）、MatchConnector の行の送受信。
    /// サーバーの代役をテストの中で 127.0.0.1（Settings.ServerAddress の既定値）の固定ポートに立てる。
    /// </summary>
    public class OnlineRankingTests
    {
        [Fact]
        public void UpdateCheckOffersUpdateOnlyForNewerVersion()
        {
            Assert.Equal((false, null), CheckUpdateAndCancel("0.0.0.0"));

            // Version 99.0 is newer, so UpdateForm opens and the helper cancels it, which makes
            // Execute return false. The form's text must show the running version, the server
            // version and the notice passed to VersionService.
            var (result, shown) = CheckUpdateAndCancel("99.0");
            Assert.False(result);
            Assert.Contains(typeof(UpdateChecker).Assembly.GetName().Version.ToString(), shown);
            Assert.Contains("99.0", shown);
            Assert.Contains("お知らせ", shown);
        }

        [Fact]
        public void RepostedRecordsComeBackInRankingWithDetails()
        {
            var service = new RankingService();
            service.Start(57351);
            try
            {
                // Only the 3-minute score attack and the combo survival high scores are set.
                // RepostRankingData posts them under Record.Data.Id with the name from Settings.
                Settings.Default.PlayerName = "E1";
                Record.Data = new MainData { Id = "player-1" };
                Record.Data.ScoreAttack.HighScore3Minutes = new GameData { Score = 1200, Lines = 30, MaxCombos = 12 };
                Record.Data.Endless.HighScoreComboSurvival = new GameData { Lines = 40 };
                Record.RepostRankingData();

                // Score attack with option 3 gives back the single HighScore3Minutes record as
                // (Id, name, 1200).
                Assert.Equal(new[] { ("player-1", "E1", 1200L) }, OnlineRanking.GetData(GameMode.ScoreAttack, 3).Select(r => (r.Id, r.Name, r.Score)));
                // GetDetails returns the full GameData for one Id; an Id with no record gives
                // null.
                Assert.Equal(12, OnlineRanking.GetDetails(GameMode.ScoreAttack, 3, "player-1").MaxCombos);
                Assert.Null(OnlineRanking.GetDetails(GameMode.ScoreAttack, 3, "nobody"));
                // コンボサバイバルはオプションを見ない。未プレイの記録は載らない
                Assert.Equal(40, OnlineRanking.GetData(GameMode.ComboSurvival, 10).Single().Lines);
                Assert.Empty(OnlineRanking.GetData(GameMode.ScoreAttack, 1));
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void RankingKeepsEachPlayersBestInBoardOrder()
        {
            var service = new RankingService();
            service.Start(57351);
            try
            {
                // Line marathon 50: a posts 90000 ms, then a slower 95000 ms that must not replace
                // it. c has the shortest time but only 49 lines, so it must not be listed.
                Post("a", GameMode.LineMarathon, 50, new GameData { Lines = 50, ClearTime = 90000 });
                Post("b", GameMode.LineMarathon, 50, new GameData { Lines = 50, ClearTime = 80000 });
                Post("a", GameMode.LineMarathon, 50, new GameData { Lines = 50, ClearTime = 95000 });
                Post("c", GameMode.LineMarathon, 50, new GameData { Lines = 49, ClearTime = 10000 });
                // Endless rows use a GameMode as their option. Score attack ranks by score (a 300
                // before b 200) and line marathon by lines (b 200 before a 100).
                Post("a", GameMode.Endless, GameMode.ScoreAttack, new GameData { Score = 300 });
                Post("b", GameMode.Endless, GameMode.ScoreAttack, new GameData { Score = 200 });
                Post("a", GameMode.Endless, GameMode.LineMarathon, new GameData { Lines = 100 });
                Post("b", GameMode.Endless, GameMode.LineMarathon, new GameData { Lines = 200 });

                // Best time comes first: b 80000, then a's kept 90000. c is absent.
                Assert.Equal(new[] { ("b", 80000L), ("a", 90000L) }, OnlineRanking.GetData(GameMode.LineMarathon, 50).Select(r => (r.Id, r.Time)));
                Assert.Equal(new[] { "a", "b" }, OnlineRanking.GetData(GameMode.Endless, GameMode.ScoreAttack).Select(r => r.Id));
                Assert.Equal(new[] { "b", "a" }, OnlineRanking.GetData(GameMode.Endless, GameMode.LineMarathon).Select(r => r.Id));
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void WithoutServerTheOnlineCallsFailQuietly()
        {
            // With nothing listening, the post must return without throwing.
            Post("a", GameMode.ScoreAttack, 1, new GameData { Score = 10 });
            // An unreachable server gives null, not an empty list, so a caller can tell a failure
            // from an empty board.
            Assert.Null(OnlineRanking.GetData(GameMode.ScoreAttack, 1));
            Assert.Null(OnlineRanking.GetDetails(GameMode.ScoreAttack, 1, "a"));
            Assert.False(UpdateChecker.Execute());
        }

        [Fact]
        public void ConnectorSendsAndReceivesWholeLinesUntilClosed()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Connect completes before AcceptTcpClient because the listener queues the pending
            // connection.
            var connector = MatchConnector.Connect(((IPEndPoint)listener.LocalEndpoint).Port);
            using (var server = listener.AcceptTcpClient())
            {
                var stream = server.GetStream();
                Assert.True(connector.SendData("こんにちは"));
                // SendData must end the text with a newline and encode it as UTF-8, or ReadLine
                // would not return the whole Japanese string.
                Assert.Equal("こんにちは", new StreamReader(stream, Encoding.UTF8).ReadLine());

                // Three bytes: one whole line "a" plus a partial "b" with no newline yet.
                stream.Write(Encoding.UTF8.GetBytes("a\nb"), 0, 3);
                Assert.Equal("a", connector.ReceiveDataWait());
                // ReceiveData does not wait, and the buffered "b" is not a full line, so it gives
                // null.
                Assert.Null(connector.ReceiveData());
                stream.Write(Encoding.UTF8.GetBytes("c\n"), 0, 2);
                // The held "b" is joined with the later "c\n" into one line, "bc".
                Assert.Equal("bc", connector.ReceiveDataWait());
            }
            listener.Stop();

            // Once the server side is closed, ReceiveDataWait returns null instead of blocking.
            Assert.Null(connector.ReceiveDataWait());
            Assert.False(connector.CheckConnecting());
            // A second CloseConnection must not throw.
            connector.CloseConnection();
            connector.CloseConnection();
            Assert.False(connector.SendData("x"));
        }

        /// <summary>
        /// バージョン確認の代役を立てて UpdateChecker.Execute を呼ぶ。UpdateForm が出たらその文字を取ってキャンセルする。
        /// </summary>
        static (bool Result, string Shown) CheckUpdateAndCancel(string serverVersion)
        {
            var service = new VersionService(serverVersion, "https://download.example/kowaris_ex/", "お知らせ");
            service.Start(57350);
            string shown = null;
            try
            {
                bool result = false;
                // The callback runs every 100 ms while Execute runs. Only UpdateForm is answered;
                // any other open form is left as it is.
                TestProgram.AnswerDialogs(form =>
                {
                    if (form is UpdateForm)
                    {
                        // Only top-level controls are read, one Text per line.
                        shown = string.Join("\n", form.Controls.Cast<Control>().Select(c => c.Text));
                        // Setting DialogResult closes the modal form, so Execute can return.
                        form.DialogResult = DialogResult.Cancel;
                    }
                }, () => result = UpdateChecker.Execute());
                return (result, shown);
            }
            finally
            {
                service.Stop();
            }
        }

        /// <summary>
        /// option is an object because Endless takes a GameMode while the other modes take a
        /// number.
        /// </summary>
        static void Post(string id, GameMode mode, object option, GameData data)
        {
            // Replaces the whole record just to set the Id under which the next post is stored.
            Record.Data = new MainData { Id = id };
            data.Mode = mode;
            data.Option = option;
            OnlineRanking.PostData(data);
        }
    }
}
