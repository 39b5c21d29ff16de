using DxLibDLL;
using System.Linq;
using System.Windows.Forms;

namespace Kowaris_ex.KeyInput
{
    /// <summary>
    /// 操作に割り当てられるキーの一覧
    /// </summary>
    internal static class KeyTable
    {
        /// <summary>
        /// 名前（DX の KEY_INPUT_ 定数名から KEY_INPUT_ を除いたもの。設定に保存する）、DX のキーコード、フォームのキー、画面に出す表示名
        /// </summary>
        internal static (string Name, int Code, Keys FormsKey, string Label)[] Items { get; } = new[]
        {
            ("UP", Keys.Up, "↑"), ("DOWN", Keys.Down, "↓"), ("LEFT", Keys.Left, "←"), ("RIGHT", Keys.Right, "→"),
            ("RETURN", Keys.Return, "Enter"), ("ESCAPE", Keys.Escape, "Esc"), ("SPACE", Keys.Space, "Space"), ("TAB", Keys.Tab, "Tab"),
            ("BACK", Keys.Back, "BackSpace"), ("LSHIFT", Keys.ShiftKey, "Shift"), ("LCONTROL", Keys.ControlKey, "Ctrl"),
            ("INSERT", Keys.Insert, "Insert"), ("DELETE", Keys.Delete, "Delete"), ("HOME", Keys.Home, "Home"), ("END", Keys.End, "End"),
            ("PGUP", Keys.PageUp, "PageUp"), ("PGDN", Keys.PageDown, "PageDown"),
            ("COMMA", Keys.Oemcomma, ","), ("PERIOD", Keys.OemPeriod, "."), ("SLASH", Keys.OemQuestion, "/"),
        }
        .Concat(Enumerable.Range('A', 26).Select(c => (((char)c).ToString(), (Keys)c, ((char)c).ToString())))
        .Concat(Enumerable.Range(0, 10).Select(n => (n.ToString(), Keys.D0 + n, n.ToString())))
        .Concat(Enumerable.Range(0, 10).Select(n => ("NUMPAD" + n, Keys.NumPad0 + n, "Num" + n)))
        .Concat(Enumerable.Range(1, 12).Select(n => ("F" + n, Keys.F1 + n - 1, "F" + n)))
        .Select(item => (item.Item1, (int)typeof(DX).GetField("KEY_INPUT_" + item.Item1).GetValue(null), item.Item2, item.Item3))
        .ToArray();
    }
}
