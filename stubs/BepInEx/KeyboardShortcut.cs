// Stand-in for the plug-in loader's config (BepInEx.Configuration): a key with optional modifier keys, written in
// the cfg file as "LeftShift + B" (modifiers first, the main key last).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public readonly struct KeyboardShortcut
    {
        private readonly KeyCode[] m_modifiers;

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers => m_modifiers ?? Array.Empty<KeyCode>();

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            m_modifiers = (modifiers ?? Array.Empty<KeyCode>()).Where(k => k != KeyCode.None && k != mainKey).Distinct().ToArray();
        }

        public override string ToString() =>
            MainKey == KeyCode.None ? "None" : string.Join(" + ", Modifiers.Append(MainKey));

        /// <summary>Reads the ToString form back; an unknown key name throws FormatException.</summary>
        internal static KeyboardShortcut Parse(string text)
        {
            var keys = text.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(name => Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(key) ? key
                    : throw new FormatException("Unknown key \"" + name + "\"."))
                .ToArray();
            return keys.Length == 0 ? new KeyboardShortcut(KeyCode.None) : new KeyboardShortcut(keys[^1], keys[..^1]);
        }

        public override bool Equals(object obj) =>
            obj is KeyboardShortcut other && other.MainKey == MainKey && other.Modifiers.SequenceEqual(Modifiers);

        public override int GetHashCode() => Modifiers.Aggregate((int)MainKey, (hash, key) => hash * 31 + (int)key);
    }
}
