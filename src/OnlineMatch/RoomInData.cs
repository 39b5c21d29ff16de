namespace Kowaris_ex.OnlineMatch
{
    /// <summary>
    /// ルームにいるメンバー一人の情報（サーバから JSON で届く）
    /// </summary>
    internal class RoomInData
    {
        /// <summary>
        /// メンバーID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// チーム色
        /// </summary>
        public TeamColor Team { get; set; }

        /// <summary>
        /// 対戦準備OKか
        /// </summary>
        public bool IsMatchOk { get; set; }

        /// <summary>
        /// ルームのオーナーか
        /// </summary>
        public bool IsRoomOwner { get; set; }

        /// <summary>
        /// ハンデのレベル（0～5）
        /// </summary>
        public int HandicapLevel { get; set; }
    }
}
