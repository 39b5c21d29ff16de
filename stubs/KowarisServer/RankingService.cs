// 壊リスex のサーバーの代役（スタンドイン）の一部: オンラインランキング。記録はメモリにだけ持つ（ランキングとプレイヤーごとに最高記録）。
// 要求は一行ずつの JSON {"C":"Post"|"List"|"Details","B":ランキング種別,"Id":プレイヤーID,"Name":プレイヤー名,"Data":GameData}、
// 応答は要求ごとに一行: Post は "OK"、List は [{"Id","Name","Score","Lines","Time"}] を上位から、Details は登録された Data または null。
// 種別（ゲームの RankingGameMode）: 1-3 スコアアタック、7 エンドレス スコアアタックはスコアの高い順、4-6 ラインマラソンはタイムの短い順、
// 8 エンドレス ラインマラソンと 9 コンボサバイバルはライン数の多い順。
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KowarisServer
{
    public sealed class RankingService : LineService
    {
        private sealed class Entry
        {
            public string Id;
            public string Name;
            public long Score;
            public long Lines;
            public long Time;
            [JsonIgnore]
            public JObject Data;
        }

        private readonly Dictionary<(int Board, string Id), Entry> Entries = new Dictionary<(int, string), Entry>();

        protected override void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
            using (var writer = NewWriter(client))
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(Answer(JObject.Parse(line)));
                    }
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                }
            }
        }

        private string Answer(JObject request)
        {
            var board = (int?)request["B"] ?? 0;
            var id = (string)request["Id"];
            lock (Entries)
            {
                switch ((string)request["C"])
                {
                    case "Post":
                        var data = (JObject)request["Data"];
                        var entry = new Entry
                        {
                            Id = id,
                            Name = (string)request["Name"],
                            Score = (long?)data["Score"] ?? 0,
                            Lines = (long?)data["Lines"] ?? 0,
                            Time = (long?)data["ClearTime"] ?? 0,
                            Data = data
                        };
                        if (!Entries.TryGetValue((board, id), out var best) || SortKey(board, entry) < SortKey(board, best))
                        {
                            Entries[(board, id)] = entry;
                        }
                        return "OK";
                    case "List":
                        return JsonConvert.SerializeObject(Entries.Where(p => p.Key.Board == board).Select(p => p.Value).OrderBy(e => SortKey(board, e)));
                    default:
                        return Entries.TryGetValue((board, id), out var found) ? found.Data.ToString(Formatting.None) : "null";
                }
            }
        }

        /// <summary>
        /// 小さいほど上位。
        /// </summary>
        private static long SortKey(int board, Entry entry)
        {
            return board <= 3 || board == 7 ? -entry.Score : board <= 6 ? entry.Time : -entry.Lines;
        }
    }
}
