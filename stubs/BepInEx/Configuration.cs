// Stand-in for the mod loader's configuration (BepInEx.Configuration): a .cfg file of
// "[Section]" and "Key = Value" lines, entries that raise SettingChanged, keyboard shortcuts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
            {
                return;
            }
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (equals > 0 && !line.StartsWith("#"))
                {
                    stored[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// In this stub, binding a definition twice adds a second entry, which is saved as another
        /// line. BepInEx returns the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
            if (stored.TryGetValue((configDefinition.Section, configDefinition.Key), out string text))
            {
                entry.SetText(text);
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, entries.GroupBy(e => e.Definition.Section).SelectMany(section =>
                new[] { $"[{section.Key}]" }.Concat(section.SelectMany(e => e.Lines())).Append("")));
        }
    }

    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; protected set; }
        public ConfigDescription Description { get; protected set; }
        public abstract object BoxedValue { get; set; }

        // The entry in the file, its description above it as a comment.
        internal string[] Lines() => Description == null
            ? new[] { $"{Definition.Key} = {GetText()}" }
            : new[] { "## " + Description.Description, $"{Definition.Key} = {GetText()}" };
        internal abstract string GetText();
        internal abstract void SetText(string text);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, ConfigDescription description)
        {
            this.file = file;
            Definition = definition;
            Description = description;
            value = defaultValue;
        }

        public event EventHandler SettingChanged;

        public T Value
        {
            get => value;
            set
            {
                string before = GetText();
                this.value = value;
                if (GetText() != before)
                {
                    file.Save();
                    SettingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }

        internal override string GetText() => value is bool flag ? (flag ? "true" : "false") : value.ToString();

        /// <summary>
        /// In this stub only bool and KeyboardShortcut can be read back from the file, and any
        /// other type fails the cast. BepInEx converts many more types.
        /// </summary>
        internal override void SetText(string text) =>
            value = (T)(typeof(T) == typeof(bool) ? bool.Parse(text) : (object)KeyboardShortcut.Deserialize(text));
    }

    public struct KeyboardShortcut
    {
        public static readonly KeyboardShortcut Empty = new KeyboardShortcut(KeyCode.None);

        private readonly KeyCode[] modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            this.modifiers = modifiers;
        }

        public KeyCode MainKey { get; }

        // True in the frame the main key goes down while every modifier is held.
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && modifiers.All(Input.GetKey);

        public override string ToString() => MainKey == KeyCode.None ? "" : string.Join(" + ", modifiers.Append(MainKey));

        /// <summary>
        /// An unknown key name throws here. BepInEx catches that, logs an error and returns Empty.
        /// </summary>
        public static KeyboardShortcut Deserialize(string text)
        {
            KeyCode[] keys = text.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(key => (KeyCode)Enum.Parse(typeof(KeyCode), key.Trim())).ToArray();
            return keys.Length == 0 ? Empty : new KeyboardShortcut(keys.Last(), keys.Take(keys.Length - 1).ToArray());
        }
    }
}
