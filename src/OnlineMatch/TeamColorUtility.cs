using Kowaris_ex.DxUtility;

namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// チーム色の描画色と名前
    /// </summary>
    internal static class TeamColorUtility
    {
        /// <summary>
        /// チーム色の描画色を取得する
        /// </summary>
        public static DxColor GetTeamDxColor(this TeamColor team) => team switch
        {
            TeamColor.Red => DxColor.DefaultRedBlock,
            TeamColor.Blue => DxColor.DefaultBlueBlock,
            _ => DxColor.DefaultGreenBlock
        };

        /// <summary>
        /// チーム色の名前を取得する
        /// </summary>
        public static string GetTeamColorString(TeamColor team) => team switch
        {
            TeamColor.Red => "赤",
            TeamColor.Blue => "青",
            _ => "緑"
        };
    }
}
