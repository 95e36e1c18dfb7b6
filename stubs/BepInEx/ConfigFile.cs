// Stand-in for the plug-in loader's config (BepInEx.Configuration): entries held in memory and saved to a plain
// cfg file ("[Section]", "## description", "Key = value"), which is read back when the file is opened again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>Names one setting: its section and key in the cfg file.</summary>
    public sealed record ConfigDefinition(string Section, string Key);

    public sealed class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> m_entries = new();
        // Values read from the file whose setting nobody has bound yet; they are kept and saved again.
        private readonly Dictionary<ConfigDefinition, string> m_unbound = new();

        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Read();
            if (saveOnInit) Save();
        }

        internal IEnumerable<ConfigEntryBase> Entries => m_entries.Values;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        /// <summary>
        /// Returns the entry for the definition, creating it on first bind; a value for it in the file wins over
        /// the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (m_entries.TryGetValue(configDefinition, out var bound))
                return bound as ConfigEntry<T> ?? throw new ArgumentException(
                    $"{configDefinition.Section}.{configDefinition.Key} is already bound as {bound.SettingType.Name}.");
            var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
            if (m_unbound.Remove(configDefinition, out var text)) entry.SetSerializedValue(text);
            m_entries.Add(configDefinition, entry);
            Save();
            return entry;
        }

        internal void OnSettingChanged() => Save();

        /// <summary>
        /// The saved file has no header; BepInEx starts a file that has an owning plug-in with
        /// lines naming that plug-in and its GUID.
        /// </summary>
        public void Save()
        {
            var values = m_entries.ToDictionary(e => e.Key, e => e.Value.GetSerializedValue());
            foreach (var unbound in m_unbound) values[unbound.Key] = unbound.Value;
            var text = new StringBuilder();
            foreach (var section in values.Keys.GroupBy(d => d.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append('[').Append(section.Key).AppendLine("]");
                foreach (var definition in section.OrderBy(d => d.Key, StringComparer.Ordinal))
                {
                    text.AppendLine();
                    if (m_entries.TryGetValue(definition, out var entry)) WriteComments(text, entry);
                    text.Append(definition.Key).Append(" = ").AppendLine(values[definition]);
                }
                text.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        private static void WriteComments(StringBuilder text, ConfigEntryBase entry)
        {
            foreach (var line in entry.Description.Description.Split('\n'))
                if (line.Trim().Length > 0) text.Append("## ").AppendLine(line.TrimEnd('\r'));
            // BepInEx writes a "# Setting type:" line before the default value; this stub leaves
            // it out.
            text.Append("# Default value: ").AppendLine(ConfigText.Write(entry.DefaultValue, entry.SettingType));
            if (entry.Description.AcceptableValues != null)
                text.Append("# ").AppendLine(entry.Description.AcceptableValues.ToDescriptionString());
        }

        private void Read()
        {
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals <= 0) continue;
                m_unbound[new ConfigDefinition(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }
    }

    /// <summary>How a setting's value is written in the cfg file and read back.</summary>
    internal static class ConfigText
    {
        internal static string Write(object value, Type type)
        {
            if (value is bool flag) return flag ? "true" : "false";
            if (value is IFormattable formattable && !type.IsEnum)
                return formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return value?.ToString() ?? "";
        }

        internal static object Read(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Parse(text);
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
