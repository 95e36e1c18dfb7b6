/*
 * Declares the Dragonsworn talent tree as a trunk of nodes plus lanes that branch from trunk
 * nodes, and derives the whelp's health, damage and stagger from the bonuses a character has
 * taken. TreeWeb builds both the public Talents list and the flat All array from the same Trunk
 * and Lanes. Value sums bonuses over All only when the character's class is dragonsworn. Pet
 * bonuses are whole percentages applied over a base of 100 on top of a level-scaled base. Many
 * nodes carry Bonus.None with an amount of 0, and their effects are looked up by id in
 * DragonTuning.
 */
using System.Linq;

namespace Warrior.Core;

/// <summary>
/// The Dragonsworn talent tree. The whelp has its own health, damage and stagger, scaled by level and by the talents
/// below. It climbs while airborne and spends that height on a stoop.
/// </summary>
public static class DragonTree
{
    /// <summary>
    /// The whelp's base health at level 1. Pet percentages use a plain base of 100: (100 + 10) / 100
    /// is a 10% increase.
    /// </summary>
    public const float BaseHealth = 100f;
    /// <summary>
    /// Added once per level above 1: level 10 gives 100 + 3 × 9 = 127 before talents.
    /// </summary>
    public const float HealthPerLevel = 3f;
    /// <summary>
    /// Damage base at level 1; DamagePerLevel adds 1 per level above that, so level 10 starts at
    /// 21.
    /// </summary>
    public const float BaseDamage = 12f;
    public const float DamagePerLevel = 1f;

    /// <summary>
    /// These equal the Amount of the health nodes dg_bond, dg_scale, dg_gorge, dg_hide and dg_feed
    /// below. Health reads the nodes through Value, not these constants, so changing one here alone
    /// changes no result in this file.
    /// </summary>
    public const int BondHealth = 10;
    public const int ScaleHealth = 10;
    public const int GorgeHealth = 10;
    public const int HideHealth = 15;
    public const int FeedHealth = 10;

    /// <summary>
    /// These mirror dg_frost, dg_bite and dg_dive, each worth 10 PetDamage. As with the health
    /// constants, Damage reads the nodes rather than these values.
    /// </summary>
    public const int FrostDamage = 10;
    public const int BiteDamage = 10;
    public const int DiveDamage = 10;

    /// <summary>
    /// Equals the largest DragonTuning.DiveMultiplier: height 1 with Terminal Velocity's DiveScale
    /// of 1 gives 1 + 1 × 1 = 2.
    /// </summary>
    public const float MaxDive = 2f;
    /// <summary>
    /// The same 0.6 that DragonTuning.WarmFraction uses without Full Warmth, and the 60% that Warm
    /// the Scales describes.
    /// </summary>
    public const float WarmFraction = 0.6f;
    public const float Scale = 0.25f;

    /// <summary>
    /// Returns 0 for any other class, so such a character gets the plain level base from Health and
    /// Damage and a Stagger of exactly 1.
    /// </summary>
    public static float Value(Progression state, Bonus bonus)
    {
        // The class id comparison is exact and case-sensitive.
        return state.ClassId == "dragonsworn" ? TreeWeb.Value(All, state, bonus) : 0f;
    }

    private static float Total(Bonus bonus)
    {
        // Sums Amount over every node of the kind, whether or not it has been taken. Only the Max
        // fields use it.
        return All.Where(n => n.Kind == bonus).Sum(n => n.Amount);
    }

    /// <summary>
    /// Computes the level base times (100 + PetHealth percent) / 100. At level 10 with a PetHealth
    /// value of 20: 127 × 120 / 100 = 152.4.
    /// </summary>
    public static float Health(Progression s) => (BaseHealth + HealthPerLevel * (s.Level - 1)) * (100f + Value(s, Bonus.PetHealth)) / 100f;
    /// <summary>
    /// The talent percentage is taken over a plain base of 100. At level 1 with Frostbite and
    /// Rime-Edged Teeth: 12 * 120 / 100 = 14.4.
    /// </summary>
    public static float Damage(Progression s) => (BaseDamage + DamagePerLevel * (s.Level - 1)) * (100f + Value(s, Bonus.PetDamage)) / 100f;
    /// <summary>
    /// PetStagger is a percent added to 1: Talons and Unshaken at 5 each make a value of 10 and a
    /// multiplier of 1.1.
    /// </summary>
    public static float Stagger(Progression s) => 1f + Value(s, Bonus.PetStagger) / 100f;

