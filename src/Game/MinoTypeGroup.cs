namespace Kowaris_ex.Game
{
    /// <summary>
    /// ミノの種類の分類
    /// </summary>
    internal enum MinoTypeGroup
	{
		/// <summary>
		/// テトリミノ
		/// </summary>
		Tetromino,
		/// <summary>
		/// ペンタミノ
		/// </summary>
		Pentomino,
		/// <summary>
		/// ヘキソミノ
		/// </summary>
		Hexomino,
		/// <summary>
		/// Values run from 0 in declared order; reordering changes each group's integer.
		/// </summary>
		ExMino,
        /// <summary>
        /// レアミノ
        /// </summary>
        RareMino,
        /// <summary>
        /// レアミノ
        /// </summary>
        SRareMino,
        /// <summary>
        /// レアミノ
        /// </summary>
        URareMino,
    }
}
