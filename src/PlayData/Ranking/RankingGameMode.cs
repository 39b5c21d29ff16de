/*
 * Names the ranking game modes: three score attacks, three line marathons, two endless modes and
 * combo survival.
 */
using System.ComponentModel.Design;
using Kowaris_ex.DxUtility;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.Ranking
{
    internal enum RankingGameMode
    {
        /// <summary>
        /// Zero, so it is the default value.
        /// </summary>
        None = 0,

        ScoreAttack1,
        ScoreAttack3,
        ScoreAttack10,

        LineMarathon50,
        LineMarathon300,
        LineMarathon1000,

        EndlessScoreAttack,
        EndlessLineMarathon,

        ComboSurvival
    }
}
