namespace Kowaris_ex.PlayData
{
    /// <summary>
    /// CPU対戦の記録
    /// </summary>
    internal class CpuMatchData
    {
        /// <summary>
        /// 3連勝したことのあるCPUの最高Lv（無ければ 0）
        /// </summary>
        public int WinningStreakLevel { get; set; }

        /// <summary>
        /// 対戦結果を反映する
        /// </summary>
        /// <param name="cpuLevel">相手CPUのLv</param>
        /// <param name="winningStreak">連勝数（連敗は負の数）</param>
        public void ApplyResult(int cpuLevel, int winningStreak)
        {
            if (3 <= winningStreak && WinningStreakLevel < cpuLevel)
                WinningStreakLevel = cpuLevel;
        }
    }
}
