// Stand-in for the plug-in loader's config (BepInEx.Configuration): one setting, its description and the range
// that clamps its values.
using System;
using System.Collections.Generic;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }

        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType,
            object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        internal abstract object BoxedValue { get; set; }

        internal string GetSerializedValue() => ConfigText.Write(BoxedValue, SettingType);

        /// <summary>Takes a value written in the file; text that does not parse leaves the value as it is.</summary>
        internal void SetSerializedValue(string text)
        {
            object value;
            // Text that fails to parse is dropped here without a word, and only these four
            // exception kinds are caught; BepInEx catches any exception and logs a warning that
            // the value is ignored.
            try { value = ConfigText.Read(text, SettingType); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                return;
            }
            BoxedValue = value;
        }

        protected object Clamp(object value) => Description.AcceptableValues?.Clamp(value) ?? value;
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        /// <summary>Raised after Value changed to a different value.</summary>
        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, typeof(T), defaultValue, description)
        {
            m_value = (T)Clamp(defaultValue);
        }

        public T Value
        {
            get => m_value;
            set
            {
                value = (T)Clamp(value);
                if (EqualityComparer<T>.Default.Equals(m_value, value)) return;
                m_value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                // Each change saves the file here. BepInEx saves only while the file's
                // SaveOnConfigSet is true, which is the default, and also raises the file's own
                // SettingChanged event.
                ConfigFile.OnSettingChanged();
            }
        }

        internal override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    public sealed class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? Array.Empty<object>();
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    /// <summary>Values below MinValue become MinValue, values above MaxValue become MaxValue.</summary>
    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue)
        {
            if (minValue.CompareTo(maxValue) > 0)
                throw new ArgumentException("minValue must not be greater than maxValue.");
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string ToDescriptionString() =>
            "Acceptable value range: From " + ConfigText.Write(MinValue, typeof(T)) + " to " + ConfigText.Write(MaxValue, typeof(T));
    }
}
