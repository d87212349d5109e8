// Stand-in for the Risk Of Options mod: the settings menu's entries and mod icon. The host installs
// it by loading RiskOfOptionsPlugin with the plugins.
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    [BepInPlugin("com.rune580.riskofoptions", "RiskOfOptions", "2.8.0")]
    public class RiskOfOptionsPlugin : BaseUnityPlugin
    {
    }

    public static class ModSettingsManager
    {
        // The menu's entries, in the order they were added.
        public static readonly List<BaseOption> options = new List<BaseOption>();
        public static Sprite modIcon;

        internal static void Reset()
        {
            options.Clear();
            modIcon = null;
        }

        public static void AddOption(BaseOption option) => options.Add(option);

        public static void SetModIcon(Sprite iconSprite) => modIcon = iconSprite;
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        protected BaseOption(ConfigEntryBase entry)
        {
            Entry = entry;
        }

        public ConfigEntryBase Entry { get; }

        // The player changed the option in the menu.
        public void SetValue(object value) => Entry.BoxedValue = value;
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) : base(configEntry)
        {
        }
    }

    public class KeyBindOption : BaseOption
    {
        public KeyBindOption(ConfigEntry<KeyboardShortcut> configEntry) : base(configEntry)
        {
        }
    }
}
