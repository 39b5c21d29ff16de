namespace Kowaris_ex.Game.MatchGame
{
    internal enum MatchMode
    {
        /// <summary>
        /// 普通モード
        /// </summary>
        Standard,

        /// <summary>
        /// カジュアルモード
        /// </summary>
        Casual,

        /// <summary>
        /// 極限モード
        /// </summary>
        Extreme
    }
}
