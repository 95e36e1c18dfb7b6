/*
 * Holds the Warlock's spells and talent-tree data, and derives Warlock numbers from a Progression:
 * extra Eitr, regen, summon health and damage, curse strength, ward size and Siphon healing. Trunk
 * and Lanes are built into Talents and flattened into All, which Value sums per Bonus; Value
 * returns 0 whenever Warlock is not the active class. Nodes with Bonus.None carry an amount of 0,
 * and code such as ClassMagic reads them through s.Has. Static initializers run in textual order,
 * so Spells must come before Trunk, and Trunk and Lanes must come before Talents, All and MaxWard.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

public static class WarlockTree
{
    /// <summary>
    /// Position matters: Trunk places spells 0 to 5 through Cast(index), so reordering the array
    /// changes which spell each trunk node carries. Descriptions feed no arithmetic, so a number
    /// changed in a description must also be changed in the code that uses it.
    /// </summary>
    public static IReadOnlyList<ClassSpell> Spells { get; } = Array.AsReadOnly(new[] {
        new ClassSpell("w_ward", "Blood Ward", "StaffShield", "shield yourself for 20s, absorbing up to 35 damage. A stronger native barrier wins.", 18, 25, 35, 1, SpellKind.Ward, "warlock", .10f),
        new ClassSpell("w_guardian", "Raise Guardian", "StaffSkeleton", "raise a sword skeleton. At the shared summon limit, replace your oldest summon.", 25, 30, 80, 1, SpellKind.Guardian, "warlock", .10f),
        new ClassSpell("w_archer", "Raise Archer", "StaffSkeleton", "raise an archer skeleton. At the shared summon limit, replace your oldest summon.", 25, 30, 55, 1, SpellKind.Archer, "warlock", .10f),
        new ClassSpell("w_siphon", "Siphon", "StaffOrbofAhri", "strike one enemy within 20m for 18 piercing, restoring 25% of the health damage dealt, up to 4.", 18, 8, 18, 1, SpellKind.Siphon, "warlock"),
        new ClassSpell("w_pact", "Crimson Pact", "StaffShield", "ward yourself and allies within 6m for 20s, absorbing 35 damage each. Shares Blood Ward.", 28, 30, 35, 1, SpellKind.Pact, "warlock", .10f),
        new ClassSpell("w_wither", "Wither", "StaffOrbofAhri", "curse one enemy within 20m for 8s: its attacks deal 20% less damage, 10% for a boss.", 20, 15, 0, 1, SpellKind.Wither, "warlock", .10f),
        new ClassSpell("w_unsummon", "Unsummon", "StaffSkeleton", "dismiss all of your Warlock summons.", 0, 0, 0, 1, SpellKind.Unsummon, "warlock"),
        new ClassSpell("w_recall", "Teleport Summons to Me", "StaffSkeleton", "bring your Warlock summons to clear ground nearby without healing them.", 0, 0, 0, 1, SpellKind.RecallSummons, "warlock")
    });
    /// <summary>
    /// Searches only Warlock spells and returns null when the id is absent.
    /// </summary>
    public static ClassSpell? Find(string id) => Spells.FirstOrDefault(s => s.Id == id);
    /// <summary>
    /// Turns a spell into a bonus-free trunk node with the spell's id, the same string each Lane
    /// takes as its first argument.
    /// </summary>
    static TreeWeb.Node Cast(int index) { var s = Spells[index]; return new(s.Id, s.Name, s.Description, s.Staff, Bonus.None, 0); }

    /// <summary>Summed warlock wisdom. Unlocked only while Warlock is the active class.</summary>
    public static float Value(Progression s, Bonus bonus) => s.ClassId == "warlock" ? TreeWeb.Value(All, s, bonus) : 0;
    /// <summary>
    /// The tree's Bonus.Eitr nodes total 75: 20 from w_pactroot and 55 from the other seven.
    /// </summary>
    public static float Eitr(Progression s) => Value(s, Bonus.Eitr);
    /// <summary>
    /// The two EitrRegen nodes give 0.05 each, so the factor ranges from 1 to 1.1.
    /// </summary>
    public static float RegenMultiplier(Progression s) => 1 + Value(s, Bonus.EitrRegen);
    /// <summary>
    /// Summons use the plain 1%-per-level step, not the mage step.
    /// </summary>
    public static float LevelPower(Progression s) => ClassMagic.LevelPower(s);
    /// <summary>
    /// PetHealth amounts are whole percents, hence the division by 100. A base of 80 at level 11
    /// with 30 PetHealth gives 80 × 1.1 × 1.3 = 114.4.
    /// </summary>
    public static float SummonHealth(Progression s, float baseHealth) => baseHealth * LevelPower(s) * (1 + Value(s,Bonus.PetHealth) / 100);
    /// <summary>
    /// Skill is clamped to 0–100 and adds up to 25%. Level 1, 35 PetDamage (all three nodes) and
    /// skill 100 give 0.2 × 1.35 × 1.25 = 0.3375.
    /// </summary>
    public static float SummonDamage(Progression s, float skill) => .2f * LevelPower(s) * (1 + Value(s,Bonus.PetDamage) / 100) * (1 + .25f * Math.Max(0, Math.Min(100, skill)) / 100);
    /// <summary>
    /// The reduction 1 − baseStrength scales with level and is capped at 0.6, or 0.3 for a boss.
    /// 0.8 at level 11 becomes 1 − 0.22 = 0.78, while 0.65 at level 101 would reach 0.7 and is held
    /// at the cap, giving 0.4.
    /// </summary>
    public static float CurseStrength(Progression s, float baseStrength, bool boss) => 1 - Math.Min(boss ? .3f : .6f, (1 - baseStrength) * LevelPower(s));
    /// <summary>
    /// The 35 base, the Ward bonus, the pact term and the 0.1-per-skill term add up before level
    /// scaling. With all four Ward nodes (40), w_pac_deep on a pact, skill 100 and level 1, the
    /// ward is 35 + 40 + 15 + 10 = 100.
    /// </summary>
    public static float Ward(Progression s, float skill, bool pact = false) => (35 + Value(s, Bonus.Ward) + (pact && s.Has("w_pac_deep") ? 15 : 0) + Math.Max(0, Math.Min(100, skill)) * .1f) * LevelPower(s);
    /// <summary>Siphon healing for the damage that reached health. The natural 4-point cap stays default.</summary>
    public static float SiphonHealing(float before, float after, float cap) => Math.Min(cap, Math.Max(0, Math.Min(before, before - after)) * .25f);
    /// <summary>
    /// Health damage is before − after, clamped to between 0 and before, and a quarter of it is
    /// returned up to the cap. Going from 30 to 10 gives min(4, 5) = 4; going from 10 to −5 counts
    /// only 10 and gives 2.5.
    /// </summary>
    public static float SiphonHealing(float before, float after) => SiphonHealing(before, after, 4);

    /// <summary>
    /// After w_pactroot the nodes come in groups of four, each ending with a Cast node for spells 0
    /// to 5 in turn. The last number is the amount added to the node's Bonus. Bonus.None nodes such
    /// as w_hunger are read through s.Has checks; w_hunger is checked in ClassMagic.DamageBonus.
    /// </summary>
    static readonly TreeWeb.Node[] Trunk =
    {
        new("w_pactroot","Blood Awakening","Gain 20 maximum Eitr while Warlock is active, adding to food Eitr and regenerating naturally. Blood spells unlock only at capstones, earliest at level 6.","Eitr",Bonus.Eitr,20),
        new("w_well","Crimson Well","Gain 5 maximum Eitr.","Bloodbag",Bonus.Eitr,5), new("w_grip","Steady Grip","Melee attacks cost 3% less stamina while Warlock is active.","Flint",Bonus.AttackCost,.03f), new("w_barrier","Woven Blood","Your class wards absorb 5 additional damage.","Bloodbag",Bonus.Ward,5), Cast(0),
        new("w_bonewell","Bone Well","Gain 5 maximum Eitr.","BoneFragments",Bonus.Eitr,5), new("w_stride","Gravewalker","Running costs 5% less stamina.","CapeDeerHide",Bonus.Run,.05f), new("w_binding","Firm Binding","Class summons gain 10% maximum health.","TrophySkeleton",Bonus.PetHealth,10f), Cast(1),
        new("w_hollow","Hollow Vessel","Gain 5 maximum Eitr.","BoneFragments",Bonus.Eitr,5), new("w_step","Quiet Step","Sneaking costs 10% less stamina.","CapeTrollHide",Bonus.Sneak,.10f), new("w_command","Dark Command","Class summons deal 10% more damage.","TrophySkeleton",Bonus.PetDamage,10f), Cast(2),
        new("w_reserve","Deep Vein","Gain 10 maximum Eitr.","Sap",Bonus.Eitr,10), new("w_recovery","Living Vessel","Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.","MeadHealthMinor",Bonus.MaximumHealth,5), new("w_hunger","Measured Hunger","Siphon deals 10% more damage. Healing remains capped at 4 health.","Bloodbag",Bonus.None,0), Cast(3),
        new("w_chalice","Full Chalice","Gain 10 maximum Eitr.","Eitr",Bonus.Eitr,10), new("w_flow","Crimson Flow","Eitr regenerates 5% faster when it can normally regenerate.","MushroomMagecap",Bonus.EitrRegen,.05f), new("w_circle","Warding Circle","Your class wards absorb another 5 damage.","Crystal",Bonus.Ward,5), Cast(4),
        new("w_depth","Occult Reserve","Gain 10 maximum Eitr.","GreydwarfEye",Bonus.Eitr,10), new("w_current","Hidden Current","Eitr regenerates another 5% faster.","YggdrasilWood",Bonus.EitrRegen,.05f), new("w_horizon","Beyond the Veil","Gain 10 maximum Eitr.","Eitr",Bonus.Eitr,10), Cast(5),
    };
    /// <summary>
    /// Each lane's first argument is a spell id from Spells, and each of those ids is used by
    /// exactly two lanes. Ids such as w_sip_cheap, w_gua_quick and w_pac_deep are checked by name
    /// in ClassMagic.EitrCost, ClassMagic.Cooldown and Ward, so renaming a node means renaming
    /// those checks too. w_ward_cheap is the only EitrCost node, and it feeds the (1 − bonus)
    /// factor in ClassMagic.EitrCost.
    /// </summary>
    static readonly TreeWeb.Lane[] Lanes =
    {
        new("w_ward","Bulwark",new[] {
            new TreeWeb.Node("w_ward_deep","Thicker Blood","Your class wards absorb 15 more damage.","Bloodbag",Bonus.Ward,15),
            new TreeWeb.Node("w_ward_long","Lasting Ward","Your class wards last 30 seconds instead of 20.","StaffShield",Bonus.None,0),
            new TreeWeb.Node("w_ward_hard","Clotted Blood","Your class wards absorb another 15 damage.","Crystal",Bonus.Ward,15),
            new TreeWeb.Node("w_ward_mend","Blood Returned","A class ward that breaks under damage restores 15 health to whoever it was protecting.","MeadHealthMedium",Bonus.None,0)
        }),
        new("w_ward","Offering",new[] {
            new TreeWeb.Node("w_ward_cheap","Practised Offering","Warlock class spells cost 10% less Eitr.","MeadEitrMinor",Bonus.EitrCost,.10f),
            new TreeWeb.Node("w_ward_vein","Shallow Cut","The blood price of your class spells falls from 10% to 7% of current health.","KnifeFlint",Bonus.None,0),
            new TreeWeb.Node("w_ward_clot","Quick Clot","Normal health regeneration is 15% faster.","MeadHealthMinor",Bonus.Health,.15f),
            new TreeWeb.Node("w_ward_stone","Bloodstone","While a class ward is protecting you, your class spells cost no health at all.","Crystal",Bonus.None,0)
        }),
        new("w_guardian","Bindings",new[] {
            new TreeWeb.Node("w_gua_health","Strong Bones","Class summons gain another 20% maximum health.","TrophySkeleton",Bonus.PetHealth,20),
            new TreeWeb.Node("w_gua_power","Sharpened Bone","Class summons deal another 15% damage.","SwordIron",Bonus.PetDamage,15),
            new TreeWeb.Node("w_gua_iron","Grave Iron","Class summons take 20% less damage.","ArmorIronChest",Bonus.None,0),
            new TreeWeb.Node("w_gua_knit","Knitting Bone","Class summons regenerate 2 health a second.","BoneFragments",Bonus.None,0),
            new TreeWeb.Node("w_gua_long","Enduring Bone","Class summons regenerate 4 health a second instead of 2.","BoneFragments",Bonus.None,0)
        }),
        new("w_guardian","Gravecraft",new[] {
            new TreeWeb.Node("w_gua_cheap","Cheap Binding","Raise Guardian and Raise Archer cost 6 less Eitr each.","BoneFragments",Bonus.None,0),
            new TreeWeb.Node("w_gua_quick","Swift Rites","Raise Guardian and Raise Archer come off cooldown in 22 seconds instead of 30.","TrophySkeleton",Bonus.None,0),
            new TreeWeb.Node("w_gua_slots","Wider Circle","You may hold three class summons instead of two.","StaffSkeleton",Bonus.None,0),
            new TreeWeb.Node("w_gua_four","Fourth Grave","You may hold four class summons instead of three.","StaffSkeleton",Bonus.None,0)
        }),
        new("w_archer","Boneyard",new[] {
            new TreeWeb.Node("w_arc_health","Tough Sinew","Raise Archer's skeleton has 80 health instead of 55, matching the guardian.","BoneFragments",Bonus.None,0),
            new TreeWeb.Node("w_arc_keen","Keen Bone","Class summons deal another 10% damage.","BowFineWood",Bonus.PetDamage,10),
            new TreeWeb.Node("w_arc_rites","Endless Rites","Raising a class summon restores every class summon you already hold to full health.","TrophySkeleton",Bonus.None,0),
            new TreeWeb.Node("w_arc_pair","Twin Raising","Raise Archer raises two archers at once, whenever you have room for both.","StaffSkeleton",Bonus.None,0)
        }),
        new("w_archer","Communion",new[] {
            new TreeWeb.Node("w_arc_share","Shared Sight","While you hold at least one class summon, your Eitr regenerates 10% faster.","GreydwarfEye",Bonus.None,0),
            new TreeWeb.Node("w_arc_tithe","Bone Tithe","While you hold two or more class summons, your class spells cost 15% less Eitr.","BoneFragments",Bonus.None,0),
            new TreeWeb.Node("w_arc_heart","Grave Vitality","While you hold at least one class summon, your health regenerates 15% faster.","MeadHealthMinor",Bonus.None,0),
            new TreeWeb.Node("w_arc_legion","Legion","Each class summon you hold makes your class spells deal 5% more damage.","TrophySkeleton",Bonus.None,0)
        }),
        new("w_siphon","Devour",new[] {
            new TreeWeb.Node("w_sip_deep","Deeper Hunger","Siphon deals another 40% damage.","StaffOrbofAhri",Bonus.None,0),
            new TreeWeb.Node("w_sip_heal","Greater Draught","Siphon's healing is capped at 8 health instead of 4.","MeadHealthMinor",Bonus.None,0),
            new TreeWeb.Node("w_sip_quick","Quick Hunger","Siphon's cooldown falls from 8 to 5 seconds.","Bloodbag",Bonus.None,0),
            new TreeWeb.Node("w_sip_wound","Opened Vein","Siphon's target bleeds for 20% of the hit over 6 seconds, up to 12 damage.","Bloodbag",Bonus.None,0),
            new TreeWeb.Node("w_sip_glut","Glutton","Siphon's healing is no longer capped: it restores the whole quarter of the damage it dealt.","MeadHealthMedium",Bonus.None,0)
        }),
        new("w_siphon","Famine",new[] {
            new TreeWeb.Node("w_sip_reach","Long Reach","Siphon reaches 30 metres instead of 20.","StaffOrbofAhri",Bonus.None,0),
            new TreeWeb.Node("w_sip_cheap","Frugal Hunger","Siphon costs 10 Eitr instead of 18.","MeadEitrMinor",Bonus.None,0),
            new TreeWeb.Node("w_sip_thirst","Crimson Thirst","Siphon's healing is doubled while you are below half health.","Bloodbag",Bonus.None,0),
            new TreeWeb.Node("w_sip_drain","Exsanguinate","A Siphon that finds its mark restores 6 Eitr.","Eitr",Bonus.None,0)
        }),
        new("w_pact","Circle",new[] {
            new TreeWeb.Node("w_pac_reach","Broader Circle","Crimson Pact reaches 12 metres instead of 6.","StaffShield",Bonus.None,0),
            new TreeWeb.Node("w_pac_deep","Deep Coven","Crimson Pact's wards absorb 15 more damage than your other class wards.","Crystal",Bonus.None,0),
            new TreeWeb.Node("w_pac_renew","Unbroken Circle","Crimson Pact reaches allies it cannot see, so a wall or a corner no longer breaks the circle.","StaffShield",Bonus.None,0),
            new TreeWeb.Node("w_pac_mend","Coven's Mending","Crimson Pact also heals everyone it wards for 10 health.","MeadHealthMedium",Bonus.None,0)
        }),
        new("w_pact","Tithe",new[] {
            new TreeWeb.Node("w_pac_cheap","Shared Burden","Crimson Pact costs 8 less Eitr.","MeadEitrMinor",Bonus.None,0),
            new TreeWeb.Node("w_pac_quick","Swift Rite","Crimson Pact comes off cooldown in 22 seconds instead of 30.","StaffShield",Bonus.None,0),
            new TreeWeb.Node("w_pac_blood","Divided Blood","Crimson Pact's blood price is halved whenever it wards at least one ally besides you.","KnifeFlint",Bonus.None,0),
            new TreeWeb.Node("w_pac_back","Communion","Each ally Crimson Pact wards besides you restores 5 health to you.","MeadHealthMinor",Bonus.None,0)
        }),
        new("w_wither","Blight",new[] {
            new TreeWeb.Node("w_wit_long","Lingering Curse","Wither lasts 14 seconds instead of 8.","StaffOrbofAhri",Bonus.None,0),
            new TreeWeb.Node("w_wit_deep","Deep Curse","Wither weakens attacks by 35% instead of 20%, and by 17% instead of 10% for bosses.","TrophyGreydwarf",Bonus.None,0),
            new TreeWeb.Node("w_wit_spread","Contagion","Wither also curses one other enemy within 8 metres of the enemy you aimed at.","GreydwarfEye",Bonus.None,0),
            new TreeWeb.Node("w_wit_rot","Withering Rot","A cursed enemy takes 15% more damage from you and from your class summons.","StaffOrbofAhri",Bonus.None,0)
        }),
        new("w_wither","Malediction",new[] {
            new TreeWeb.Node("w_wit_cheap","Muttered Hex","Wither costs 12 Eitr instead of 20.","MeadEitrMinor",Bonus.None,0),
            new TreeWeb.Node("w_wit_quick","Swift Hex","Wither's cooldown falls from 15 to 10 seconds.","TrophyGreydwarf",Bonus.None,0),
            new TreeWeb.Node("w_wit_reach","Far Hex","Wither reaches 30 metres instead of 20.","StaffOrbofAhri",Bonus.None,0),
            new TreeWeb.Node("w_wit_veil","Whispered Curse","A cursed enemy that dies restores 10 Eitr and 5 health to you.","Eitr",Bonus.None,0)
        })
    };
    /// <summary>
    /// Built from Trunk and Lanes, so it must stay below both.
    /// </summary>
    public static IReadOnlyList<Talent> Talents { get; } = TreeWeb.Build(Trunk, Lanes);
    /// <summary>
    /// Holds every trunk and lane node in one array. Value sums over it and MaxWard reads it, so it
    /// must stay above MaxWard.
    /// </summary>
    static readonly TreeWeb.Node[] All = TreeWeb.Flatten(Trunk, Lanes);
    /// <summary>
    /// Sums the 35 base, every Bonus.Ward node's amount (40 at present), and 15 and 10, which match
    /// Ward's w_pac_deep and full-skill terms. It then scales by 1.79, giving 100 × 1.79 = 179 at
    /// present. New Bonus.Ward nodes are added automatically.
    /// </summary>
    public static readonly float MaxWard = (35 + All.Where(n => n.Kind == Bonus.Ward).Sum(n => n.Amount) + 15 + 10) * 1.79f;
}
