/*
 * Declares the GameMode enumeration of play modes. No explicit values are assigned, so the members
 * are numbered zero through five in declaration order, ending with Training and Mission.
 */
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.PlayData.Ranking;
using Kowaris_ex.PlayData.TrophyData;
using static DxLibDLL.DX;

namespace Kowaris_ex.Game
{
    internal enum GameMode
    {
        /// <summary>
        /// スコアアタック。スコアアタック1,スコアアタック3,スコアアタック10のいずれか
        /// </summary>
        ScoreAttack,

        /// <summary>
        /// ライン数を競う。
        /// </summary>
        LineMarathon,

        Endless,

        ComboSurvival,

        /// <summary>
        /// 練習
        /// </summary>
        Training,

        Mission
    }
}
