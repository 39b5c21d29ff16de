/*
 * Holds the adjustable parameters for a CPU match: rule, target lines, mode, the EX skill toggle,
 * CPU strength and watching mode. It attaches their help texts and maps the integer values of Rule
 * and Mode onto the MatchRule and MatchMode enums with display names and descriptions. Any enum
 * value the switches do not list yields an empty string.
 */
namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// CPUの対戦ルール設定クラス
    /// </summary>
    internal class CpuMatchRuleSettings
    {
        /// <summary>
        /// Its integer value is cast straight to MatchRule in GetRule, so its values must match
        /// that enum's underlying values.
        /// </summary>
        public Prameters.ParamInt Rule { get; private set; } = new Prameters.ParamInt("対戦ルール", 0, 0, 1, 1);
        public Prameters.ParamInt Line { get; private set; } = new Prameters.ParamInt("目標ライン数", 50, 50, 1000, 50);
        /// <summary>
        /// Cast straight to MatchMode in GetMode, so its values must line up with Standard, Casual
        /// and Extreme.
        /// </summary>
        public Prameters.ParamInt Mode { get; private set; } = new Prameters.ParamInt("対戦モード", 0, 0, 2, 1);
        public Prameters.ParamBool ExSkill { get; private set; } = new Prameters.ParamBool("EXスキル", true);

        /// <summary>
        /// The extra argument is a composite format string, so the level is shown with a "Lv."
        /// prefix before the number.
        /// </summary>
        public Prameters.ParamInt CpuLevel { get; private set; } = new Prameters.ParamInt("CPUの強さ", 1, 1, 10, 1, "Lv.{0}");
        public Prameters.ParamBool WatchingMode { get; private set; } = new Prameters.ParamBool("観戦モード", false);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CpuMatchRuleSettings()
        {
            Rule.Description = "対戦ルールを設定します。";
            Line.Description = "ラインレースの目標ライン数を設定します。";
            Mode.Description = "対戦モードを設定します。";
            ExSkill.Description = "対戦中に特殊なスキルを発動するかどうかを設定します。\n" +
                                  "EXスキルはおじゃまブロックを相殺していくと発動します。";
            CpuLevel.Description = "CPUの強さを設定します。\nLvを高くするほどCPUが強くなります。";
            WatchingMode.Description = "CPU同士の対戦を観戦するかどうかを設定します。\n観戦の場合、記録は付きません。";
        }

        /// <summary>
        /// パラメータを配列に直す
        /// </summary>
        /// <returns>パラメータの配列</returns>
        public Prameters.Param[] ToArray()
        {
            // Builds a new array on each call, in the fixed order the parameters are declared.
            return new Prameters.Param[]
            {
                Rule, Line, Mode, ExSkill, CpuLevel, WatchingMode
            };
        }

        /// <summary>
        /// 対戦ルールを取得
        /// </summary>
        public MatchRule GetRule()
        {
            // No range check is made, so an out-of-range value becomes an unnamed MatchRule for
            // which the name and description lookups return "".
            return (MatchRule)Rule.ValueInt;
        }

        /// <summary>
        /// 対戦ルール名を取得
        /// </summary>
        public string GetRuleName()
        {
            // The instance overloads only pass the current setting to the static lookups, which
            // can also be called with any rule directly.
            return GetRuleName(GetRule());
        }

        /// <summary>
        /// 対戦ルール名を取得
        /// </summary>
        public static string GetRuleName(MatchRule rule)
        {
            switch (rule)
            {
                case MatchRule.Battle: return "バトル";
                case MatchRule.LineRace: return "ラインレース";
            }
            // Reached for any rule other than Battle or LineRace.
            return "";
        }

        /// <summary>
        /// 対戦ルール説明を取得
        /// </summary>
        public string GetRuleDescription()
        {
            return GetRuleDescription(GetRule());
        }

        /// <summary>
        /// 対戦ルール説明を取得
        /// </summary>
        public static string GetRuleDescription(MatchRule rule)
        {
            switch (rule)
            {
                case MatchRule.Battle: return "「バトル」はおじゃまを送り合い、\n生き残ったプレイヤーが勝ちとなるルールです。";
                case MatchRule.LineRace: return "「ラインレース」は目標ライン数を\n先に消しきったプレイヤーが勝ちとなるルールです。";
            }
            return "";
        }

        /// <summary>
        /// 対戦モードを取得
        /// </summary>
        public MatchMode GetMode()
        {
            // Cast without validation, in the same way as GetRule.
            return (MatchMode)Mode.ValueInt;
        }

        /// <summary>
        /// 対戦モード名を取得
        /// </summary>
        public string GetModeName()
        {
            return GetModeName(GetMode());
        }

        /// <summary>
        /// 対戦モード名を取得
        /// </summary>
        public static string GetModeName(MatchMode mode)
        {
            switch (mode)
            {
                case MatchMode.Standard: return "スタンダード";
                case MatchMode.Casual: return "カジュアル";
                case MatchMode.Extreme: return "エクストリーム";
            }
            // Reached for any mode not listed in the switch.
            return "";
        }

        /// <summary>
        /// 対戦モード説明を取得
        /// </summary>
        public string GetModeDescription()
        {
            return GetModeDescription(GetMode());
        }

        /// <summary>
        /// 対戦モード説明を取得
        /// </summary>
        public static string GetModeDescription(MatchMode mode)
        {
            switch (mode)
            {
                case MatchMode.Standard: return "「スタンダード」は標準の対戦モードです。";
                case MatchMode.Casual: return "「カジュアル」はメタルブロックが少なく\nカラーブロックの連結が剥がれやすい簡単な対戦モードです。";
                case MatchMode.Extreme: return "「エクストリーム」は攻撃力が最初から100倍の対戦モードです。";
            }
            // Returned for any mode outside the three listed cases.
            return "";
        }
    }
}
