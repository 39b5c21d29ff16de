namespace Kowaris_ex.PlayData.Ranking
{
    /// <summary>
    /// オンラインランキングの一行（プレイヤーとその記録）
    /// </summary>
    class RankingData
    {
        /// <summary>
        /// プレイヤーID（Record.Data.Id）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string Name { get; set; }

        public long Score { get; set; }

        public long Lines { get; set; }

        /// <summary>
        /// クリアタイム（ミリ秒）
        /// </summary>
        public long Time { get; set; }
    }
}