    /// <summary>
    /// Each amount uses the unit its bonus expects. Pet bonuses are whole percentages (10f), player
    /// resistances, regeneration and costs are fractions (0.10f), and maximum health and stamina
    /// are flat points (5f). Description text is not derived from DragonTuning, so a number in a
    /// description must change together with the value DragonTuning picks for that id.
    /// </summary>
    private static readonly TreeWeb.Node[] Trunk =
    {
        new("dg_bond", "Sworn to the Brood", "Your whelp's maximum health is 10% higher. Use the companion key to call it, or to send it into a stoop at the enemy you are looking at.", "TrophyDragonQueen", Bonus.PetHealth, 10f),
        new("dg_scale", "Rimed Scales", "Your whelp's maximum health is another 10% higher.", "ScaleHide", Bonus.PetHealth, 10f),
        new("dg_plate", "Plated Hide", "Your whelp takes 10% less damage.", "ArmorCarapaceChest", Bonus.None, 0f),
        new("dg_gorge", "Gorged", "Your whelp's maximum health is another 10% higher.", "RawMeat", Bonus.PetHealth, 10f),
        new("dg_hide", "Dragonhide", "Your whelp's maximum health is another 15% higher.", "ScaleHide", Bonus.PetHealth, 15f),
        new("dg_frost", "Frostbite", "Your whelp deals 10% more damage.", "FreezeGland", Bonus.PetDamage, 10f),
        new("dg_bite", "Rime-Edged Teeth", "Your whelp deals another 10% more damage.", "TrophyHatchling", Bonus.PetDamage, 10f),
        new("dg_creep", "Creeping Cold", "You take 10% less frost damage.", "HelmetDrake", Bonus.Frost, 0.10f),
        new("dg_hoar", "Hoarfrost", "A damaging strike from your whelp rimes its target for 8 seconds: it moves 20% slower and your own hits on it deal 10% more damage. Once every 8 seconds.", "FreezeGland", Bonus.None, 0f),
        new("dg_thermal", "Thermals", "Your whelp reaches its ceiling in 22 seconds instead of 26.", "Feathers", Bonus.None, 0f),
        new("dg_ceiling", "High Ceiling", "A stoop from the full ceiling is worth 60% more damage instead of 50%.", "DragonTear", Bonus.None, 0f),
        new("dg_glide", "Long Glide", "A stoop reaches 26 metres instead of 20.", "CapeFeather", Bonus.None, 0f),
        new("dg_shadow", "Shadow of the Wing", "While your whelp is holding its ceiling, your bow and crossbow hits deal 8% more damage.", "BowDraugrFang", Bonus.None, 0f),
        new("dg_dive", "Sure Dive", "Your whelp deals another 10% more damage.", "TrophyHatchling", Bonus.PetDamage, 10f),
        new("dg_talon", "Talons", "Your whelp's strikes cause 5% more stagger.", "TrophyDragonQueen", Bonus.PetStagger, 5f),
        new("dg_mark", "Spotted", "After your whelp damages an enemy, your weapon hits against that enemy deal 12% more damage for 6 seconds. Only its most recent target is marked.", "ArrowObsidian", Bonus.None, 0f),
        new("dg_down", "Downdraft", "A stoop's arrival shoves every enemy within 5 metres of your whelp away from it. Large enemies resist through their normal mass.", "Feathers", Bonus.None, 0f),
        new("dg_rest", "Restful Wing", "Your whelp regenerates its health in 20 minutes instead of 60, while native regeneration is allowed.", "RawMeat", Bonus.None, 0f),
        new("dg_feed", "Fed on Tears", "Your whelp's maximum health is another 10% higher.", "DragonTear", Bonus.PetHealth, 10f),
        new("dg_breathe", "Warm Breath", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
        new("dg_warm", "Warm the Scales", "Crouch and press the companion key to heal your nearby whelp for 60% of its maximum health. Once every 35 seconds; requires clear sight within 10 metres.", "MeadHealthMedium", Bonus.None, 0f),
        new("dg_kin_warm", "Shared Warmth", "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
        new("dg_kin_heart", "Wyrm's Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
        new("dg_kin_wind", "Cold Lungs", "Stamina regenerates 4% faster while it can normally regenerate.", "MeadStaminaMedium", Bonus.Regen, 0.04f),
        new("dg_kin_bond", "Bound Blood", "When your whelp's strike damages an enemy you recover 3 health and 5 stamina. Once every 12 seconds; requires you within 40 metres.", "MeadHealthMedium", Bonus.None, 0f),
    };

    /// <summary>
    /// Each lane names the trunk node it hangs from, then a title and its nodes. Each of six
    /// parents carries two lanes: dg_hide, dg_hoar, dg_shadow, dg_down, dg_warm and dg_kin_bond.
    /// DragonTuning checks many of these lane ids with Has, so renaming one here must be matched
    /// there.
    /// </summary>
    private static readonly TreeWeb.Lane[] Lanes =
    {
        // Ironscale - 4.
        new("dg_hide", "Ironscale", new[]
        {
            new TreeWeb.Node("dg_iron_bulk", "Bulk", "Your whelp's maximum health is another 10% higher.", "ScaleHide", Bonus.PetHealth, 10f),
            new("dg_iron_cold", "Coldproof", "Plated Hide is worth 20% instead of 10%.", "ArmorCarapaceChest", Bonus.None, 0f),
            new("dg_iron_poise", "Unshaken", "Your whelp's strikes cause another 5% more stagger.", "TrophyDragonQueen", Bonus.PetStagger, 5f),
            new("dg_iron_last", "Broodmother's Refusal", "A blow that would kill your whelp leaves it at half health instead. Once every 5 minutes.", "TrophyDragonQueen", Bonus.None, 0f),
        }),
        // Warden - 4.
        new("dg_hide", "Warden", new[]
        {
            new TreeWeb.Node("dg_ward_heart", "Warden's Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("dg_ward_poise", "Braced", "Take 5% less stagger buildup.", "HelmetDrake", Bonus.Stagger, 0.05f),
            new("dg_ward_frost", "Cold Blood", "You take another 15% less frost damage.", "ArmorWolfChest", Bonus.Frost, 0.15f),
            new("dg_ward_warm", "Warm Blood", "While your whelp is alive within 40 metres you cannot freeze: the freezing the mountains and the deep north apply is lifted as it lands.", "MeadFrostResist", Bonus.None, 0f),
        }),
        // Deepfreeze - 5.
        new("dg_hoar", "Deepfreeze", new[]
        {
            new TreeWeb.Node("dg_rime_deep", "Deep Rime", "A rimed enemy takes 18% more damage from your hits instead of 10%.", "FreezeGland", Bonus.None, 0f),
            new TreeWeb.Node("dg_rime_long", "Long Rime", "The rime holds 12 seconds instead of 8.", "Crystal", Bonus.None, 0f),
            new TreeWeb.Node("dg_rime_quick", "Quick Rime", "Hoarfrost's cooldown falls from 8 to 5 seconds.", "FreezeGland", Bonus.None, 0f),
            new TreeWeb.Node("dg_rime_slow", "Leaden Cold", "A rimed enemy moves 35% slower instead of 20%.", "Crystal", Bonus.None, 0f),
            new TreeWeb.Node("dg_rime_shatter", "Shatter", "Your hit on a rimed enemy at or below a third of its health deals 40% more damage and ends the rime.", "MaceSilver", Bonus.None, 0f),
        }),
        // Spread - 5.
        new("dg_hoar", "Spread", new[]
        {
            new TreeWeb.Node("dg_spread_cone", "Frost Breath", "The breath that ends a stoop catches every other enemy in a 45-degree cone 6 metres from your whelp, for 35% of its damage.", "StaffIceShards", Bonus.None, 0f),
            new TreeWeb.Node("dg_spread_reach", "Deep Lungs", "The breath reaches 9 metres instead of 6.", "StaffIceShards", Bonus.None, 0f),
            new TreeWeb.Node("dg_spread_wide", "Wide Maw", "The breath opens to 70 degrees instead of 45.", "TrophyDragonQueen", Bonus.None, 0f),
            new TreeWeb.Node("dg_spread_share", "Full Throat", "The breath is worth 55% of the strike instead of 35%.", "FreezeGland", Bonus.None, 0f),
            new TreeWeb.Node("dg_spread_rime", "Whiteout", "Everything the breath catches is rimed, ignoring Hoarfrost's own cooldown.", "Crystal", Bonus.None, 0f),
        }),
        // Updraft - 4.
        new("dg_shadow", "Updraft", new[]
        {
            new TreeWeb.Node("dg_up_fast", "Rising Air", "Your whelp reaches its ceiling in 18 seconds instead of 22.", "Feathers", Bonus.None, 0f),
            new TreeWeb.Node("dg_up_half", "Half Measure", "A stoop may be spent from half the ceiling, and is worth the height it actually spends.", "CapeFeather", Bonus.None, 0f),
            new TreeWeb.Node("dg_up_keep", "Kept Wing", "A stoop spends three quarters of the height it had rather than all of it.", "Feathers", Bonus.None, 0f),
            new TreeWeb.Node("dg_up_dive", "Terminal Velocity", "A stoop from the full ceiling is worth 100% more damage instead of 60%.", "DragonTear", Bonus.None, 0f),
        }),
        // Overwatch - 4.
        new("dg_shadow", "Overwatch", new[]
        {
            new TreeWeb.Node("dg_over_eye", "Spotter", "Bow and crossbow attacks cost 5% less stamina.", "BowHuntsman", Bonus.AttackCost, 0.05f),
            new TreeWeb.Node("dg_over_mark", "Higher Still", "Shadow of the Wing is worth 15% instead of 8%.", "BowDraugrFang", Bonus.None, 0f),
            new TreeWeb.Node("dg_over_fall", "Lightfall", "While your whelp is holding its ceiling you take no fall damage.", "CapeFeather", Bonus.None, 0f),
            new TreeWeb.Node("dg_over_calm", "Eye of the Storm", "While your whelp is holding its ceiling your stamina regenerates 25% faster.", "MeadStaminaMedium", Bonus.None, 0f),
        }),
        // Gale - 4.
        new("dg_down", "Gale", new[]
        {
            new TreeWeb.Node("dg_gale_force", "Full Gale", "The downdraft is half again as strong.", "Feathers", Bonus.None, 0f),
            new TreeWeb.Node("dg_gale_wide", "Broad Gale", "The downdraft reaches 8 metres instead of 5.", "TrophyDragonQueen", Bonus.None, 0f),
            new TreeWeb.Node("dg_gale_rime", "Bitter Wind", "Everything the downdraft shoves is rimed.", "FreezeGland", Bonus.None, 0f),
            new TreeWeb.Node("dg_gale_stagger", "Grounded", "The downdraft staggers everything it shoves outright.", "MaceSilver", Bonus.None, 0f),
        }),
        // Wake - 4.
        new("dg_down", "Wake", new[]
        {
            new TreeWeb.Node("dg_chase_run", "Long Stride", "Running costs 8% less stamina.", "CapeDeerHide", Bonus.Run, 0.08f),
            new TreeWeb.Node("dg_chase_dodge", "Duck Aside", "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("dg_chase_jump", "Kick Off", "Jumping costs 10% less stamina.", "Feathers", Bonus.Jump, 0.10f),
            new TreeWeb.Node("dg_chase_free", "Follow It Down", "For 6 seconds after a stoop your running and dodging cost no stamina.", "CapeFeather", Bonus.None, 0f),
        }),
        // Hearth - 4.
        new("dg_warm", "Hearth", new[]
        {
            new TreeWeb.Node("dg_hearth_full", "Full Warmth", "Warm the Scales restores all of the whelp's health instead of 60%.", "MeadHealthMedium", Bonus.None, 0f),
            new TreeWeb.Node("dg_hearth_quick", "Quick Warmth", "Warm the Scales' cooldown falls from 35 to 22 seconds.", "MeadHealthMinor", Bonus.None, 0f),
            new TreeWeb.Node("dg_hearth_far", "Long Arm", "Warm the Scales reaches 20 metres instead of 10.", "RawMeat", Bonus.None, 0f),
            new TreeWeb.Node("dg_hearth_ward", "Tempered Scales", "A whelp you have just warmed takes 50% less damage for 8 seconds.", "ArmorCarapaceChest", Bonus.None, 0f),
        }),
        // Nest - 4.
        new("dg_warm", "Nest", new[]
        {
            new TreeWeb.Node("dg_nest_rest", "Deep Sleep", "Your whelp regenerates its health in 8 minutes instead of 20, while native regeneration is allowed.", "RawMeat", Bonus.None, 0f),
            new TreeWeb.Node("dg_nest_hide", "Thick Scale", "Your whelp's maximum health is another 10% higher.", "ScaleHide", Bonus.PetHealth, 10f),
            new TreeWeb.Node("dg_nest_climb", "Nested Wing", "A whelp you have just warmed is at its ceiling at once.", "Feathers", Bonus.None, 0f),
            new TreeWeb.Node("dg_nest_call", "Second Clutch", "A fallen whelp can be called back after 90 seconds instead of three minutes.", "TrophyDragonQueen", Bonus.None, 0f),
        }),
        // Tithe - 4.
        new("dg_kin_bond", "Tithe", new[]
        {
            new TreeWeb.Node("dg_tithe_deep", "Deep Tithe", "Bound Blood pays 6 health and 10 stamina instead of 3 and 5.", "MeadHealthMedium", Bonus.None, 0f),
            new TreeWeb.Node("dg_tithe_quick", "Quick Tithe", "Bound Blood's cooldown falls from 12 to 8 seconds.", "MeadStaminaMinor", Bonus.None, 0f),
            new TreeWeb.Node("dg_tithe_far", "Distant Bond", "Every strike-triggered benefit reaches 70 metres instead of 40.", "TrophyDragonQueen", Bonus.None, 0f),
            new TreeWeb.Node("dg_tithe_dive", "Blood of the Brood", "The breath that ends a stoop heals you for a tenth of the damage it deals.", "MeadHealthMedium", Bonus.None, 0f),
        }),
        // Dread - 4.
        new("dg_kin_bond", "Dread", new[]
        {
            new TreeWeb.Node("dg_dread_stam", "Long Wind", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("dg_dread_sneak", "Quiet Step", "Sneaking costs 8% less stamina.", "CapeTrollHide", Bonus.Sneak, 0.08f),
            new TreeWeb.Node("dg_dread_stag", "Steady", "Take another 5% less stagger buildup.", "HelmetDrake", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("dg_dread_roar", "Dragonfear", "The roar that ends a stoop frightens everything within 10 metres of its target: they lose track of you for 4 seconds.", "TrophyDragonQueen", Bonus.None, 0f),
        }),
    };

    /// <summary>
    /// Built from Trunk and Lanes, which are declared above it. Static field initializers run in
    /// source order, so both arrays already exist at this point.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<Talent> Talents { get; } = TreeWeb.Build(Trunk, Lanes);

    /// <summary>
    /// This must stay above MaxHealth, MaxDamage and MaxStagger. Their initializers call Total,
    /// which reads All, and a field declared after them would still be null when they run.
    /// </summary>
    private static readonly TreeWeb.Node[] All = TreeWeb.Flatten(Trunk, Lanes);

    /// <summary>
    /// 337 equals the level base at level 80 (100 + 3 × 79). PetHealth totals 75 across the trunk
    /// plus the Bulk and Thick Scale lane nodes, so the result is 337 × 175 / 100 = 589.75.
    /// </summary>
    public static readonly float MaxHealth = 337f * (100f + Total(Bonus.PetHealth)) / 100f;
    /// <summary>
    /// 91 equals the damage base at level 80 (12 + 79). The three 10% damage nodes total 30, giving
    /// 91 × 130 / 100 = 118.3.
    /// </summary>
    public static readonly float MaxDamage = 91f * (100f + Total(Bonus.PetDamage)) / 100f;
    /// <summary>
    /// Talons and Unshaken total 10, giving 1.1.
    /// </summary>
    public static readonly float MaxStagger = 1f + Total(Bonus.PetStagger) / 100f;
}
