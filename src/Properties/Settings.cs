/*
 * Adds a constructor to the partial settings class that subscribes to SettingsSaving, so the
 * handler runs before each save and writes every property back with its own value.
 */
using System.Configuration;

namespace Kowaris_ex.Properties
{
    internal sealed partial class Settings
    {
        public Settings()
        {
            // Mono の ApplicationSettingsBase は変更されていない設定を空の値で保存してしまうため、保存の前にすべて変更済みにしておく
            SettingsSaving += (sender, e) =>
            {
                foreach (SettingsProperty property in Properties)
                {
                    this[property.Name] = this[property.Name];
                }
            };
        }
    }
}
