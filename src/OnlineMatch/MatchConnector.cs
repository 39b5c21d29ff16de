/*
 * Wraps a DX network handle as a line-based message channel: each message is UTF-8 text ending in
 * '\n'. ReceiveData collects raw bytes across calls and returns one complete line at a time, so a
 * message split over several reads still comes out whole. Lost-connection reports from
 * DX.GetLostNetWork are gathered into one static set shared by all instances. This way, whichever
 * instance drains the reports does not hide them from the others. Once CloseConnection has run,
 * every send fails and every receive returns null.
 */
using DxLibDLL;
using Kowaris_ex.Properties;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;

namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// サーバーとの接続（DX のネットワークハンドル）を包み、UTF-8 の一行を一つのメッセージとして送受信する。
    /// サーバーへの接続は <see cref="Connect(int)"/> で行う（接続先は Settings.ServerAddress）。
    /// </summary>
    class MatchConnector
    {
        /// <summary>
        /// ReceiveDataWait の待ち時間（ミリ秒）
        /// </summary>
        const int WaitTimeout = 5000;

        /// <summary>
        /// DX.GetLostNetWork が返した切断済みハンドル（全接続で共有）
        /// </summary>
        static readonly HashSet<int> LostHandles = new HashSet<int>();

        readonly int NetHandle;

        /// <summary>
        /// 受信したがまだ一行になっていないバイト列
        /// </summary>
        readonly List<byte> ReceivedBytes = new List<byte>();

        /// <summary>
        /// Set only by CloseConnection and never cleared, so a closed connector cannot be reused.
        /// </summary>
        bool IsClosed;

        public MatchConnector(int netHandle)
        {
            NetHandle = netHandle;
        }

        /// <summary>
        /// Settings.ServerAddress のサーバーの指定ポートに接続する。
        /// </summary>
        /// <returns>接続できたら値を返す。失敗したらnull。</returns>
        public static MatchConnector Connect(int port)
        {
            // IPAddress.Parse throws FormatException for text that is not an address. For an IPv4
            // address, the four bytes fill d1 to d4 in order.
            var address = IPAddress.Parse(Settings.Default.ServerAddress).GetAddressBytes();
            var handle = DX.ConnectNetWork(new DX.IPDATA() { d1 = address[0], d2 = address[1], d3 = address[2], d4 = address[3] }, port);
            // -1 is DX's failure value, and it becomes null for the caller.
            return handle == -1 ? null : new MatchConnector(handle);
        }

        /// <summary>
        /// 一つのメッセージを一行として送信する。
        /// </summary>
        /// <returns>送信できたらtrue</returns>
        public bool SendData(string data)
        {
            // The '\n' marks the message's end, so a message containing '\n' would arrive as
            // separate lines.
            var bytes = Encoding.UTF8.GetBytes(data + "\n");
            // IsClosed is checked first, so no send is attempted on a closed handle. Success is
            // only DX returning 0.
            return !IsClosed && DX.NetWorkSend(NetHandle, bytes, bytes.Length) == 0;
        }

        /// <summary>
        /// 届いているメッセージを一つ返す。待たない。
        /// </summary>
        /// <returns>一行そろっていなければnull</returns>
        public string ReceiveData()
        {
            if (IsClosed) return null;

            var length = DX.GetNetWorkDataLength(NetHandle);
            if (0 < length)
            {
                var bytes = new byte[length];
                // Uses the count actually read, so a shorter read, or a negative return that skips
                // the loop, adds only real bytes.
                length = DX.NetWorkRecv(NetHandle, bytes, length);
                for (int i = 0; i < length; i++) ReceivedBytes.Add(bytes[i]);
            }

            // With buffered bytes "LoginOk\nSea", end is 7. The call returns "LoginOk" and keeps
            // "Sea" for later.
            var end = ReceivedBytes.IndexOf((byte)'\n');
            if (end < 0) return null;
            // Decoding only complete lines means a multi-byte character split across reads is
            // never cut in half.
            var data = Encoding.UTF8.GetString(ReceivedBytes.ToArray(), 0, end);
            ReceivedBytes.RemoveRange(0, end + 1);
            return data;
        }

        /// <summary>
        /// メッセージが一つ届くまで待って返す。
        /// </summary>
        /// <returns>切断または時間切れならnull</returns>
        public string ReceiveDataWait()
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var data = ReceiveData();
                if (data != null) return data;
                // A receive is tried before the checks, so a line that arrives just as the
                // connection drops is still returned. Otherwise the loop gives up after 5000 ms or
                // on disconnection, sleeping 1 ms between tries.
                if (WaitTimeout <= watch.ElapsedMilliseconds || !CheckConnecting()) return null;
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// 接続中か（切断された後も、受信済みのデータが残っている間は接続中とする）
        /// </summary>
        public bool CheckConnecting()
        {
            if (IsClosed) return false;

            lock (LostHandles)
            {
                // Drains every pending lost-handle report into the shared set until DX returns -1.
                for (int lost = DX.GetLostNetWork(); lost != -1; lost = DX.GetLostNetWork()) LostHandles.Add(lost);
                // A lost handle still counts as connected while a full line is buffered, so
                // callers can read its last messages. Bytes still inside DX that have not been
                // read yet do not count.
                return !LostHandles.Contains(NetHandle) || ReceivedBytes.Contains((byte)'\n');
            }
        }

        /// <summary>
        /// 接続を閉じる。二度呼んでもよい。
        /// </summary>
        public void CloseConnection()
        {
            if (IsClosed) return;

            IsClosed = true;
            lock (LostHandles)
            {
                // Forgetting the handle means a later connection given the same handle number is
                // not seen as already lost.
                LostHandles.Remove(NetHandle);
            }
            DX.CloseNetWork(NetHandle);
        }
    }
}
