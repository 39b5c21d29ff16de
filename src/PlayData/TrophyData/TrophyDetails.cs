/*
 * Turns one recorded value into a trophy rank by counting how many thresholds the value reaches,
 * and supplies the text and images for that rank. The two public constructors accept counts or
 * times, convert them to long thresholds (times as milliseconds) with one condition text each, and
 * then share the private constructor. Until SetTrophy is called, the rank is 0 and the value shows
 * as a dash.
 */
using System;
using System.Linq;
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.PlayData.TrophyData
{
    /// <summary>
    /// トロフィー1つの条件と達成状況を表現するクラス
    /// </summary>
    internal class TrophyDetails
    {
        /// <summary>
        /// トロフィー名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 分類（モード名）
        /// </summary>
        public string Category { get; }

        /// <summary>
        /// 達成しているランク
        /// </summary>
        public TrophyRank Trophy { get; private set; }

        /// <summary>
        /// This is a composite format applied to CurrentValues: one argument for counts, and four
        /// (hours, minutes, seconds, milliseconds) for times.
        /// </summary>
        private readonly string ValueFormat;
        /// <summary>
        /// This sets the direction of every comparison: true where more is better, false for times
        /// where less is better.
        /// </summary>
        private readonly bool HigherIsBetter;
        // 各ランクの閾値（時間はミリ秒）と条件文
        private readonly long[] Thresholds;
        /// <summary>
        /// Conditions[i] is shown as the next goal while the rank equals i, so it must follow the
        /// same order as Thresholds.
        /// </summary>
        private readonly string[] Conditions;
        // 現在の記録（未記録なら null）
        private object[] CurrentValues;

        /// <summary>
        /// 回数やスコアを閾値とするトロフィーを生成する
        /// </summary>
        public TrophyDetails(string name, string category, string valueFormat, string conditionFormat, int[] thresholds, bool higherIsBetter = true)
            : this(name, category, valueFormat, higherIsBetter, thresholds.Select(t => (long)t).ToArray(),
                  thresholds.Select(t => string.Format(conditionFormat, t)).ToArray())
        {
        }

        /// <summary>
        /// 時間を閾値とするトロフィーを生成する
        /// </summary>
        public TrophyDetails(string name, string category, string valueFormat, string conditionFormat, TimeSpan[] thresholds, bool higherIsBetter = true)
            : this(name, category, valueFormat, higherIsBetter, thresholds.Select(t => (long)t.TotalMilliseconds).ToArray(),
                  thresholds.Select(t => string.Format(conditionFormat, t)).ToArray())
        {
        }

        /// <summary>
        /// There can be at most five thresholds, because the image arrays have six entries, one per
        /// rank from 0 to 5.
        /// </summary>
        private TrophyDetails(string name, string category, string valueFormat, bool higherIsBetter, long[] thresholds, string[] conditions)
        {
            Name = name;
            Category = category;
            ValueFormat = valueFormat;
            HigherIsBetter = higherIsBetter;
            Thresholds = thresholds;
            Conditions = conditions;
        }

        /// <summary>
        /// 記録から達成ランクを決める（負の値、低い方が良い記録の 0 は未記録）
        /// </summary>
        public void SetTrophy(long value)
        {
            // When higher is better, 0 is a real record, such as zero clears; when lower is
            // better, 0 means not played and is treated as unrecorded along with negative values.
            bool recorded = HigherIsBetter ? 0 <= value : 0 < value;
            CurrentValues = recorded ? new object[] { value } : null;
            // With thresholds 10, 50, 100, 500 and 1000, a value of 120 reaches three of them,
            // giving rank 3. With lower-is-better thresholds of 600000, 300000 and 180000 ms, a
            // record of 240000 ms reaches two.
            Trophy = recorded ? (TrophyRank)Thresholds.Count(t => HigherIsBetter ? t <= value : value <= t) : TrophyRank.None;
        }

        /// <summary>
        /// 時間の記録から達成ランクを決める（0 は未プレイ）
        /// </summary>
        public void SetTrophy(TimeSpan time)
        {
            // This reuses the millisecond path for the rank and then replaces the single shown
            // value with four time parts.
            SetTrophy((long)time.TotalMilliseconds);
            if (CurrentValues != null)
            {
                // TotalHours is truncated rather than wrapped, so 25 h 3 min shows as 25 hours and
                // 3 minutes.
                SetCurrentValues((long)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
            }
        }

        /// <summary>
        /// 表示する現在の記録を時間で設定する
        /// </summary>
        public void SetCurrentValues(long hours, int minutes, int seconds, int milliseconds)
        {
            // This changes only the displayed value, never Trophy.
            CurrentValues = new object[] { hours, minutes, seconds, milliseconds };
        }

        /// <summary>
        /// 現在の記録の表示文字列
        /// </summary>
        public string ValueText => CurrentValues == null ? "-" : string.Format(ValueFormat, CurrentValues);

        /// <summary>
        /// 次のランクの条件文（全ランク達成なら null）
        /// </summary>
        public string NextCondition => Trophy == TrophyRank.Rainbow ? null : Conditions[(int)Trophy];

        /// <summary>
        /// ランクのトロフィー画像
        /// </summary>
        public DxImage TrophyImage => new[] { DxResources.NoneTrophy, DxResources.WhiteTrophy, DxResources.BronzeTrophy,
            DxResources.SilverTrophy, DxResources.GoldTrophy, DxResources.RainbowTrophy }[(int)Trophy];

        /// <summary>
        /// ランクの項目パネル画像
        /// </summary>
        public DxImage ItemImage => new[] { DxResources.NoneTrophyItem, DxResources.WhiteTrophyItem, DxResources.BronzeTrophyItem,
            DxResources.SilverTrophyItem, DxResources.GoldTrophyItem, DxResources.RainbowTrophyItem }[(int)Trophy];
    }
}
