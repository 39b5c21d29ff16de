/*
 * Draws a line of text through DxLib at the inherited X and Y. It uses one of five font handles
 * shared by all instances, each created lazily at size 40, 30, 23, 17 or 14. Initialize registers
 * the bundled font file, and each constructor picks a handle by DxStringSize. Assigning
 * DrawingString measures the text with that handle to keep Width and Height current, and
 * SetOmitString shortens text to fit DrawingArea.Width. Release deletes the created handles and
 * unregisters the file, after which existing instances still hold the deleted handles.
 */
using DxLibDLL;
using System;
using System.IO;

namespace Kowaris_ex.DxUtility
{
    /// <summary>
    /// ※Release()の呼び忘れ注意
    /// </summary>
    internal class DxString : DxDrawing
    {
        public const string DefaultFontName = "ニコ角v2";
        private static readonly string DefaultFontFile = Path.Combine(PublicFolders.FontFolder, "nicokaku_v2.ttf");
        /// <summary>
        /// IntPtr.Zero means the file was never registered, and Release checks for it before
        /// removing the file.
        /// </summary>
        private static IntPtr DefaultFontFileHandle = IntPtr.Zero;

        /// <summary>
        /// -1 marks a handle not yet created; the getter fills it on first read, and Release skips
        /// it while it is still -1.
        /// </summary>
        private static int _VeryLargeDefaultFont = -1;
        private static int VeryLargeDefaultFont
        {
            get
            {
                if (_VeryLargeDefaultFont == -1)
                    _VeryLargeDefaultFont = DX.CreateFontToHandle(DefaultFontName, 40, -1, DX.DX_FONTTYPE_ANTIALIASING_8X8);

                return _VeryLargeDefaultFont;
            }
        }

        private static int _LargeDefaultFont = -1;
        private static int LargeDefaultFont
        {
            get
            {
                if (_LargeDefaultFont == -1)
                    _LargeDefaultFont = DX.CreateFontToHandle(DefaultFontName, 30, -1, DX.DX_FONTTYPE_ANTIALIASING_8X8);

                return _LargeDefaultFont;
            }
        }

        private static int _DefaultFont = -1;
        private static int DefaultFont
        {
            get
            {
                if (_DefaultFont == -1)
                {
                    // The cache character count is set to 256 only while this handle is created
                    // and then set back to 0, so the other sizes are not created with 256.
                    DX.SetFontCacheCharNum(256);
                    _DefaultFont = DX.CreateFontToHandle(DefaultFontName, 23, -1, DX.DX_FONTTYPE_ANTIALIASING_8X8);
                    DX.SetFontCacheCharNum(0);
                }
                return _DefaultFont;
            }
        }

        private static int _SmallDefaultFont = -1;
        private static int SmallDefaultFont
        {
            get
            {
                if (_SmallDefaultFont == -1)
                    _SmallDefaultFont = DX.CreateFontToHandle(DefaultFontName, 17, -1, DX.DX_FONTTYPE_ANTIALIASING_8X8);

                return _SmallDefaultFont;
            }
        }

        private static int _VerySmallDefaultFont = -1;
        private static int VerySmallDefaultFont
        {
            get
            {
                if (_VerySmallDefaultFont == -1)
                    _VerySmallDefaultFont = DX.CreateFontToHandle(DefaultFontName, 14, -1, DX.DX_FONTTYPE_ANTIALIASING_8X8);

                return _VerySmallDefaultFont;
            }
        }

        public DxColor StringColor { get; set; } = DxColor.White;

        private readonly int FontHandle;
        private string _DrawingString;
        public string DrawingString
        {
            get => _DrawingString;
            set
            {
                DX.GetDrawStringSizeToHandle(out int width, out int height, out _, value, value.Length * 2, FontHandle);
                Width = width;
                Height = height;
                _DrawingString = value;
            }
        }

        public static void Initialize()
        {
            DefaultFontFileHandle = DX.AddFontFile(DefaultFontFile);
        }

        public DxString(string drawingString) : this(drawingString, DxStringSize.Large) { }
        public DxString() : this(DxStringSize.Large) { }
        public DxString(DxStringSize size) : this("", size) { }
        public DxString(string drawingString, DxStringSize size)
        {
            // FontHandle must be assigned first because the DrawingString setter measures the text
            // with it.
            FontHandle = SizeToHandle(size);
            DrawingString = drawingString;
        }
        private static int SizeToHandle(DxStringSize size)
        {
            switch (size)
            {
                case DxStringSize.VeryLarge: return VeryLargeDefaultFont;
                case DxStringSize.Default: return DefaultFont;
                case DxStringSize.Small: return SmallDefaultFont;
                case DxStringSize.VerySmall: return VerySmallDefaultFont;
                // Large and any value outside the enumeration fall through to the 30-pixel font.
                default: return LargeDefaultFont;
            }
        }

        public override void Draw()
        {
            if (EnabledDrawing)
            {
                DX.DrawStringToHandle(X, Y, DrawingString, StringColor.Handle, FontHandle);
            }
        }

        /// <summary>
        /// Grows a prefix one character at a time and keeps the longest prefix plus omitStr whose
        /// measured width stays within DrawingArea.Width. For example, with src ABCDE and omitStr
        /// .., if AB.. fits but ABC.. is too wide, i reaches 3 and the result is AB..; if even A..
        /// is too wide, the result is omitStr alone.
        /// </summary>
        public void SetOmitString(string src, string omitStr)
        {
            DX.GetDrawStringSizeToHandle(out int width, out int height, out _, src, src.Length, FontHandle);
            if (width <= DrawingArea.Width)
            {
                // 省略しなくても足りる
                DrawingString = src;
                return;
            }

            for (int i = 1; i < src.Length; i++)
            {
                string str = src.Substring(0, i) + omitStr;
                DX.GetDrawStringSizeToHandle(out width, out height, out _, str, str.Length, FontHandle);

                if (DrawingArea.Width < width)
                {
                    DrawingString = src.Substring(0, i - 1) + omitStr;
                    return;
                }
            }
            // Reached when every shorter prefix with the suffix fits even though the whole src did
            // not, so only the last character is dropped.
            DrawingString = src.Substring(0, src.Length - 1) + omitStr;
        }

        /// <summary>
        /// Deletes only the handles that were created, then unregisters the font file if Initialize
        /// registered it.
        /// </summary>
        public static void Release()
        {
            if (_VeryLargeDefaultFont != -1)
                DX.DeleteFontToHandle(_VeryLargeDefaultFont);
            if (_LargeDefaultFont != -1)
                DX.DeleteFontToHandle(_LargeDefaultFont);
            if (_DefaultFont != -1)
                DX.DeleteFontToHandle(_DefaultFont);
            if (_SmallDefaultFont != -1)
                DX.DeleteFontToHandle(_SmallDefaultFont);
            if (_VerySmallDefaultFont != -1)
                DX.DeleteFontToHandle(_VerySmallDefaultFont);
            if (DefaultFontFileHandle != IntPtr.Zero)
                DX.RemoveFontFile(DefaultFontFileHandle);
        }
    }

    /// <summary>
    /// The values equal the pixel sizes used by the matching getters, but SizeToHandle switches on
    /// the member and never uses the number.
    /// </summary>
    internal enum DxStringSize
    {
        VeryLarge = 40,
        Large = 30,
        Default = 23,
        Small = 17,
        VerySmall = 14
    }
}
