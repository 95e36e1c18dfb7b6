using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Warrior.Core
{
    /// <summary>The central tuning directory.  Static definitions are never mutated; the active session only holds
    /// values that differ from the defaults.</summary>
    public static partial class Tuning
    {
        /// <summary>
        /// Keys are full paths in the form "Section/Key", compared ordinally.
        /// </summary>
        private static readonly Dictionary<string, TuningParameter> Catalogue =
            new Dictionary<string, TuningParameter>(StringComparer.Ordinal);
        /// <summary>
        /// Apply and Reset replace this map as a whole instead of editing it.
        /// </summary>
        private static IReadOnlyDictionary<string, object> _session = new Dictionary<string, object>();
        private static readonly Dictionary<string, Progression> FullClasses = new Dictionary<string, Progression>();
        /// <summary>
        /// Holds Maximum results per prefix. It is cleared whenever the session changes, because
        /// the results depend on session values.
        /// </summary>
        private static readonly Dictionary<string, float> Maximums = new Dictionary<string, float>();

        public static TuningParameter Define(string path, object value, float minimum, float maximum, string description)
        {
            // A repeated definition with the same default and bounds returns the existing entry;
            // the description is not compared.
            if (Catalogue.TryGetValue(path, out TuningParameter existing))
            {
                // Defaults are compared as boxed objects, so an int 5 against a float 5f counts as
                // a conflict and throws.
                if (!existing.Default.Equals(value) || existing.Minimum != minimum || existing.Maximum != maximum)
                    throw new InvalidOperationException("Conflicting tuning defaults: " + path);
                return existing;
            }
            TuningParameter parameter = new TuningParameter(path, value, minimum, maximum, description);
            Catalogue.Add(path, parameter);
            return parameter;
        }

        public static float F(string path, float value, float minimum, float maximum)
        {
            // Converting with ToSingle also reads overrides that Sanitize stored as ints.
            return _session.TryGetValue(path, out object stored)
                ? Convert.ToSingle(stored, CultureInfo.InvariantCulture)
                : value;
        }

        public static int I(string path, int value, int minimum, int maximum)
        {
            return _session.TryGetValue(path, out object stored)
                ? Convert.ToInt32(stored, CultureInfo.InvariantCulture)
                : value;
        }

        public static bool B(string path, bool value)
        {
            // Sanitize stores only real bools for paths whose default is a bool.
            return _session.TryGetValue(path, out object stored) ? (bool)stored : value;
        }

        /// <summary>Validates and clones one server-agreed profile.  Only deviations from shipped defaults are stored.</summary>
        public static void Apply(IEnumerable<KeyValuePair<string, object>> values)
        {
            Initialize();
            // The new session is built separately, so an unknown key throws before the current
            // session is replaced.
            Dictionary<string, object> next = new Dictionary<string, object>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (!Catalogue.TryGetValue(pair.Key, out TuningParameter def))
                    throw new ArgumentException("Unknown tuning key: " + pair.Key);
                object sanitized = def.Sanitize(pair.Value);
                // A value equal to the default is dropped. With a default of 1.0, an input of 1.0
                // is not stored, while 1.5 is.
                if (!sanitized.Equals(def.Default))
                    next[pair.Key] = sanitized;
            }
            _session = next;
            Maximums.Clear();
            // Overrides in the Interface or Effects sections do not count toward Customized.
            Customized = next.Keys.Any(k => !Catalogue[k].Local);
        }

        public static void Reset()
        {
            _session = new Dictionary<string, object>();
            Maximums.Clear();
            Customized = false;
        }

        public static float Maximum(string prefix, float minimum)
        {
            Initialize();
            // The cache holds the raw maximum and the caller's minimum is applied afterwards, so
            // callers with different minimums share one entry.
            if (Maximums.TryGetValue(prefix, out float cached)) return Math.Max(minimum, cached);
            float value = 0;
            // The match is a plain prefix test, so "Spells.Fire" also matches
            // "Spells.Fireball/...". Bool parameters are skipped, and the running value starts at
            // 0.
            foreach (TuningParameter p in Catalogue.Values)
                if (p.Path.StartsWith(prefix, StringComparison.Ordinal) && !(p.Default is bool))
                    value = Math.Max(value, Convert.ToSingle(_session.TryGetValue(p.Path, out object v) ? v : p.Default,
                                                             CultureInfo.InvariantCulture));
            Maximums[prefix] = value;
            return Math.Max(minimum, value);
        }

        public static bool TalentEnabled(string id)
        {
            // The path looks like "Talents.X/Enabled"; a talent counts as enabled unless the
            // session overrides it.
            return B("Talents." + id + "/Enabled", true);
        }

        /// <summary>Presentation fixture, cached by class.</summary>
        internal static Progression FullClass(string id)
        {
            // Apply and Reset do not clear this cache.
            if (FullClasses.TryGetValue(id, out Progression cached)) return cached;
            ClassDefinition def = Classes.Find(id) ?? throw new ArgumentException("Unknown class: " + id);
            // Builds "7|id|id:<MaxExperience>:t1,t2,..." from the class's talent ids and decodes
            // it.
            Progression value = Progression.Decode("7|" + id + "|" + id + ":" +
                Progression.MaxExperience.ToString(CultureInfo.InvariantCulture) + ":" +
                string.Join(",", def.Talents.Select(t => t.Id)));
            FullClasses.Add(id, value);
            return value;
        }

        /// <summary>Deterministic compact diagnostic of all tuning values changed in one section.</summary>
        public static string Overrides(string section)
        {
            // Example: a session entry "Combat/Damage" = 2 yields "Damage = 2" for section
            // "Combat". Results are sorted ordinally by key.
            return string.Join("; ", _session.Where(p => p.Key.StartsWith(section + "/", StringComparison.Ordinal))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key.Substring(section.Length + 1) + " = " +
                             Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }

        public static string Describe(string authored, string id)
        {
            if (!Customized) return authored;
            // At most eight entries are taken, in the session's enumeration order. The EndsWith
            // test also catches keys from any section whose path ends in "." + id.
            IEnumerable<KeyValuePair<string, object>> changed = _session.Where(p =>
                p.Key.StartsWith("Talents." + id + "/", StringComparison.Ordinal) ||
                p.Key.StartsWith("Spells." + id + "/", StringComparison.Ordinal) ||
                p.Key.StartsWith("SpellUpgrades." + id + "/", StringComparison.Ordinal) ||
                p.Key.StartsWith("TalentEffects." + id + "/", StringComparison.Ordinal) ||
                p.Key.EndsWith("." + id, StringComparison.Ordinal)).Take(8);
            // Each label drops everything up to and including the first '/'.
            string values = string.Join("; ", changed.Select(p => p.Key.Substring(p.Key.IndexOf('/') + 1) + " = " +
                Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            return "Server balance is customized. Default effect:\n" + authored +
                (values.Length == 0 ? "" : "\nConfigured: " + values);
        }
    }

    public sealed class TuningParameter
    {
        public string Path { get; }
        /// <summary>
        /// The constructor guarantees a '/' that is neither first nor last, so both Section and Key
        /// are non-empty.
        /// </summary>
        public string Section => Path.Substring(0, Path.IndexOf('/'));
        public string Key => Path.Substring(Path.IndexOf('/') + 1);
        public object Default { get; }
        public float Minimum { get; }
        public float Maximum { get; }
        public string Description { get; }
        public bool Local => Section == "Interface" || Section == "Effects";

        internal TuningParameter(string path, object value, float minimum, float maximum, string description)
        {
            // "a/b" is accepted; "ab", "/b" and "a/" are rejected.
            if (path.IndexOf('/') <= 0 || path.EndsWith("/", StringComparison.Ordinal))
                throw new ArgumentException("Invalid tuning path: " + path);
            Path = path;
            Default = value;
            Minimum = minimum;
            Maximum = maximum;
            Description = description;
        }

        /// <summary>Rejects non-finite values, clamps bounded values, and never lets malformed input enter a session.</summary>
        public object Sanitize(object value)
        {
            // A bool default accepts only a real bool; any other input falls back to the default.
            if (Default is bool)
                return value is bool b ? (object)b : Default;
            try
            {
                // Strings are parsed with the invariant culture, so "2.5" is read as 2.5.
                float real = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                if (float.IsNaN(real) || float.IsInfinity(real)) return Default;
                // With bounds 0 to 10, an input of 12.7 becomes 10. For an int default, 3.5 then
                // rounds to 4.
                real = Math.Max(Minimum, Math.Min(Maximum, real));
                return Default is int ? (int)Math.Round(real, MidpointRounding.AwayFromZero) : (object)real;
            }
            catch (Exception x) when (x is FormatException || x is InvalidCastException || x is OverflowException)
            {
                // Unparsable or out-of-range input yields the default, which Apply then drops as
                // unchanged.
                return Default;
            }
        }
    }
}
