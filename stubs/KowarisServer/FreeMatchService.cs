// 壊リスex のサーバーの代役（スタンドイン）の一部: フリーマッチ（NETWORK.md §4, §6）。
// 受信: "Login 名前" → "LoginOk"、"Search"（探している別のプレイヤーがいれば二人に "Matched 相手の名前"）、"Cancel"。
// 組み合わせた後は一行ずつそのまま相手だけに中継し、一方の接続が切れたらもう一方に "Remove 0" を送る。
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace KowarisServer
{
    public sealed class FreeMatchService : LineService
    {
        private sealed class Player
        {
            public TcpClient Client;
            public StreamWriter Writer;
            public string Name;
            public bool IsSearching;
            public Player Pair;
        }

        private readonly List<Player> Players = new List<Player>();
        public override void Stop()
        {
            base.Stop();
            lock (Players)
            {
                Players.ForEach(player => player.Client.Close());
            }
        }

        protected override void Serve(TcpClient client)
        {
            var player = new Player { Client = client, Writer = NewWriter(client) };
            lock (Players)
            {
                Players.Add(player);
            }
            ReadLines(client, Players, line => Receive(player, line));
            lock (Players)
            {
                Players.Remove(player);
                if (player.Pair != null) Send(player.Pair.Writer, "Remove 0");
            }
            player.Client.Close();
        }

        private void Receive(Player player, string line)
        {
            if (player.Pair != null)
            {
                Send(player.Pair.Writer, line);
                return;
            }

            string[] words = line.Split(new[] { ' ' }, 2);
            switch (words[0])
            {
                case "Login":
                    player.Name = words[1];
                    Send(player.Writer, "LoginOk");
                    break;
                case "Search":
                    var pair = Players.Find(other => other.IsSearching && other != player);
                    player.IsSearching = pair == null;
                    if (pair == null) break;
                    pair.IsSearching = false;
                    pair.Pair = player;
                    player.Pair = pair;
                    Send(pair.Writer, "Matched " + player.Name);
                    Send(player.Writer, "Matched " + pair.Name);
                    break;
                case "Cancel":
                    player.IsSearching = false;
                    break;
            }
        }
    }
}
