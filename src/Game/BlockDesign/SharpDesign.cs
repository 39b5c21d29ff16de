/*
 * Defines the "Sharp" block look. All eight block kinds keep their stock default colours at full
 * opacity and use the filter name "Sharp"; only the names and the filter differ from
 * DefaultDesign.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class SharpDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Sharp";
        public override string DisplayName => "Sharp";

        /// <summary>
        /// BlockDesignData clones each colour, so this template's DxColor objects are separate from
        /// the shared statics and from every other template.
        /// </summary>
        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "Sharp");
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.DefaultPurpleBlock, "Sharp");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Sharp");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Sharp");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Sharp");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Sharp");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Sharp");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Sharp");
    }
}
