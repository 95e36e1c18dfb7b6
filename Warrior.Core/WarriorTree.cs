/*
 * Defines the Warrior talent tree as a fixed, read-only list of Talent nodes and finds a node by
 * its id. Each node names the id it requires, so the prerequisites form one root, discipline, with
 * six columns below it, each chained from tier 1 to tier 4. The Talent constructor's default marks
 * every tier 4 node as a capstone. The ids of the tier 4 nodes are the same strings WarriorCombat
 * passes to Has, so renaming one here breaks that talent's combat effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>
/// Warrior's talent tree: a root talent and six columns, each four tiers deep and
/// gated on the tier before. Second Wind and Defiance trigger on an enemy hit.
/// </summary>
public static class WarriorTree
{
    /// <summary>
    /// Scans the list in order and returns null for an unknown or null id. The ids in the list are
    /// all distinct, so a match is unique.
    /// </summary>
    public static Talent Find(string id) => Talents.FirstOrDefault(t => t.Id == id);

    /// <summary>
    /// Array.AsReadOnly keeps callers from replacing entries through this list. Entries run root
    /// first and then column by column, in tier order. The root alone has a null prerequisite,
    /// branch -1 and tier 0. No entry passes health, stamina or lane values, so those stay at 0 and
    /// the empty string. The numbers in each description are plain text and nothing here computes
    /// them; the tier 4 figures match the literals in WarriorCombat, for example Shieldwall's 8
    /// stamina and 10-second cooldown in OnBlock.
    /// </summary>
    public static IReadOnlyList<Talent> Talents { get; } = Array.AsReadOnly(new[]
    {
        // Column -1 - discipline: the tree's foundation, unlocked outright.
        new Talent("discipline", "Discipline", "Melee attacks cost 3% less stamina.",
            null, "SwordBronze", -1, 0),

        // Column 0 - arms: the shield hand.
        new Talent("guard", "Steady Guard", "Blocking costs 5% less stamina.",
            "discipline", "ShieldWood", 0, 1),
        new Talent("bulwark", "Bulwark", "Blocking costs another 5% less stamina.",
            "guard", "ShieldBanded", 0, 2),
        new Talent("brace", "Brace", "Take 10% less stagger buildup.",
            "bulwark", "HelmetIron", 0, 3),
        new Talent("shieldwall", "Shieldwall",
            "A successful enemy block restores 8 stamina and pushes enemies within 4 metres away. Once every 10 seconds. Failed or broken blocks do not count.",
            "brace", "ShieldBlackmetalTower", 0, 4),

        // Column 1 - prowess: quicker hands.
        new Talent("economy", "Economy of Motion", "Melee attacks cost another 5% less stamina.",
            "discipline", "AxeBronze", 1, 1),
        new Talent("momentum", "Momentum", "A direct melee kill restores 4 stamina. Once every 10 seconds.",
            "economy", "AxeIron", 1, 2),
        new Talent("followthrough", "Follow Through", "Momentum restores 2 additional stamina.",
            "momentum", "Battleaxe", 1, 3),
        new Talent("battletrance", "Battle Trance",
            "A direct melee kill grants 6 seconds of Battle Trance: half melee stamina costs and a 25% chance for melee critical hits dealing 50% extra damage. Once every 15 seconds.",
            "followthrough", "BattleaxeCrystal", 1, 4),

        // Column 2 - lethal strikes.
        new Talent("precision", "Precision", "Deal 2% more melee damage.",
            "discipline", "KnifeFlint", 2, 1),
        new Talent("edge", "Honed Edge", "Deal another 3% melee damage.",
            "precision", "SwordIron", 2, 2),
        new Talent("leverage", "Leverage", "Melee hits cause 10% more stagger buildup.",
            "edge", "MaceIron", 2, 3),
        new Talent("riposte", "Riposte",
            "Block an enemy hit to empower your next melee hit within 5 seconds: +20% damage and a 6-second bleed worth 20% of the hit (up to 30 damage). One target; wounds do not stack. Once every 10 seconds.",
            "leverage", "SwordSilver", 2, 4),

        // Column 3 - mobility.
        new Talent("footwork", "Footwork", "Dodging costs 5% less stamina.",
            "discipline", "ArmorLeatherLegs", 3, 1),
        new Talent("trailblazer", "Trailblazer", "Running costs 5% less stamina.",
            "footwork", "CapeDeerHide", 3, 2),
        new Talent("lightstep", "Light Step", "Jumping costs 10% less stamina.",
            "trailblazer", "CapeFeather", 3, 3),
        new Talent("windstride", "Windstride",
            "Press jump again in midair for one extra jump at no extra stamina cost. Land to recharge. Starting a dodge also grants 3 seconds of free running, once every 10 seconds.",
            "lightstep", "CapeWolf", 3, 4),

        // Column 4 - vitality: health and endurance.
        new Talent("breath", "Measured Breath", "Stamina regenerates 3% faster while it can normally regenerate.",
            "discipline", "MeadStaminaMinor", 4, 1),
        new Talent("recuperation", "Recuperation", "Normal health regeneration is 5% faster.",
            "breath", "MeadHealthMinor", 4, 2),
        new Talent("endurance", "Endurance", "Running costs another 5% less stamina.",
            "recuperation", "MeadStaminaMedium", 4, 3),
        new Talent("secondwind", "Second Wind",
            "Direct melee kills heal 3 health. Survive an enemy hit below 30% health to recover 8 health and 20 stamina, once every 60 seconds. Cannot prevent a lethal hit.",
            "endurance", "MeadHealthMedium", 4, 4),

        // Column 5 - resilience: the body keeps its footing.
        new Talent("poise", "Poise", "Take 5% less stagger buildup.",
            "discipline", "HelmetBronze", 5, 1),
        new Talent("grit", "Grit", "Take 2% less physical damage from enemy hits.",
            "poise", "ArmorBronzeChest", 5, 2),
        new Talent("ironhide", "Ironhide", "Gain 2 armour while Warrior is active.",
            "grit", "ArmorIronChest", 5, 3),
        new Talent("defiance", "Defiance",
            "Survive an enemy hit below 30% health: for 4 seconds, prevent new stagger and return 25% of incoming damage as blunt damage (up to 20, once per 0.5 seconds). Once every 45 seconds.",
            "ironhide", "HelmetDrake", 5, 4),
    });
}
