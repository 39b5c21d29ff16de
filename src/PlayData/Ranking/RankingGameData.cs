/*
 * Holds the detailed statistics of one registered ranking record as the server returns them.
 * OnlineRanking.GetDetails deserializes a reply into it, members absent from the reply keep their
 * default values, and the class has no logic of its own.
 */
using System;

namespace Kowaris_ex.PlayData.Ranking
{
    /// <summary>
    /// オンラインランキングに登録された記録の詳細
    /// </summary>
    class RankingGameData
    {
        public DateTime GameStartDateTime { get; set; }

        public long PlayTime { get; set; }

        public long ClearTime { get; set; }

        public long Score { get; set; }

        public long Lines { get; set; }

        public long MaxCombos { get; set; }

        public long Combo10Count { get; set; }

        public long Combo20Count { get; set; }

        public long Combo30Count { get; set; }

        public long TotalChain { get; set; }

        public long MaxChain { get; set; }

        public long TotalMino { get; set; }

        public long CrushBlock { get; set; }

        public long LineIncludeBlock { get; set; }
    }
}
