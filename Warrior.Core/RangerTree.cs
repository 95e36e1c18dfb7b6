/*
 * Defines the Ranger's talent web and its single class spell as fixed data, and answers stat
 * queries from that data. A trunk of 25 nodes and 12 lanes are declared as arrays. TreeWeb.Build
 * turns them into the public Talents list, and TreeWeb.Flatten turns them into the private All
 * array. Value reads All for a given Bonus, but only for a Progression whose class is the Ranger.
 * Nodes tagged Bonus.None carry no amount; the behaviour their text describes is not computed
 * here.
 */
using System;
using System.Collections.Generic;

namespace Warrior.Core
{
    /// <summary>The Ranger's Valheim-native web: a trunk of steady fieldcraft common to every reach and
    /// fan-out lanes it may walk at once, so a hunter is never locked into a single answer. One real
    /// spell, Piercing Shot, is carried behind it.</summary>
    public static class RangerTree
    {
        /// <summary>The tree's state for the Ranger, and nothing at all for anyone else.</summary>
        public static float Value(Progression state, Bonus bonus)
        {
            // The comparison is ordinal and case-sensitive, so only the exact id "ranger" passes.
            // Any other class, including "Ranger", gets 0 for every bonus, whatever talents its
            // state holds. This id must stay the same as the "ranger" argument given to the
            // ClassSpell below.
            if (state.ClassId != "ranger") return 0f;
            // Passes All, the flattened trunk and lane nodes, along with the caller's state and
            // bonus. Whatever TreeWeb.Value returns is the Ranger's answer.
            return TreeWeb.Value(All, state, bonus);
        }

        /// <summary>
        /// The spell's id "r_pierce" is also the id of a trunk node and of two lane anchors. Its
        /// numbers 12, 40, 4 and 25 match the cooldown, damage, target count and stamina quoted in
        /// that node's description. Nothing ties the two together, so a change to either must be
        /// copied to the other by hand.
        /// </summary>
        public static IReadOnlyList<ClassSpell> Spells { get; } = Array.AsReadOnly(new[]
        { new ClassSpell("r_pierce", "Piercing Shot", "ArrowSilver",
            "loose a conjured arrow that passes through the enemies in its line, with no bow.",
            0f, 12f, 40f, 4, SpellKind.Pierce, "ranger", 0f, 25f) });

