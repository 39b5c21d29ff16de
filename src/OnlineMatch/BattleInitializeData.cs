using Kowaris_ex.Game.MatchGame;

namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// オンライン対戦を始めるときの各プレイヤーの設定
    /// </summary>
    internal class BattleInitializeData
    {
        /// <summary>
        /// プレイヤーID（フリーマッチでは両者とも "0"）
        /// </summary>
        public string Id { get; set; } = "0";

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 対戦ルール
        /// </summary>
        public MatchRule Rule { get; set; }

        /// <summary>
        /// ラインレースの目標ライン数
        /// </summary>
        public int Line { get; set; }

        /// <summary>
        /// 対戦モード
        /// </summary>
        public MatchMode Mode { get; set; }

        /// <summary>
        /// EXスキルを使うか
        /// </summary>
        public bool ExSkill { get; set; }

        /// <summary>
        /// チーム戦か
        /// </summary>
        public bool IsTeamMatch { get; set; }

        /// <summary>
        /// チーム色
        /// </summary>
        public TeamColor Team { get; set; }

        /// <summary>
        /// ハンデ
        /// </summary>
        public HandicapSettings Handicap { get; set; }
    }
}
