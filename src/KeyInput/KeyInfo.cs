/*
 * Counts how many consecutive frames one action's key has been held, and derives the pressed,
 * just-pressed and auto-repeat flags from that count. The count only moves when Update is called,
 * which is meant to be once per frame. All flags read in the same frame therefore agree. Code
 * starts out as the default and can be replaced later from saved settings.
 */
using DxLibDLL;
using System.Linq;

namespace Kowaris_ex.KeyInput
{
    /// <summary>
    /// 1 つの操作に割り当てたキーの入力状態
    /// </summary>
    internal class KeyInfo
    {
        /// <summary>押し続けているフレーム数（押されていなければ 0）</summary>
        private int PressCount = 0;

        /// <param name="name">操作の名前（設定に保存する）</param>
        /// <param name="text">操作の説明</param>
        /// <param name="defaultCode">初期設定の DX のキーコード</param>
        internal KeyInfo(string name, string text, int defaultCode)
        {
            Name = name;
            Text = text;
            DefaultCode = defaultCode;
            // Starting from the default means the key works even if saved settings are never
            // loaded.
            Code = defaultCode;
        }

        /// <summary>操作の名前（設定に保存する）</summary>
        internal string Name { get; }

        /// <summary>操作の説明（キーコンフィグとキー操作表示に出す）</summary>
        internal string Text { get; }

        /// <summary>初期設定の DX のキーコード</summary>
        internal int DefaultCode { get; }

        /// <summary>割り当てた DX のキーコード</summary>
        internal int Code { get; set; }

        /// <summary>押されている</summary>
        public bool IsPress => 0 < PressCount;

        /// <summary>このフレームで押された</summary>
        public bool IsNewPress => PressCount == 1;

        /// <summary>押された瞬間と、押し続けて 20 フレーム目から 6 フレームごと</summary>
        public bool IsKeepPress => IsRepeat(20, 6);

        /// <summary>押された瞬間と、押し続けて 10 フレーム目から 2 フレームごと</summary>
        public bool IsKeepPressFast => IsRepeat(10, 2);

        /// <summary>押された瞬間と、押し続けて 30 フレーム目から 10 フレームごと</summary>
        public bool IsKeepPressSlow => IsRepeat(30, 10);

        /// <summary>割り当てたキーの表示名</summary>
        public override string ToString() => KeyTable.Items.First(item => item.Code == Code).Label;

        /// <summary>どれかのキーがこのフレームで押された</summary>
        public static bool CheckAnyKey() => KeyManager.AllKeys.Any(key => key.IsNewPress);

        /// <summary>キーボードの状態を読む（1 フレームに 1 回）</summary>
        internal void Update() => PressCount = (DX.CheckHitKey(Code) == 0) ? 0 : PressCount + 1;

        /// <summary>
        /// True on the first held frame, then at delay and every interval frames after it. For
        /// IsRepeat(20, 6), that is counts 1, 20, 26, 32 and so on. A count of 0, meaning not
        /// pressed, is never true.
        /// </summary>
        private bool IsRepeat(int delay, int interval) => (PressCount == 1) || ((delay <= PressCount) && ((PressCount - delay) % interval == 0));
    }
}
