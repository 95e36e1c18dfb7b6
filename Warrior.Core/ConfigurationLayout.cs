/*
 * Builds, for each TuningParameter, the place and wording it gets in the configuration file: a
 * group, a section, a readable key, a cleaned description and the address it had before
 * regrouping. For() splits the parameter's section at its first dot into a category and an owner.
 * It resolves the owner through class, talent, spell or raid-warband lookups to build a "Class -
 * ..." or "Raid - ..." section and a label. It then records that section/label pair as the
 * previous address before moving most entries into "Tuning - ..." or "ZZ - Extras - ..." sections.
 * Results are cached by parameter path, so each path is laid out once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

public sealed class ConfigurationLayout
{
    /// <summary>
    /// Keyed by TuningParameter.Path; an entry is added only after For() has finished building its
    /// layout.
    /// </summary>
    static readonly Dictionary<string, ConfigurationLayout> Cache = new();
    /// <summary>
    /// Lists the six group names in order; GroupSummary has a case for each of them and throws for
    /// any other name.
    /// </summary>
    public static IReadOnlyList<string> Groups { get; } = ["Progression", "Shared combat", "Classes", "World events", "Local preferences", "Extras"];
    public string Group { get; }
    public string Section { get; }
    public string Key { get; }
    public string Description { get; }
    /// <summary>
    /// The section/label pair after name cleaning but before the move into Tuning or Extras
    /// sections.
    /// </summary>
    public string PreviousAddress { get; }
    /// <summary>
    /// True for every entry moved into the extras sections at the end of For().
    /// </summary>
    public bool Extra => Section.StartsWith("ZZ - Extras - ", StringComparison.Ordinal);
    public string Address => Section + "/" + Key;
    ConfigurationLayout(string group, string section, string key, string description, string previousAddress)
    { Group = group; Section = section; Key = key; Description = description; PreviousAddress = previousAddress; }

    public static string GroupSummary(string group) => group switch
    {
        "Progression" => "Boss EXP rewards and death penalties; broad EXP controls remain in the same section.",
        "Shared combat" => "Ordinary ability and spell damage gained per level.",
        "Classes" => "One section per class for resource bonuses, base spell values and companion stats.",
        "World events" => "Raid availability, warning/wave/rest times and rewards.",
        "Local preferences" => "Talent-tree zoom and ability visuals, chosen separately by each player.",
        "Extras" => "Advanced talent values, proc timing, defensive formulas, equipment exceptions and raid internals. Grouped by class or system at the bottom of the file.",
        _ => throw new ArgumentException("Unknown configuration group: " + group)
    };

    /// <summary>
    /// Example: Section "Resources.Mage" gives category "Resources" and owner "Mage". The owner is
    /// lowercased to find the class, and the section becomes "Class - &lt;class name&gt; -
    /// Resources". Because Resources counts as operational, the entry ends in "Tuning - &lt;class
    /// name&gt;" with "Resources - " in front of its label.
    /// </summary>
    public static ConfigurationLayout For(TuningParameter p)
    {
        if (Cache.TryGetValue(p.Path, out ConfigurationLayout? cached)) return cached;
        var originalSection = p.Section;
        var label = Words(p.Key);
        var group = "Progression";
        // With no dot, category is the whole section and owner is empty, which sends the entry to
        // the final else branch.
        int separator = originalSection.IndexOf('.');
        var category = separator < 0 ? originalSection : originalSection[..separator];
        var owner = separator < 0 ? "" : originalSection[(separator + 1)..];
        if (category is "Talents" or "SpellUpgrades" or "TalentEffects")
        {
            // The owning class is the one whose talent list contains the owner id. Otherwise
            // WarriorTree is searched, and the section says "Legacy Warrior".
            var cls = Classes.All.FirstOrDefault(c => c.Talents.Any(t => t.Id == owner));
            Talent? talent = cls == null ? WarriorTree.Find(owner) : cls.Talents.Single(t => t.Id == owner);
            if (talent == null) throw new InvalidOperationException("No class for tuning entry: " + p.Path);
            var name = talent.Name;
            // Two talents with the same display name in one class would give identical labels, so
            // the talent id is appended to keep keys distinct.
            if (cls != null && cls.Talents.Count(t => t.Name == name) > 1) name += " (" + owner + ")";
            originalSection = "Class - " + (cls?.Name ?? "Legacy Warrior") + " - " + (category == "Talents" ? "Talents" : "Talent effects");
            // A Talents entry keyed "Amount" is shown as "Bonus amount"; every other key is split
            // into words.
            label = name + " - " + (category == "Talents" && p.Key == "Amount" ? "Bonus amount" : Words(p.Key));
            if (category == "SpellUpgrades") label += " - Spell upgrade";
            group = "Classes";
        }
        else if (category == "Spells")
        {
            var spell = (ClassMagic.Find(owner) ?? throw new InvalidOperationException("Unknown spell: " + owner));
            originalSection = "Class - " + Classes.Find(spell.ClassId).Name + " - Spells";
            label = spell.Name + " - " + Words(p.Key);
            group = "Classes";
        }
        else if (category == "Raids")
        {
            var warband = SiegeWarbands.All.Single(b => b.Id == owner);
            originalSection = "Raid - " + warband.Name;
            group = "World events";
            // Strips the six-character "Count." prefix, so "Count.Archer" becomes "Troop count -
            // Archer". Other raid keys keep the label from Words.
            if (p.Key.StartsWith("Count.", StringComparison.Ordinal))
                label = "Troop count - " + Words(p.Key[6..]);
        }
        else if (separator >= 0)
        {
            // Owner ids are matched in lowercase, and the owner "dragon" is looked up as the class
            // id "dragonsworn".
            var classId = owner.ToLowerInvariant(); if (classId == "dragon") classId = "dragonsworn";
            ClassDefinition cls = Classes.Find(classId) ?? throw new InvalidOperationException("Unknown class section: " + originalSection);
            originalSection = "Class - " + cls.Name + " - " + category;
            group = "Classes";
            if (category == "Abilities")
            {
                // Ability keys of the form "Name.Variant" name a variant. A talent id is shown as
                // that talent's name. "Base" becomes "Default" and "BaseX" becomes "DefaultX", so
                // "Cleave.Base" becomes "Cleave - Default".
                int marker = p.Key.IndexOf('.');
                if (marker >= 0)
                {
                    var variant = p.Key[(marker + 1)..];
                    var talent = cls.Talents.FirstOrDefault(t => t.Id == variant);
                    var variantName = talent?.Name ?? (variant.StartsWith("Base", StringComparison.Ordinal) ? "Default" + variant[4..] : Words(variant));
                    label = Words(p.Key[..marker]) + " - " + variantName;
                }
            }
        }
        else
        {
            // A section with no dot that equals a class id, ignoring case, holds that class's
            // general mechanics.
            var cls = Classes.All.FirstOrDefault(c => string.Equals(c.Id, category, StringComparison.OrdinalIgnoreCase));
            if (cls != null)
            {
                originalSection = "Class - " + cls.Name + " - Mechanics";
                group = "Classes";
            }
            else
            {
                // Any category not listed here throws, so each new section must be assigned a
                // group explicitly.
                group = category switch
                {
                    "Progression" => "Progression",
                    "Casting" or "Scaling" or "Defense" or "Martial" => "Shared combat",
                    "Sieges" or "BloodMoon" => "World events",
                    "Effects" or "Interface" => "Local preferences",
                    _ => throw new InvalidOperationException("Ungrouped config section: " + originalSection)
                };
                if (category is "Casting" or "Scaling" or "Defense" or "Martial") originalSection = "Combat - " + category;
            }
            // These categories and local parameters keep the raw key name instead of the
            // word-split form.
            if (category is "Progression" or "Sieges" or "BloodMoon" || p.Local) label = p.Key;
        }
        originalSection = ConfigName(originalSection);
        label = ConfigName(label);
        // Taken before the moves below, so it keeps the "Class - ..." or "Raid - ..." form.
        string previousAddress = originalSection + "/" + label;
        if (group == "Classes")
        {
            // Every Classes branch above leaves the section as "Class - <name> - <kind>". This
            // cuts it into the class name and the kind, and the kind then heads the label.
            string classAndKind = originalSection[(originalSection.IndexOf(" - ") + 3)..];
            int kindSeparator = classAndKind.IndexOf(" - ", StringComparison.Ordinal);
            string owningClassName = classAndKind[..kindSeparator], subsection = classAndKind[(kindSeparator + 3)..];
            // Only resource values, spell values and the four basic companion stats stay in the
            // class's Tuning section; all other class entries go to Extras.
            bool operational = category is "Resources" or "Spells" ||
                (category == "Companions" && p.Key is "BaseHealth" or "HealthPerLevel" or "BaseDamage" or "DamagePerLevel");
            originalSection = operational ? "Tuning - " + owningClassName : "ZZ - Extras - " + owningClassName;
            label = subsection + " - " + label;
            if (!operational) group = "Extras";
        }
        else if (category == "Raids")
        {
            // The raid name moves into the label, because every raid entry except Enabled is
            // gathered into one extras section.
            label = originalSection + " - " + label;
            if (p.Key == "Enabled") originalSection = "Sieges";
            else { originalSection = "ZZ - Extras - World events"; group = "Extras"; }
        }
        else if (category == "Progression" && p.Key is not "DeathLossFraction" and not "BossExperienceMultiplier")
        { originalSection = "ZZ - Extras - Progression"; group = "Extras"; }
        else if (category == "Sieges" && !new[] {"WarningSeconds","FirstWaveSeconds","SecondWaveSeconds","FirstRaidDelay","PortalFirstRaidDelay","RaidRestSeconds","RewardCoinsBase","RewardCoinsPerTier"}.Contains(p.Key))
        { originalSection = "ZZ - Extras - World events"; label = "Sieges - " + label; group = "Extras"; }
        else if (category == "BloodMoon") { originalSection = "ZZ - Extras - World events"; label = "Blood Moon - " + label; group = "Extras"; }
        else if (group == "Shared combat") {
            // Scaling entries stay in the plain "Combat" section. Casting, Defense and Martial
            // entries go to extras with the category in front of their label.
            if (category == "Scaling") originalSection = "Combat";
            else { originalSection = "ZZ - Extras - Combat"; label = category + " - " + label; group = "Extras"; }
        }
        // Removes a trailing " Source: ..." clause that runs to the end of the description.
        string cleanDescription = System.Text.RegularExpressions.Regex.Replace(p.Description, " Source: [^\r\n]+$", "");
        // Rebuilds the path as readable text, e.g. "Scaling/AbilityDamagePerLevel" becomes
        // "Scaling: Ability Damage Per Level.". A description that opens with this text has it
        // removed so it does not repeat the key.
        var prefix = System.Text.RegularExpressions.Regex.Replace(
            p.Path.Replace("/", ": ").Replace(".", " "), "(?<=[a-z])(?=[A-Z])", " ") + ".";
        if (cleanDescription.StartsWith(prefix, StringComparison.Ordinal)) cleanDescription = cleanDescription[prefix.Length..].TrimStart();
        cleanDescription = cleanDescription.Replace(
            "Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base.",
            "Default is the ordinary value; a named talent selects its learned variant. Additive variants add to Default.");
        // Listed paths get fixed wording that replaces whatever the description said; unlisted
        // paths keep the cleaned text.
        cleanDescription = p.Path switch
        {
            "Progression/MinimumKillExperience" => "Minimum EXP for an eligible kill, before boss and global multipliers.",
            "Progression/MaximumKillExperience" => "Maximum health-based EXP for a kill, before boss and global multipliers.",
            "Progression/HealthExperienceFactor" => "Multiply the square root of enemy maximum HP by this value to calculate health-based EXP.",
            "Progression/BossExperienceMultiplier" => "Multiply a boss's health-based EXP reward by this value.",
            "Progression/AttackDamagePerExperience" => "Each full amount of enemy attack damage adds 1 EXP, subject to the attack bonus caps.",
            "Progression/AttackExperienceCap" => "Maximum additional EXP from an enemy's strongest attack.",
            "Progression/AttackExperienceFractionCap" => "Attack EXP cannot exceed this fraction of the health/boss reward. 0.15 means 15%.",
            "Progression/DeathLossFraction" => "Fraction of progress toward the next level lost on death, rounded up. 0 disables the penalty; earned levels remain.",
            "Casting/MaximumReleasesPerCast" => "Maximum projectile releases in one cast, including doubled volleys. A lower value also limits learned upgrades.",
            "Casting/DefaultDuration" => "Default duration in seconds for class abilities without their own duration setting.",
            "Casting/DefaultReach" => "Default reach in metres for class abilities without their own reach setting.",
            "Scaling/AbilityDamagePerLevel" => "Additional ordinary ability damage per class level after level 1. 0.01 means 1% per level.",
            "Scaling/SpellPowerPerLevel" => "Additional Mage/Warlock spell power per class level after level 1. 0.04 means 4% per level.",
            "Interface/TreeMinimumZoom" => "Talent tree zoom when centered, and the smallest allowed zoom. 1 is the unscaled tree size.",
            "Interface/TreeMaximumZoom" => "Largest talent tree zoom. Cannot be lower than TreeMinimumZoom.",
            "Interface/TreeZoomStep" => "Zoom multiplier per mouse-wheel notch. Values closer to 1 give smaller steps.",
            "Effects/AbilitySizeMultiplier" => "Size multiplier for effects created by the shared ability-effect helper. 1 preserves the normal size.",
            "Effects/AbilityLightIntensity" => "Brightness multiplier for point lights added by abilities. 0 turns those lights off; 1 preserves normal brightness.",
            _ => cleanDescription
        };
        // Applied after the switch, so every Casting key ending in "Recovery" gets this text
        // whatever its own description was.
        if (category == "Casting" && p.Key.EndsWith("Recovery", StringComparison.Ordinal))
            cleanDescription = "Seconds before another spell or class ability can be cast, independently of the individual spell cooldown.";
        // An empty description falls back to the key split into words and followed by a period.
        var result = new ConfigurationLayout(group, originalSection, label, cleanDescription.Length == 0 ? Words(p.Key) + "." : cleanDescription, previousAddress);
        // Storing the result makes later calls for the same path return this same instance.
        Cache.Add(p.Path, result); return result;
    }
    /// <summary>
    /// Splits camel case into words, e.g. "BossExperienceMultiplier" becomes "Boss Experience
    /// Multiplier". The second pattern splits an acronym from a following word, so "HPRegen"
    /// becomes "HP Regen". Dots then become " - " and underscores become spaces.
    /// </summary>
    static string Words(string text)
    {
        text = System.Text.RegularExpressions.Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
        text = System.Text.RegularExpressions.Regex.Replace(text, "(?<=[A-Z])(?=[A-Z][a-z])", " ");
        return text.Replace(".", " - ").Replace("_", " ").Trim();
    }
    /// <summary>
    /// Removes quotes and maps brackets, '=', backslashes and line or tab characters to safe
    /// replacements, so that section names and keys contain none of them.
    /// </summary>
    static string ConfigName(string text) => text
        .Replace("'", "").Replace("\"", "")
        .Replace("[", "(").Replace("]", ")")
        .Replace("=", "-")
        .Replace("\\", "-")
        .Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
}
