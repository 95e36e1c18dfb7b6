/*
 * Holds the talent data for five weapon-based classes and turns a character's progression into one
 * number for a requested Bonus kind. Each class has a 25-entry core node array and a 12-lane
 * array. These feed two TreeWeb helpers: Build makes the public Talent list for the class, and
 * Flatten makes a private combined array that Value passes to TreeWeb.Value along with the
 * Progression and Bonus. Classes with an active ability also expose a one-entry ClassSpell list
 * whose first argument repeats a core node id. All of it is static and is filled once when the
 * type initializes, with initializers running top to bottom.
 */
using System.Collections.Generic;

namespace Warrior.Core
{
    /// <summary>
    /// Static holder with no instance state. Its data members are static readonly fields or
    /// get-only static properties, filled in a single pass when the type initializes. C# runs those
    /// initializers in textual order. That is why every Flatten and Build line sits below the node
    /// and lane arrays it reads: moved above them, it would be handed arrays that are still null.
    /// Value is a method, and no initializer here calls it. So it only runs after initialization
    /// has finished, and it can name RogueAll and MonkAll even though those are declared last.
    /// </summary>
    public static class MartialTrees
    {
        /// <summary>
        /// Picks the flattened node array for the player's class and lets TreeWeb.Value work out
        /// the figure for the requested Bonus from it. ClassId is compared with the string ==
        /// operator, which is ordinal and case-sensitive, against rogue, monk, berserker,
        /// highlander and breaker. For example, ClassId "breaker" selects BreakerAll, while
        /// "Breaker" or any unknown id falls through to an empty array, so TreeWeb.Value gets no
        /// nodes at all. A null ClassId simply fails every comparison, but a null state throws
        /// before the first branch. A new class needs its own branch here as well as its own All
        /// array.
        /// </summary>
        public static float Value(Progression state, Bonus bonus) =>
            TreeWeb.Value(state.ClassId == "rogue" ? RogueAll : state.ClassId == "monk" ? MonkAll : state.ClassId == "berserker" ? BerserkerAll : state.ClassId == "highlander" ? HighlanderAll : state.ClassId == "breaker" ? BreakerAll : System.Array.Empty<TreeWeb.Node>(), state, bonus);

