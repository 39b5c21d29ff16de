using DxLibDLL;
using System.Drawing;

namespace Kowaris_ex.DxUtility
{
    /// <summary>
    /// DxLibで使うカラークラス
    /// </summary>
    internal class DxColor
    {
        /// <summary>
        /// 白色
        /// </summary>
        public static DxColor White { get; private set; } = new(255, 255, 255);
        /// <summary>
        /// 薄い灰色
        /// </summary>
        public static DxColor LightGray { get; private set; } = new(211, 211, 211);
        /// <summary>
        /// 灰色
        /// </summary>
        public static DxColor Gray { get; private set; } = new(128, 128, 128);
        /// <summary>
        /// 黒色
        /// </summary>
        public static DxColor Black { get; private set; } = new(0, 0, 0);
        /// <summary>
        /// 赤色
        /// </summary>
        public static DxColor Red { get; private set; } = new(255, 0, 0);
        /// <summary>
        /// 緑色
        /// </summary>
        public static DxColor Green { get; private set; } = new(0, 255, 0);
        /// <summary>
        /// 青色
        /// </summary>
        public static DxColor Blue { get; private set; } = new(0, 0, 255);
        /// <summary>
        /// 黄色
        /// </summary>
        public static DxColor Yellow { get; private set; } = new(255, 255, 0);
        /// <summary>
        /// 橙色
        /// </summary>
        public static DxColor SelectedColor { get; private set; } = new(247, 157, 71);
        /// <summary>
        /// 薄い青色
        /// </summary>
        public static DxColor LightBlue { get; private set; } = new(128, 192, 255);
        /// <summary>
        /// 薄い黄色
        /// </summary>
        public static DxColor LightYellow { get; private set; } = new(255, 245, 102);
        /// <summary>
        /// 濃い緑色
        /// </summary>
        public static DxColor DarkGreen { get; private set; } = new DxColor(0, 128, 0);
        /// <summary>
        /// 黄金色
        /// </summary>
        public static DxColor Gold { get; private set; } = new DxColor(230, 180, 34);
        /// <summary>
        /// 赤紫色
        /// </summary>
        public static DxColor RedPurple { get; private set; } = new DxColor(229, 33, 115);
        /// <summary>
        /// デフォルトのブロック赤色
        /// </summary>
        public static DxColor DefaultRedBlock { get; private set; } = new DxColor(220, 38, 24);
        /// <summary>
        /// デフォルトのブロック赤紫色
        /// </summary>
        public static DxColor DefaultPurpleBlock { get; private set; } = new DxColor(149, 24, 220);
        /// <summary>
        /// デフォルトのブロック青色
        /// </summary>
        public static DxColor DefaultBlueBlock { get; private set; } = new DxColor(24, 125, 220);
        /// <summary>
        /// デフォルトのブロック緑色
        /// </summary>
        public static DxColor DefaultGreenBlock { get; private set; } = new DxColor(66, 220, 24);
        /// <summary>
        /// デフォルトのブロック黄色
        /// </summary>
        public static DxColor DefaultYellowBlock { get; private set; } = new DxColor(220, 164, 24);
        /// <summary>
        /// デフォルトのブロック黒色
        /// </summary>
        public static DxColor DefaultBlackBlock { get; private set; } = new DxColor(0, 0, 0);
        /// <summary>
        /// デフォルトのブロック白色
        /// </summary>
        public static DxColor DefaultWhiteBlock { get; private set; } = new DxColor(255, 255, 255);
        /// <summary>
        /// デフォルトのメタルブロック色
        /// </summary>
        public static DxColor DefaultMetalBlock { get; private set; } = new DxColor(172, 172, 172);
        
        /// <summary>
        /// カラーコード
        /// </summary>
        public uint Handle { get; private set; }
        /// <summary>
        /// 赤成分
        /// </summary>
        public int R {
            get => _R;
            set
            {
                _R = value;
                Handle = DX.GetColor(_R, _G, _B);
            }
        }
        private int _R;
        /// <summary>
        /// 緑成分
        /// </summary>
        public int G {
            get => _G;
            set
            {
                _G = value;
                Handle = DX.GetColor(_R, _G, _B);
            }
        }
        private int _G;
        
        /// <summary>
        /// 青成分
        /// </summary>
        public int B {
            get => _B;
            set
            {
                _B = value;
                Handle = DX.GetColor(_R, _G, _B);
            }
        }
        private int _B;
        /// <summary>
        /// 透明度
        /// </summary>
        public int A { get; set; } = 255;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="a">透明度</param>
        /// <param name="r">赤成分</param>
        /// <param name="g">緑成分</param>
        /// <param name="b">青成分</param>
        public DxColor(int a, int r, int g, int b)
        {
            Handle = DX.GetColor(r, g, b);
            A = a;
            R = r;
            G = g;
            B = b;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="r">赤成分</param>
        /// <param name="g">緑成分</param>
        /// <param name="b">青成分</param>
        public DxColor(int r, int g, int b) : this(255, r, g, b) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DxColor(Color color) : this(color.A, color.R, color.G, color.B) { }

        /// <summary>
        /// 複製
        /// </summary>
        public DxColor Clone() => new(A, _R, _G, _B);

        /// <summary>
        /// DxColorをColorに変換する
        /// </summary>
        public Color ToColor() => Color.FromArgb(A, _R, _G, _B);
    }
}
