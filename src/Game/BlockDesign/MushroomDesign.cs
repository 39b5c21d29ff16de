/*
 * Defines the "Mushroom" block look. Each of the first five block kinds gets its own filter name,
 * and two kinds use literal RGB colours instead of the stock defaults. The metal block uses
 * "Plate" rather than "Standard".
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class MushroomDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Mushroom";
        public override string DisplayName => "Mushroom";

        public override BlockDesignData ColorBlock1 { get; protected set; } = new(new DxColor(111, 111, 111), "Angular");
        /// <summary>
        /// Same RGB as ColorBlock5 in MinecraftDesign, but each template still holds its own cloned
        /// DxColor, so changing one leaves the other as it is.
        /// </summary>
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(new DxColor(175, 95, 57), "Brick");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Twirl");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Exclamation");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Question");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Standard");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Standard");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Plate");
    }
}
