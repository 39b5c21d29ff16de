/*
 * Defines the "Universal" block look. It uses the stock colours, but block kinds 2 to 5 each get a
 * distinct filter name ("Circle", "Concave", "Convex", "Cross"), while the other four use
 * "Standard".
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class UniversalDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Universal";
        public override string DisplayName => "Universal";

        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "Standard");
        /// <summary>
        /// For this entry only the filter string differs from DefaultDesign; the colour is still a
        /// clone of the shared default.
        /// </summary>
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.DefaultPurpleBlock, "Circle");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Concave");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Convex");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Cross");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Standard");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Standard");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Standard");
    }
}
