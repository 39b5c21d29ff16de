namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// 対戦ルール
    /// </summary>
    internal enum MatchRule
    {
        /// <summary>
        /// Battle is 0, so it is the default value of this enum.
        /// </summary>
        Battle,

        /// <summary>
        /// 対戦型ライン消し
        /// </summary>
        LineRace
    }
}
