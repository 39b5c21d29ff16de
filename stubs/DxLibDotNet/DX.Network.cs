// DxLibDotNet の代役（スタンドイン）のネットワーク部分: DxLib の同名の関数を System.Net.Sockets の素の TCP で行う。
// DxLib 独自のデータ形式は使わず、送ったバイト列がそのまま相手に届く。
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace DxLibDLL
{
    public static partial class DX
    {
        private const int ConnectTimeout = 2000;
        private static readonly Dictionary<int, Socket> NetWorks = new Dictionary<int, Socket>();
        private static readonly HashSet<int> ReportedLostNetWorks = new HashSet<int>();
        private static int NextNetHandle = 1;

        /// <summary>
        /// 指定のアドレスとポートに接続してネットワークハンドルを返す。失敗したら -1。
        /// </summary>
        public static int ConnectNetWork(IPDATA ip, int port)
        {
            var client = new TcpClient { NoDelay = true };
            try
            {
                if (!client.ConnectAsync(new IPAddress(new[] { ip.d1, ip.d2, ip.d3, ip.d4 }), port).Wait(ConnectTimeout))
                {
                    client.Close();
                    return -1;
                }
            }
            catch (AggregateException)
            {
                client.Close();
                return -1;
            }
            lock (NetWorks)
            {
                NetWorks.Add(NextNetHandle, client.Client);
                return NextNetHandle++;
            }
        }

        /// <summary>
        /// データを送信する。成功したら 0、失敗したら -1。
        /// </summary>
        public static int NetWorkSend(int netHandle, byte[] buffer, int length)
        {
            try
            {
                GetNetWork(netHandle).Send(buffer, length, SocketFlags.None);
                return 0;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is KeyNotFoundException)
            {
                return -1;
            }
        }

        /// <summary>
        /// 受信済みのデータを length バイトまで buffer に取り出し、取り出したバイト数を返す。失敗したら -1。
        /// </summary>
        public static int NetWorkRecv(int netHandle, byte[] buffer, int length)
        {
            try
            {
                // GetLostNetWork の Poll と Available の間に他のスレッドが読み切ると切断と見誤るため、同じロックの中で受信する
                lock (NetWorks)
                {
                    return GetNetWork(netHandle).Receive(buffer, length, SocketFlags.None);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is KeyNotFoundException)
            {
                return -1;
            }
        }

        /// <summary>
        /// 受信済みで取り出せるデータのバイト数を返す。失敗したら -1。
        /// </summary>
        public static int GetNetWorkDataLength(int netHandle)
        {
            try
            {
                return GetNetWork(netHandle).Available;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is KeyNotFoundException)
            {
                return -1;
            }
        }

        /// <summary>
        /// 接続を閉じてハンドルを捨てる。
        /// </summary>
        public static int CloseNetWork(int netHandle)
        {
            lock (NetWorks)
            {
                if (!NetWorks.TryGetValue(netHandle, out var socket)) return -1;
                NetWorks.Remove(netHandle);
                ReportedLostNetWorks.Remove(netHandle);
                socket.Close();
                return 0;
            }
        }

        /// <summary>
        /// 切断された（受信データも残っていない）接続のハンドルを一つ返す。一つのハンドルは一度だけ返す。無ければ -1。
        /// </summary>
        public static int GetLostNetWork()
        {
            lock (NetWorks)
            {
                foreach (var pair in NetWorks)
                {
                    var socket = pair.Value;
                    if (ReportedLostNetWorks.Contains(pair.Key)) continue;
                    if (!socket.Connected || (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0))
                    {
                        ReportedLostNetWorks.Add(pair.Key);
                        return pair.Key;
                    }
                }
                return -1;
            }
        }

        private static Socket GetNetWork(int netHandle)
        {
            lock (NetWorks)
            {
                return NetWorks[netHandle];
            }
        }
    }
}
