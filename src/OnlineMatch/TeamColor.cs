namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// チーム色列挙体
    /// </summary>
    internal enum TeamColor
    {
        /// <summary>
        /// 赤
        /// </summary>
        Red,

        /// <summary>
        /// 青
        /// </summary>
        Blue,

        /// <summary>
        /// 緑
        /// </summary>
        Green,
    }
}
