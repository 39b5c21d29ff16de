/*
 * Declares one KeyInfo per action with its default DX key code. AllKeys is the list that drives
 * both the per-frame polling and the loading of saved bindings. An action left out of AllKeys is
 * never updated, so its flags stay false. Menu and game actions share default keys, such as the
 * arrow keys. Each KeyInfo reads the hardware on its own, so one physical key press sets every
 * action bound to it.
 */
using DxLibDLL;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Kowaris_ex.KeyInput
{
    /// <summary>
    /// 操作ごとのキーの入力状態を管理する
    /// </summary>
    internal static class KeyManager
    {
        public static KeyInfo MenuUp { get; } = new KeyInfo(nameof(MenuUp), "メニュー 上", DX.KEY_INPUT_UP);
        public static KeyInfo MenuDown { get; } = new KeyInfo(nameof(MenuDown), "メニュー 下", DX.KEY_INPUT_DOWN);
        public static KeyInfo MenuLeft { get; } = new KeyInfo(nameof(MenuLeft), "メニュー 左", DX.KEY_INPUT_LEFT);
        public static KeyInfo MenuRight { get; } = new KeyInfo(nameof(MenuRight), "メニュー 右", DX.KEY_INPUT_RIGHT);
        public static KeyInfo MenuPageLeft { get; } = new KeyInfo(nameof(MenuPageLeft), "メニュー 前のページ", DX.KEY_INPUT_Q);
        public static KeyInfo MenuPageRight { get; } = new KeyInfo(nameof(MenuPageRight), "メニュー 次のページ", DX.KEY_INPUT_W);
        public static KeyInfo OK { get; } = new KeyInfo(nameof(OK), "決定", DX.KEY_INPUT_RETURN);
        public static KeyInfo Cancel { get; } = new KeyInfo(nameof(Cancel), "キャンセル", DX.KEY_INPUT_ESCAPE);
        public static KeyInfo Option { get; } = new KeyInfo(nameof(Option), "オプション", DX.KEY_INPUT_C);
        public static KeyInfo Option2 { get; } = new KeyInfo(nameof(Option2), "オプション2", DX.KEY_INPUT_V);
        public static KeyInfo Pause { get; } = new KeyInfo(nameof(Pause), "ポーズ", DX.KEY_INPUT_P);
        /// <summary>
        /// Shares the Left arrow with MenuLeft by default. Both get their own hold count from the
        /// same key.
        /// </summary>
        public static KeyInfo Left { get; } = new KeyInfo(nameof(Left), "左移動", DX.KEY_INPUT_LEFT);
        public static KeyInfo Right { get; } = new KeyInfo(nameof(Right), "右移動", DX.KEY_INPUT_RIGHT);
        public static KeyInfo LeftRotate { get; } = new KeyInfo(nameof(LeftRotate), "左回転", DX.KEY_INPUT_Z);
        public static KeyInfo RightRotate { get; } = new KeyInfo(nameof(RightRotate), "右回転", DX.KEY_INPUT_X);
        public static KeyInfo SoftDrop { get; } = new KeyInfo(nameof(SoftDrop), "ソフトドロップ", DX.KEY_INPUT_DOWN);
        public static KeyInfo HardDrop { get; } = new KeyInfo(nameof(HardDrop), "ハードドロップ", DX.KEY_INPUT_UP);
        public static KeyInfo QuickHardDrop { get; } = new KeyInfo(nameof(QuickHardDrop), "クイックハードドロップ", DX.KEY_INPUT_SPACE);
        public static KeyInfo ZeroHardDrop { get; } = new KeyInfo(nameof(ZeroHardDrop), "ゼロハードドロップ", DX.KEY_INPUT_A);
        /// <summary>
        /// AllKeys is initialised after these properties because static initialisers run in textual
        /// order. If it were moved above them, it would capture null entries.
        /// </summary>
        public static KeyInfo ZeroQuickHardDrop { get; } = new KeyInfo(nameof(ZeroQuickHardDrop), "ゼロクイックハードドロップ", DX.KEY_INPUT_S);

        /// <summary>すべての操作（キーコンフィグに並べる順）</summary>
        internal static KeyInfo[] AllKeys { get; } =
        {
            MenuUp, MenuDown, MenuLeft, MenuRight, MenuPageLeft, MenuPageRight, OK, Cancel, Option, Option2, Pause,
            Left, Right, LeftRotate, RightRotate, SoftDrop, HardDrop, QuickHardDrop, ZeroHardDrop, ZeroQuickHardDrop
        };

        /// <summary>ゲームのウィンドウがアクティブか</summary>
        public static bool IsActive => DX.GetWindowActiveFlag() == DX.TRUE;

        /// <summary>
        /// キーの割り当てを設定（操作の名前 → キーの名前の JSON。無い操作は初期設定）から読む
        /// </summary>
        public static void LoadSetting()
        {
            var setting = Properties.Settings.Default.KeyConfig;
            // A missing or empty setting becomes an empty dictionary, so every action falls back
            // to its default key.
            var bindings = string.IsNullOrEmpty(setting) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(setting);
            foreach (var key in AllKeys)
            {
                // The saved value is a KeyTable item's Name, not a numeric code, and it is turned
                // back into a code here. A saved name missing from KeyTable makes First throw
                // InvalidOperationException.
                key.Code = bindings.TryGetValue(key.Name, out var name) ? KeyTable.Items.First(item => item.Name == name).Code : key.DefaultCode;
            }
        }

        /// <summary>
        /// キーボードの状態を読む（1 フレームに 1 回）
        /// </summary>
        public static void Update()
        {
            // Must be called exactly once per frame, before any flags are read. A second call in
            // the same frame would push counts past 1, so IsNewPress would be missed.
            foreach (var key in AllKeys)
            {
                key.Update();
            }
        }
    }
}