        // ===== BERSERKER (paired axes) =====
        private static readonly TreeWeb.Node[] BerserkerNodes = new[]
        {
            new TreeWeb.Node("b_grip", "Twin Grip",
                "Paired-axe attacks cost 3% less stamina. Berserker combat talents require paired axes in hand.", "Flint", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("b_edge", "Keen Edges",
                "Paired axes deal 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
            new TreeWeb.Node("b_breath", "Fighting Breath",
                "While wielding paired axes, normal stamina regeneration is 4% faster.", "MeadStaminaMinor", Bonus.Regen, 0.04f),
            new TreeWeb.Node("b_hone", "Honed Edges",
                "Paired axes deal another 4% more damage.", "Iron", Bonus.Damage, 0.04f),
            new TreeWeb.Node("b_frenzy", "Frenzy",
                "Every third paired-axe hit on the same enemy critically hits for 35% extra damage. Land each hit within 8 seconds; changing targets resets the chain.", "TrophyBoar"),
            new TreeWeb.Node("b_control", "Controlled Grip",
                "Paired-axe attacks cost another 3% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.03f),

            new TreeWeb.Node("b_weight", "Weighted Blades",
                "Paired-axe hits cause 6% more stagger.", "Copper", Bonus.FistStagger, 0.06f),

            new TreeWeb.Node("b_pace", "Measured Pace",
                "Paired-axe attacks cost another 4% less stamina.", "Bronze", Bonus.AttackCost, 0.04f),
            new TreeWeb.Node("b_rend", "Rend",
                "A paired-axe hit wounds its enemy for 6 seconds: 20% of the hit, capped at 12 bleed damage. Once every 8 seconds; wounds do not stack.", "Bloodbag"),
            new TreeWeb.Node("b_brace", "Braced Stance",
                "While wielding paired axes, take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),

            new TreeWeb.Node("b_drive", "Driving Blades",
                "Paired-axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("b_rooted", "Rooted Stance",
                "While wielding paired axes, take another 5% less stagger buildup.", "ArmorLeatherLegs", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("b_impact", "Axe Rush",
                "Starting a dodge primes your next paired-axe hit within 5 seconds with strong knockback. Once every 8 seconds; large enemies resist through normal mass.", "HelmetTrollLeather"),
            new TreeWeb.Node("b_step", "Sidestep",
                "While wielding paired axes, dodging costs 5% less stamina.", "DeerHide", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("b_stride", "Long Stride",
                "While wielding paired axes, running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("b_ready", "Ready Footwork",
                "While wielding paired axes, dodging costs another 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("b_counter", "Countercut",
                "A dodge primes your next paired-axe hit within 5 seconds to restore 8 stamina. Once every 10 seconds. Missing does not consume it.", "MeadStaminaMedium"),
            new TreeWeb.Node("b_recover", "Battle Hardened",
                "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("b_lungs", "Deep Breath",
                "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("b_resolve", "Firm Resolve",
                "While wielding paired axes, take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("b_blood", "Bloodsurge",
                "A paired-axe hit while below half health restores 3 health. Once every 12 seconds. Cannot revive you.", "MeadHealthMedium"),
            new TreeWeb.Node("b_roam", "Relentless Stride",
                "While wielding paired axes, running costs another 5% less stamina.", "CapeWolf", Bonus.Run, 0.05f),
            new TreeWeb.Node("b_spring", "Spring Step",
                "While wielding paired axes, jumping costs 10% less stamina.", "CapeFeather", Bonus.Jump, 0.1f),
            new TreeWeb.Node("b_force", "Heavy Hands",
                "Paired-axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("b_whirl", "Whirlwind",
                "Spin with both axes. Up to five enemies within 3.5 metres take 30 slash with heavy stagger and knockback. Requires paired axes. 35 stamina, every 15 seconds.", "TrophySkeleton"),
        };

        /// <summary>
        /// Twelve lanes, two per parent, branching off six core Berserker nodes: b_whirl, b_frenzy,
        /// b_rend, b_impact, b_counter and b_blood. These sit at zero-based positions 24, 4, 8, 12,
        /// 16 and 20 of BerserkerNodes. The first Lane argument is the parent's id and must match a
        /// core id character for character; renaming a core id without changing it here leaves the
        /// string naming no node. Ten lanes have four nodes and two, Butcher and Lifeblood, have
        /// five. Nodes that only retune their parent's numbers (Rend's cap 12 to 18, Whirlwind's
        /// cooldown 15 to 11) carry text and an icon only. Flat stat steps also carry a Bonus and
        /// an amount.
        /// </summary>
        private static readonly TreeWeb.Lane[] BerserkerLanes = new[]
        {
            new TreeWeb.Lane("b_whirl", "Storm of Axes", new[]
                {
                    new TreeWeb.Node("b_whirl_wide", "Wider Arc",
                        "Whirlwind reaches another metre.", "AxeIron"),
                    new TreeWeb.Node("b_whirl_edge", "Storm Edges",
                        "Whirlwind deals 30% more damage.", "Iron"),
                    new TreeWeb.Node("b_whirl_swift", "Quick Recovery",
                        "Whirlwind's cooldown falls from 15 to 11 seconds.", "LeatherScraps"),
                    new TreeWeb.Node("b_whirl_blood", "Red Harvest",
                        "Every enemy Whirlwind strikes is wounded for 6 seconds: 20% of the hit, capped at 12 bleed damage. Wounds refresh instead of stacking.", "Bloodbag"),
                }),

            new TreeWeb.Lane("b_whirl", "Reaver", new[]
                {
                    new TreeWeb.Node("b_reave_grip", "Reaver's Grip",
                        "Paired-axe attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("b_reave_edge", "Reaver's Edge",
                        "Paired axes deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("b_reave_force", "Reaver's Weight",
                        "Paired-axe hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("b_cleave", "Cleave",
                        "Every third same-target paired-axe hit also strikes one visible enemy within 3m for 30% of the hit, capped at 10 damage. Eight-second cooldown; cannot chain.", "TrophySkeleton"),
                }),

            new TreeWeb.Lane("b_frenzy", "Bloodlust", new[]
                {
                    new TreeWeb.Node("b_fren_deep", "Rising Fury",
                        "Frenzy's critical hit deals 55% extra damage instead of 35%.", "Iron"),
                    new TreeWeb.Node("b_fren_hold", "Long Rage",
                        "Frenzy's chain holds for 12 seconds between hits instead of 8.", "TrophyBoar"),
                    new TreeWeb.Node("b_fren_edge", "Bloodied Edges",
                        "Paired axes deal another 2% more damage.", "Bronze", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("b_fren_carry", "Unbroken Frenzy",
                        "Your chain no longer resets when you change enemies. Only the chain window can break it.", "AxeIron"),
                }),

            new TreeWeb.Lane("b_frenzy", "Berserkergang", new[]
                {
                    new TreeWeb.Node("b_gang_grip", "Wrapped Grips",
                        "Paired-axe attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("b_gang_hide", "Scarred Hide",
                        "While wielding paired axes, gain 3 armour.", "ArmorLeatherChest", Bonus.Armour, 3f),
                    new TreeWeb.Node("b_gang_wind", "Wolf's Breath",
                        "While wielding paired axes, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("b_gang_rage", "Berserkergang",
                        "While below half health your paired-axe attacks deal 20% more damage and cause double stagger.", "TrophyWolf"),
                }),

            new TreeWeb.Lane("b_rend", "Butcher", new[]
                {
                    new TreeWeb.Node("b_rend_deep", "Deep Rend",
                        "Rend's wound is capped at 18 instead of 12.", "Bloodbag"),
                    new TreeWeb.Node("b_rend_quick", "Quick Rend",
                        "Rend's cooldown falls from 8 to 6 seconds.", "Flint"),
                    new TreeWeb.Node("b_rend_edge", "Serrated Heads",
                        "Paired axes deal another 2% more damage.", "Iron", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("b_rend_long", "Slow Wound",
                        "Rend's wound runs four seconds longer at the same rate: five ticks instead of three.", "Bloodbag"),
                    new TreeWeb.Node("b_rend_scent", "Blood in the Water",
                        "Your paired-axe hits on an enemy already bleeding from Rend deal 15% more damage.", "WolfFang"),
                }),

            new TreeWeb.Lane("b_rend", "Gore", new[]
                {
                    new TreeWeb.Node("b_gore_edge", "Gutting Edge",
                        "Paired axes deal another 2% more damage.", "Bronze", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("b_gore_weight", "Cleaving Weight",
                        "Paired-axe hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("b_gore_heart", "Hot Blood",
                        "While wielding paired axes, normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("b_gore_feast", "Feast",
                        "Killing an enemy that is bleeding from Rend restores 12 health and readies Rend at once. Once every 15 seconds.", "RawMeat"),
                }),

            new TreeWeb.Lane("b_impact", "Avalanche", new[]
                {
                    new TreeWeb.Node("b_rush_force", "Full Weight",
                        "Axe Rush's knockback is half again as strong.", "Stone"),
                    new TreeWeb.Node("b_rush_quick", "Short Wind-up",
                        "Axe Rush's cooldown falls from 8 to 6 seconds.", "ArmorLeatherLegs"),
                    new TreeWeb.Node("b_rush_drive", "Driving Shoulder",
                        "Paired-axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("b_rush_wave", "Avalanche",
                        "Axe Rush also throws back every other enemy within 3 metres of the one you hit. Large enemies resist through their mass.", "TrophyGreydwarf"),
                }),

            new TreeWeb.Lane("b_impact", "Ironbark", new[]
                {
                    new TreeWeb.Node("b_bark_hide", "Boiled Hide",
                        "While wielding paired axes, gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("b_bark_jaw", "Set Jaw",
                        "While wielding paired axes, take another 3% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("b_bark_lungs", "Deep Lungs",
                        "While wielding paired axes, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("b_bark_scar", "Scar Tissue",
                        "While wielding paired axes, gain 1 armour for every tenth of your maximum health that is missing, up to 6.", "WolfPelt"),
                }),

            new TreeWeb.Lane("b_counter", "Counterblow", new[]
                {
                    new TreeWeb.Node("b_cnt_deep", "Deep Draught",
                        "Countercut restores 16 stamina instead of 8.", "MeadStaminaMedium"),
                    new TreeWeb.Node("b_cnt_quick", "Quick Turn",
                        "Countercut's cooldown falls from 10 to 7 seconds.", "Flint"),
                    new TreeWeb.Node("b_cnt_roll", "Turning Shoulders",
                        "While wielding paired axes, dodging costs another 3% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("b_cnt_answer", "Answer in Kind",
                        "The Countercut hit also deals 30% more damage and cannot be blocked.", "AxeIron"),
                }),

            new TreeWeb.Lane("b_counter", "Skirmisher", new[]
                {
                    new TreeWeb.Node("b_skir_step", "Loose Feet",
                        "While wielding paired axes, dodging costs another 3% less stamina.", "DeerHide", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("b_skir_stride", "Loping Stride",
                        "While wielding paired axes, running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
                    new TreeWeb.Node("b_skir_leap", "Spring Heels",
                        "While wielding paired axes, jumping costs another 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("b_skir_wind", "Fighting Wind",
                        "Dodging while below half health restores 10 stamina. Once every 10 seconds.", "MeadStaminaMedium"),
                }),

            new TreeWeb.Lane("b_blood", "Lifeblood", new[]
                {
                    new TreeWeb.Node("b_life_deep", "Deeper Draught",
                        "Bloodsurge restores 8 health instead of 3.", "MeadHealthMedium"),
                    new TreeWeb.Node("b_life_quick", "Quick Clotting",
                        "Bloodsurge's cooldown falls from 12 to 8 seconds.", "Bloodbag"),
                    new TreeWeb.Node("b_life_tide", "Rising Tide",
                        "Bloodsurge triggers below 70% health instead of 50%.", "MeadHealthMinor"),
                    new TreeWeb.Node("b_life_heart", "Strong Heart",
                        "While wielding paired axes, normal health regeneration is another 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("b_life_pay", "Blood for Blood",
                        "While below a quarter health, Bloodsurge heals twice as much and your paired-axe hits cannot be blocked.", "TrophyWolf"),
                }),

            new TreeWeb.Lane("b_blood", "Thick Blood", new[]
                {
                    new TreeWeb.Node("b_thick_back", "Broad Back",
                        "While wielding paired axes, gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("b_thick_gut", "Iron Gut",
                        "While wielding paired axes, take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("b_thick_wind", "Bellows",
                        "While wielding paired axes, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("b_thick_death", "Death Refuses",
                        "Survive an enemy hit below 30% health to restore 10 health, and for 4 seconds your paired-axe attacks cost no stamina. Every 45 seconds.", "MeadHealthMedium"),
                }),
        };

        /// <summary>
        /// One array holding BerserkerNodes plus every lane node, built by TreeWeb.Flatten for
        /// Value to search. Amounts follow the descriptions: percentages are fractions (b_grip's
        /// 0.03f is the "3% less stamina" in its text), while flat gains are whole numbers (5f
        /// maximum health, 3f armour). Damage appears six times across core and lanes, at 0.03,
        /// 0.04, 0.03, 0.02, 0.02 and 0.02, which totals 0.16. FistStagger appears six times for
        /// paired-axe stagger, totalling 0.31. How such entries combine is decided inside
        /// TreeWeb.Value, not here. This line has to stay below both source arrays so Flatten never
        /// receives null.
        /// </summary>
        private static readonly TreeWeb.Node[] BerserkerAll =
            TreeWeb.Flatten(BerserkerNodes, BerserkerLanes);

        /// <summary>
        /// Public Berserker talent list, produced once by TreeWeb.Build from the same two arrays
        /// that feed BerserkerAll. The list players see and the nodes Value reads therefore share
        /// one source. The property has no setter, and its initializer runs a single time, so every
        /// read returns the same IReadOnlyList instance. Like the All array, it must be declared
        /// after BerserkerNodes and BerserkerLanes, because static initializers run in textual
        /// order. An earlier position would pass null to Build during type initialization.
        /// </summary>
        public static IReadOnlyList<Talent> Berserker { get; } = TreeWeb.Build(
            BerserkerNodes, BerserkerLanes);

        // ===== BREAKER (two-handed axe) =====
        private static readonly TreeWeb.Node[] BreakerNodes = new[]
        {
            new TreeWeb.Node("bk_grip", "Two-Handed Grip",
                "Two-handed axe attacks cost 3% less stamina. Breaker combat talents require a two-handed axe in hand.", "Wood", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("bk_edge", "Keen Edge",
                "Two-handed axes deal 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
            new TreeWeb.Node("bk_breath", "Fighting Breath",
                "While wielding a two-handed axe, normal stamina regeneration is 4% faster.", "MeadStaminaMinor", Bonus.Regen, 0.04f),
            new TreeWeb.Node("bk_hone", "Honed Edge",
                "Two-handed axes deal another 4% more damage.", "Iron", Bonus.Damage, 0.04f),
            new TreeWeb.Node("bk_fracture", "Fracture",
                "Each two-handed axe hit leaves a Fracture on that enemy, up to 4. Each adds 4% stagger buildup against it. They mend after 8 seconds.", "Flint"),
            new TreeWeb.Node("bk_control", "Controlled Grip",
                "Two-handed axe attacks cost another 3% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("bk_weight", "Weighted Head",
                "Two-handed axe hits cause 6% more stagger.", "Copper", Bonus.FistStagger, 0.06f),
            new TreeWeb.Node("bk_pace", "Measured Pace",
                "Two-handed axe attacks cost another 4% less stamina.", "Bronze", Bonus.AttackCost, 0.04f),
            new TreeWeb.Node("bk_shatter", "Shatter",
                "A two-handed axe hit on a staggered enemy spends every Fracture on it for 10% more damage each, then clears them.", "Battleaxe"),
            new TreeWeb.Node("bk_brace", "Braced Stance",
                "While wielding a two-handed axe, take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("bk_drive", "Driving Head",
                "Two-handed axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("bk_rooted", "Rooted Stance",
                "While wielding a two-handed axe, take another 5% less stagger buildup.", "ArmorLeatherLegs", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("bk_quake", "Quake",
                "A two-handed axe hit on a staggered enemy leaves a Fracture on every other enemy within 4 metres.", "Stone"),
            new TreeWeb.Node("bk_step", "Sidestep",
                "While wielding a two-handed axe, dodging costs 5% less stamina.", "DeerHide", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("bk_stride", "Long Stride",
                "While wielding a two-handed axe, running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("bk_ready", "Ready Footwork",
                "While wielding a two-handed axe, dodging costs another 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("bk_anvil", "Anvil",
                "While wielding a two-handed axe, take 10% less stagger buildup and 5% less damage from everything.", "HelmetIron"),
            new TreeWeb.Node("bk_recover", "Battle Hardened",
                "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("bk_lungs", "Deep Breath",
                "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("bk_roam", "Relentless Stride",
                "While wielding a two-handed axe, running costs another 5% less stamina.", "CapeWolf", Bonus.Run, 0.05f),
            new TreeWeb.Node("bk_endure", "Long Work",
                "A two-handed axe kill restores 4 health and 6 stamina. Once every 8 seconds.", "MeadHealthMedium"),
            new TreeWeb.Node("bk_force", "Heavy Hands",
                "Two-handed axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("bk_march", "Breaker's March",
                "Armour weighs on you 40% less: that share of the movement penalty from your equipped armour is ignored.", "ArmorIronLegs", Bonus.Burden, 0.4f),
            new TreeWeb.Node("bk_resolve", "Firm Resolve",
                "While wielding a two-handed axe, take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("bk_sunder", "Sunder",
                "Drive the axe into the ground. Up to 6 enemies within 8 metres take 22 blunt, are staggered, thrown back and left with 3 Fractures. 35 stamina, every 45s.", "Stone"),
        };

        /// <summary>
        /// Twelve Breaker lanes, listed in the same order as their parents appear in BreakerNodes.
        /// The parents are bk_fracture, bk_shatter, bk_quake, bk_anvil, bk_endure and bk_sunder, at
        /// zero-based positions 4, 8, 12, 16, 20 and 24. Deep Cracks and Aftershock hold five nodes
        /// each, and the rest hold four. Ironshod's Burden 0.4f pairs with Breaker's March's 0.4f
        /// in the core; together they give the 0.8 that its text calls four-fifths of the penalty.
        /// Nodes that change Fracture counts, durations or Sunder's figures carry text only. Their
        /// numbers live nowhere else in these arrays.
        /// </summary>
        private static readonly TreeWeb.Lane[] BreakerLanes = new[]
        {
            new TreeWeb.Lane("bk_fracture", "Deep Cracks", new[]
                {
                    new TreeWeb.Node("bk_frc_deep", "Deeper Cracks",
                        "Each Fracture adds 6% stagger buildup instead of 4%.", "Flint"),
                    new TreeWeb.Node("bk_frc_high", "Spiderweb",
                        "An enemy holds 6 Fractures instead of 4.", "Crystal"),
                    new TreeWeb.Node("bk_frc_hold", "Slow to Mend",
                        "Fractures last 14 seconds instead of 8.", "Coal"),
                    new TreeWeb.Node("bk_frc_wide", "Split Grain",
                        "A two-handed axe hit also leaves a Fracture on one other enemy within 3 metres.", "AxeIron"),
                    new TreeWeb.Node("bk_frc_first", "Hairline",
                        "Your first two-handed axe hit on an unfractured enemy leaves 2 Fractures instead of 1.", "Stone"),
                }),

            new TreeWeb.Lane("bk_fracture", "Whetstone", new[]
                {
                    new TreeWeb.Node("bk_wht_edge", "Whetted Edge",
                        "Two-handed axes deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("bk_wht_grip", "Wrapped Grip",
                        "Two-handed axe attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("bk_wht_wind", "Whetstone Breath",
                        "While wielding a two-handed axe, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("bk_wht_bite", "Bite",
                        "A two-handed axe hit on an enemy at full health deals 20% more damage. Once every 6 seconds.", "BattleaxeCrystal"),
                }),

            new TreeWeb.Lane("bk_shatter", "Ruin", new[]
                {
                    new TreeWeb.Node("bk_run_deep", "Deeper Ruin",
                        "Shatter pays 15% per Fracture instead of 10%.", "Iron"),
                    new TreeWeb.Node("bk_run_keep", "Lingering Ruin",
                        "A Shatter leaves 2 Fractures behind instead of clearing them all.", "Coal"),
                    new TreeWeb.Node("bk_run_deny", "Keep Them Down",
                        "A staggered enemy you hit with a two-handed axe cannot regenerate health for 6 seconds.", "Bloodbag"),
                    new TreeWeb.Node("bk_run_take", "Spoils of Ruin",
                        "A Shatter restores 5 health and 8 stamina. Once every 8 seconds.", "MeadHealthMedium"),
                }),

            new TreeWeb.Lane("bk_shatter", "Cleaver", new[]
                {
                    new TreeWeb.Node("bk_clv_edge", "Cleaver's Edge",
                        "Two-handed axes deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("bk_clv_weight", "Cleaver's Weight",
                        "Two-handed axe hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("bk_clv_grip", "Cleaver's Grip",
                        "Two-handed axe attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("bk_clv_wide", "Wide Swing",
                        "A two-handed axe hit on a staggered enemy also strikes one other enemy within 3 metres for 30% of the hit, capped at 12. Every 8 seconds.", "AxeIron"),
                }),

            new TreeWeb.Lane("bk_quake", "Aftershock", new[]
                {
                    new TreeWeb.Node("bk_aft_push", "Full Weight",
                        "Two-handed axe hits on a staggered enemy throw it back hard.", "Stone"),
                    new TreeWeb.Node("bk_aft_wave", "Ground Gives",
                        "A two-handed axe hit that staggers an enemy throws back everything within 3 metres. Every 10 seconds; large enemies resist.", "MaceIron"),
                    new TreeWeb.Node("bk_aft_drive", "Driving Shoulder",
                        "Two-handed axe hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("bk_aft_reach", "Wider Quake",
                        "Quake reaches 6 metres instead of 4.", "CapeLox"),
                    new TreeWeb.Node("bk_aft_crack", "Crack the Ground",
                        "An enemy you throw back with a two-handed axe is left with 2 Fractures.", "Obsidian"),
                }),

            new TreeWeb.Lane("bk_quake", "Footing", new[]
                {
                    new TreeWeb.Node("bk_ftg_step", "Loose Feet",
                        "While wielding a two-handed axe, dodging costs another 3% less stamina.", "DeerHide", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("bk_ftg_stride", "Loping Stride",
                        "While wielding a two-handed axe, running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
                    new TreeWeb.Node("bk_ftg_grip", "Sure Hands",
                        "Two-handed axe attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("bk_ftg_wind", "Second Wind",
                        "While three or more enemies stand within 8 metres, your two-handed axe attacks cost 15% less stamina.", "MeadStaminaMedium"),
                }),

            new TreeWeb.Lane("bk_anvil", "Immovable", new[]
                {
                    new TreeWeb.Node("bk_imv_hide", "Scarred Hide",
                        "While wielding a two-handed axe, gain 3 armour.", "ArmorLeatherChest", Bonus.Armour, 3f),
                    new TreeWeb.Node("bk_imv_gut", "Braced Gut",
                        "While wielding a two-handed axe, take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("bk_imv_deep", "Deeper Anvil",
                        "Anvil's damage reduction rises from 5% to 9%.", "HelmetIron"),
                    new TreeWeb.Node("bk_imv_scar", "Scar Tissue",
                        "While wielding a two-handed axe, gain 1 armour for every tenth of your maximum health that is missing, up to 6.", "WolfPelt"),
                }),

            new TreeWeb.Lane("bk_anvil", "Ironshod", new[]
                {
                    new TreeWeb.Node("bk_irn_shod", "Ironshod",
                        "Armour weighs on you another 40% less. With Breaker's March, four-fifths of the penalty is gone.", "ArmorIronChest", Bonus.Burden, 0.4f),
                    new TreeWeb.Node("bk_irn_back", "Broad Back",
                        "While wielding a two-handed axe, gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("bk_irn_leap", "Spring Heels",
                        "While wielding a two-handed axe, jumping costs 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("bk_irn_hold", "Unmoved",
                        "While wielding a two-handed axe, nothing smaller than a troll can throw you back.", "ArmorIronLegs"),
                }),

            new TreeWeb.Lane("bk_endure", "Steady Work", new[]
                {
                    new TreeWeb.Node("bk_stw_deep", "Deeper Draught",
                        "Long Work restores 10 health and 14 stamina instead of 4 and 6.", "MeadHealthMedium"),
                    new TreeWeb.Node("bk_stw_quick", "Quick Recovery",
                        "Long Work's cooldown falls from 8 seconds to 5.", "Flint"),
                    new TreeWeb.Node("bk_stw_heart", "Hot Blood",
                        "While wielding a two-handed axe, normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("bk_stw_hard", "Hard Labour",
                        "While wielding a two-handed axe, take another 5% less damage from everything.", "HelmetDrake"),
                }),

            new TreeWeb.Lane("bk_endure", "Thick Hide", new[]
                {
                    new TreeWeb.Node("bk_thk_bone", "Braced Bones",
                        "While wielding a two-handed axe, take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("bk_thk_wind", "Steady Breath",
                        "While wielding a two-handed axe, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("bk_thk_skin", "Thick Skin",
                        "While wielding a two-handed axe, gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("bk_thk_death", "Death Refuses",
                        "Survive an enemy hit below 30% health to restore 10 health, and for 4 seconds your two-handed axe attacks cost no stamina. Every 45 seconds.", "MeadHealthMedium"),
                }),

            new TreeWeb.Lane("bk_sunder", "Tremor", new[]
                {
                    new TreeWeb.Node("bk_trm_wide", "Wider Tremor",
                        "Sunder reaches 12 metres instead of 8.", "CapeLox"),
                    new TreeWeb.Node("bk_trm_deep", "Deep Tremor",
                        "Sunder hits 30% harder and leaves 5 Fractures instead of 3.", "Obsidian"),
                    new TreeWeb.Node("bk_trm_quick", "Second Blow",
                        "Sunder's cooldown falls from 45 seconds to 32.", "MeadStaminaMedium"),
                    new TreeWeb.Node("bk_trm_rout", "Rout",
                        "Enemies thrown back by Sunder lose track of you for 4 seconds and cannot regenerate health for 8.", "TrophySkeleton"),
                }),

            new TreeWeb.Lane("bk_sunder", "Quarryman", new[]
                {
                    new TreeWeb.Node("bk_qry_edge", "Quarryman's Edge",
                        "Two-handed axes deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("bk_qry_weight", "Quarryman's Weight",
                        "Two-handed axe hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("bk_qry_wind", "Quarryman's Breath",
                        "While wielding a two-handed axe, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("bk_qry_take", "Take What You Need",
                        "A two-handed axe kill restores 8 stamina while you carry more than half your weight limit. Every 10 seconds.", "MeadStaminaMedium"),
                }),
        };

        /// <summary>
        /// One-entry read-only list for the Sunder ability. Array.AsReadOnly wraps a fresh array
        /// that nothing else holds, so callers can read the entry but cannot swap it. bk_sunder is
        /// the id of the core node describing the same ability, and "breaker" is the literal Value
        /// compares against ClassId. The figures 45, 22, 6 and 35 are the ones the bk_sunder text
        /// quotes: every 45s, 22 blunt, up to 6 enemies, 35 stamina. Keep the two in step when
        /// either changes. Lane upgrades such as Wider Tremor or Second Blow, which change the
        /// cooldown from 45 to 32, are not folded into these base numbers.
        /// </summary>
        public static IReadOnlyList<ClassSpell> BreakerSpells { get; } =
            System.Array.AsReadOnly(new ClassSpell[]
            {
                new ClassSpell("bk_sunder", "Sunder", "Stone",
                    "drive the axe into the ground: up to 6 enemies near you take 22 blunt, and are staggered, thrown back and left fractured.",
                    0f, 45f, 22f, 6, SpellKind.Sunder, "breaker", 0f, 35f),
            });

        /// <summary>
        /// Core Breaker nodes plus all twelve lanes in one array for Value. AttackCost appears six
        /// times for two-handed axe attacks: 0.03, 0.03 and 0.04 in the core, then 0.02 three times
        /// in Whetstone, Cleaver and Footing, for a total of 0.16. Stagger appears five times, at
        /// 0.05, 0.05, 0.05, 0.03 and 0.03, for a total of 0.21. Burden reaches 0.8 from its two
        /// entries. Any change to a Bonus amount in either source array reaches Value through this
        /// array. It is computed once, so edits made at runtime to the source arrays would not be
        /// seen.
        /// </summary>
        private static readonly TreeWeb.Node[] BreakerAll =
            TreeWeb.Flatten(BreakerNodes, BreakerLanes);

        /// <summary>
        /// Public Breaker talent list, built once from BreakerNodes and BreakerLanes, the same pair
        /// that feeds BreakerAll. With no setter and a single initializer run, every read returns
        /// the same instance. It depends on both arrays already being set, so it must stay after
        /// them in the file. Static initialization follows textual order, and a null array passed
        /// to Build would surface as soon as the type is first used.
        /// </summary>
        public static IReadOnlyList<Talent> Breaker { get; } = TreeWeb.Build(
            BreakerNodes, BreakerLanes);

        // ===== HIGHLANDER (two-handed sword) =====
        private static readonly TreeWeb.Node[] HighlanderNodes = new[]
        {
            new TreeWeb.Node("hl_grip", "Two-Handed Grip",
                "Two-handed sword attacks cost 3% less stamina. Highlander combat talents require a two-handed sword in hand.", "Wood", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("hl_edge", "Keen Edge",
                "Two-handed swords deal 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
            new TreeWeb.Node("hl_weight", "Weighted Blade",
                "Two-handed sword hits cause 6% more stagger.", "Copper", Bonus.FistStagger, 0.06f),
            new TreeWeb.Node("hl_hone", "Honed Edge",
                "Two-handed swords deal another 4% more damage.", "Iron", Bonus.Damage, 0.04f),
            new TreeWeb.Node("hl_execute", "Execution",
                "A two-handed sword hit below 30% health deals 60% extra, and finishes outright below 10%. A boss cannot be finished and takes 25% instead. Every 6 seconds.", "THSwordKrom"),
            new TreeWeb.Node("hl_control", "Controlled Grip",
                "Two-handed sword attacks cost another 3% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("hl_breath", "Fighting Breath",
                "While wielding a two-handed sword, normal stamina regeneration is 4% faster.", "MeadStaminaMinor", Bonus.Regen, 0.04f),
            new TreeWeb.Node("hl_pace", "Measured Pace",
                "Two-handed sword attacks cost another 4% less stamina.", "Bronze", Bonus.AttackCost, 0.04f),
            new TreeWeb.Node("hl_heft", "Heft",
                "A two-handed sword hit landed at least 2 seconds after your last attack is a measured blow: 40% extra damage and double stagger.", "TrophyBoar"),
            new TreeWeb.Node("hl_brace", "Braced Stance",
                "While wielding a two-handed sword, take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("hl_drive", "Driving Blade",
                "Two-handed sword hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("hl_temper", "Tempered Steel",
                "Two-handed swords deal another 2% more damage.", "Iron", Bonus.Damage, 0.02f),
            new TreeWeb.Node("hl_mortal", "Mortal Wound",
                "A two-handed sword hit marks the enemy for 10 seconds: it stops regenerating, takes 10% more from you, and its Execution line rises 5 points. Every 8 seconds.", "Bloodbag"),
            new TreeWeb.Node("hl_rooted", "Rooted Stance",
                "While wielding a two-handed sword, take another 5% less stagger buildup.", "ArmorLeatherLegs", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("hl_force", "Heavy Hands",
                "Two-handed sword hits cause another 5% more stagger.", "Iron", Bonus.FistStagger, 0.05f),
            new TreeWeb.Node("hl_poise", "Sure Footing",
                "While wielding a two-handed sword, take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("hl_break", "Break Them Open",
                "A two-handed sword hit on a staggered enemy deals 35% extra damage and restores 8 stamina. Once every 6 seconds.", "MaceIron"),
            new TreeWeb.Node("hl_recover", "Battle Hardened",
                "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("hl_lungs", "Deep Breath",
                "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("hl_step", "Sidestep",
                "While wielding a two-handed sword, dodging costs 5% less stamina.", "DeerHide", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("hl_resolve", "Grim Resolve",
                "Four seconds without dodging sets your stance: gain 3 armour and take 10% less stagger buildup until you dodge again. Requires a two-handed sword in hand.", "ArmorIronChest"),
            new TreeWeb.Node("hl_stride", "Long Stride",
                "While wielding a two-handed sword, running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("hl_ready", "Ready Footwork",
                "While wielding a two-handed sword, dodging costs another 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("hl_bear", "Bear the Weight",
                "Armour weighs on you 40% less: that share of the movement penalty from your equipped armour is ignored.", "ArmorIronLegs", Bonus.Burden, 0.4f),
            new TreeWeb.Node("hl_headsman", "The Headsman's Swing",
                "Drop the greatsword on one enemy within 4 metres: 45 slash, heavy stagger. Doubles below 35% health, finishes below 15%. 40 stamina, every 18 seconds.", "SwordMistwalker"),
        };

        /// <summary>
        /// Twelve Highlander lanes, in the same order as their parents in HighlanderNodes. The
        /// parents are hl_execute, hl_heft, hl_mortal, hl_break, hl_resolve and hl_headsman, at
        /// zero-based positions 4, 8, 12, 16, 20 and 24. Headsman and Hemorrhage have five nodes,
        /// and the others have four. Some lane nodes describe effects owned by another branch. Set
        /// Against It sits under hl_break but speaks of Grim Resolve, and several nodes move the
        /// Execution line set by hl_execute. Only the text records those links; the arrays do not.
        /// Plated Stride's Burden 0.4f plus Bear the Weight's 0.4f gives the four-fifths its text
        /// states.
        /// </summary>
        private static readonly TreeWeb.Lane[] HighlanderLanes = new[]
        {
            new TreeWeb.Lane("hl_execute", "Headsman", new[]
                {
                    new TreeWeb.Node("hl_exe_low", "Wider Mercy",
                        "Execution triggers below 40% health instead of 30%.", "KnifeSilver"),
                    new TreeWeb.Node("hl_exe_deep", "Heavier Blow",
                        "Execution deals 90% extra damage instead of 60%.", "Iron"),
                    new TreeWeb.Node("hl_exe_quick", "Practised Hand",
                        "Execution's cooldown falls from 6 to 4 seconds.", "Flint"),
                    new TreeWeb.Node("hl_exe_edge", "Headsman's Edge",
                        "Two-handed swords deal another 2% more damage.", "Bronze", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("hl_exe_free", "No Second Blow",
                        "Execution has no cooldown at all against an enemy already below 15% health. There is no waiting to finish something that is finished.", "SwordBlackmetal"),
                }),

            new TreeWeb.Lane("hl_execute", "Grim Harvest", new[]
                {
                    new TreeWeb.Node("hl_har_heart", "Hot Blood",
                        "While wielding a two-handed sword, normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("hl_har_take", "Blood Price",
                        "An Execution restores 10 health and 15 stamina. Once every 10 seconds.", "MeadHealthMedium"),
                    new TreeWeb.Node("hl_har_fear", "The Sight of It",
                        "An Execution staggers every visible enemy within 5 metres.", "TrophySkeleton"),
                    new TreeWeb.Node("hl_har_reap", "The Reaping",
                        "An Execution also strikes every enemy within 6 metres that is itself below the Execution line, for 40% of the hit, capped at 20 each.", "SwordSilver"),
                }),

            new TreeWeb.Lane("hl_heft", "Measured", new[]
                {
                    new TreeWeb.Node("hl_hft_deep", "Full Weight",
                        "A measured blow deals 65% extra damage instead of 40%.", "Stone"),
                    new TreeWeb.Node("hl_hft_quick", "Short Wind",
                        "A measured blow needs 1.5 seconds since your last attack instead of 2.", "TrophyBoar"),
                    new TreeWeb.Node("hl_hft_break", "Through the Guard",
                        "A measured blow cannot be blocked.", "SwordIron"),
                    new TreeWeb.Node("hl_hft_mark", "Splitting Blow",
                        "A measured blow raises the enemy's Execution line by 10 points for 8 seconds.", "AtgeirIron"),
                }),

            new TreeWeb.Lane("hl_heft", "Long Reach", new[]
                {
                    new TreeWeb.Node("hl_rch_grip", "Sure Grip",
                        "Two-handed sword attacks cost another 2% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("hl_rch_far", "The Long Edge",
                        "Two-handed sword hits on an enemy more than 2.5 metres away deal 12% more damage.", "SpearElderbark"),
                    new TreeWeb.Node("hl_rch_wind", "Deep Lungs",
                        "While wielding a two-handed sword, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("hl_rch_room", "Room to Swing",
                        "While no enemy stands within 1.5 metres of you, two-handed sword attacks cost 20% less stamina.", "CapeDeerHide"),
                }),

            new TreeWeb.Lane("hl_mortal", "Hemorrhage", new[]
                {
                    new TreeWeb.Node("hl_mor_long", "Lingering Wound",
                        "A mortal wound lasts 16 seconds instead of 10.", "Bloodbag"),
                    new TreeWeb.Node("hl_mor_quick", "Quick Work",
                        "Mortal Wound's cooldown falls from 8 to 5 seconds.", "Flint"),
                    new TreeWeb.Node("hl_mor_deep", "Deep Cut",
                        "A mortally wounded enemy takes 18% more damage from you instead of 10%.", "KnifeCopper"),
                    new TreeWeb.Node("hl_mor_edge", "Serrated Edge",
                        "Two-handed swords deal another 2% more damage.", "Iron", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("hl_mor_low", "Marked for Death",
                        "A mortal wound raises the enemy's Execution line by 15 points instead of 5.", "WolfFang"),
                }),

            new TreeWeb.Lane("hl_mortal", "Carver", new[]
                {
                    new TreeWeb.Node("hl_crv_weight", "Cleaving Weight",
                        "Two-handed sword hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("hl_crv_hide", "Scarred Hide",
                        "While wielding a two-handed sword, gain 3 armour.", "ArmorLeatherChest", Bonus.Armour, 3f),
                    new TreeWeb.Node("hl_crv_feast", "Butcher's Feast",
                        "Killing a mortally wounded enemy restores 12 health and readies Mortal Wound at once. Once every 15 seconds.", "RawMeat"),
                    new TreeWeb.Node("hl_crv_scar", "Scar Tissue",
                        "While wielding a two-handed sword, gain 1 armour for every tenth of your maximum health that is missing, up to 6.", "WolfPelt"),
                }),

            new TreeWeb.Lane("hl_break", "Shatter", new[]
                {
                    new TreeWeb.Node("hl_brk_deep", "Splitting Force",
                        "Break Them Open deals 55% extra damage instead of 35%.", "MaceBronze"),
                    new TreeWeb.Node("hl_brk_quick", "Quick Recovery",
                        "Break Them Open's cooldown falls from 6 to 4 seconds.", "Flint"),
                    new TreeWeb.Node("hl_brk_stam", "Second Wind",
                        "Break Them Open restores 14 stamina instead of 8.", "MeadStaminaMedium"),
                    new TreeWeb.Node("hl_brk_hold", "Keep Them Down",
                        "Your two-handed sword hits on a staggered enemy that is also mortally wounded deal a further 20% extra damage.", "BattleaxeCrystal"),
                }),

            new TreeWeb.Lane("hl_break", "Ironbound", new[]
                {
                    new TreeWeb.Node("hl_irn_back", "Broad Back",
                        "While wielding a two-handed sword, gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("hl_irn_gut", "Iron Gut",
                        "While wielding a two-handed sword, take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("hl_irn_bear", "Plated Stride",
                        "Armour weighs on you another 40% less. With Bear the Weight, four-fifths of the penalty is gone.", "ArmorIronChest", Bonus.Burden, 0.4f),
                    new TreeWeb.Node("hl_irn_stand", "Set Against It",
                        "While Grim Resolve holds, enemy hits cannot push you back.", "ArmorIronLegs"),
                }),

            new TreeWeb.Lane("hl_resolve", "Unflinching", new[]
                {
                    new TreeWeb.Node("hl_unf_deep", "Deeper Resolve",
                        "Grim Resolve grants 6 armour instead of 3.", "ArmorIronChest"),
                    new TreeWeb.Node("hl_unf_quick", "Settled Stance",
                        "Grim Resolve sets after 2.5 seconds without dodging instead of 4.", "ArmorBronzeLegs"),
                    new TreeWeb.Node("hl_unf_stand", "Unmoved",
                        "While Grim Resolve holds you take no stagger buildup at all.", "HelmetIron"),
                    new TreeWeb.Node("hl_unf_edge", "Planted Edge",
                        "While Grim Resolve holds, your two-handed sword hits deal 10% more damage.", "SwordIron"),
                }),

            new TreeWeb.Lane("hl_resolve", "Last Rites", new[]
                {
                    new TreeWeb.Node("hl_rit_heart", "Strong Heart",
                        "While wielding a two-handed sword, normal health regeneration is another 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("hl_rit_gut", "Braced Bones",
                        "While wielding a two-handed sword, take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("hl_rit_wind", "Steady Breath",
                        "While wielding a two-handed sword, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("hl_rit_death", "Last Rites",
                        "Survive an enemy hit below 30% health to restore 10 health, and for 4 seconds your two-handed sword attacks cost no stamina. Every 45 seconds.", "MeadHealthMedium"),
                }),

            new TreeWeb.Lane("hl_headsman", "The Block", new[]
                {
                    new TreeWeb.Node("hl_hds_edge", "Sharpened Block",
                        "The Headsman's Swing deals 40% more damage.", "Iron"),
                    new TreeWeb.Node("hl_hds_quick", "Practised Drop",
                        "The Headsman's Swing's cooldown falls from 18 to 13 seconds.", "LeatherScraps"),
                    new TreeWeb.Node("hl_hds_low", "Clean Cut",
                        "The Headsman's Swing finishes an enemy outright below 25% health instead of 15%.", "SwordBlackmetal"),
                    new TreeWeb.Node("hl_hds_wide", "The Scaffold",
                        "The Headsman's Swing also staggers every visible enemy within 4 metres of its target.", "TrophyGreydwarf"),
                }),

            new TreeWeb.Lane("hl_headsman", "Gravedigger", new[]
                {
                    new TreeWeb.Node("hl_grv_edge", "Gravedigger's Edge",
                        "Two-handed swords deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("hl_grv_weight", "Gravedigger's Weight",
                        "Two-handed sword hits cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("hl_grv_wind", "Gravedigger's Breath",
                        "While wielding a two-handed sword, normal stamina regeneration is another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("hl_grv_toll", "The Toll",
                        "A two-handed sword kill readies Execution at once and makes your next hit within 6 seconds a measured blow. Every 12 seconds; cannot chain.", "TrophySkeleton"),
                }),
        };

        /// <summary>
        /// One-entry read-only list for The Headsman's Swing, keyed by the core node id hl_headsman
        /// and tagged "highlander" for the same class test Value uses. The numbers 18, 45, 1 and 40
        /// are the ones the hl_headsman text quotes: every 18 seconds, 45 slash, one enemy, 40
        /// stamina. The icon string matches the core node's icon. The finishing thresholds of 35%
        /// and 15% appear only in the text, not among these arguments. Lane changes such as
        /// Practised Drop, which cuts the cooldown from 18 to 13, are not applied to this record.
        /// </summary>
        public static IReadOnlyList<ClassSpell> HighlanderSpells { get; } =
            System.Array.AsReadOnly(new ClassSpell[]
            {
                new ClassSpell("hl_headsman", "The Headsman's Swing", "SwordMistwalker",
                    "bring your greatsword down on one enemy in front of you, finishing it if it is already failing.",
                    0f, 18f, 45f, 1, SpellKind.Behead, "highlander", 0f, 40f),
            });

        /// <summary>
        /// Flattened Highlander nodes for Value. Damage appears six times for two-handed swords, at
        /// 0.03, 0.04 and 0.02 in the core, then 0.02, 0.02 and 0.03 in the Headsman, Hemorrhage
        /// and Gravedigger lanes, for a total of 0.16. Stagger appears five times, at 0.05, 0.05,
        /// 0.05, 0.03 and 0.03, for a total of 0.21. Burden is 0.4 in the core and 0.4 in the
        /// Ironbound lane. Built once during type initialization, after both source arrays exist.
        /// </summary>
        private static readonly TreeWeb.Node[] HighlanderAll =
            TreeWeb.Flatten(HighlanderNodes, HighlanderLanes);

        /// <summary>
        /// Public Highlander talent list from the same two arrays as HighlanderAll, built once and
        /// returned unchanged on every read. It must remain below HighlanderNodes and
        /// HighlanderLanes, since Build would otherwise see null arrays during static
        /// initialization.
        /// </summary>
        public static IReadOnlyList<Talent> Highlander { get; } = TreeWeb.Build(
            HighlanderNodes, HighlanderLanes);

        // ===== ROGUE =====
        private static readonly TreeWeb.Node[] RogueNodes = new[]
        {
            new TreeWeb.Node("q_root", "Lightfoot",
                "Sneaking costs 5% less stamina.", "LeatherScraps", Bonus.Sneak, 0.05f),
            new TreeWeb.Node("q_shade", "Shade",
                "While crouched, enemies notice you from 5% closer.", "CapeTrollHide", Bonus.Stealth, 0.05f),
            new TreeWeb.Node("q_quiet", "Quiet Soles",
                "Make 10% less noise.", "DeerHide", Bonus.Noise, 0.1f),
            new TreeWeb.Node("q_edge", "Hidden Edge",
                "Melee attacks deal 4% more damage.", "KnifeFlint", Bonus.Damage, 0.04f),
            new TreeWeb.Node("q_ambush", "Ambush",
                "Your melee hit against an unalerted enemy deals 35% more damage. Once every 10 seconds.", "KnifeCopper"),
            new TreeWeb.Node("q_stalk", "Stalker",
                "Sneaking costs another 5% less stamina.", "CapeTrollHide", Bonus.Sneak, 0.05f),
            new TreeWeb.Node("q_reach", "Patient Hunter",
                "While crouched, enemies notice you from another 5% closer.", "GreydwarfEye", Bonus.Stealth, 0.05f),
            new TreeWeb.Node("q_cut", "Fine Edge",
                "Melee attacks deal another 3% more damage.", "KnifeCopper", Bonus.Damage, 0.03f),
            new TreeWeb.Node("q_vein", "Open Vein",
                "A melee hit from behind or against an unalerted enemy causes a 6-second bleed: 20% of the hit, capped at 12. Once every 8 seconds.", "Bloodbag"),
            new TreeWeb.Node("q_step", "Sidestep",
                "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("q_stride", "Swift Feet",
                "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("q_balance", "Balance",
                "Take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("q_counter", "Counterstep",
                "Dodge, then land a melee hit within 5 seconds for 25% more damage. Once every 10 seconds.", "KnifeSilver"),
            new TreeWeb.Node("q_shadow", "Shadow Steps",
                "Make another 10% less noise.", "Feathers", Bonus.Noise, 0.1f),
            new TreeWeb.Node("q_breath", "Held Breath",
                "Stamina regenerates 3% faster.", "MeadStaminaMinor", Bonus.Regen, 0.03f),
            new TreeWeb.Node("q_crouch", "Low Profile",
                "Sneaking costs another 5% less stamina.", "LeatherScraps", Bonus.Sneak, 0.05f),
            new TreeWeb.Node("q_vanish", "Vanish",
                "Break away. Enemies within 30 metres lose you. For 6 seconds you are 50% better concealed and 75% quieter. 30 stamina, every 45 seconds.", "CapeTrollHide"),
            new TreeWeb.Node("q_escape", "Escape Route",
                "Running costs another 5% less stamina.", "CapeWolf", Bonus.Run, 0.05f),
            new TreeWeb.Node("q_roll", "Practised Roll",
                "Dodging costs another 5% less stamina.", "ArmorTrollLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("q_recover", "Survivor",
                "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("q_survive", "Narrow Escape",
                "Survive an enemy hit below 30% health to restore 4 health and 12 stamina. Once every 45 seconds; cannot save a lethal hit.", "MeadHealthMedium"),
            new TreeWeb.Node("q_leap", "Light Landing",
                "Jumping costs 10% less stamina.", "Feathers", Bonus.Jump, 0.1f),
            new TreeWeb.Node("q_poised", "Poised",
                "Take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("q_air", "Second Breath",
                "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("q_fall", "Featherfall",
                "Absorb up to 20 fall damage once every 30 seconds. Larger falls can still hurt or kill you.", "CapeFeather"),
        };

        // ===== MONK =====
        private static readonly TreeWeb.Node[] MonkNodes = new[]
        {
            new TreeWeb.Node("n_root", "Empty Hands",
                "Bare-fist attacks gain 5 blunt damage. Claws are the only weapons a Monk may equip, and never a shield. Armour and non-combat tools remain usable.", "TrophyBoar", Bonus.Fist, 5f),
            new TreeWeb.Node("n_knuckle", "Conditioned Knuckles",
                "Bare fists gain another 3 blunt damage.", "Stone", Bonus.Fist, 3f),
            new TreeWeb.Node("n_breath", "Measured Breath",
                "Stamina regenerates 3% faster.", "MeadStaminaMinor", Bonus.Regen, 0.03f),
            new TreeWeb.Node("n_form", "Economy of Motion",
                "Bare-fist attacks cost 5% less stamina.", "Flint", Bonus.AttackCost, 0.05f),
            new TreeWeb.Node("n_third", "Third Bell",
                "Every third bare-fist hit on the same enemy within 8 seconds deals 50% more damage and double stagger. Changing targets resets the sequence.", "Bronze"),
            new TreeWeb.Node("n_step", "Open Stance",
                "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("n_stride", "Wind Step",
                "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("n_force", "Firm Palm",
                "Bare-fist attacks cause 12% more stagger.", "Stone", Bonus.FistStagger, 0.12f),
            new TreeWeb.Node("n_palm", "Driving Palm",
                "Dodge, then punch an enemy within 5 seconds to knock it back. Once every 8 seconds. Large enemies resist through their mass.", "TrophyGreydwarf"),
            new TreeWeb.Node("n_flow", "Flow",
                "Bare-fist attacks cost another 5% less stamina.", "Flint", Bonus.AttackCost, 0.05f),
            new TreeWeb.Node("n_spring", "Spring Step",
                "Jumping costs 10% less stamina.", "Feathers", Bonus.Jump, 0.1f),
            new TreeWeb.Node("n_still", "Still Mind",
                "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("n_return", "Returning Breath",
                "Dodge, then land a bare-fist hit within 5 seconds to regain 10 stamina. Once every 10 seconds.", "MeadStaminaMedium"),
            new TreeWeb.Node("n_mend", "Vital Breath",
                "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("n_resolve", "Resolve",
                "Take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("n_body", "Conditioned Body",
                "Gain 3 armour.", "ArmorLeatherChest", Bonus.Armour, 3f),
            new TreeWeb.Node("n_clear", "Clear Mind",
                "Gather yourself on command. For 8 seconds your bare-fist attacks cost no stamina, deal 20% more damage and cause double stagger. 25 stamina, every 30 seconds.", "MeadHealthMedium"),
            new TreeWeb.Node("n_iron", "Iron Knuckles",
                "Bare fists gain another 2 blunt damage.", "Iron", Bonus.Fist, 2f),
            new TreeWeb.Node("n_poise", "Poise",
                "Take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("n_reach", "Firm Foundation",
                "Bare-fist attacks cause another 10% more stagger.", "Bronze", Bonus.FistStagger, 0.1f),
            new TreeWeb.Node("n_sweep", "Sweeping Palm",
                "Every third same-target punch also strikes one visible enemy within 3m for 35% of the punch, capped at 8 blunt damage. 8-second cooldown; cannot chain.", "TrophySkeleton"),
            new TreeWeb.Node("n_guard", "Open Guard",
                "Blocking with bare hands costs 10% less stamina.", "Stone", Bonus.Block, 0.1f),
            new TreeWeb.Node("n_patient", "Patient Guard",
                "Gain another 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
            new TreeWeb.Node("n_ready", "Ready Stance",
                "Dodging costs another 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("n_parry", "Iron Palm",
                "A successful bare-hand block restores 6 stamina and empowers your next punch within 5 seconds by 30%. Once every 10 seconds.", "Iron"),
        };

        /// <summary>
        /// One-entry read-only list for Vanish, keyed by the core node id q_vanish and tagged
        /// "rogue". The 45 and 30 match the "every 45 seconds" and "30 stamina" in the q_vanish
        /// text. The count is 1. The 0f in the slot where Sunder, Whirlwind and the Headsman's
        /// Swing carry 22, 30 and 45 agrees with Vanish's text naming no damage. The 30-metre reach
        /// and 6-second concealment appear only in the text. Quick Exit's drop from 45 to 35
        /// seconds is not reflected here. It reads no arrays, so its place ahead of RogueLanes is
        /// harmless.
        /// </summary>
        public static IReadOnlyList<ClassSpell> RogueSpells { get; } =
            System.Array.AsReadOnly(new ClassSpell[]
            {
                new ClassSpell("q_vanish", "Vanish", "CapeTrollHide",
                    "break away: enemies within 30 metres lose track of you, and you move concealed and quiet for 6 seconds.",
                    0f, 45f, 0f, 1, SpellKind.Vanish, "rogue", 0f, 30f),
            });

        /// <summary>
        /// One-entry read-only list for Clear Mind, keyed by n_clear and tagged "monk". The 30 and
        /// 25 match "every 30 seconds" and "25 stamina" in the n_clear text. None of the numeric
        /// arguments is 8, so the 8-second duration and the 20% damage figure are carried by text
        /// alone. The icon here, FistFenrirClaw, differs from the n_clear node's MeadHealthMedium.
        /// Spell and node icons are therefore set independently, and changing one does not change
        /// the other.
        /// </summary>
        public static IReadOnlyList<ClassSpell> MonkSpells { get; } =
            System.Array.AsReadOnly(new ClassSpell[]
            {
                new ClassSpell("n_clear", "Clear Mind", "FistFenrirClaw",
                    "for 8 seconds your bare fists cost no stamina, strike 20% harder and stagger twice as heavily.",
                    0f, 30f, 0f, 1, SpellKind.Focus, "monk", 0f, 25f),
            });

        /// <summary>
        /// One-entry read-only list for Whirlwind, keyed by b_whirl and tagged "berserker". The
        /// figures 15, 30, 5 and 35 match the b_whirl text: every 15 seconds, 30 slash, up to five
        /// enemies, 35 stamina. The 3.5-metre radius has no matching argument. The icon AxeIron
        /// differs from the node's TrophySkeleton. It sits among the Rogue and Monk declarations,
        /// but it reads no arrays, so its position has no effect on initialization. Storm of Axes
        /// upgrades such as Quick Recovery, from 15 to 11 seconds, are not reflected in these base
        /// numbers.
        /// </summary>
        public static IReadOnlyList<ClassSpell> BerserkerSpells { get; } =
            System.Array.AsReadOnly(new ClassSpell[]
            {
                new ClassSpell("b_whirl", "Whirlwind", "AxeIron",
                    "spin with both axes, striking every visible enemy around you.",
                    0f, 15f, 30f, 5, SpellKind.Whirl, "berserker", 0f, 35f),
            });

        /// <summary>
        /// Twelve Rogue lanes, in the same order as their parents in RogueNodes. The parents are
        /// q_ambush, q_vein, q_counter, q_vanish, q_survive and q_fall, at zero-based positions 4,
        /// 8, 12, 16, 20 and 24. Bloodletter and Survivor hold five nodes, and the rest hold four.
        /// Unlike the three weapon classes above, these nodes carry no weapon requirement in their
        /// text. Sneak, Stealth and Noise appear only in this class's arrays. Noise totals 0.35
        /// across core and lanes (0.1, 0.1, 0.05, 0.05, 0.05), and Stealth totals 0.20 (0.05, 0.05,
        /// 0.04, 0.03, 0.03).
        /// </summary>
        private static readonly TreeWeb.Lane[] RogueLanes = new[]
        {
            new TreeWeb.Lane("q_ambush", "Assassin", new[]
                {
                    new TreeWeb.Node("q_amb_edge", "Killing Edge",
                        "Ambush's opening strike deals 50% more damage instead of 35%.", "KnifeCopper"),
                    new TreeWeb.Node("q_amb_quick", "No Second Chance",
                        "Ambush's cooldown falls from 10 to 7 seconds.", "KnifeFlint"),
                    new TreeWeb.Node("q_amb_cut", "Practised Cut",
                        "Melee attacks deal another 3% more damage.", "Bronze", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("q_amb_mark", "Mark the Throat",
                        "An Ambush strike marks its enemy for 8 seconds; your melee hits on the marked enemy deal 15% more damage. One mark at a time, and a new Ambush moves it.", "KnifeSilver"),
                }),

            new TreeWeb.Lane("q_ambush", "Prowler", new[]
                {
                    new TreeWeb.Node("q_prowl_soft", "Soft Ground",
                        "Sneaking costs another 4% less stamina.", "LeatherScraps", Bonus.Sneak, 0.04f),
                    new TreeWeb.Node("q_prowl_dim", "Dim Figure",
                        "While crouched, enemies notice you from another 4% closer.", "GreydwarfEye", Bonus.Stealth, 0.04f),
                    new TreeWeb.Node("q_prowl_hush", "Hushed Step",
                        "Make another 5% less noise.", "Feathers", Bonus.Noise, 0.05f),
                    new TreeWeb.Node("q_prowl_unseen", "Never There",
                        "A melee kill breaks contact: for 4 seconds you are 40% better concealed and 50% quieter. Once every 20 seconds.", "CapeTrollHide"),
                }),

            new TreeWeb.Lane("q_vein", "Bloodletter", new[]
                {
                    new TreeWeb.Node("q_blood_deep", "Deep Cut",
                        "Open Vein's wound is capped at 18 instead of 12.", "Bloodbag"),
                    new TreeWeb.Node("q_blood_keen", "Serrated Edge",
                        "Melee attacks deal another 2% more damage.", "KnifeCopper", Bonus.Damage, 0.02f),
                    new TreeWeb.Node("q_blood_quick", "Quick Work",
                        "Open Vein's cooldown falls from 8 to 6 seconds.", "KnifeFlint"),
                    new TreeWeb.Node("q_blood_long", "Slow Bleed",
                        "Open Vein's wound runs four seconds longer at the same rate: five ticks instead of three.", "Bloodbag"),
                    new TreeWeb.Node("q_blood_hunt", "Scent of Blood",
                        "Your melee hits on an enemy already bleeding from Open Vein deal 15% more damage.", "KnifeSilver"),
                }),

            new TreeWeb.Lane("q_vein", "Cutthroat", new[]
                {
                    new TreeWeb.Node("q_cut_grip", "Reverse Grip",
                        "Melee attacks deal another 3% more damage.", "KnifeFlint", Bonus.Damage, 0.03f),
                    new TreeWeb.Node("q_cut_side", "Blindside",
                        "While crouched, enemies notice you from another 3% closer.", "CapeTrollHide", Bonus.Stealth, 0.03f),
                    new TreeWeb.Node("q_cut_breath", "Steady Hand",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMedium", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("q_cut_finish", "Finish It",
                        "A melee hit on an enemy below 25% health deals 25% more damage. Once every 8 seconds.", "KnifeSilver"),
                }),

            new TreeWeb.Lane("q_counter", "Riposte", new[]
                {
                    new TreeWeb.Node("q_rip_edge", "Sharper Answer",
                        "Counterstep's empowered hit deals 40% more damage instead of 25%.", "KnifeCopper"),
                    new TreeWeb.Node("q_rip_swift", "Quick Feet",
                        "Counterstep's cooldown falls from 10 to 7 seconds.", "ArmorLeatherLegs"),
                    new TreeWeb.Node("q_rip_roll", "Loose Roll",
                        "Dodging costs another 3% less stamina.", "ArmorTrollLeatherLegs", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("q_rip_twin", "Twin Answer",
                        "Counterstep answers twice: the next two melee hits inside its window are both empowered.", "KnifeSilver"),
                }),

            new TreeWeb.Lane("q_counter", "Footpad", new[]
                {
                    new TreeWeb.Node("q_foot_stride", "Fleet Stride",
                        "Running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
                    new TreeWeb.Node("q_foot_poise", "Loose Shoulders",
                        "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("q_foot_jump", "Light Feet",
                        "Jumping costs another 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("q_foot_push", "Shoulder Check",
                        "Dodge, then land a melee hit within 5 seconds to add a strong knockback impulse. Once every 12 seconds. Large enemies resist it through their normal mass.", "HelmetLeather"),
                }),

            new TreeWeb.Lane("q_vanish", "Vanishing Act", new[]
                {
                    new TreeWeb.Node("q_van_deep", "Deeper Shadow",
                        "Vanish conceals you for 3 seconds longer.", "CapeTrollHide"),
                    new TreeWeb.Node("q_van_quiet", "Silent Tread",
                        "Make another 5% less noise.", "Feathers", Bonus.Noise, 0.05f),
                    new TreeWeb.Node("q_van_swift", "Quick Exit",
                        "Vanish's cooldown falls from 45 to 35 seconds.", "ArmorTrollLeatherLegs"),
                    new TreeWeb.Node("q_van_twin", "Second Shadow",
                        "Vanish sells two openings instead of one: the first two melee hits inside its window each count as a hit on an unalerted enemy.", "KnifeSilver"),
                }),

            new TreeWeb.Lane("q_vanish", "Slipstream", new[]
                {
                    new TreeWeb.Node("q_slip_roll", "Rolling Start",
                        "Dodging costs another 3% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("q_slip_shade", "Dimmer Shade",
                        "While crouched, enemies notice you from another 3% closer.", "GreydwarfEye", Bonus.Stealth, 0.03f),
                    new TreeWeb.Node("q_slip_breath", "Even Breath",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("q_slip", "Slipaway",
                        "Dodging grants 5 seconds of 30% better crouched concealment and 50% less noise. Once every 10 seconds. Enemies do not forget you automatically.", "CapeTrollHide"),
                }),

            new TreeWeb.Lane("q_survive", "Survivor", new[]
                {
                    new TreeWeb.Node("q_surv_deep", "Second Wind",
                        "Narrow Escape restores 8 health instead of 4.", "MeadHealthMedium"),
                    new TreeWeb.Node("q_surv_swift", "Practised Escape",
                        "Narrow Escape's cooldown falls from 45 to 30 seconds.", "CapeWolf"),
                    new TreeWeb.Node("q_surv_heart", "Quiet Heart",
                        "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("q_surv_wind", "Full Lungs",
                        "Narrow Escape restores 20 stamina instead of 12.", "MeadStaminaMedium"),
                    new TreeWeb.Node("q_surv_smoke", "Smoke and Mirrors",
                        "Narrow Escape also breaks contact: enemies within 20 metres lose track of you, and for 4 seconds you are 40% better concealed and 50% quieter.", "CapeTrollHide"),
                }),

            new TreeWeb.Lane("q_survive", "Hardened", new[]
                {
                    new TreeWeb.Node("q_hard_skin", "Toughened Leathers",
                        "Gain 3 armour.", "ArmorLeatherChest", Bonus.Armour, 3f),
                    new TreeWeb.Node("q_hard_grit", "Grit",
                        "Take another 3% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("q_hard_wind", "Long Wind",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("q_hard_corner", "Cornered",
                        "While below 30% health your melee attacks deal 15% more damage and your dodges cost no stamina.", "MeadHealthMedium"),
                }),

            new TreeWeb.Lane("q_fall", "Freerunner", new[]
                {
                    new TreeWeb.Node("q_free_light", "Lighter Landing",
                        "Featherfall absorbs up to 30 fall damage instead of 20.", "CapeFeather"),
                    new TreeWeb.Node("q_free_quick", "Quick Recovery",
                        "Featherfall's cooldown falls from 30 to 20 seconds.", "ArmorTrollLeatherLegs"),
                    new TreeWeb.Node("q_free_leap", "Long Leap",
                        "Jumping costs another 5% less stamina.", "Feathers", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("q_free_roll", "Roll With It",
                        "An absorbed fall becomes momentum: restore 15 stamina, and your next melee hit within 5 seconds deals 20% more damage.", "CapeLox"),
                }),

            new TreeWeb.Lane("q_fall", "Dropfall", new[]
                {
                    new TreeWeb.Node("q_drop_leap", "Spring Loaded",
                        "Jumping costs another 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("q_drop_poise", "Loose Knees",
                        "Take another 3% less stagger buildup.", "ArmorLeatherLegs", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("q_drop_quiet", "Quiet Landing",
                        "Make another 5% less noise.", "DeerHide", Bonus.Noise, 0.05f),
                    new TreeWeb.Node("q_drop_strike", "Falling Blade",
                        "A melee hit landed while you are off the ground deals 30% more damage and counts as a hit on an unalerted enemy. Once every 10 seconds.", "KnifeSilver"),
                }),
        };

        /// <summary>
        /// Twelve Monk lanes, in the same order as their parents in MonkNodes. The parents are
        /// n_third, n_palm, n_return, n_clear, n_sweep and n_parry, at zero-based positions 4, 8,
        /// 12, 16, 20 and 24. Breathing and Wide Arc have five nodes, and the others have four.
        /// Fist amounts are flat blunt damage, not fractions. The core gives 5, 3 and 2, for 10,
        /// and the Cadence and Conditioning lanes add 2 each, for 14 in all. Block appears in the
        /// core, the Stillness lane and the Open Guard lane (0.1, 0.05, 0.05). Its parent's text is
        /// the only link between a retuning node and the ability it changes.
        /// </summary>
        private static readonly TreeWeb.Lane[] MonkLanes = new[]
        {
            new TreeWeb.Lane("n_third", "Cadence", new[]
                {
                    new TreeWeb.Node("n_bell_deep", "Struck Bell",
                        "Third Bell's hit deals 75% more damage instead of 50%.", "Bronze"),
                    new TreeWeb.Node("n_bell_quick", "Quickening",
                        "Third Bell's chain holds for 12 seconds between hits instead of 8.", "Flint"),
                    new TreeWeb.Node("n_bell_knuck", "Seasoned Knuckles",
                        "Bare fists gain another 2 blunt damage.", "Stone", Bonus.Fist, 2f),
                    new TreeWeb.Node("n_bell_carry", "Carry the Rhythm",
                        "Your combination no longer resets when you change enemies. Only the chain window can break it.", "TrophyBoar"),
                }),

            new TreeWeb.Lane("n_third", "Conditioning", new[]
                {
                    new TreeWeb.Node("n_cond_wrap", "Wrapped Hands",
                        "Bare-fist attacks cost another 3% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.03f),
                    new TreeWeb.Node("n_cond_bone", "Bone Density",
                        "Bare fists gain another 2 blunt damage.", "Iron", Bonus.Fist, 2f),
                    new TreeWeb.Node("n_cond_wind", "Working Lungs",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("n_cond_break", "Break the Guard",
                        "The third hit of your combination cannot be blocked.", "Iron"),
                }),

            new TreeWeb.Lane("n_palm", "Driving Force", new[]
                {
                    new TreeWeb.Node("n_palm_force", "Full Extension",
                        "Driving Palm's knockback is half again as strong.", "Stone"),
                    new TreeWeb.Node("n_palm_quick", "Short Step",
                        "Driving Palm's cooldown falls from 8 to 6 seconds.", "ArmorLeatherLegs"),
                    new TreeWeb.Node("n_palm_stance", "Rooted Palm",
                        "Bare-fist attacks cause another 5% more stagger.", "Bronze", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("n_palm_wave", "Shockpalm",
                        "Driving Palm also throws back every other enemy within 3 metres of the one you hit. Large enemies resist through their mass.", "TrophyGreydwarf"),
                }),

            new TreeWeb.Lane("n_palm", "Wind Step", new[]
                {
                    new TreeWeb.Node("n_wind_light", "Light Step",
                        "Dodging costs another 3% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("n_wind_run", "Running Form",
                        "Running costs another 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
                    new TreeWeb.Node("n_wind_leap", "High Step",
                        "Jumping costs another 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
                    new TreeWeb.Node("n_wind_crash", "Crashing Step",
                        "Dodge, then land a bare-fist hit within 5 seconds and it lands as the third bell of your combination, whatever the count stood at. Once every 12 seconds.", "TrophySkeleton"),
                }),

            new TreeWeb.Lane("n_return", "Breathing", new[]
                {
                    new TreeWeb.Node("n_ret_deep", "Deep Breath",
                        "Returning Breath restores 18 stamina instead of 10.", "MeadStaminaMedium"),
                    new TreeWeb.Node("n_ret_quick", "Even Tempo",
                        "Returning Breath's cooldown falls from 10 to 7 seconds.", "Flint"),
                    new TreeWeb.Node("n_ret_flow", "Unbroken Flow",
                        "Bare-fist attacks cost another 3% less stamina.", "LeatherScraps", Bonus.AttackCost, 0.03f),
                    new TreeWeb.Node("n_ret_calm", "Settled Lungs",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("n_ret_tireless", "Tireless",
                        "The Returning Breath hit makes your bare-fist attacks cost no stamina for 4 seconds.", "MeadStaminaMedium"),
                }),

            new TreeWeb.Lane("n_return", "Current", new[]
                {
                    new TreeWeb.Node("n_cur_step", "Flowing Step",
                        "Dodging costs another 3% less stamina.", "DeerHide", Bonus.Dodge, 0.03f),
                    new TreeWeb.Node("n_cur_poise", "Unmoved",
                        "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("n_cur_hand", "Loose Hands",
                        "Bare-fist attacks cost another 2% less stamina.", "Flint", Bonus.AttackCost, 0.02f),
                    new TreeWeb.Node("n_cur_redirect", "Redirect",
                        "A bare-fist hit landed within 5 seconds of taking an enemy hit deals 20% more damage. Once every 10 seconds.", "ArmorLeatherChest"),
                }),

            new TreeWeb.Lane("n_clear", "Clarity", new[]
                {
                    new TreeWeb.Node("n_clear_long", "Held Breath",
                        "Clear Mind lasts 3 seconds longer.", "MeadStaminaMedium"),
                    new TreeWeb.Node("n_clear_level", "Level Head",
                        "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("n_clear_swift", "Quick Settle",
                        "Clear Mind's cooldown falls from 30 to 22 seconds.", "Flint"),
                    new TreeWeb.Node("n_clear_force", "Rushing Palm",
                        "While Clear Mind holds, every bare-fist hit adds a strong knockback impulse. Large enemies resist through their mass.", "TrophyGreydwarf"),
                }),

            new TreeWeb.Lane("n_clear", "Stillness", new[]
                {
                    new TreeWeb.Node("n_calm_body", "Settled Body",
                        "Gain another 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("n_calm_guard", "Soft Guard",
                        "Blocking with bare hands costs another 5% less stamina.", "Stone", Bonus.Block, 0.05f),
                    new TreeWeb.Node("n_calm_heart", "Quiet Heart",
                        "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("n_calm", "Inner Calm",
                        "Survive an enemy hit below 30% health to restore 6 health. Once every 45 seconds; cannot save a lethal hit.", "MeadHealthMedium"),
                }),

            new TreeWeb.Lane("n_sweep", "Wide Arc", new[]
                {
                    new TreeWeb.Node("n_sweep_reach", "Longer Reach",
                        "Sweeping Palm reaches 5 metres instead of 3.", "Bronze"),
                    new TreeWeb.Node("n_sweep_hard", "Heavier Sweep",
                        "Sweeping Palm's secondary hit is capped at 14 instead of 8.", "Iron"),
                    new TreeWeb.Node("n_sweep_quick", "Quick Sweep",
                        "Sweeping Palm's cooldown falls from 8 to 6 seconds.", "Flint"),
                    new TreeWeb.Node("n_sweep_stagger", "Sweeping Force",
                        "Bare-fist attacks cause another 5% more stagger.", "Stone", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("n_sweep_circle", "Circle Sweep",
                        "Sweeping Palm strikes up to three nearby enemies instead of one.", "TrophySkeleton"),
                }),

            new TreeWeb.Lane("n_sweep", "Uprooting", new[]
                {
                    new TreeWeb.Node("n_root_force", "Rooted Force",
                        "Bare-fist attacks cause another 5% more stagger.", "Copper", Bonus.FistStagger, 0.05f),
                    new TreeWeb.Node("n_root_poise", "Deep Root",
                        "Take another 3% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("n_root_wind", "Working Breath",
                        "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
                    new TreeWeb.Node("n_root_topple", "Topple",
                        "Your bare-fist hit on an enemy that is already staggering deals 30% more damage and throws it back. Once every 8 seconds.", "TrophyGreydwarf"),
                }),

            new TreeWeb.Lane("n_parry", "Open Guard", new[]
                {
                    new TreeWeb.Node("n_parry_deep", "Steady Guard",
                        "Iron Palm restores 12 stamina instead of 6.", "MeadStaminaMedium"),
                    new TreeWeb.Node("n_parry_quick", "Ready Hands",
                        "Iron Palm's cooldown falls from 10 to 7 seconds.", "Flint"),
                    new TreeWeb.Node("n_parry_block", "Softer Guard",
                        "Blocking with bare hands costs another 5% less stamina.", "Stone", Bonus.Block, 0.05f),
                    new TreeWeb.Node("n_parry_turn", "Turn the Blow",
                        "A successful bare-hand block also throws the attacker back, along with anything else within 3 metres. Large enemies resist through their mass.", "Iron"),
                }),

            new TreeWeb.Lane("n_parry", "Unshakeable", new[]
                {
                    new TreeWeb.Node("n_shake_arm", "Toughened Arms",
                        "Gain another 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
                    new TreeWeb.Node("n_shake_poise", "Unshakeable",
                        "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
                    new TreeWeb.Node("n_shake_heart", "Steady Heart",
                        "Normal health regeneration is another 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
                    new TreeWeb.Node("n_shake_stand", "Immovable",
                        "While no enemy has hit you for 5 seconds, you take no stagger buildup at all.", "ArmorLeatherChest"),
                }),
        };

        /// <summary>
        /// Public Rogue talent list built from RogueNodes and RogueLanes. Both are declared above,
        /// including RogueLanes, which comes after the Monk core array and the spell lists. So by
        /// textual initialization order, both are set before this runs. Built once, with no setter,
        /// so every read returns the same instance. Moving this above RogueLanes would hand Build a
        /// null lane array.
        /// </summary>
        public static IReadOnlyList<Talent> Rogue { get; } = TreeWeb.Build(
            RogueNodes, RogueLanes);

        /// <summary>
        /// Public Monk talent list built once from MonkNodes and MonkLanes, both declared earlier
        /// in the file and so already set when this initializer runs. Like the other class
        /// properties, it shares its source arrays with the matching All array that Value uses. The
        /// Talent list and the bonuses Value computes therefore come from the same node data.
        /// </summary>
        public static IReadOnlyList<Talent> Monk { get; } = TreeWeb.Build(
            MonkNodes, MonkLanes);

        /// <summary>
        /// Flattened Rogue nodes for Value, declared last but still valid. Initialization has
        /// finished before anything can call Value, and by that point RogueNodes and RogueLanes
        /// above are already set. Rogue AttackCost does not appear in these arrays. Sneak totals
        /// 0.19 (0.05, 0.05, 0.05 in the core plus 0.04 in Prowler), and Stagger totals 0.21 across
        /// five entries.
        /// </summary>
        private static readonly TreeWeb.Node[] RogueAll = TreeWeb.Flatten(RogueNodes, RogueLanes);
        /// <summary>
        /// Flattened Monk nodes for Value, set after MonkNodes and MonkLanes in textual order.
        /// AttackCost for bare fists appears five times, at 0.05, 0.05, 0.03, 0.03 and 0.02, for a
        /// total of 0.18. Stagger appears six times, at 0.05, 0.05 and then 0.03 four times, for a
        /// total of 0.22. Armour is flat: 3 and 2 in the core, plus 2 each from Stillness and
        /// Unshakeable.
        /// </summary>
        private static readonly TreeWeb.Node[] MonkAll = TreeWeb.Flatten(MonkNodes, MonkLanes);
    }
}
