// 壊リスex のサーバーの代役（スタンドイン）の一部: ループバックで待ち受け、接続ごとのスレッドで一行ずつの UTF-8 の文字列をやりとりするサービスの共通部分。
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KowarisServer
{
    public abstract class LineService
    {
        private TcpListener Listener;

        public void Start(int port)
        {
            Listener = new TcpListener(IPAddress.Loopback, port);
            Listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = Listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public virtual void Stop()
        {
            Listener.Stop();
        }

        /// <summary>
        /// 1 つの接続を扱う（接続ごとのスレッドで呼ばれる）
        /// </summary>
        protected abstract void Serve(TcpClient client);

        /// <summary>
        /// 一行ずつの UTF-8 で書き込むライター
        /// </summary>
        protected static StreamWriter NewWriter(TcpClient client)
        {
            return new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// 一行を書き込む（相手が切断していれば捨てる）
        /// </summary>
        protected static void Send(StreamWriter writer, string line)
        {
            try
            {
                writer.WriteLine(line);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// 接続が切れるまで一行ずつ読み、gate をロックして receive に渡す
        /// </summary>
        protected static void ReadLines(TcpClient client, object gate, Action<string> receive)
        {
            var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
            try
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    lock (gate)
                    {
                        receive(line);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }
    }
}
