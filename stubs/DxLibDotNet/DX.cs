// DxLibDotNet の代役（スタンドイン）: 本物の DxLib はネイティブな Windows ライブラリ（描画、サウンド、ウィンドウ、キーボード、ネットワーク）で
// ここでは動かないため、ゲームが呼ぶメンバーだけを持つ代わりのアセンブリを作る。
// ウィンドウ・描画・フォント・サウンドは何もしない（設定系は 0 を返す）。画像とサウンドはファイルが無ければ -1、
// 画像サイズは PNG ヘッダから読む。環境変数 DXLIB_TEXT_LOG がファイルを指すときは、ScreenFlip ごとに
// その間に描かれた文字列（"x,y 文字列"）を "frame N" 行の下に追記する（前のフレームと違うときだけ）。
// キーボードは DX.Keyboard.cs、ネットワークは DX.Network.cs。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DxLibDLL
{
    public static partial class DX
    {
        public const int TRUE = 1;
        public const int FALSE = 0;
        public const int DX_CHANGESCREEN_OK = 0;
        public const int DX_DRAWMODE_BILINEAR = 1;
        public const int DX_FONTTYPE_ANTIALIASING_8X8 = 0x22;
        public const int DX_BLENDMODE_NOBLEND = 0;
        public const int DX_BLENDMODE_ALPHA = 1;
        public const int DX_BLENDMODE_ADD = 2;
        public const int DX_PLAYTYPE_BACK = 1;
        public const int DX_PLAYTYPE_LOOP = 3;
        public const int DX_SCREEN_BACK = -2;
        public const int DX_GRAPH_FILTER_GAUSS = 1;

        /// <summary>
        /// IPv4 アドレス
        /// </summary>
        public struct IPDATA
        {
            public byte d1, d2, d3, d4;
        }

        private static readonly Random Rand = new Random();
        private static readonly Dictionary<int, (int Width, int Height)> Graphs = new Dictionary<int, (int, int)>();
        private static readonly Dictionary<int, int> Fonts = new Dictionary<int, int>();
        private static readonly Dictionary<int, bool> Sounds = new Dictionary<int, bool>();
        private static int NextHandle = 1;
        private static readonly List<string> DrawnStrings = new List<string>();
        private static string LastLoggedStrings = null;
        private static long FlipCount = 0;

        #region ウィンドウ・画面
        public static int ChangeWindowMode(int flag) => 0;
        public static int SetGraphMode(int width, int height, int colorBitDepth) => 0;
        public static int SetWindowSizeChangeEnableFlag(int flag) => 0;
        public static int SetWindowStyleMode(int mode) => 0;
        public static int SetMainWindowText(string windowText) => 0;
        public static int SetAlwaysRunFlag(int flag) => 0;
        public static int SetWaitVSyncFlag(int flag) => 0;
        public static int DxLib_Init() => 0;
        public static int DxLib_End() => 0;
        public static int SetDrawMode(int drawMode) => 0;
        public static int SetSysCommandOffFlag(int flag) => 0;
        public static int ClearDrawScreen() => 0;
        public static int SetDrawScreen(int drawScreen) => 0;

        /// <summary>
        /// 裏画面を表に出す。DXLIB_TEXT_LOG が設定されていれば、このフレームに描かれた文字列を書き出す
        /// </summary>
        public static int ScreenFlip()
        {
            FlipCount++;
            var path = Environment.GetEnvironmentVariable("DXLIB_TEXT_LOG");
            var text = string.Join("\n", DrawnStrings);
            DrawnStrings.Clear();
            if (!string.IsNullOrEmpty(path) && text != LastLoggedStrings)
            {
                File.AppendAllText(path, $"frame {FlipCount}\n" + (text.Length > 0 ? text + "\n" : ""), new UTF8Encoding(false));
                LastLoggedStrings = text;
            }
            return 0;
        }
        #endregion

        #region 乱数・色
        public static int GetRand(int randMax)
        {
            lock (Rand)
            {
                return Rand.Next(randMax + 1);
            }
        }

        public static uint GetColor(int red, int green, int blue) => (uint)((red << 16) | (green << 8) | blue);
        #endregion

        #region 画像
        public static int SetDrawBlendMode(int blendMode, int blendParam) => 0;
        public static int SetDrawBright(int redBright, int greenBright, int blueBright) => 0;

        /// <summary>
        /// 画像を読み込む。ファイルが無ければ -1。サイズは PNG ヘッダの幅と高さ
        /// </summary>
        public static int LoadGraph(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return -1;
            }

            var header = new byte[24];
            using (var stream = File.OpenRead(fileName))
            {
                stream.Read(header, 0, header.Length);
            }
            // Any existing file gets a handle, with width and height read from bytes 16 to 23
            // whatever its format, whereas DxLib decodes the image and returns -1 when it cannot.
            return AddGraph(ReadBigEndian(header, 16), ReadBigEndian(header, 20));
        }

        private static int ReadBigEndian(byte[] bytes, int index) => (bytes[index] << 24) | (bytes[index + 1] << 16) | (bytes[index + 2] << 8) | bytes[index + 3];

        private static int AddGraph(int width, int height)
        {
            Graphs[NextHandle] = (width, height);
            return NextHandle++;
        }

        public static int MakeScreen(int sizeX, int sizeY, int useAlphaChannel) => AddGraph(sizeX, sizeY);

        public static int GetGraphSize(int grHandle, out int sizeX, out int sizeY)
        {
            Graphs.TryGetValue(grHandle, out var size);
            sizeX = size.Width;
            sizeY = size.Height;
            return Graphs.ContainsKey(grHandle) ? 0 : -1;
        }

        public static int DeleteGraph(int grHandle) => Graphs.Remove(grHandle) ? 0 : -1;
        public static int InitGraph()
        {
            Graphs.Clear();
            return 0;
        }

        public static int DrawGraph(int x, int y, int grHandle, int transFlag) => 0;
        public static int DrawGraphF(float xf, float yf, int grHandle, int transFlag) => 0;
        public static int DrawTurnGraph(int x, int y, int grHandle, int transFlag) => 0;
        public static int DrawExtendGraph(int x1, int y1, int x2, int y2, int grHandle, int transFlag) => 0;
        public static int DrawRectGraph(int destX, int destY, int srcX, int srcY, int width, int height, int graphHandle, int transFlag, int turnFlag) => 0;
        public static int DrawRotaGraph(int x, int y, double exRate, double angle, int grHandle, int transFlag) => 0;
        public static int DrawBox(int x1, int y1, int x2, int y2, uint color, int fillFlag) => 0;
        public static int DrawBoxAA(float x1, float y1, float x2, float y2, uint color, int fillFlag) => 0;
        public static int GraphFilter(int grHandle, int filterType, int param1, int param2) => 0;
        #endregion

        #region フォント・文字列
        public static int ChangeFont(string fontName) => 0;
        public static int ChangeFontType(int fontType) => 0;
        public static int SetFontSize(int fontSize) => 0;
        public static int SetFontCacheCharNum(int charNum) => 0;

        public static int CreateFontToHandle(string fontName, int size, int thick, int fontType)
        {
            // Only the size is kept; name, thickness and type are ignored, unlike DxLib, which
            // builds the font from them. Font, image and sound handles share NextHandle, so no
            // number repeats across kinds.
            Fonts[NextHandle] = size;
            return NextHandle++;
        }

        public static int DeleteFontToHandle(int fontHandle) => Fonts.Remove(fontHandle) ? 0 : -1;

        public static IntPtr AddFontFile(string fontFilePath) => File.Exists(fontFilePath) ? new IntPtr(1) : IntPtr.Zero;
        public static int RemoveFontFile(IntPtr fontHandle) => 0;

        /// <summary>
        /// 文字列を描く代わりに、画面テキストの記録に "x,y 文字列" を足す
        /// </summary>
        public static int DrawStringToHandle(int x, int y, string str, uint color, int fontHandle)
        {
            DrawnStrings.Add($"{x},{y} {str.Replace("\n", "\\n")}");
            return 0;
        }

        /// <summary>
        /// フォントの大きさと文字数から描画サイズを測る（半角は半分の幅）
        /// </summary>
        public static int GetDrawStringSizeToHandle(out int sizeX, out int sizeY, out int lineCount, string str, int strLen, int fontHandle)
        {
            Fonts.TryGetValue(fontHandle, out int size);
            var lines = str.Substring(0, Math.Min(strLen, str.Length)).Split('\n');
            // Unlike DxLib, which measures the glyphs, this estimates: a character below 0x100
            // counts half the size, others the full size. Size 20 with "ab", a newline and "あ"
            // gives widths 20 and 20, so sizeX 20, lineCount 2, sizeY 40; an unknown handle gives
            // zeros.
            sizeX = lines.Max(line => line.Sum(c => c < 0x100 ? size / 2 : size));
            lineCount = lines.Length;
            sizeY = size * lineCount;
            return 0;
        }
        #endregion

        #region サウンド
        public static int LoadSoundMem(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return -1;
            }

            Sounds[NextHandle] = false;
            return NextHandle++;
        }

        public static int DeleteSoundMem(int soundHandle) => Sounds.Remove(soundHandle) ? 0 : -1;
        public static int InitSoundMem()
        {
            Sounds.Clear();
            return 0;
        }

        public static int PlaySoundMem(int soundHandle, int playType) => PlaySoundMem(soundHandle, playType, TRUE);
        public static int PlaySoundMem(int soundHandle, int playType, int topPositionFlag)
        {
            if (!Sounds.ContainsKey(soundHandle))
            {
                return -1;
            }

            // A played sound stays marked as playing until StopSoundMem, so CheckSoundMem keeps
            // returning 1 after the point where a one-shot sound would have ended in DxLib.
            Sounds[soundHandle] = true;
            return 0;
        }

        public static int StopSoundMem(int soundHandle)
        {
            if (!Sounds.ContainsKey(soundHandle))
            {
                return -1;
            }

            Sounds[soundHandle] = false;
            return 0;
        }

        public static int CheckSoundMem(int soundHandle) => Sounds.TryGetValue(soundHandle, out bool playing) ? (playing ? 1 : 0) : -1;
        public static int ChangeVolumeSoundMem(int volumePal, int soundHandle) => 0;
        public static int ChangeNextPlayVolumeSoundMem(int volumePal, int soundHandle) => 0;
        #endregion
    }
}
