/*
 * Defines the "Plastic" block look. It keeps the stock default colours with the "Plastic" filter
 * on all eight kinds, and the constructor makes every entry partly transparent.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class PlasticDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Plastic";
        public override string DisplayName => "Plastic";

        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "Plastic");
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.DefaultPurpleBlock, "Plastic");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Plastic");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Plastic");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Plastic");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Plastic");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Plastic");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Plastic");

        /// <summary>
        /// Sets alpha to 191 of the default 255, about 75% opacity, on every entry. This runs after
        /// the property initializers, so the entries exist. It changes only the clones inside
        /// BlockDesignData, not the shared static DxColor defaults used by other templates.
        /// </summary>
        public PlasticDesign()
        {
            ColorBlock1.BlockColor.A = 191;
            ColorBlock2.BlockColor.A = 191;
            ColorBlock3.BlockColor.A = 191;
            ColorBlock4.BlockColor.A = 191;
            ColorBlock5.BlockColor.A = 191;
            ColorBlock6.BlockColor.A = 191;
            ColorBlock7.BlockColor.A = 191;
            MetalBlock.BlockColor.A = 191;
        }
    }
}
