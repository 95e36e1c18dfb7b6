/*
 * Defines the hunter's talent tree and the numbers derived from it. Trunk nodes and lanes are
 * combined once into the public Talents list and a flat node array. Value sums those nodes'
 * bonuses only for a hunter, and the wolf's health, damage and stagger are scaled by the result.
 * HunterTuning turns learned node ids into one snapshot of effect numbers. HunterBond keeps the
 * wolf's health fraction, its fall-and-return timer and per-effect cooldowns, and round-trips them
 * through a pipe-separated string that Decode checks strictly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static Warrior.Core.TreeWeb;

namespace Warrior.Core;

/// <summary>
/// The Hunter tree. A hunter fights alongside a wolf: several nodes scale the
/// wolf's health, damage and stagger, others the hunter's own costs and damage.
/// Nothing here applies outside the hunter class.
/// </summary>
public static class HunterTree
{
    /// <summary>
    /// Wolf health at level 1 before percentage bonuses; each level past the first adds
    /// HealthPerLevel.
    /// </summary>
    public const float BaseHealth = 80f;
    public const float HealthPerLevel = 4f;
    public const float BaseDamage = 10f;
    public const float DamagePerLevel = 1f;
    public const int BondHealth = 10;
    public const int HideHealth = 10;
    public const int HardyHealth = 10;
    public const int FangDamage = 10;
    public const int ToothDamage = 10;
    public const int JawDamage = 20;
    /// <summary>
    /// Field Mending's default heal, as a fraction of the wolf's maximum health. HunterTuning uses
    /// it unless Full Mending is learned.
    /// </summary>
    public const float MendFraction = 0.75f;

    /// <summary>
    /// Each node gives an id, a name, its text, an icon name and optionally a Bonus kind with an
    /// amount. Pet amounts are percentage points (10f means 10%, because Health, Damage and Stagger
    /// divide by 100). Cost, damage and regeneration amounts are fractions (0.05f means 5%).
    /// Maximum health and stamina amounts are flat points. Nodes without a bonus only take effect
    /// through their id, which HunterTuning checks with Has.
    /// </summary>
    private static readonly Node[] Trunk = new[]
    {
        new Node("h_bond", "Wild Bond", "Your wolf's maximum health is 10% higher. Use the companion key to call it, or to send it at the enemy you are looking at.", "TrophyWolf", Bonus.PetHealth, 10f),
        new Node("h_fang", "Sharp Fangs", "Your wolf deals 10% more bite damage.", "WolfFang", Bonus.PetDamage, 10f),
        new Node("h_stalk", "Stalker", "Sneaking costs 5% less stamina.", "CapeTrollHide", Bonus.Sneak, 0.05f),
        new Node("h_tooth", "Honed Fangs", "Your wolf deals another 10% more bite damage.", "WolfFang", Bonus.PetDamage, 10f),
        new Node("h_rend", "Rending Fangs", "A damaging wolf bite causes a 6-second bleed: 20% of health lost, capped at 6 damage. Once every 8 seconds.", "Bloodbag"),
        new Node("h_aim", "Patient Aim", "Bow and crossbow attacks cost 3% less stamina.", "Bow", Bonus.AttackCost, 0.03f),
        new Node("h_sight", "Keen Sight", "Your bow and crossbow hits deal 2% more damage.", "ArrowFlint", Bonus.Damage, 0.02f),
        new Node("h_patient", "Steady Aim", "Bow and crossbow attacks cost another 3% less stamina.", "BowFineWood", Bonus.AttackCost, 0.03f),
        new Node("h_pack", "Pack Tactics", "After your wolf damages an enemy, your weapon hits against that enemy deal 15% more damage for 6 seconds. Only its most recent target is marked.", "TrophyWolf"),
        new Node("h_weight", "Heavy Paws", "Your wolf's bites cause 5% more stagger.", "LeatherScraps", Bonus.PetStagger, 5f),
        new Node("h_hide", "Thick Hide", "Your wolf's maximum health is another 10% higher.", "WolfPelt", Bonus.PetHealth, 10f),
        new Node("h_drive", "Sure Paws", "Your wolf's bites cause another 5% more stagger.", "WolfFang", Bonus.PetStagger, 5f),
        new Node("h_harry", "Harrier", "A damaging wolf bite adds a strong knockback impulse. Once every 8 seconds. Large enemies resist through their normal mass.", "TrophyBoar"),
        new Node("h_stride", "Trail Stride", "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
        new Node("h_step", "Sidestep", "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
        new Node("h_breath", "Long Breath", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
        new Node("h_vigor", "Shared Vigor", "A damaging wolf bite restores 4 of your stamina. Once every 10 seconds; requires you within 30 metres.", "MeadStaminaMedium"),
        new Node("h_hardy", "Hardy Companion", "Your wolf's maximum health is another 10% higher.", "WolfPelt", Bonus.PetHealth, 10f),
        new Node("h_recover", "Wilderness Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
        new Node("h_rest", "Restful Paws", "Your wolf regenerates its health in 20 minutes instead of 60, while native regeneration is allowed.", "RawMeat"),
        new Node("h_mend", "Field Mending", "Crouch and press the companion key to heal your nearby wolf for 75% of its maximum health. Once every 30 seconds; requires clear sight within 10 metres.", "MeadHealthMedium"),
        new Node("h_tread", "Soft Tread", "Sneaking costs another 5% less stamina.", "DeerHide", Bonus.Sneak, 0.05f),
        new Node("h_roam", "Roamer", "Running costs another 5% less stamina.", "CapeWolf", Bonus.Run, 0.05f),
        new Node("h_jaw", "Strong Jaws", "Your wolf deals another 20% bite damage.", "WolfFang", Bonus.PetDamage, 20f),
        new Node("h_kindred", "Kindred Spirit", "A damaging wolf bite heals you for 2 health. Once every 15 seconds; requires you within 30 metres. Cannot revive you.", "TrophyDeer"),
    };

    /// <summary>
    /// Every lane is keyed by the id of a trunk node; each of the six effect nodes Rending Fangs,
    /// Pack Tactics, Harrier, Shared Vigor, Field Mending and Kindred Spirit has two lanes. Ids
    /// here must match the strings HunterTuning checks, or the node can be learned but change
    /// nothing.
    /// </summary>
    private static readonly Lane[] Lanes = new[]
    {
        new Lane("h_rend", "Bloodhound",
            new Node("h_blood_deep", "Deep Wound", "Rending Fangs' wound is capped at 12 damage instead of 6.", "Bloodbag"),
            new Node("h_blood_quick", "Quick Wound", "Rending Fangs' cooldown falls from 8 to 6 seconds.", "WolfFang"),
            new Node("h_blood_long", "Slow Bleed", "Rending Fangs runs four seconds longer at the same rate: five ticks instead of three.", "BoneFragments"),
            new Node("h_blood_taste", "Taste for Blood", "Your wolf's bites deal 25% more damage to an enemy already bleeding from Rending Fangs.", "TrophyWolf")),
        new Lane("h_rend", "Leash",
            new Node("h_leash_short", "Short Leash", "Set Upon's cooldown falls from 20 to 16 seconds.", "LeatherScraps"),
            new Node("h_leash_long", "Long Leash", "Set Upon reaches 30 metres instead of 20.", "CapeWolf"),
            new Node("h_leash_bite", "Driven Bite", "The bite that ends a Set Upon leap deals 50% more damage.", "WolfFang"),
            new Node("h_leash_eager", "Eager Hound", "Set Upon's cooldown falls from 16 to 12 seconds.", "TrophyWolf"),
            new Node("h_leash_throat", "Throatlatch", "A Set Upon bite always wounds its target, ignoring Rending Fangs' own cooldown, and staggers it.", "TrophyBoar")),
        new Lane("h_pack", "Coordination",
            new Node("h_coord_hold", "Long Mark", "Pack Tactics holds for 10 seconds instead of 6.", "TrophyWolf"),
            new Node("h_coord_deep", "Sharp Mark", "Pack Tactics is worth 20% instead of 15%.", "ArrowIron"),
            new Node("h_coord_eye", "Hunter's Eye", "Bow and crossbow shots deal another 2% damage.", "ArrowBronze", Bonus.Damage, 0.02f),
            new Node("h_coord_two", "Two Fronts", "Your weapon hits on the enemy Pack Tactics has marked cause 50% more stagger buildup.", "SpearWolfFang")),
        new Lane("h_pack", "Houndmaster",
            new Node("h_hound_aim", "Sighted", "Bow and crossbow attacks cost another 3% less stamina.", "BowFineWood", Bonus.AttackCost, 0.03f),
            new Node("h_hound_keen", "Keen Shot", "Bow and crossbow shots deal another 3% damage.", "ArrowObsidian", Bonus.Damage, 0.03f),
            new Node("h_hound_wind", "Steady Lungs", "Stamina regenerates 3% faster while it can normally regenerate.", "MeadStaminaMinor", Bonus.Regen, 0.03f),
            new Node("h_hound_loose", "Loose the Hound", "Your bow or crossbow hit sends your wolf onto that enemy with no command given, on Set Upon's own cooldown.", "BowHuntsman")),
        new Lane("h_harry", "Runner",
            new Node("h_run_force", "Full Weight", "Harrier's knockback is half again as strong.", "WolfPelt"),
            new Node("h_run_quick", "Quick Harry", "Harrier's cooldown falls from 8 to 6 seconds.", "LeatherScraps"),
            new Node("h_run_paws", "Iron Paws", "Your wolf's bites cause another 5% more stagger.", "WolfFang", Bonus.PetStagger, 5f),
            new Node("h_run_ham", "Hamstring", "The bite that carries Harrier's knockback also slows its enemy for 3 seconds.", "FreezeGland")),
        new Lane("h_harry", "Chase",
            new Node("h_chase_run", "Tireless Legs", "Running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
            new Node("h_chase_jump", "Sure Leap", "Jumping costs 10% less stamina.", "Feathers", Bonus.Jump, 0.10f),
            new Node("h_chase_swim", "River Legs", "Swimming costs 10% less stamina.", "DeerHide", Bonus.Swim, 0.10f),
            new Node("h_chase_give", "Give Chase", "Set Upon carries you after the wolf: for 5 seconds your running and dodging cost no stamina.", "CapeWolf")),
        new Lane("h_vigor", "Shared Breath",
            new Node("h_share_deep", "Deep Draught", "Shared Vigor restores 8 stamina instead of 4.", "MeadStaminaMedium"),
            new Node("h_share_quick", "Quick Breath", "Shared Vigor's cooldown falls from 10 to 7 seconds.", "MeadStaminaMinor"),
            new Node("h_share_far", "Far Bond", "Every bite-triggered benefit reaches 60 metres instead of 30.", "TrophyWolf"),
            new Node("h_share_wind", "Second Wind", "For 6 seconds after your wolf damages an enemy, your stamina regenerates 25% faster.", "MeadStaminaMedium")),
        new Lane("h_vigor", "Endurance",
            new Node("h_end_stam", "Second Lungs", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new Node("h_end_regen", "Woodsman's Breath", "Stamina regenerates another 2% faster while it can normally regenerate.", "MeadStaminaMedium", Bonus.Regen, 0.02f),
            new Node("h_end_poise", "Steady Footing", "Take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new Node("h_end_pack", "Run With the Pack", "While your wolf is alive within 15 metres, running and sneaking cost 25% less stamina.", "CapeWolf")),
        new Lane("h_mend", "Mending",
            new Node("h_mend_full", "Full Mending", "Field Mending restores all of the wolf's health instead of 75%.", "MeadHealthMedium"),
            new Node("h_mend_quick", "Quick Hands", "Field Mending's cooldown falls from 30 to 20 seconds.", "MeadHealthMinor"),
            new Node("h_mend_far", "Long Reach", "Field Mending reaches 20 metres instead of 10.", "RawMeat"),
            new Node("h_mend_ward", "Warding Touch", "A wolf you have just mended takes 50% less damage for 8 seconds.", "WolfPelt")),
        new Lane("h_mend", "Kennel",
            new Node("h_ken_hide", "Winter Coat", "Your wolf's maximum health is another 10% higher.", "WolfPelt", Bonus.PetHealth, 10f),
            new Node("h_ken_heart", "Strong Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new Node("h_ken_calm", "Steady Hound", "Your wolf takes 10% less damage.", "ArmorWolfChest"),
            new Node("h_ken_rest", "Restful Sleep", "Your wolf regenerates its health in 10 minutes instead of 20, while native regeneration is allowed.", "RawMeat"),
            new Node("h_ken_again", "Back on Its Feet", "A blow that would kill your wolf leaves it at half health instead. Once every 5 minutes.", "TrophyWolf")),
        new Lane("h_kindred", "Kinship",
            new Node("h_kin_deep", "Deep Bond", "Kindred Spirit heals you for 5 health instead of 2.", "MeadHealthMedium"),
            new Node("h_kin_quick", "Quick Bond", "Kindred Spirit's cooldown falls from 15 to 10 seconds.", "MeadHealthMinor"),
            new Node("h_kin_heart", "Wild Heart", "Normal health regeneration is 5% faster.", "TrophyDeer", Bonus.Health, 0.05f),
            new Node("h_kin_fury", "Blood Bond", "The bite that ends a Set Upon leap heals you for a tenth of the damage it deals.", "SpearWolfFang")),
        new Lane("h_kindred", "Wild Bond",
            new Node("h_wild_fang", "Wolf's Teeth", "Your wolf deals another 10% more bite damage.", "WolfFang", Bonus.PetDamage, 10f),
            new Node("h_wild_jaw", "Crushing Jaws", "Your wolf deals another 10% more bite damage.", "TrophyWolf", Bonus.PetDamage, 10f),
            new Node("h_wild_hide", "Shaggy Hide", "Your wolf's maximum health is another 10% higher.", "WolfPelt", Bonus.PetHealth, 10f),
            new Node("h_wild_howl", "Howl", "The wolf's arrival howl frightens everything within 8 metres of a Set Upon target: they lose track of you for 3 seconds.", "TrophyGreydwarf")),
    };

    /// <summary>
    /// Static initializers run in text order, so Trunk and Lanes must be declared above this line.
    /// All must also stay above the Max fields, because Total reads it while those fields are
    /// initialized.
    /// </summary>
    public static IReadOnlyList<Talent> Talents { get; } = TreeWeb.Build(Trunk, Lanes);
    static readonly Node[] All = TreeWeb.Flatten(Trunk, Lanes);

    /// <summary>
    /// Any other ClassId yields 0 for every bonus, so switching class drops all hunter bonuses
    /// without unlearning anything.
    /// </summary>
    public static float Value(Progression state, Bonus bonus)
        => state.ClassId == "hunter" ? TreeWeb.Value(All, state, bonus) : 0f;

    // The sum over every node of the tree, independent of what any hunter has learned.
    static float Total(Bonus bonus) => All.Where(n => n.Kind == bonus).Sum(n => n.Amount);

    /// <summary>
    /// Level scaling comes first, then the summed PetHealth percentage. Example: at level 5 with
    /// Value 20, (80 + 4 × 4) × 120 / 100 = 96 × 1.2 = 115.2.
    /// </summary>
    public static float Health(Progression s)
        => (BaseHealth + HealthPerLevel * (s.Level - 1)) * (100f + Value(s, Bonus.PetHealth)) / 100f;

    /// <summary>
    /// Same shape as Health. Example: at level 1 with Value 40, 10 × 140 / 100 = 14.
    /// </summary>
    public static float Damage(Progression s)
        => (BaseDamage + DamagePerLevel * (s.Level - 1)) * (100f + Value(s, Bonus.PetDamage)) / 100f;

    /// <summary>
    /// A multiplier, not a percentage: Value 10 gives 1.1, and nothing learned gives exactly 1.
    /// </summary>
    public static float Stagger(Progression s)
        => 1f + Value(s, Bonus.PetStagger) / 100f;

    /// <summary>
    /// Upper bound with every PetHealth node counted, whether or not one hunter can hold them all.
    /// Five nodes give 10 each, so the level-capped base is multiplied by 1.5. These three values
    /// are fixed once, at type initialization.
    /// </summary>
    public static readonly float MaxHealth = (BaseHealth + HealthPerLevel * (Progression.MaxLevel - 1)) * (100f + Total(Bonus.PetHealth)) / 100f;
    /// <summary>
    /// The PetDamage nodes sum to 60 (10 + 10 + 20 + 10 + 10), so the level-capped base damage is
    /// multiplied by 1.6.
    /// </summary>
    public static readonly float MaxDamage = (BaseDamage + DamagePerLevel * (Progression.MaxLevel - 1)) * (100f + Total(Bonus.PetDamage)) / 100f;
    /// <summary>
    /// Three PetStagger nodes of 5 each give 1.15.
    /// </summary>
    public static readonly float MaxStagger = 1f + Total(Bonus.PetStagger) / 100f;
}

/// <summary>
/// Every number a Hunter node changes, in one place. The constructor reads the
/// learned nodes once.
/// </summary>
public readonly struct HunterTuning
{
    /// <summary>
    /// Most limits below are in seconds, following the node texts; RendTicks is a count of bleed
    /// ticks.
    /// </summary>
    public readonly float RendCap;
    public readonly float RendCooldown;
    public readonly int RendTicks;
    public readonly bool RendHunts;

    public readonly float MarkWindow;
    /// <summary>
    /// Stored as a damage multiplier (1.15 or 1.2), not as the percentage the node text shows.
    /// </summary>
    public readonly float MarkBonus;
    public readonly bool MarkStaggers;

    /// <summary>
    /// The base impulse is 15; Full Weight multiplies it by 1.5 to give 22.5.
    /// </summary>
    public readonly float HarryPush;
    public readonly float HarryCooldown;
    public readonly bool HarrySlows;

    public readonly float VigorStamina;
    public readonly float VigorCooldown;
    /// <summary>
    /// Distance in metres within which bite-triggered benefits reach the hunter, shared by Shared
    /// Vigor and Kindred Spirit.
    /// </summary>
    public readonly float BiteRange;

    public readonly bool SecondWind;

    public readonly float MendFraction;
    public readonly float MendCooldown;
    public readonly float MendRange;
    public readonly bool MendWards;

    public readonly float KindredHeal;
    public readonly float KindredCooldown;

    public readonly float CommandCooldown;
    public readonly float CommandRange;
    public readonly float CommandBite;
    /// <summary>
    /// Multiplier on damage the wolf takes: 0.9 with Steady Hound, otherwise 1.
    /// </summary>
    public readonly float PetDamageTaken;
    public readonly bool CommandWounds;
    public readonly bool CommandChases;
    public readonly bool CommandHeals;
    public readonly bool CommandHowls;
    public readonly bool LooseOnShot;
    public readonly bool Rallies;

    /// <summary>
    /// Every field gets its base value here unless the matching id is learned.
    /// default(HunterTuning) skips this constructor and leaves every number at 0 and every flag
    /// false, so a snapshot must be built through it. The snapshot does not follow later learning;
    /// build a new one after the learned set changes.
    /// </summary>
    public HunterTuning(Progression s)
    {
        RendCap = s.Has("h_blood_deep") ? 12 : 6;
        RendCooldown = s.Has("h_blood_quick") ? 6 : 8;
        RendTicks = s.Has("h_blood_long") ? 5 : 3;
        RendHunts = s.Has("h_blood_taste");

        MarkWindow = s.Has("h_coord_hold") ? 10 : 6;
        MarkBonus = s.Has("h_coord_deep") ? 1.2f : 1.15f;
        MarkStaggers = s.Has("h_coord_two");

        HarryPush = s.Has("h_run_force") ? 22.5f : 15f;
        HarryCooldown = s.Has("h_run_quick") ? 6 : 8;
        HarrySlows = s.Has("h_run_ham");

        VigorStamina = s.Has("h_share_deep") ? 8 : 4;
        VigorCooldown = s.Has("h_share_quick") ? 7 : 10;
        BiteRange = s.Has("h_share_far") ? 60 : 30;
        SecondWind = s.Has("h_share_wind");

        // The qualified name is needed because this struct's own MendFraction field would
        // otherwise shadow the tree's constant.
        MendFraction = s.Has("h_mend_full") ? 1f : Core.HunterTree.MendFraction;
        MendCooldown = s.Has("h_mend_quick") ? 20 : 30;
        MendRange = s.Has("h_mend_far") ? 20 : 10;
        MendWards = s.Has("h_mend_ward");

        KindredHeal = s.Has("h_kin_deep") ? 5 : 2;
        KindredCooldown = s.Has("h_kin_quick") ? 10 : 15;

        // The chain checks Eager Hound first, so it gives 12 whether or not Short Leash is
        // learned. Short Leash alone gives 16, and neither gives 20.
        CommandCooldown = s.Has("h_leash_eager") ? 12 : s.Has("h_leash_short") ? 16 : 20;
        CommandRange = s.Has("h_leash_long") ? 30 : 20;
        CommandBite = s.Has("h_leash_bite") ? 1.5f : 1f;
        PetDamageTaken = s.Has("h_ken_calm") ? 0.9f : 1f;
        CommandWounds = s.Has("h_leash_throat");
        CommandChases = s.Has("h_chase_give");
        CommandHeals = s.Has("h_kin_fury");
        CommandHowls = s.Has("h_wild_howl");
        LooseOnShot = s.Has("h_hound_loose");
        Rallies = s.Has("h_ken_again");
    }
}

/// <summary>
/// What a hunter's wolf carries between sessions: its health, whether it is
/// down (and when it may return) and each effect's cooldown.
/// </summary>
public sealed class HunterBond
{
    /// <summary>
    /// Maps an effect key to the absolute time its cooldown ends, in the same units as the now
    /// values passed in. Entries stay after they expire, and Encode writes them out.
    /// </summary>
    readonly Dictionary<string, long> _cooldowns = new();

    /// <summary>The wolf's health, as a fraction of its own maximum.</summary>
    public float HealthFraction { get; set; } = 1f;

    /// <summary>
    /// Changed only by Die, Revive and Decode.
    /// </summary>
    public bool Fallen { get; private set; }

    /// <summary>
    /// The time the wolf may return after falling. Revive leaves it unchanged, which does no harm
    /// because Remaining is already 0 by then.
    /// </summary>
    public long ReadyAt { get; private set; }

    /// <summary>
    /// Clamped so a past ReadyAt reads as 0 rather than a negative wait.
    /// </summary>
    public long Remaining(long now) => Math.Max(0L, ReadyAt - now);

    /// <summary>
    /// A repeated call while fallen returns early, so a second death cannot push the return time
    /// later. Example: dying at now 1000 sets ReadyAt to 1120.
    /// </summary>
    public void Die(long now)
    {
        if (Fallen) return;
        Fallen = true;
        HealthFraction = 0f;
        ReadyAt = now + HunterBond.DeathCooldown;
    }

    /// <summary>
    /// Returns false while the wolf is standing or still waiting, leaving the state unchanged; on
    /// success the wolf returns at full health.
    /// </summary>
    public bool Revive(long now)
    {
        if (!Fallen || Remaining(now) > 0L) return false;
        Fallen = false;
        HealthFraction = 1f;
        return true;
    }

    /// <summary>
    /// Wait after a death before Revive succeeds, in the same units as now.
    /// </summary>
    public const int DeathCooldown = 120;
    public const int RallyCooldown = 300;

    // One timer per effect key.
    public bool Trigger(string key, long now, int cooldown)
    {
        // now equal to the stored end already counts as ready. A refused call does not extend the
        // timer. Example: Trigger("rend", 100, 8) stores 108; a call at 107 returns false, and one
        // at 108 returns true and stores 116.
        if (_cooldowns.TryGetValue(key, out var end) && now < end) return false;
        _cooldowns[key] = now + cooldown;
        return true;
    }

    /// <summary>
    /// Time left on a key, 0 when it has expired or has never been triggered.
    /// </summary>
    public long Cooldown(string key, long now)
        => _cooldowns.TryGetValue(key, out var end) ? Math.Max(0L, end - now) : 0L;

    /// <summary>
    /// Fields are version "1", health, fallen flag, ReadyAt and sorted cooldowns, for example
    /// "1|0.5|0|0|harry:108,rend:116". "R" with the invariant culture lets the float read back
    /// exactly. Sorting by key makes equal states encode to the same text. Decode splits on '|',
    /// ',' and ':', so effect keys must not contain them.
    /// </summary>
    public string Encode()
        => string.Join("|", new[]
        {
            "1",
            HealthFraction.ToString("R", CultureInfo.InvariantCulture),
            Fallen ? "1" : "0",
            ReadyAt.ToString(),
            string.Join(",", _cooldowns.OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value)),
        });

    /// <summary>
    /// The whole string is rejected with FormatException, never partly loaded. A wrong field count
    /// or version, a health fraction that is not finite or lies outside 0 to 1, a flag other than
    /// "0" or "1", or a negative or unparsable ReadyAt all fail.
    /// </summary>
    public static HunterBond Decode(string text)
    {
        var p = text.Split('|');
        if (p.Length != 5 || p[0] != "1"
            || !float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var fraction)
            || float.IsNaN(fraction) || float.IsInfinity(fraction) || fraction < 0f || fraction > 1f
            || (p[2] != "0" && p[2] != "1")
            || !long.TryParse(p[3], out var readyAt) || readyAt < 0L)
            throw new FormatException("Invalid Hunter companion data.");
        // The object initializer can set the private Fallen and ReadyAt setters because it runs
        // inside the class.
        var bond = new HunterBond { HealthFraction = fraction, Fallen = p[2] == "1", ReadyAt = readyAt };
        // RemoveEmptyEntries lets an empty cooldown field, which a bond that has never triggered
        // anything encodes, decode to no timers.
        foreach (var entry in p[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = entry.Split(':');
            // An empty key, a negative or unparsable end, or a key repeated within the same string
            // fails the whole decode instead of letting one entry overwrite another.
            if (kv.Length != 2 || kv[0].Length == 0 || !long.TryParse(kv[1], out var end)
                || end < 0L || bond._cooldowns.ContainsKey(kv[0]))
                throw new FormatException("Invalid companion cooldown.");
            bond._cooldowns.Add(kv[0], end);
        }
        return bond;
    }
}
