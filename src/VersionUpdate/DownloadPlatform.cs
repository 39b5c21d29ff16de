namespace Kowaris_ex.VersionUpdate
{
    /// <summary>
    /// ダウンロード実行元
    /// </summary>
	internal enum DownloadPlatform
	{
		/// <summary>
		/// 不明
		/// </summary>
		Unknown,
		/// <summary>
		/// フリーム
		/// </summary>
		Freem,
		/// <summary>
		/// ベクター
		/// </summary>
		Vector
	}
}
