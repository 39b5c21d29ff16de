/*
 * Holds the per-block choices read from application settings. The values here are only starting
 * defaults: BlockDesignTemplate.LoadBlockDesign overwrites every entry's colour and filter in the
 * single instance kept in its UserSetting field. That instance is also the first entry of
 * Templates.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal class UserSettingDesign : BlockDesignTemplate
    {
        /// <summary>
        /// LoadBlockDesign matches the saved design name against this TemplateName, not against
        /// DisplayName.
        /// </summary>
        public override string TemplateName => "UserSetting";
        public override string DisplayName => "個別に設定";

        public override BlockDesignData ColorBlock1 { get; protected set; } = new(DxColor.DefaultRedBlock, "Standard");
        public override BlockDesignData ColorBlock2 { get; protected set; } = new(DxColor.DefaultPurpleBlock, "Standard");
        public override BlockDesignData ColorBlock3 { get; protected set; } = new(DxColor.DefaultBlueBlock, "Standard");
        public override BlockDesignData ColorBlock4 { get; protected set; } = new(DxColor.DefaultGreenBlock, "Standard");
        public override BlockDesignData ColorBlock5 { get; protected set; } = new(DxColor.DefaultYellowBlock, "Standard");
        public override BlockDesignData ColorBlock6 { get; protected set; } = new(DxColor.DefaultBlackBlock, "Standard");
        public override BlockDesignData ColorBlock7 { get; protected set; } = new(DxColor.DefaultWhiteBlock, "Standard");
        public override BlockDesignData MetalBlock { get; protected set; } = new(DxColor.DefaultMetalBlock, "Standard");
    }
}
