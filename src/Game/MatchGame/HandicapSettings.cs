namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// ハンデのレベルを管理する
    /// </summary>
    class HandicapSettings
    {
        /// <summary>
        /// ハンデのレベルを取得または設定する
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 現在のハンデのレベルが最低レベルか
        /// </summary>
        public bool IsMinLevel
        {
            get { return Level == 0; }
        }

        /// <summary>
        /// 現在のハンデのレベルが最大レベルか
        /// </summary>
        public bool IsMaxLevel
        {
            // Level is never clamped, so a value above 5 reports neither min nor max.
            get { return Level == 5; }
        }

        /// <summary>
        /// 攻撃力を取得する
        /// (ハンデレベル0で攻撃力100%)
        /// </summary>
        public int AttackPower
        {
            // Attack power is in tenths. Level 0 gives 10 (×1.0) and level 5 gives 5 (×0.5).
            get { return 10 - Level; }
        }

        /// <summary>
        /// 落下速度倍率を取得する
        /// (ハンデレベル0で落下速度100%)
        /// </summary>
        public int FallingSpeed
        {
            // This is a multiplier. Level 0 gives ×1 and level 5 gives ×6.
            get { return Level + 1; }
        }

        /// <summary>
        /// ゲームオーバーラインを取得する
        /// (ハンデレベルの数だけ壊し不可の列)
        /// </summary>
        public int GameoverLine
        {
            get { return Level; }
        }

        /// <summary>
        /// <see cref="HandicapSettings"/> クラスの新しいインスタンスを
        /// 初期化する
        /// </summary>
        public HandicapSettings() { }

        /// <summary>
        /// <see cref="HandicapSettings"/> クラスの新しいインスタンスを
        /// 初期化する
        /// </summary>
        /// <param name="handicapLevel">ハンデレベル</param>
        public HandicapSettings(int handicapLevel)
        {
            Level = handicapLevel;
        }

        /// <summary>
        /// ハンデのレベルを表す文字列を取得する
        /// </summary>
        /// <returns>ハンデなし または ハンデLv.x</returns>
        public string GetLevelString()
        {
            return GetLevelString(Level);
        }

        /// <summary>
        /// ハンデのレベルを表す文字列を取得する
        /// </summary>
        /// <param name="level">ハンデレベル</param>
        /// <returns>ハンデなし または ハンデLv.x</returns>
        public static string GetLevelString(int level)
        {
            // Only level 0 gets the no-handicap text. A negative level still prints as "ハンデLv.-1".
            if (level == 0)
            {
                return "ハンデなし";
            }
            else
            {
                return string.Format("{0}{1}", "ハンデLv.", level);
            }
        }

        /// <summary>
        /// ハンデの内容を表す文字列を取得する
        /// </summary>
        /// <returns>ハンデの内容</returns>
        public string GetContentString()
        {
            // Dividing by 10f turns integer tenths into a fraction, so 7 prints as "0.7".
            // FallingSpeed is an int, so F1 prints 3 as "3.0".
            return string.Format("［攻撃力］ × {0:F1}\n［ミノ落下速度］ × {1:F1}\n［ゲームオーバーライン］ {2}",
                AttackPower / 10f, FallingSpeed, GameoverLine);
        }
    }
}
