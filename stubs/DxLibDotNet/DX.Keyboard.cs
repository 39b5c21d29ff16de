// DxLibDotNet の代役（スタンドイン）のキーボード部分: 本物の DxLib はウィンドウのキー入力を読むが、ここでは
// 標準入力のキースクリプトから各フレームで押されているキーを決める。1 行が 1 フレーム（ProcessMessage 1 回）で、
// キー名（KEY_INPUT_ を除いた定数名。例 RETURN ESCAPE LEFT Z）を空白で区切って並べる。行末の *N でその行を N フレーム続け、
// # から後はコメント（コメントだけの行はフレームにならない）、空行はキーなしの 1 フレーム。
// スクリプトを使い切ると ProcessMessage は -1 を返す（ウィンドウを閉じたときと同じ）。標準入力が無いか空ならすぐに -1。
// テストは SetHitKeyState で押されているキーを直接決める。ウィンドウは常にアクティブとする。
using System;
using System.Collections.Generic;
using System.Linq;

namespace DxLibDLL
{
    public static partial class DX
    {
        public const int KEY_INPUT_BACK = 0x0E, KEY_INPUT_TAB = 0x0F, KEY_INPUT_RETURN = 0x1C, KEY_INPUT_ESCAPE = 0x01, KEY_INPUT_SPACE = 0x39;
        public const int KEY_INPUT_LSHIFT = 0x2A, KEY_INPUT_LCONTROL = 0x1D;
        public const int KEY_INPUT_LEFT = 0xCB, KEY_INPUT_UP = 0xC8, KEY_INPUT_RIGHT = 0xCD, KEY_INPUT_DOWN = 0xD0;
        public const int KEY_INPUT_INSERT = 0xD2, KEY_INPUT_DELETE = 0xD3, KEY_INPUT_HOME = 0xC7, KEY_INPUT_END = 0xCF, KEY_INPUT_PGUP = 0xC9, KEY_INPUT_PGDN = 0xD1;
        public const int KEY_INPUT_COMMA = 0x33, KEY_INPUT_PERIOD = 0x34, KEY_INPUT_SLASH = 0x35;
        public const int KEY_INPUT_A = 0x1E, KEY_INPUT_B = 0x30, KEY_INPUT_C = 0x2E, KEY_INPUT_D = 0x20, KEY_INPUT_E = 0x12, KEY_INPUT_F = 0x21,
            KEY_INPUT_G = 0x22, KEY_INPUT_H = 0x23, KEY_INPUT_I = 0x17, KEY_INPUT_J = 0x24, KEY_INPUT_K = 0x25, KEY_INPUT_L = 0x26,
            KEY_INPUT_M = 0x32, KEY_INPUT_N = 0x31, KEY_INPUT_O = 0x18, KEY_INPUT_P = 0x19, KEY_INPUT_Q = 0x10, KEY_INPUT_R = 0x13,
            KEY_INPUT_S = 0x1F, KEY_INPUT_T = 0x14, KEY_INPUT_U = 0x16, KEY_INPUT_V = 0x2F, KEY_INPUT_W = 0x11, KEY_INPUT_X = 0x2D,
            KEY_INPUT_Y = 0x15, KEY_INPUT_Z = 0x2C;
        public const int KEY_INPUT_0 = 0x0B, KEY_INPUT_1 = 0x02, KEY_INPUT_2 = 0x03, KEY_INPUT_3 = 0x04, KEY_INPUT_4 = 0x05,
            KEY_INPUT_5 = 0x06, KEY_INPUT_6 = 0x07, KEY_INPUT_7 = 0x08, KEY_INPUT_8 = 0x09, KEY_INPUT_9 = 0x0A;
        public const int KEY_INPUT_NUMPAD0 = 0x52, KEY_INPUT_NUMPAD1 = 0x4F, KEY_INPUT_NUMPAD2 = 0x50, KEY_INPUT_NUMPAD3 = 0x51, KEY_INPUT_NUMPAD4 = 0x4B,
            KEY_INPUT_NUMPAD5 = 0x4C, KEY_INPUT_NUMPAD6 = 0x4D, KEY_INPUT_NUMPAD7 = 0x47, KEY_INPUT_NUMPAD8 = 0x48, KEY_INPUT_NUMPAD9 = 0x49;
        public const int KEY_INPUT_F1 = 0x3B, KEY_INPUT_F2 = 0x3C, KEY_INPUT_F3 = 0x3D, KEY_INPUT_F4 = 0x3E, KEY_INPUT_F5 = 0x3F, KEY_INPUT_F6 = 0x40,
            KEY_INPUT_F7 = 0x41, KEY_INPUT_F8 = 0x42, KEY_INPUT_F9 = 0x43, KEY_INPUT_F10 = 0x44, KEY_INPUT_F11 = 0x57, KEY_INPUT_F12 = 0x58;

        private static readonly HashSet<int> HitKeys = new HashSet<int>();
        private static int[] ScriptKeys = new int[0];
        private static int ScriptRepeat = 0;
        private static bool ScriptEnded = false;

        /// <summary>
        /// キースクリプトの次のフレームへ進む。スクリプトを使い切っていれば -1
        /// </summary>
        public static int ProcessMessage()
        {
            while (ScriptRepeat == 0 && !ScriptEnded)
            {
                // 標準入力が閉じられていると Mono は fd 0 に別のファイル（実行ファイル）を開くので、NUL を含む入力はスクリプトとみなさない
                var line = Console.In.ReadLine();
                ScriptEnded = (line == null) || line.Contains('\0');
                if (ScriptEnded || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }

                var text = line.Split('#')[0];
                var star = text.LastIndexOf('*');
                // "LEFT Z *3" yields three frames holding LEFT and Z, while "*0" yields none, so
                // the loop reads on; a count int.Parse rejects throws, which DxLib's own
                // ProcessMessage, reading window messages, never does.
                ScriptRepeat = star < 0 ? 1 : int.Parse(text.Substring(star + 1));
                // Names map to the KEY_INPUT_ constants by reflection, case-insensitively, and an
                // unknown name throws FormatException.
                ScriptKeys = text.Substring(0, star < 0 ? text.Length : star).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(name => (int)(typeof(DX).GetField("KEY_INPUT_" + name.ToUpperInvariant()) ?? throw new FormatException("unknown key in the key script: " + name)).GetValue(null))
                    .ToArray();
            }

            if (ScriptRepeat == 0)
            {
                // Clearing the keys leaves nothing held once the script ends.
                SetHitKeyState();
                return -1;
            }

            ScriptRepeat--;
            SetHitKeyState(ScriptKeys);
            return 0;
        }

        /// <summary>
        /// 押されているキーを決める（スタンドインだけのもの。キースクリプトとテストが使う）
        /// </summary>
        public static void SetHitKeyState(params int[] keyCodes)
        {
            HitKeys.Clear();
            HitKeys.UnionWith(keyCodes);
        }

        public static int CheckHitKey(int keyCode) => HitKeys.Contains(keyCode) ? 1 : 0;

        public static int GetWindowActiveFlag() => TRUE;
    }
}
