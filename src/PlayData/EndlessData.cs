/*
 * Keeps the best game and a play counter for each of three endless-style modes, and decides for
 * each finished game whether it sets a new record. For the three handled modes, ApplyResult counts
 * the play first and then compares the new game with the stored GameData. On a record it replaces
 * the stored game and writes the display string into the ref parameter. Score attack is ranked by
 * score alone, while the two line-based modes go through IsMoreLines, which breaks ties on score.
 */
using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData
{
    /// <summary>
    /// エンドレスモード（スコアアタック、ラインマラソン、10コンボサバイバル）の記録
    /// </summary>
    internal class EndlessData
    {
        /// <summary>
        /// スコアアタックのハイスコア（スコアで競う）
        /// </summary>
        public GameData HighScoreScoreAttack { get; set; } = new GameData();

        /// <summary>
        /// ラインマラソンのハイスコア（ライン数で競う）
        /// </summary>
        public GameData HighScoreLineMarathon { get; set; } = new GameData();

        /// <summary>
        /// 10コンボサバイバルのハイスコア（ライン数で競う）
        /// </summary>
        public GameData HighScoreComboSurvival { get; set; } = new GameData();

        /// <summary>
        /// These counters rise on every ApplyResult for their mode, whether or not a record is set.
        /// </summary>
        public long PlayCountScoreAttack { get; set; }

        public long PlayCountLineMarathon { get; set; }

        public long PlayCountComboSurvival { get; set; }

        /// <summary>
        /// The display strings are rebuilt from the stored records each time they are read, and
        /// JsonIgnore keeps them out of the saved JSON.
        /// </summary>
        [JsonIgnore]
        public string HighScoreScoreAttackString => $"{HighScoreScoreAttack.Score} pt";

        [JsonIgnore]
        public string HighScoreLineMarathonString => $"{HighScoreLineMarathon.Lines} Lines";

        [JsonIgnore]
        public string HighScoreComboSurvivalString => $"{HighScoreComboSurvival.Lines} Lines";

        /// <summary>
        /// リザルトを反映し、ハイスコアを更新したら true と新しいハイスコアの表示文字列を返す
        /// </summary>
        /// <param name="mode">エンドレスのサブモード（ScoreAttack / LineMarathon）または ComboSurvival</param>
        public bool ApplyResult(GameMode mode, GameData newData, ref string highScore)
        {
            // Any other mode skips every counter and returns false, and highScore is then left as
            // the caller passed it.
            switch (mode)
            {
                case GameMode.ScoreAttack:
                    PlayCountScoreAttack++;
                    // Only a strictly higher score wins, so a tie keeps the older record.
                    if (HighScoreScoreAttack.Score < newData.Score)
                    {
                        HighScoreScoreAttack = newData;
                        highScore = HighScoreScoreAttackString;
                        return true;
                    }
                    break;
                case GameMode.LineMarathon:
                    PlayCountLineMarathon++;
                    if (IsMoreLines(HighScoreLineMarathon, newData))
                    {
                        HighScoreLineMarathon = newData;
                        highScore = HighScoreLineMarathonString;
                        return true;
                    }
                    break;
                case GameMode.ComboSurvival:
                    PlayCountComboSurvival++;
                    if (IsMoreLines(HighScoreComboSurvival, newData))
                    {
                        HighScoreComboSurvival = newData;
                        highScore = HighScoreComboSurvivalString;
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// ライン数が多い、同じならスコアが高いほうを新記録とする
        /// </summary>
        private static bool IsMoreLines(GameData rankData, GameData newData)
        {
            // For example, a stored record of 120 lines and 5000 points is beaten by 120 lines and
            // 5200 points, but not by 119 lines and 9000 points.
            return rankData.Lines < newData.Lines
                || (rankData.Lines == newData.Lines && rankData.Score < newData.Score);
        }
    }
}
