/*
 * Defines the "Angular" block look. All eight block kinds keep their stock default colours at full
 * opacity and are paired with the filter name "Angular". One instance of it sits in
 * BlockDesignTemplate.Templates.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class AngularDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Angular";
        public override string DisplayName => "Angular";

        /// <summary>
        /// BlockDesignData clones the colour it is given, so this template owns its own DxColor
        /// objects, and editing one here does not touch the shared DxColor.DefaultRedBlock or any
        /// other template.
        /// </summary>
        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "Angular");
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.DefaultPurpleBlock, "Angular");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Angular");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Angular");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Angular");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Angular");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Angular");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Angular");
    }
}
