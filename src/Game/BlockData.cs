/*
 * Represents one block on the playing field: its kind (BlockColor), hit points, position,
 * transparency and filter image. The static Init loads the shared images and the filter catalogue
 * from the image folders. It must run before blocks are coloured or drawn, because the filter
 * lookup and Draw read those statics. Setting BlockColor takes the rectangle colour and filter
 * name from the selected design template. DecreaseHP wears colour blocks down and turns them to
 * None when crushed. Draw picks the icons, rectangle, filters and crack overlay by kind and
 * remaining HP.
 */
using Kowaris_ex.Game.BlockDesign;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// ゲーム上のブロック一つのクラスです。
    /// </summary>
    internal class BlockData
    {
        private static DxUtility.DxImageF BaseBlockFilterImage;
        private static DxUtility.DxImageF BaseJammingBlockFilterImage;
        private static DxUtility.DxImageF MetalBlockFilterImage;
        private static DxUtility.DxImageF BombImage;
        private static DxUtility.DxImageF ComboBoostImage;
        private static DxUtility.DxImageF DefaultBlockFilterImage;
        private static DxUtility.DxImageF AssistFilterImage;
        private static DxUtility.DxImageF GuideBlockImage;
        private static DxUtility.DxImageF GuideFallBlockImage;
        private DxUtility.DxImageF FilterImage;
        private string _FilterName;
        /// <summary>
        /// Nine overlays filled by Init. Entry i is loaded from BlockCrack{(i + 1) * 10}.png, so
        /// entry 0 is BlockCrack10.png.
        /// </summary>
        private static DxUtility.DxImageF[] BlockCrackImages;
        private BlockColor _BlockColor;

        /// <summary>
        /// Maps a filter name (the file name without extension) to its image. Each Init call clears
        /// and rebuilds it.
        /// </summary>
        private static readonly Dictionary<string, DxUtility.DxImageF> BlockFilterImages = new Dictionary<string, DxUtility.DxImageF>();
        private readonly DxUtility.DxRectangleF BlockRectangle = new DxUtility.DxRectangleF();

        public const int DefaultBlockMaxHP = 2000;
        public static readonly Size BlockSize = new Size(20, 20);

        public static string[] Filters { get; private set; } = null;
        public static bool RectDrawingEnabled { get; set; } = true;
        /// <summary>
        /// Shared by all blocks. BlockHP takes this value when a block is constructed, so changing
        /// it later does not refill existing blocks.
        /// </summary>
        public static int BlockMaxHP { get; set; } = DefaultBlockMaxHP;
        public int Alpha { get; set; } = 0xFF;
        public string FilterName
        {
            get => _FilterName;
            // Unknown names fall back to the default image and the name "Standard", so after any
            // assignment FilterName reads back either a loaded name or "Standard". The value must
            // not be null, because it is used as a dictionary key.
            set
            {
                if (BlockFilterImages.TryGetValue(value,out DxUtility.DxImageF filterImage))
                {
                    FilterImage = filterImage;
                    _FilterName = value;
                }
                else
                {
                    FilterImage = DefaultBlockFilterImage;
                    _FilterName = "Standard";
                }
            }
        }
        public DxUtility.DxColor BlockRectColor { get => BlockRectangle.RectangleColor; set => BlockRectangle.RectangleColor = value; }
        public BlockColor BlockColor
        {
            get => _BlockColor;
            // Reads the selected template at the moment of assignment, so later template changes
            // reach a block only when its colour is set again. Metal, Bomb and Boost share the
            // metal entry. None and any other value clear the rectangle colour and leave the
            // filter unchanged.
            set
            {
                _BlockColor = value;
                var template = BlockDesignTemplate.SelectedTemplate;
                BlockDesignData BlockInfo;
                switch (value)
                {
                    case BlockColor.Color1: BlockInfo = template.ColorBlock1; break;
                    case BlockColor.Color2: BlockInfo = template.ColorBlock2; break;
                    case BlockColor.Color3: BlockInfo = template.ColorBlock3; break;
                    case BlockColor.Color4: BlockInfo = template.ColorBlock4; break;
                    case BlockColor.Color5: BlockInfo = template.ColorBlock5; break;
                    case BlockColor.Color6: BlockInfo = template.ColorBlock6; break;
                    case BlockColor.Color7: BlockInfo = template.ColorBlock7; break;
                    case BlockColor.Metal:
                    case BlockColor.Bomb:
                    case BlockColor.Boost: BlockInfo = template.MetalBlock; break;
                    default:
                        BlockRectangle.RectangleColor = null;
                        return;
                }
                BlockRectangle.RectangleColor = BlockInfo.BlockColor;
                FilterName = BlockInfo.BlockFilter;
            }
        }
        public bool IsNone => BlockColor == BlockColor.None;
        public bool IsMetal => BlockColor == BlockColor.Metal;
        public bool IsBomb => BlockColor == BlockColor.Bomb;
        public bool IsBoost => BlockColor == BlockColor.Boost;
        /// <summary>
        /// Also true for Bomb and Boost, since only None and Metal are excluded. Draw tests Bomb
        /// and Boost before this, and DecreaseHP excludes Boost separately.
        /// </summary>
        public bool IsColor => BlockColor != BlockColor.None && BlockColor != BlockColor.Metal;
        public bool IsJamming { get; set; } = false;
        public static bool CanDecrease { get; set; } = true;
        public static bool CrushEnabled { get; set; } = true;
        public PointF Location { get => BlockRectangle.LocationF; set => BlockRectangle.LocationF = value; }
        public int BlockHP { get; set; } = BlockMaxHP;
        /// <summary>
        /// Integer percentage, e.g. 1500 HP of 2000 gives 75.
        /// </summary>
        public int BlockHPPercentage => BlockHP * 100 / BlockMaxHP;
        public BlockLayer Layer { get; set; }
        public int FallingDistance { get; set; }

        public BlockData()
        {
            BlockRectangle.WidthF = BlockSize.Width;
            BlockRectangle.HeightF = BlockSize.Height;
        }

        /// <summary>
        /// Can be called again, because the filter dictionary is cleared and refilled. Only images
        /// whose Enabled is true are listed in Filters. A listed exception while scanning the
        /// folder shows a message and keeps the filters found so far, and the fixed images below
        /// are loaded either way.
        /// </summary>
        public static void Init()
        {
            List<string> foundBlockFilterNames = new List<string>();
            BlockFilterImages.Clear();
            try
            {
                foreach (string file in Directory.GetFiles(PublicFolders.BlockFilterFolder))
                {
                    string name = Path.GetFileName(file);
                    DxUtility.DxImageF filter = new DxUtility.DxImageF(PublicFolders.BlockFilterFolder, name);
                    if (filter.Enabled)
                    {
                        string filterName = Path.GetFileNameWithoutExtension(file);
                        BlockFilterImages[filterName] = filter;
                        foundBlockFilterNames.Add(filterName);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            DefaultBlockFilterImage = new DxUtility.DxImageF(PublicFolders.BlockFilterFolder, "Standard.png");
            BaseBlockFilterImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "ColorBlockFilter.png");
            BaseJammingBlockFilterImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "JammingBlockFilter.png");
            MetalBlockFilterImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "MetalBlockFilter.png");
            BombImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "Bomb.png");
            ComboBoostImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "ComboBoost.png");
            AssistFilterImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "AssistFilter.png");
            GuideBlockImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "GuideBlock.png");
            GuideFallBlockImage = new DxUtility.DxImageF(PublicFolders.GameFolder, "GuideFallBlock.png");
            BlockCrackImages = new DxUtility.DxImageF[9];
            for (int i = 0; i < BlockCrackImages.Length; i++)
            {
                string name = $"BlockCrack{(i + 1) * 10}.png";
                BlockCrackImages[i] = new DxUtility.DxImageF(PublicFolders.GameFolder, name);
            }

            Filters = foundBlockFilterNames.ToArray();
        }

        /// <summary>
        /// Only colour blocks other than Boost lose HP, and only while CanDecrease is set. At zero
        /// or below, the block becomes None when CrushEnabled is set. Otherwise HP is held at 1 and
        /// the block stays on the field.
        /// </summary>
        public void DecreaseHP(int damage)
        {
            if (IsColor && !IsBoost && CanDecrease)
            {
                BlockHP -= damage;
                if (BlockHP <= 0)
                {
                    if (CrushEnabled)
                    {
                        BlockColor = BlockColor.None;
                    }
                    else
                    {
                        BlockHP = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Bomb and Boost draw only their icon. Metal and colour blocks draw the rectangle when
        /// RectDrawingEnabled is set, then the filter images blended with the block's Alpha. The
        /// blend mode is reset to none afterwards so that later drawing is unaffected.
        /// </summary>
        public void Draw()
        {
            if (IsNone)
            {
                return;
            }
            else if (IsBoost)
            {
                ComboBoostImage.Alpha = Alpha;
                ComboBoostImage.LocationF = Location;
                ComboBoostImage.DrawAlpha();
            }
            else if (IsBomb)
            {
                BombImage.Alpha = Alpha;
                BombImage.LocationF = Location;
                BombImage.DrawAlpha();
            }
            else if (IsMetal)
            {
                if (RectDrawingEnabled)
                {
                    // Combines block and colour transparency, e.g. Alpha 255 with colour alpha 128
                    // gives 128, and Alpha 128 with colour alpha 128 gives 64.
                    BlockRectangle.Alpha = (int)(Alpha * BlockRectangle.RectangleColor.A / 255f);
                    BlockRectangle.DrawAlpha();
                }
                DxLibDLL.DX.SetDrawBlendMode(DxLibDLL.DX.DX_BLENDMODE_ALPHA, Alpha);
                FilterImage.LocationF = Location;
                FilterImage.Draw();
                MetalBlockFilterImage.LocationF = Location;
                MetalBlockFilterImage.Draw();
                DxLibDLL.DX.SetDrawBlendMode(DxLibDLL.DX.DX_BLENDMODE_NOBLEND, 0);
            }
            else if (IsColor)
            {
                if (RectDrawingEnabled)
                {
                    BlockRectangle.Alpha = (int)(Alpha * BlockRectangle.RectangleColor.A / 255f);
                    BlockRectangle.DrawAlpha();
                }
                DxLibDLL.DX.SetDrawBlendMode(DxLibDLL.DX.DX_BLENDMODE_ALPHA, Alpha);

                FilterImage.LocationF = Location;
                FilterImage.Draw();
                // Jamming blocks get a different base overlay on top of the design filter.
                if (IsJamming)
                {
                    BaseJammingBlockFilterImage.LocationF = Location;
                    BaseJammingBlockFilterImage.Draw();
                }
                else
                {
                    BaseBlockFilterImage.LocationF = Location;
                    BaseBlockFilterImage.Draw();
                }
                // Cracks show only below 90% HP. With a maximum of 2000, HP 1800 gives 9, which is
                // past the last index, so no crack is drawn. HP 1799 gives 8 (BlockCrack90.png),
                // and HP 150 gives 0 (BlockCrack10.png).
                int crackIndex = BlockHP * 10 / BlockMaxHP;
                if (crackIndex < BlockCrackImages.Length)
                {
                    BlockCrackImages[crackIndex].LocationF = Location;
                    BlockCrackImages[crackIndex].Draw();
                }
                DxLibDLL.DX.SetDrawBlendMode(DxLibDLL.DX.DX_BLENDMODE_NOBLEND, 0);
            }
        }

        /// <summary>
        /// Draws the assist overlay at this block with the caller's alpha, independent of the
        /// block's own Alpha and kind.
        /// </summary>
        public void DrawAssist(int alpha)
        {
            AssistFilterImage.LocationF = Location;
            AssistFilterImage.Alpha = alpha;
            AssistFilterImage.DrawAlpha();
        }

        /// <summary>
        /// Static helpers that draw a guide image at a given point without needing a block
        /// instance.
        /// </summary>
        public static void DrawGuide(Point location)
        {
            GuideBlockImage.LocationF = location;
            GuideBlockImage.Draw();
        }

        public static void DrawFallGuide(Point location)
        {
            GuideFallBlockImage.LocationF = location;
            GuideFallBlockImage.Draw();
        }

        /// <summary>
        /// Converts an offset in block units to a position, e.g. Location (40, 60) with p (1, -2)
        /// gives (60, 20) for 20×20 blocks.
        /// </summary>
        public PointF GetShiftLocation(PointF p)
        {
            return new PointF(Location.X + BlockSize.Width * p.X,
                              Location.Y + BlockSize.Height * p.Y);
        }
    }
}