        /// <summary>
        /// Each node gives an id, a display name, a description, an item-style icon name, a Bonus
        /// kind and an amount. Percentages are stored as fractions, so "3% less" is 0.03f. Flat
        /// gains are stored as plain numbers, such as 5f maximum stamina. The amount and the
        /// wording are kept in agreement by hand only. The trunk alone gives AttackCost the amounts
        /// 0.03, 0.04 and 0.03.
        /// </summary>
        private static readonly TreeWeb.Node[] Trunk =
        {
            new TreeWeb.Node("r_focus", "Focus", "Bow and crossbow attacks cost 3% less stamina.", "Bow", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("r_aim", "Keen Aim", "Bow and crossbow shots deal 2% more damage.", "ArrowFlint", Bonus.Damage, 0.02f),
            new TreeWeb.Node("r_sight", "True Sight", "Bow and crossbow shots deal another 3% damage.", "ArrowBronze", Bonus.Damage, 0.03f),
            new TreeWeb.Node("r_flight", "True Flight", "Bow and crossbow projectiles travel 10% faster.", "ArrowIron", Bonus.Flight, 0.10f),
            new TreeWeb.Node("r_deadeye", "Deadeye", "Every third bow or crossbow hit on the same enemy critically hits for 35% extra. Land each within 8 seconds; changing targets restarts the sequence.", "BowDraugrFang", Bonus.None, 0f),
            new TreeWeb.Node("r_fletching", "Fletching", "Bow and crossbow attacks cost another 4% less stamina.", "Feathers", Bonus.AttackCost, 0.04f),
            new TreeWeb.Node("r_patience", "Patience", "Sneaking costs 5% less stamina.", "CapeTrollHide", Bonus.Sneak, 0.05f),
            new TreeWeb.Node("r_tension", "Measured Tension", "Bow and crossbow attacks cost another 3% less stamina.", "BowFineWood", Bonus.AttackCost, 0.03f),
            new TreeWeb.Node("r_barbed", "Barbed Shot", "A bow or crossbow hit wounds its target for 6 seconds, dealing 20% of the hit as bleed, up to 12. Every 8 seconds; wounds refresh rather than stack.", "ArrowObsidian", Bonus.None, 0f),
            new TreeWeb.Node("r_weight", "Weighted Tips", "Bow and crossbow hits cause 5% more stagger buildup.", "ArrowWood", Bonus.Impact, 0.05f),
            new TreeWeb.Node("r_drive", "Driving Shot", "Bow and crossbow hits cause another 5% stagger buildup.", "ArrowNeedle", Bonus.Impact, 0.05f),
            new TreeWeb.Node("r_brace", "Archer's Brace", "Take 5% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("r_concussive", "Concussive Shot", "A bow or crossbow hit adds a strong knockback impulse, creating room to reposition. Once every 8 seconds. Large enemies resist it through their normal mass.", "BowHuntsman", Bonus.None, 0f),
            new TreeWeb.Node("r_dodge", "Sidestep", "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, 0.05f),
            new TreeWeb.Node("r_run", "Long Stride", "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
            new TreeWeb.Node("r_jump", "Spring Step", "Jumping costs 10% less stamina.", "CapeFeather", Bonus.Jump, 0.10f),
            new TreeWeb.Node("r_evasive", "Evasive Shot", "Starting a dodge primes your next bow or crossbow hit within 5 seconds to restore 12 stamina. Every 10 seconds; a miss does not consume it.", "ArmorRootLegs", Bonus.None, 0f),
            new TreeWeb.Node("r_breath", "Hunter's Breath", "Stamina regenerates 3% faster while it can normally regenerate.", "MeadStaminaMinor", Bonus.Regen, 0.03f),
            new TreeWeb.Node("r_stalk", "Hunting Endurance", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "ArmorTrollLeatherLegs", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("r_recover", "Trail Hardened", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
            new TreeWeb.Node("r_pierce", "Piercing Shot", "Loose a conjured arrow with no bow or ammunition. It passes through up to four enemies in a line for 40 piercing each. 25 stamina, every 12 seconds.", "ArrowSilver", Bonus.None, 0f),
            new TreeWeb.Node("r_swim", "Riverwalker", "Swimming costs 10% less stamina.", "DeerHide", Bonus.Swim, 0.10f),
            new TreeWeb.Node("r_endurance", "Wanderer", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "CapeWolf", Bonus.MaximumStamina, 5f),
            new TreeWeb.Node("r_balance", "Sure Footing", "Take another 5% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.05f),
            new TreeWeb.Node("r_trailward", "Trailward", "Absorb up to 20 damage from a fall. Once every 30 seconds. Smaller falls can become harmless; dangerous drops can still hurt or kill you.", "CapeLox", Bonus.None, 0f),
        };

        /// <summary>
        /// Each lane gives an anchor id, a lane name and its nodes. There are twelve lanes, two for
        /// each of six trunk ids. Ten lanes hold four nodes, and Hunter's Mark and Wanderer hold
        /// five. Where a lane node's text says "another", it stacks with trunk nodes of the same
        /// Bonus kind. Nodes that only retune a trunk effect, such as a cooldown of 8 becoming 6,
        /// are Bonus.None and carry no amount.
        /// </summary>
        private static readonly TreeWeb.Lane[] Lanes =
        {
            new TreeWeb.Lane("r_pierce", "Long Shot", new[]
            { new TreeWeb.Node("r_shot_draw", "Full Draw", "Piercing Shot deals 25% more damage.", "ArrowIron", Bonus.None, 0f),
              new TreeWeb.Node("r_shot_line", "True Line", "Piercing Shot passes through one additional enemy.", "ArrowObsidian", Bonus.None, 0f),
              new TreeWeb.Node("r_shot_nock", "Swift Nock", "Piercing Shot's cooldown falls from 12 to 9 seconds.", "BowFineWood", Bonus.None, 0f),
              new TreeWeb.Node("r_shot_split", "Splitting Shot", "Piercing Shot looses two conjured arrows side by side instead of one. Each pierces its own line and leaves nothing behind.", "BowDraugrFang", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_pierce", "Quarry", new[]
            { new TreeWeb.Node("r_quarry_keen", "Keen Quarry", "Bow and crossbow shots deal another 2% damage.", "ArrowBronze", Bonus.Damage, 0.02f),
              new TreeWeb.Node("r_quarry_tips", "Heavy Tips", "Bow and crossbow hits cause another 5% stagger buildup.", "ArrowNeedle", Bonus.Impact, 0.05f),
              new TreeWeb.Node("r_quarry_lungs", "Long Lungs", "Stamina regenerates another 2% faster while it can normally regenerate.", "MeadStaminaMedium", Bonus.Regen, 0.02f),
              new TreeWeb.Node("r_ricochet", "Ricochet", "A bow or crossbow hit also strikes one other enemy within 6 metres for 30% of the hit, up to 15 piercing. Every 10 seconds; it triggers no further shot effects.", "ArrowSilver", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_deadeye", "Marksman", new[]
            { new TreeWeb.Node("r_dead_deep", "Killing Shot", "Deadeye's critical hit deals 55% extra damage instead of 35%.", "ArrowIron", Bonus.None, 0f),
              new TreeWeb.Node("r_dead_hold", "Long Sight", "Deadeye's sequence holds for 12 seconds between hits instead of 8.", "BowHuntsman", Bonus.None, 0f),
              new TreeWeb.Node("r_dead_keen", "Keener Eye", "Bow and crossbow shots deal another 2% damage.", "ArrowBronze", Bonus.Damage, 0.02f),
              new TreeWeb.Node("r_dead_far", "Distant Shot", "Your bow and crossbow hits deal up to 25% more damage the further away the enemy is, reaching full value at 40 metres.", "BowDraugrFang", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_deadeye", "Fletcher", new[]
            { new TreeWeb.Node("r_fletch_shaft", "True Shafts", "Bow and crossbow shots deal another 2% damage.", "ArrowFlint", Bonus.Damage, 0.02f),
              new TreeWeb.Node("r_fletch_cost", "Light Draw", "Bow and crossbow attacks cost another 3% less stamina.", "Feathers", Bonus.AttackCost, 0.03f),
              new TreeWeb.Node("r_fletch_fast", "Swift Shafts", "Bow and crossbow projectiles travel another 10% faster.", "ArrowNeedle", Bonus.Flight, 0.10f),
              new TreeWeb.Node("r_fletch_pin", "Pinning Shot", "A bow or crossbow hit slows its enemy for 3 seconds. Once every 10 seconds.", "ArrowObsidian", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_barbed", "Hunter's Mark", new[]
            { new TreeWeb.Node("r_barb_deep", "Deep Barbs", "Barbed Shot's wound is capped at 18 instead of 12.", "ArrowObsidian", Bonus.None, 0f),
              new TreeWeb.Node("r_barb_quick", "Quick Barbs", "Barbed Shot's cooldown falls from 8 to 6 seconds.", "ArrowFlint", Bonus.None, 0f),
              new TreeWeb.Node("r_barb_long", "Slow Bleed", "Barbed Shot's wound runs four seconds longer at the same rate: five ticks instead of three.", "Bloodbag", Bonus.None, 0f),
              new TreeWeb.Node("r_barb_keen", "Sharpened Heads", "Bow and crossbow shots deal another 2% damage.", "ArrowIron", Bonus.Damage, 0.02f),
              new TreeWeb.Node("r_barb_hunt", "Blood Trail", "Your shots on an enemy already bleeding from Barbed Shot deal 15% more damage.", "ArrowSilver", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_barbed", "Trapper", new[]
            { new TreeWeb.Node("r_trap_tips", "Barbed Heads", "Bow and crossbow hits cause another 5% stagger buildup.", "ArrowWood", Bonus.Impact, 0.05f),
              new TreeWeb.Node("r_trap_cost", "Practised Nock", "Bow and crossbow attacks cost another 2% less stamina.", "BowFineWood", Bonus.AttackCost, 0.02f),
              new TreeWeb.Node("r_trap_wind", "Woodsman's Lungs", "Stamina regenerates another 2% faster while it can normally regenerate.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
              new TreeWeb.Node("r_trap_crip", "Crippling Shot", "Your hit on an enemy already bleeding from Barbed Shot also slows it for 3 seconds. Once every 12 seconds.", "ArrowNeedle", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_concussive", "Impact", new[]
            { new TreeWeb.Node("r_conc_force", "Full Force", "Concussive Shot's knockback is half again as strong.", "ArrowWood", Bonus.None, 0f),
              new TreeWeb.Node("r_conc_quick", "Quick Reset", "Concussive Shot's cooldown falls from 8 to 6 seconds.", "ArrowFlint", Bonus.None, 0f),
              new TreeWeb.Node("r_conc_tips", "Driving Heads", "Bow and crossbow hits cause another 5% stagger buildup.", "ArrowNeedle", Bonus.Impact, 0.05f),
              new TreeWeb.Node("r_conc_wave", "Scattering Shot", "Concussive Shot also throws back every other enemy within 3 metres of the one you hit. Large enemies resist through their mass.", "BowHuntsman", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_concussive", "Woodcraft", new[]
            { new TreeWeb.Node("r_wood_hide", "Hunter's Leathers", "Gain 2 armour.", "ArmorLeatherChest", Bonus.Armour, 2f),
              new TreeWeb.Node("r_wood_poise", "Set Stance", "Take another 3% less stagger buildup.", "HelmetLeather", Bonus.Stagger, 0.03f),
              new TreeWeb.Node("r_wood_heart", "Hardy", "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, 0.05f),
              new TreeWeb.Node("r_wood_calm", "Break Away", "Survive an enemy hit below 30% health to restore 8 health, and enemies within 20 metres lose track of you. Once every 45 seconds; cannot save a lethal hit.", "CapeTrollHide", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_evasive", "Skirmish", new[]
            { new TreeWeb.Node("r_eva_deep", "Deep Draught", "Evasive Shot restores 24 stamina instead of 12.", "MeadStaminaMedium", Bonus.None, 0f),
              new TreeWeb.Node("r_eva_quick", "Quick Feet", "Evasive Shot's cooldown falls from 10 to 7 seconds.", "ArmorLeatherLegs", Bonus.None, 0f),
              new TreeWeb.Node("r_eva_roll", "Loose Roll", "Dodging costs another 3% less stamina.", "ArmorRootLegs", Bonus.Dodge, 0.03f),
              new TreeWeb.Node("r_eva_ready", "Rolling Draw", "The Evasive Shot also deals 25% more damage.", "ArrowIron", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_evasive", "Pathfinder", new[]
            { new TreeWeb.Node("r_path_run", "Long Legs", "Running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
              new TreeWeb.Node("r_path_jump", "Sure Leap", "Jumping costs another 5% less stamina.", "CapeFeather", Bonus.Jump, 0.05f),
              new TreeWeb.Node("r_path_swim", "Strong Swimmer", "Swimming costs another 10% less stamina.", "DeerHide", Bonus.Swim, 0.10f),
              new TreeWeb.Node("r_path_snap", "Snapshot", "For 5 seconds after a dodge your bow and crossbow attacks cost no stamina and your projectiles fly 50% faster. Once every 12 seconds.", "BowFineWood", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_trailward", "Treadlight", new[]
            { new TreeWeb.Node("r_tread_light", "Lighter Landing", "Trailward absorbs up to 30 fall damage instead of 20.", "CapeLox", Bonus.None, 0f),
              new TreeWeb.Node("r_tread_quick", "Quick Recovery", "Trailward's cooldown falls from 30 to 20 seconds.", "ArmorTrollLeatherLegs", Bonus.None, 0f),
              new TreeWeb.Node("r_tread_jump", "Springheel", "Jumping costs another 5% less stamina.", "Feathers", Bonus.Jump, 0.05f),
              new TreeWeb.Node("r_tread_drop", "Falling Shot", "A bow or crossbow hit landed while you are off the ground deals 30% more damage. Once every 10 seconds.", "ArrowSilver", Bonus.None, 0f) }),
            new TreeWeb.Lane("r_trailward", "Wanderer", new[]
            { new TreeWeb.Node("r_wan_swim", "River Legs", "Swimming costs another 10% less stamina.", "CapeWolf", Bonus.Swim, 0.10f),
              new TreeWeb.Node("r_wan_run", "Tireless Stride", "Running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, 0.03f),
              new TreeWeb.Node("r_wan_poise", "Steady Footing", "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, 0.03f),
              new TreeWeb.Node("r_wan_wind", "Long Wind", "Stamina regenerates another 2% faster while it can normally regenerate.", "MeadStaminaMinor", Bonus.Regen, 0.02f),
              new TreeWeb.Node("r_wan_endure", "Endurance", "While below half stamina, your bow and crossbow attacks cost 40% less stamina.", "ArmorTrollLeatherLegs", Bonus.None, 0f) })
        };

        /// <summary>
        /// Static initialisers run in textual order, so Trunk and Lanes must stay declared above
        /// this line. If either were moved below it, Build and Flatten would receive null.
        /// </summary>
        public static IReadOnlyList<Talent> Talents { get; } = TreeWeb.Build(Trunk, Lanes);
        /// <summary>
        /// All is built once from the same arrays as Talents. Value reads it, so both views
        /// describe the same set of nodes.
        /// </summary>
        private static readonly TreeWeb.Node[] All = TreeWeb.Flatten(Trunk, Lanes);
    }
}
