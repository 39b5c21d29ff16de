namespace Kowaris_ex.PlayData.ReplayData
{
    internal enum ControlCode
    {
		SoftDrop,       // ソフトドロップ
		Left,           // 左移動
		Right,          // 右移動
		LeftRotate,     // 左回転
		RightRotate,    // 右回転
		HardDrop,       // ハードドロップ
        ZeroHardDrop,   // 無操作ハードドロップ
		QuickHardDrop,  // クイックハードドロップ
		ZeroQuickHardDrop, // 無操作クイックハードドロップ
		None            // なし
	}
}
