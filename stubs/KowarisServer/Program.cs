// 壊リスex のサーバーの代役（スタンドイン）: もとのサーバーは無く、作り直しもしない。
// 127.0.0.1 の 4 つのポートで、ゲームのコードが動くだけのことをする（NETWORK.md）。
// 57350 バージョン確認、57351 ランキング、57352 フリーマッチ、57353 ルームマッチ。
// 使い方: KowarisServer.exe [バージョン [ダウンロードページ [お知らせ]]]（既定 0.0.0.0 なので更新は案内されない）。止めるまで動き続ける。
using System.Threading;

namespace KowarisServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            new VersionService(args.Length > 0 ? args[0] : "0.0.0.0", args.Length > 1 ? args[1] : "https://download.example/kowaris_ex/",
                args.Length > 2 ? args[2] : "").Start(57350);
            new RankingService().Start(57351);
            new FreeMatchService().Start(57352);
            new RoomMatchService().Start(57353);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
