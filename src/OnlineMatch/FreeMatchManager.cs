/*
 * Client for the free-match lobby. Login opens a connection and waits for the server's
 * acknowledgement. Update is then polled to consume one server message per call, and SearchStart
 * and SearchCancel send commands. Update, SearchStart and SearchCancel all use Connector, so Login
 * must have run first, or Connector is null and they throw. After a pairing, the same Connector is
 * kept open for the match itself.
 */
using Kowaris_ex.Properties;

namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// フリーマッチのロビー（ポート 57352）。
    /// 送信: "Login 名前"、"Search"、"Cancel"。受信: "LoginOk"、"Matched 相手の名前"。
    /// 組み合わせが決まった後は同じ接続で対戦データをやりとりする。
    /// </summary>
    internal static class FreeMatchManager
    {
        private const int Port = 57352;

        /// <summary>
        /// サーバとの接続（対戦もこの接続で行う）
        /// </summary>
        public static MatchConnector Connector { get; private set; }

        /// <summary>
        /// 対戦相手の名前
        /// </summary>
        public static string PairName { get; private set; }

        /// <summary>
        /// 対戦相手が決まったか
        /// </summary>
        public static bool IsMatchingCompleted { get; private set; }

        /// <summary>
        /// ロビーにログインする
        /// </summary>
        /// <returns>ログインできたらtrue</returns>
        public static bool Login()
        {
            // Closes any previous connection first, so logging in again does not leave the old one
            // open. PairName is not cleared here.
            Logout();
            IsMatchingCompleted = false;
            Connector = MatchConnector.Connect(Port);
            // Fails if the connect fails, the send fails, or the first reply is not exactly
            // "LoginOk" within the connector's wait time. On a failed reply, Connector is still
            // set.
            return Connector != null && Connector.SendData("Login " + Settings.Default.PlayerName)
                && Connector.ReceiveDataWait() == "LoginOk";
        }

        /// <summary>
        /// サーバからの通知を一つ受け取る
        /// </summary>
        /// <returns>切断されていたらfalse</returns>
        public static bool Update()
        {
            // A lost connection counts as connected while complete lines remain buffered, so any
            // messages left are still drained before this returns false.
            if (!Connector.CheckConnecting()) return false;

            string data = Connector.ReceiveData();
            // Any other message, and a tick with nothing received, is discarded with a true
            // result.
            if (data != null && data.StartsWith("Matched "))
            {
                // Keeps everything after the 8-character prefix, so "Matched abc" gives "abc".
                PairName = data.Substring("Matched ".Length);
                IsMatchingCompleted = true;
            }
            return true;
        }

        /// <summary>
        /// 対戦相手を探し始める
        /// </summary>
        public static void SearchStart()
        {
            Connector.SendData("Search");
        }

        /// <summary>
        /// 対戦相手を探すのをやめる
        /// </summary>
        public static void SearchCancel()
        {
            Connector.SendData("Cancel");
        }

        /// <summary>
        /// ロビーから抜ける（ログインしていなければ何もしない）
        /// </summary>
        public static void Logout()
        {
            Connector?.CloseConnection();
        }
    }
}
