// 壊リスex のサーバーの代役（スタンドイン）の一部: バージョン確認。
// プラットフォームの番号の一行を受け取り、PlatformVersionInfo の JSON 一行 {"P":番号,"V":バージョン,"I":お知らせ,"U":ダウンロードページ} を返す。
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KowarisServer
{
    public sealed class VersionService : LineService
    {
        private readonly string Version;
        private readonly string Url;
        private readonly string Notice;

        public VersionService(string version, string url, string notice)
        {
            Version = version;
            Url = url;
            Notice = notice;
        }

        protected override void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
            using (var writer = NewWriter(client))
            {
                try
                {
                    var request = reader.ReadLine();
                    if (request == null) return;
                    int.TryParse(request, out var platform);
                    writer.WriteLine(JsonConvert.SerializeObject(new { P = platform, V = Version, I = Notice, U = Url }));
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
