/*
 * Base for the selectable block looks, plus the registry that holds one instance of each. Each
 * subclass supplies its names and eight BlockDesignData entries: seven colour blocks and a metal
 * block. Templates lists ten instances, and SelectedTemplate reads the one at
 * TemplateSelectedIndex. LoadBlockDesign copies the saved colours and filters into the shared
 * UserSettingDesign instance, then moves the index to the template whose TemplateName matches the
 * saved design name.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.BlockDesign
{
    internal abstract class BlockDesignTemplate
    {
        public abstract string TemplateName { get; }
        public abstract string DisplayName { get; }
        public abstract BlockDesignData ColorBlock1 { get; protected set; }
        public abstract BlockDesignData ColorBlock2 { get; protected set; }
        public abstract BlockDesignData ColorBlock3 { get; protected set; }
        public abstract BlockDesignData ColorBlock4 { get; protected set; }
        public abstract BlockDesignData ColorBlock5 { get; protected set; }
        public abstract BlockDesignData ColorBlock6 { get; protected set; }
        public abstract BlockDesignData ColorBlock7 { get; protected set; }
        public abstract BlockDesignData MetalBlock { get; protected set; }

        /// <summary>
        /// Kept in its own field so LoadBlockDesign can write into it. It must stay declared above
        /// Templates, because static initializers run in textual order and the array would
        /// otherwise capture null.
        /// </summary>
        private static readonly UserSettingDesign UserSetting = new();
        public static BlockDesignTemplate[] Templates { get; private set; } = new BlockDesignTemplate[]
        {
            UserSetting,
            new DefaultDesign(),
            new AngularDesign(),
            new PlasticDesign(),
            new SharpDesign(),
            new UniversalDesign(),
            new MushroomDesign(),
            new MinecraftDesign(),
            new TranslucentDesign(),
            new InvisibleDesign()
        };

        /// <summary>
        /// Not range-checked: any value outside 0 to Templates.Length - 1 makes SelectedTemplate
        /// throw IndexOutOfRangeException. The default 0 is the UserSettingDesign entry.
        /// </summary>
        public static int TemplateSelectedIndex { get; set; } = 0;
        public static BlockDesignTemplate SelectedTemplate { get => Templates[TemplateSelectedIndex]; }

        /// <summary>
        /// Settingsからブロックの設定を読み込む
        /// </summary>
        public static void LoadBlockDesign()
        {
            Properties.Settings prop = Properties.Settings.Default;
            // Each colour is replaced by a new DxColor rather than edited in place, so anything
            // still holding the previous object keeps the old colour.
            UserSetting.ColorBlock1.BlockColor = new DxColor(prop.BlockColor1);
            UserSetting.ColorBlock2.BlockColor = new DxColor(prop.BlockColor2);
            UserSetting.ColorBlock3.BlockColor = new DxColor(prop.BlockColor3);
            UserSetting.ColorBlock4.BlockColor = new DxColor(prop.BlockColor4);
            UserSetting.ColorBlock5.BlockColor = new DxColor(prop.BlockColor5);
            UserSetting.ColorBlock6.BlockColor = new DxColor(prop.BlockColor6);
            UserSetting.ColorBlock7.BlockColor = new DxColor(prop.BlockColor7);
            UserSetting.MetalBlock.BlockColor = new DxColor(prop.MetalBlockColor);
            UserSetting.ColorBlock1.BlockFilter = prop.ColorBlockFilter1;
            UserSetting.ColorBlock2.BlockFilter = prop.ColorBlockFilter2;
            UserSetting.ColorBlock3.BlockFilter = prop.ColorBlockFilter3;
            UserSetting.ColorBlock4.BlockFilter = prop.ColorBlockFilter4;
            UserSetting.ColorBlock5.BlockFilter = prop.ColorBlockFilter5;
            UserSetting.ColorBlock6.BlockFilter = prop.ColorBlockFilter6;
            UserSetting.ColorBlock7.BlockFilter = prop.ColorBlockFilter7;
            UserSetting.MetalBlock.BlockFilter = prop.MetalBlockFilter;

            // Linear search by TemplateName; for example, a saved "Plastic" stops at index 3. If
            // no name matches, the loop ends without touching TemplateSelectedIndex, so the
            // previous choice stays.
            int index = 0;
            foreach (var template in Templates)
            {
                if (template.TemplateName == prop.BlockDesign)
                {
                    TemplateSelectedIndex = index;
                    break;
                }
                index++;
            }
        }
    }
}
