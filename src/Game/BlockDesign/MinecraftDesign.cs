/*
 * Defines the "Minecraft" block look. It mixes stock colours, DxColor.Black and two literal RGB
 * colours, with its own filter name for each of the first five block kinds. The last three kinds
 * use "Standard".
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class MinecraftDesign : BlockDesignTemplate
    {
        public override string TemplateName => "Minecraft";
        public override string DisplayName => "Minecraft";

        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "TNT");
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.Black, "EnderMan");
        /// <summary>
        /// The literal colour is built inline and then cloned again by BlockDesignData, so this
        /// template uses only the copy.
        /// </summary>
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(new DxColor(143, 228, 216), "Angular");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Creeper");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(new DxColor(175, 95, 57), "Standard");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Standard");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Standard");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Standard");
    }
}
