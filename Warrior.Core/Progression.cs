/*
 * Tracks a character's chosen class and each class's own experience and talents, then turns them
 * into levels, stat multipliers and a save string. All class-specific reads and writes go through
 * Active, which is the record for ClassId or a shared empty record while no class is chosen; so
 * ClassId must be either empty or a key of _classes. Classes become available through UnlockClass
 * or SwitchClass, and experience and talents change only for the active class. Encode writes
 * version 7; Decode reads versions 1 to 7, checks them, and moves old class ids onto their current
 * ones.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;

namespace Warrior.Core
{
    /// <summary>Character class, levelling and talents. Pure logic; no Unity.</summary>
    public sealed class Progression
    {
        public const int MaxLevel = 80;
        public const int MaxExperience = 161950;
        public bool WarriorMigrated { get; private set; }
        public bool TalentsRefunded { get; private set; }
        /// <summary>
        /// Maps the two legacy class ids onto their current ids and passes any other id through
        /// unchanged. Both record keys and ClassId are stored in this mapped form.
        /// </summary>
        private static string Canonical(string id) => id switch
        {
            "warrior" => "huscarl",
            "raider" => "breaker",
            _ => id
        };
        private readonly Dictionary<string, ClassProgress> _classes = new Dictionary<string, ClassProgress>(StringComparer.Ordinal);
        /// <summary>
        /// Stands in for Active before any class is chosen, so the read-only properties still work.
        /// GrantExperience and ApplyDeathPenalty return 0 when Definition is null, so they never
        /// change this record.
        /// </summary>
        private readonly ClassProgress _unchosen = new ClassProgress();
        public string ClassId { get; private set; } = "";
        public ClassDefinition Definition => Classes.Find(ClassId);
        public string ClassName => Definition?.Name ?? "Adventurer";
        private ClassProgress Active => ClassId == "" ? _unchosen : _classes[ClassId];
        public int Experience => Active.Experience;
        public int Level => Active.Level;
        public IReadOnlyCollection<string> Purchased => Active.Purchased;
        public int AvailablePoints => Active.AvailablePoints;
        public int ExperienceIntoLevel => Active.ExperienceIntoLevel;
        public int ExperienceForNextLevel => Active.ExperienceForNextLevel;
        public bool Has(string id) => Active.Talents.Contains(id);
        public ClassProgress GetClassProgress(string id)
        {
            id = Canonical(id);
            if (Classes.Find(id) == null) throw new ArgumentException("Unknown class.", nameof(id));
            ClassProgress p;
            // A class that is defined but has no record gets a fresh, unstored object, so changes
            // made to it are not kept.
            return _classes.TryGetValue(id, out p) ? p : new ClassProgress();
        }
        /// <summary>
        /// The talent bonuses in these multipliers add together: with both discipline and economy,
        /// melee stamina is 1 - 0.03 - 0.05 = 0.92.
        /// </summary>
        public float MeleeStaminaMultiplier => 1f - (Has("discipline") ? 0.03f : 0) - (Has("economy") ? 0.05f : 0);
        public float BlockStaminaMultiplier => 1f - (Has("guard") ? 0.05f : 0) - (Has("bulwark") ? 0.05f : 0);
        public float MeleeDamageMultiplier => 1f + (Has("precision") ? 0.02f : 0) + (Has("edge") ? 0.03f : 0);
        public float RunStaminaMultiplier => 1f - (Has("trailblazer") ? 0.05f : 0) - (Has("endurance") ? 0.05f : 0);
        public float StaggerMultiplier => 1f - (Has("brace") ? 0.1f : 0) - (Has("poise") ? 0.05f : 0);
        /// <summary>
        /// Uses up the cost of each level in turn. For 260 xp: 260 - 100 leaves 160 at level 2, 160
        /// - 150 leaves 10 at level 3, and 10 is less than the 200 that level 3 costs, so the
        /// result is 3. The loop stops at MaxLevel.
        /// </summary>
        internal static int LevelFor(int xp) { var l = 1; while (l < MaxLevel && xp >= CostForLevel(l)) { xp -= CostForLevel(l); l++; } return l; }
        internal static int CostForLevel(int level) => 100 + 50 * (level - 1);
        /// <summary>
        /// Total experience needed to reach a level, for example Threshold(3) = 100 + 150 = 250.
        /// Threshold(80) sums 79 costs, 7900 + 50 × 3081 = 161950, which equals MaxExperience.
        /// </summary>
        internal static int Threshold(int level) { var s = 0; for (var i = 1; i < level; i++) s += CostForLevel(i); return s; }
        /// <summary>
        /// Succeeds only while no class has been chosen. After that, a class change has to go
        /// through SwitchClass.
        /// </summary>
        public bool ChooseWarrior() => ClassId == "" && SwitchClass("huscarl");
        /// <summary>
        /// A class with no unlock requirement is always unlocked. Any other class is unlocked only
        /// once a record for it exists.
        /// </summary>
        public bool IsUnlocked(string id) { var c = Classes.Find(Canonical(id)); return c != null && (c.UnlockRequirement == "" || _classes.ContainsKey(Canonical(id))); }
        /// <summary>
        /// Returns false for an unknown class, a class with no requirement, or a class that already
        /// has a record. Otherwise it adds an empty record.
        /// </summary>
        public bool UnlockClass(string id) { var c = Classes.Find(id); if (c == null || c.UnlockRequirement == "" || _classes.ContainsKey(id)) return false; _classes.Add(id, new ClassProgress()); return true; }
        public bool SwitchClass(string id)
        {
            id = Canonical(id);
            // Switching to the class that is already active returns false.
            if (id == ClassId || !IsUnlocked(id)) return false;
            if (!_classes.ContainsKey(id)) _classes.Add(id, new ClassProgress());
            ClassId = id; return true;
        }
        public int GrantExperience(int amount)
        {
            if (amount < 0) throw new ArgumentOutOfRangeException(nameof(amount));
            if (Definition == null) return 0;
            var before = Experience;
            // The addition is done in long, so it cannot overflow before the cap. At 161900 xp,
            // granting 100 stores 161950 and returns 50.
            Active.Experience = (int)Math.Min(MaxExperience, (long)Experience + amount);
            return Experience - before;
        }
        public string PurchaseError(string id)
        {
            if (Definition == null) return "Choose a class first.";
            var t = Definition.Find(id);
            if (t == null) return "Unknown talent for this class.";
            if (Has(id)) return "Already learned.";
            // The checks run in this order, and the first one that fails gives the message. A null
            // result means the purchase is allowed.
            if (t.Prerequisite != null && !Has(t.Prerequisite)) return $"Requires {Definition.Find(t.Prerequisite).Name}.";
            if (AvailablePoints < 1) return "Requires 1 talent point.";
            return null;
        }
        /// <summary>
        /// Returns true only when PurchaseError allows the talent and the add reports success.
        /// </summary>
        public bool Purchase(string id) => PurchaseError(id) == null && Active.Talents.Add(id);
        /// <summary>
        /// Clears only the active class's talents and keeps its experience.
        /// </summary>
        public void Respec() => Active.Talents.Clear();
        public int ApplyDeathPenalty()
        {
            if (Definition == null) return 0;
            // Lose half of the progress into the current level, rounded up.
            var back = (ExperienceIntoLevel + 1) / 2;
            Active.Experience -= back;
            return back;
        }
        /// <summary>
        /// Builds "7|active|id:xp:t1,t2;...", listing only classes that have a record. Classes and
        /// talents follow definition order, and experience is written with the invariant culture.
        /// </summary>
        public string Encode() => $"7|{ClassId}|" + string.Join(";", Classes.All.Where(c => _classes.ContainsKey(c.Id)).Select(c => $"{c.Id}:{_classes[c.Id].Experience.ToString(CultureInfo.InvariantCulture)}:{string.Join(",", c.Talents.Where(t => _classes[c.Id].Talents.Contains(t.Id)).Select(t => t.Id))}"));
        public static Progression Decode(string text)
        {
            var p = text.Split('|');
            var progression = new Progression();
            if (p.Length == 4 && (p[0] == "1" || p[0] == "2"))
            {
                // A legacy save with no class, no experience and no talents gives a fresh
                // progression.
                if (p[1] == "" && p[2] == "0" && p[3] == "") return progression;
                if (p[1] != "warrior") throw new FormatException("Unknown legacy class.");
                var huscarl = ReadClass("warrior", p[2], p[3], true);
                progression._classes.Add("huscarl", huscarl);
                // A legacy warrior becomes a huscarl record. ReadClass only validates its talents
                // and then drops them, which is why TalentsRefunded is set.
                progression.ClassId = "huscarl"; progression.WarriorMigrated = true; progression.TalentsRefunded = true; return progression;
            }
            if (p.Length != 3 || (p[0] != "3" && p[0] != "4" && p[0] != "5" && p[0] != "6" && p[0] != "7")) throw new FormatException("Unsupported progression save version.");
            // Saves older than version 7 have their talents checked and then refunded.
            var refunds = p[0] != "7";
            if (p[2] != "") foreach (var e in p[2].Split(';'))
            {
                var part = e.Split(':');
                // The duplicate check uses the mapped id, so a "warrior" record and a "huscarl"
                // record in the same save collide.
                if (part.Length != 3 || progression._classes.ContainsKey(Canonical(part[0]))) throw new FormatException("Invalid or duplicate class record.");
                if (p[0] != "3" && part[0] == "warrior") throw new FormatException("Legacy class in current save.");
                var c = ReadClass(part[0], part[1], part[2], refunds);
                if (part[0] == "warrior") progression.WarriorMigrated = true;
                if (refunds && part[2] != "") progression.TalentsRefunded = true;
                progression._classes.Add(Canonical(part[0]), c);
            }
            if (p[0] != "3" && p[1] == "warrior") throw new FormatException("Legacy active class in current save.");
            progression.ClassId = Canonical(p[1]);
            // With no active class, the save is rejected if it has a record for a starter class
            // (one with no requirement) or a record with any progress. Unlocked but unused classes
            // may stay. An active class must have its own record.
            if ((progression.ClassId == "" && progression._classes.Any(pr => Classes.Find(pr.Key).UnlockRequirement == "" || pr.Value.Experience != 0 || pr.Value.Talents.Count != 0)) || (progression.ClassId != "" && !progression._classes.ContainsKey(progression.ClassId))) throw new FormatException("Missing active class record.");
            return progression;
        }
        private static ClassProgress ReadClass(string id, string experience, string talents, bool refund = false)
        {
            // "warrior" has no entry in Classes, so it gets a temporary definition built on
            // WarriorTree's talents.
            var definition = id == "warrior" ? new ClassDefinition("warrior", "Warrior", "", Array.Empty<string>(), WarriorTree.Talents, "", "") : (Classes.Find(Canonical(id)) ?? throw new FormatException("Unknown class."));
            int xp;
            // NumberStyles.None rejects signs, whitespace and separators, so only plain digits in
            // the range 0 to MaxExperience pass.
            if (!int.TryParse(experience, NumberStyles.None, CultureInfo.InvariantCulture, out xp) || xp < 0 || xp > MaxExperience) throw new FormatException("Invalid experience.");
            var progress = new ClassProgress { Experience = xp };
            // On the refund path the talent list is checked for duplicates, point count and
            // prerequisites, but the returned record holds only experience.
            if (refund)
            {
                var known = new HashSet<string>(StringComparer.Ordinal);
                if (talents != "") foreach (var i in talents.Split(',')) if (!known.Add(i)) throw new FormatException("Unknown or duplicate talent.");
                if (known.Count > progress.AvailablePoints) throw new FormatException("Spent more points than earned.");
                if (known.All(t => definition.Find(t) != null)) foreach (var t in known) { var req = definition.Find(t).Prerequisite; if (req != null && !known.Contains(req)) throw new FormatException("Missing prerequisite."); }
                return progress;
            }
            if (talents != "") foreach (var i in talents.Split(',')) if (definition.Find(i) == null || !progress.Talents.Add(i)) throw new FormatException("Unknown or duplicate talent.");
            // This point check runs after the talents have been loaded into progress.
            if (progress.AvailablePoints < 0) throw new FormatException("Spent more points than earned.");
            foreach (var t in progress.Talents) { var req = definition.Find(t).Prerequisite; if (req != null && !progress.Talents.Contains(req)) throw new FormatException("Missing prerequisite."); }
            return progress;
        }
    }
}
