/*
 * Defines the catalogue of playable classes, each built from six named branches and a talent list
 * supplied by per-class tree types. The constructor extends every class that has branches with a
 * shared DEFENSE branch: the branch name is appended and DefenseTree adds four chained defense
 * talents whose branch index equals the count of original branches, which is 6 for every listed
 * class. Lookups by class id or talent id use ordinal string equality and return null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>A playable class with its branches and talents.</summary>
public sealed class ClassDefinition
{
    public string Id { get; }
    public string Name { get; }
    public string Description { get; }
    /// <summary>
    /// Ends with the appended "DEFENSE" entry whenever the class has any branches.
    /// </summary>
    public IReadOnlyList<string> Branches { get; }
    /// <summary>
    /// Original talents followed by the four defense talents; an empty branch array leaves the list
    /// as given.
    /// </summary>
    public IReadOnlyList<Talent> Talents { get; }
    public string UnlockRequirement { get; }
    /// <summary>Prefab name of the equipment shown on this class's selection button.</summary>
    public string Icon { get; }

    public ClassDefinition(string id, string name, string description, string[] branches,
        IReadOnlyList<Talent> talents, string unlockRequirement = "", string icon = "")
    {
        Id = id;
        Name = name;
        Description = description;
        // "DEFENSE" lands at index branches.Length, the same index DefenseTree.Append gives the
        // new talents as their Branch.
        Branches = Array.AsReadOnly(branches.Length == 0 ? branches : branches.Concat(["DEFENSE"]).ToArray());
        // Append needs exactly one talent without a prerequisite to root the chain, and its text
        // lookup throws for a class id it has no case for, so a new class needs both.
        Talents = branches.Length == 0 ? talents : DefenseTree.Append(id, talents, branches.Length);
        UnlockRequirement = unlockRequirement;
        // Falls back to the icon of the first original talent, then to an empty string; the ranger
        // and hunter entries rely on this.
        Icon = icon.Length > 0 ? icon : talents.FirstOrDefault()?.Icon ?? "";
    }

    /// <summary>
    /// Searches the extended list, so defense talent ids such as "mage_defense_2" resolve too.
    /// </summary>
    public Talent? Find(string id) => Talents.FirstOrDefault(t => t.Id == id);
}

/// <summary>Catalogue of all playable classes.</summary>
public static class Classes
{
    /// <summary>All playable classes, in selection order.</summary>
    public static IReadOnlyList<ClassDefinition> All { get; } = Array.AsReadOnly(new[]
    {
        new ClassDefinition("huscarl", "Huscarl", "A sworn household warrior. Master your weapons, punish openings and carry the fight forward.", ["COUNTER", "BREAKER", "ADVANCE", "FOOTWORK", "COMPOSURE", "MASTERY"], VikingTrees.Huscarl, icon: "SwordIron"),
        new ClassDefinition("shieldbearer", "Shieldbearer", "Stand in the shield wall. Turn successful shield blocks into counters and protection for nearby allies. No bows.", ["WALL", "COUNTER", "RALLY", "REBUKE", "RESOLVE", "SHELTER"], VikingTrees.Shieldbearer, icon: "ShieldBanded"),
        new ClassDefinition("valkyrie", "Valkyrie", "Rise above the battle. Strike from the air, reach the wounded and shield those who still fight. No bows.", ["WINGS", "SKYSTRIKE", "DESCENT", "MERCY", "SPEAR", "WINDWARD"], VikingTrees.Valkyrie, icon: "SpearWolfFang"),
        new ClassDefinition("ranger", "Ranger", "Keep your distance. Place your shots. Find a path through the wilds. No metal armour.", ["PRECISION", "BARBS", "IMPACT", "SKIRMISH", "HUNT", "TRAIL"], RangerTree.Talents, icon: ""),
        new ClassDefinition("mage", "Mage", "Build your Eitr reserve. Unlock elemental spells at the ends of your branches. No metal armour.", ["EMBER", "FROST", "STORM", "CINDERS", "RIME", "TEMPEST"], MageTree.Talents, icon: "StaffFireball"),
        new ClassDefinition("warlock", "Warlock", "Offer blood for protection. Bind the dead, drain enemies and weave curses. No metal armour.", ["BLOOD", "BONE", "GRAVE", "HUNGER", "COVEN", "HEX"], WarlockTree.Talents, icon: "StaffShield"),
        new ClassDefinition("rogue", "Rogue", "Stealth, opening strikes and evasive footwork. One-handed weapons and the bow family, with the pickaxe kept for mining. No shields or metal armour.", ["AMBUSH", "WOUNDS", "COUNTER", "SHADOW", "ESCAPE", "LANDING"], MartialTrees.Rogue, icon: "KnifeFlint"),
        new ClassDefinition("monk", "Monk", "Fight with bare fists or a claw, and gather bare-handed. Build combinations and turn defence into openings. No other weapons, shields or metal armour.", ["COMBINATION", "PALM", "FLOW", "CALM", "SWEEP", "GUARD"], MartialTrees.Monk, icon: "FistFenrirClaw"),
        new ClassDefinition("hunter", "Hunter", "Fight alongside a permanent wolf companion. Call it back after death; strengthen your bond as you grow.", ["FANGS", "PACK", "PURSUIT", "VIGOR", "CARE", "KINSHIP"], HunterTree.Talents, icon: ""),
        new ClassDefinition("berserker", "Berserker", "Fight with paired axes, and carry a single axe or pickaxe to gather. Build brutal combinations and turn evasions into counterattacks.", ["FRENZY", "REND", "IMPACT", "COUNTER", "BLOOD", "CLEAVE"], MartialTrees.Berserker, "Equip a pair of dual-wielded axes to unlock.", icon: "AxeEarly"),
        new ClassDefinition("highlander", "Highlander", "Fight with two-handed swords, and carry a single axe or pickaxe to gather. An executioner: wait for the swing, mark what is dying, and finish it outright.", ["EXECUTION", "HEFT", "MORTAL", "BREAK", "RESOLVE", "HEADSMAN"], MartialTrees.Highlander, "Equip a two-handed sword to unlock.", icon: "THSwordKrom"),
        new ClassDefinition("breaker", "Breaker", "Fight with two-handed axes, and carry a pickaxe to mine. A breaker: crack an enemy open blow by blow, then spend the damage the moment it loses its footing.", ["FRACTURE", "SHATTER", "QUAKE", "ANVIL", "ENDURE", "SUNDER"], MartialTrees.Breaker, "Equip a two-handed axe to unlock.", icon: "Battleaxe"),
        new ClassDefinition("dragonsworn", "Dragonsworn", "Fight alongside a young dragon of Moder's brood. It climbs while you wait and you spend the height on one stoop. No metal armour.", ["SCALES", "RIME", "ALTITUDE", "STOOP", "BROOD", "KINSHIP"], DragonTree.Talents, "Carry a dragon tear to unlock.", icon: "TrophyDragonQueen"),
    });

    /// <summary>
    /// Returns null for an unknown id; the comparison is case-sensitive.
    /// </summary>
    public static ClassDefinition? Find(string id) => All.FirstOrDefault(c => c.Id == id);
}
