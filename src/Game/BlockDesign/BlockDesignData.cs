/*
 * Pairs one block kind's colour with a filter name. The constructor stores a Clone() of the
 * colour, so the caller's object stays separate.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class BlockDesignData
    {
        public DxColor BlockColor { get; set; }
        public string BlockFilter { get; set; }

        public BlockDesignData(DxColor blockColor, string blockFilter)
        {
            BlockColor = blockColor.Clone();
            BlockFilter = blockFilter;
        }
    }
}
