/*
 * Defines the talent trees of three classes as static data and turns them into read-only Talent
 * lists when the type initializes. Each tree is a trunk array of Node values, a root plus six runs
 * of four, and an array of Fork side paths that hang off trunk nodes. Build gives every node its
 * parent, branch, tier, lane and lane number, while Flatten merges trunk and fork nodes into the
 * array that Value scans. Value sums one bonus kind over the unlocked nodes of whichever class the
 * Progression names, and each class also has a one-element spell list whose id names a node in its
 * tree. The only state is these static fields, and their declaration order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>
/// Everything here is computed once, during type initialization, and is only read afterwards. Build
/// and Flatten run inside static initializers. If one throws, for example on a fork whose Parent
/// names no trunk node, the runtime wraps the error in a TypeInitializationException, and each
/// later use of the type in that process fails the same way. Class ids are compared with ==, which
/// is ordinal and case-sensitive, so "Huscarl" is neither a Viking nor a source of bonuses.
/// </summary>
public static class VikingTrees
{
    /// <summary>
    /// A raw talent definition. An empty Parent means the parent is derived from the node's
    /// position in the trunk. Amount is a fraction (.05 = 5%) for percentage bonuses and a flat
    /// number for maximum health, maximum stamina and armour. Nodes with Bonus.None add nothing to
    /// Value.
    /// </summary>
    private sealed class Node(string id, string name, string text, string icon, Bonus bonus = Bonus.None, float amount = 0, string parent = "")
    {
        /// <summary>
        /// Id is the key for every lookup here. Build uses it in byId and when matching fork
        /// parents, Value passes it to Progression.Has, and the spell lists point at it. Names may
        /// repeat across trees, since nothing looks a node up by Name. Sure Grip, for example, is
        /// both u_grip in the huscarl trunk and s_bash_grip in a shieldbearer fork.
        /// </summary>
        internal string Id = id;
        /// <summary>
        /// Copied onto the Talent unchanged; nothing in this class reads it.
        /// </summary>
        internal string Name = name;
        /// <summary>
        /// Copied onto the Talent but never parsed. The numbers written in this text and the Amount
        /// field are separate values, and nothing here links them, so editing one leaves the other
        /// as it was.
        /// </summary>
        internal string Text = text;
        /// <summary>
        /// Passed through to the Talent unchanged and not checked here. Many nodes share one icon
        /// name, such as MeadStaminaMinor.
        /// </summary>
        internal string Icon = icon;
        /// <summary>
        /// Read only for trunk nodes, and only when it is non-empty. The root ignores it, because
        /// index 0 always gets a null parent. The fork loop chains its nodes through previous and
        /// never reads this field.
        /// </summary>
        internal string Parent = parent;
        /// <summary>
        /// A node has exactly one bonus kind, and Value counts the node only when asked for that
        /// kind. Nodes left at Bonus.None carry the default Amount of 0, so a query for Bonus.None
        /// sums zeros.
        /// </summary>
        internal Bonus Bonus = bonus;
        /// <summary>
        /// Amounts of one kind simply add up in Value; nothing here caps them. For a valkyrie
        /// holding v_root, v_feather, v_spring, v_storm_light and v_storm_quick, Value(s,
        /// Bonus.Jump) returns .05 + .05 + .05 + .03 + .04, about .22 as a float sum.
        /// </summary>
        internal float Amount = amount;
    }

    /// <summary>
    /// A side path of nodes chained after a trunk node. Several forks may share one Parent; Build
    /// numbers them in declaration order.
    /// </summary>
    private sealed class Fork(string parent, string lane, params Node[] nodes)
    {
        /// <summary>
        /// Looked up in byId, so it must equal a trunk id exactly. In all three trees every fork
        /// parent is a tier-4 trunk node, which makes the first node of each fork tier 5.
        /// </summary>
        internal readonly string Parent = parent;
        /// <summary>
        /// Copied onto every Talent of this fork. Two forks under the same parent are told apart by
        /// the laneIndex that Build assigns, not by this text.
        /// </summary>
        internal readonly string Lane = lane;
        /// <summary>
        /// The order here is the chain order. The first node links to the trunk parent, each later
        /// node links to the one before it, and only the last one is flagged as the end. A
        /// five-node fork under a tier-4 parent spans tiers 5 to 9.
        /// </summary>
        internal readonly Node[] Nodes = nodes;
    }

    /// <summary>
    /// Trunk order matters. Index 0 is the root, and each following run of four makes up one
    /// branch, tiers 1 to 4.
    /// </summary>
    private static readonly Node[] H =
    [
        new("u_root", "Sworn Retainer", "Weapon melee attacks cost 3% less stamina.", "SwordBronze", Bonus.AttackCost, .03f),
        new("u_guard", "Weapon Guard", "Blocking costs 5% less stamina.", "SwordIron", Bonus.Block, .05f),
        new("u_balance", "Firm Stance", "Take 5% less stagger buildup.", "HelmetIron", Bonus.Stagger, .05f),
        new("u_timing", "Measured Defence", "Blocking costs another 5% less stamina.", "ShieldBanded", Bonus.Block, .05f),
        new("u_counter", "Retainer's Reply", "Successfully block an enemy to empower your next weapon melee hit within 5 seconds by 25%. Once every 10 seconds. Failed blocks do not count.", "SwordSilver"),
        new("u_edge", "Keen Steel", "Weapon melee hits deal 2% more damage.", "Flint", Bonus.Damage, .02f),
        new("u_force", "Weight of Steel", "Weapon melee hits cause 5% more stagger.", "MaceIron", Bonus.FistStagger, .05f),
        new("u_drive", "Driving Blows", "Weapon melee hits cause another 5% more stagger.", "Battleaxe", Bonus.FistStagger, .05f),
        new("u_breaker", "Break Their Line", "Hit a staggered enemy with a melee weapon to deal 20% extra damage and recover 6 stamina. Once every 10 seconds.", "AtgeirIron"),
        new("u_grip", "Sure Grip", "Weapon melee attacks cost another 4% less stamina.", "AxeBronze", Bonus.AttackCost, .04f),
        new("u_recover", "Recover the Blade", "Stamina regenerates 3% faster.", "MeadStaminaMinor", Bonus.Regen, .03f),
        new("u_economy", "Practised Cuts", "Weapon melee attacks cost another 3% less stamina.", "AxeIron", Bonus.AttackCost, .03f),
        new("u_cleave", "Carry the Fight", "A melee kill primes your next hit for 8 seconds. It also strikes one enemy within 3 metres for 30% of its damage, capped at 15. Every 12 seconds.", "BattleaxeCrystal"),
        new("u_step", "Close Order", "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, .05f),
        new("u_stride", "Marching Pace", "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, .05f),
        new("u_footing", "Sure Footing", "Take another 5% less stagger buildup.", "ArmorIronLegs", Bonus.Stagger, .05f),
        new("u_advance", "Press the Opening", "Dodge, then land a grounded weapon melee hit within 5 seconds to add strong knockback and regain 5 stamina. Once every 10 seconds. Enemy mass still applies.", "SpearElderbark"),
        new("u_breath", "Second Breath", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5),
        new("u_mend", "Campaign Veteran", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5),
        new("u_march", "Long Campaign", "Running costs another 5% less stamina.", "CapeWolf", Bonus.Run, .05f),
        new("u_secondwind", "Battle Composure", "A melee kill heals 3 health, every 10 seconds. Survive a hit below 30% health to recover 8 health and 20 stamina, every 60 seconds. Cannot save a lethal hit.", "MeadHealthMedium"),
        new("u_steel", "Household Steel", "Weapon melee hits deal another 3% more damage.", "SwordBlackmetal", Bonus.Damage, .03f),
        new("u_armour", "Trusted Mail", "Gain 2 armour.", "ArmorIronChest", Bonus.Armour, 2),
        new("u_ready", "Always Ready", "Dodging costs another 5% less stamina.", "ArmorBronzeLegs", Bonus.Dodge, .05f),
        new("u_mastery", "Master of Arms", "Hit the same enemy with two different melee weapon skills within 8 seconds. The second strikes critically for 50% extra. Every 12 seconds.", "SwordMistwalker")
    ];
    /// <summary>
    /// Parent must name a node in H. Forks that share a parent are numbered in the order they are
    /// listed here.
    /// </summary>
    private static readonly Fork[] HForks =
    [
        new("u_counter", "Punishing Reply",
            new Node("u_reply_patient", "Patient Steel", "Retainer's Reply holds its counter open 2 seconds longer.", "SwordIron"),
            new Node("u_reply_keen", "Keen Answer", "The empowered counter gains another 5 percentage points of bonus damage.", "Flint"),
            new Node("u_reply_breath", "Recovered Breath", "A successful counter restores 2 stamina.", "MeadStaminaMinor"),
            new Node("u_reply_blood", "Answer in Blood", "Your empowered counter opens a wound dealing 20% of the health damage inflicted, capped at 10 over 6 seconds. Every 15 seconds; wounds cannot stack.", "Bloodbag")),
        new("u_counter", "Weapon Control",
            new Node("u_ctrl_close", "Close Guard", "Blocking costs another 3% less stamina.", "ShieldIronSquare", Bonus.Block, .03f),
            new Node("u_ctrl_settled", "Settled Stance", "Take another 3% less stagger buildup.", "HelmetIron", Bonus.Stagger, .03f),
            new Node("u_ctrl_heavy", "Heavy Answer", "Empowered counters cause 15% more stagger.", "MaceIron"),
            new Node("u_ctrl_turn", "Turn the Blade", "Your empowered counter weakens that enemy's next damaging attack by 20%, or 10% for bosses. The weakness expires after 5 seconds. Once every 15 seconds.", "ShieldSilver")),
        new("u_breaker", "Breach",
            new Node("u_breach_hammer", "Hammering Steel", "Weapon melee hits cause another 5% more stagger.", "MaceBronze", Bonus.FistStagger, .05f),
            new Node("u_breach_follow", "Follow the Break", "Break Their Line restores 2 additional stamina.", "MeadStaminaMedium"),
            new Node("u_breach_commit", "Committed Blow", "Break Their Line's empowered hit gains another 5 percentage points of bonus damage.", "AtgeirIron"),
            new Node("u_warcry", "Warcry", "Shout. Up to six enemies within 8 metres are staggered, and each one's next attack within 5 seconds weakens 20%. 30 stamina, every 20 seconds.", "AtgeirHimminAfl")),
        new("u_breaker", "Finisher",
            new Node("u_fin_read", "Read the Opening", "A melee hit against a staggered enemy refunds 5% of that attack's stamina cost.", "KnifeCopper"),
            new Node("u_fin_closing", "Closing Steel", "Deal 3% more weapon damage to enemies below 25% health.", "SwordIron"),
            new Node("u_fin_sure", "Sure Finish", "Killing a staggered enemy restores 3 stamina. Once every 10 seconds.", "MeadStaminaMinor"),
            new Node("u_fin_work", "Finish the Work", "A melee hit on a staggered enemy below 25% health deals 40% extra, capped at 20 additional damage. Every 15 seconds.", "SwordBlackmetal")),
        new("u_cleave", "Broad Sweep",
            new Node("u_sweep_held", "Held Momentum", "The primed cleave lasts 3 seconds longer.", "Battleaxe"),
            new Node("u_sweep_wider", "Wider Cut", "Its secondary-target search reaches another 0.5 metres.", "AxeIron"),
            new Node("u_sweep_heavy", "Heavy Sweep", "Its secondary damage cap rises from 15 to 18.", "AxeBronze"),
            new Node("u_sweep_reap", "Reaping Arc", "Carry the Fight strikes two secondary enemies instead of one, each for bounded cleave damage. Neither can generate another cleave.", "BattleaxeCrystal")),
        new("u_cleave", "Next Opponent",
            new Node("u_next_victory", "Victory Breath", "A direct melee kill restores 2 stamina. Once every 10 seconds.", "MeadStaminaMinor"),
            new Node("u_next_march", "March On", "Running costs another 3% less stamina.", "CapeDeerHide", Bonus.Run, .03f),
            new Node("u_next_fresh", "Fresh Opening", "Your first melee hit against a different enemy within 6 seconds of a kill deals 5% extra damage.", "SpearBronze"),
            new Node("u_next_pass", "Passing the Challenge", "The first hit after changing opponents marks the new enemy. Your next hit on it within 5 seconds gains 15% damage and strong knockback. Every 15 seconds.", "SpearCarapace")),
        new("u_advance", "Pursuit",
            new Node("u_pursuit_patient", "Patient Advance", "The dodge-to-hit window lasts 2 seconds longer.", "ArmorLeatherLegs"),
            new Node("u_pursuit_roll", "Economical Roll", "Dodging costs another 3% less stamina.", "ArmorBronzeLegs", Bonus.Dodge, .03f),
            new Node("u_pursuit_long", "Long Pursuit", "Running costs another 3% less stamina.", "CapeWolf", Bonus.Run, .03f),
            new Node("u_pursuit_lungs", "Seasoned Lungs", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMedium", Bonus.MaximumStamina, 5),
            new Node("u_pursuit_run", "Run Them Down", "Your empowered grounded hit slows the enemy's movement by 20% for 3 seconds, or 10% for a boss. Every 15 seconds.", "ArmorIronLegs")),
        new("u_advance", "Flanking",
            new Node("u_flank_turn", "Turn the Corner", "Running costs 5% less stamina while you are blocking.", "ShieldBanded"),
            new Node("u_flank_back", "Find the Back", "Weapon melee hits from behind deal 3% more damage.", "KnifeSilver"),
            new Node("u_flank_measured", "Measured Advance", "Press the Opening restores 2 additional stamina.", "MeadStaminaMedium"),
            new Node("u_flank_out", "Outmanoeuvre", "Dodge, then hit an enemy from behind within the opening window to critically strike for 35% extra damage. Once every 15 seconds.", "KnifeFlint")),
        new("u_secondwind", "Campaign Survivor",
            new Node("u_camp_recup", "Recuperation", "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, .05f),
            new Node("u_camp_restful", "Restful March", "Running costs another 3% less stamina.", "CapeLox", Bonus.Run, .03f),
            new Node("u_camp_hardened", "Hardened Veteran", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "ArmorWolfChest", Bonus.MaximumHealth, 5),
            new Node("u_camp_gather", "Gather Yourself", "Battle Composure's emergency recovery restores 5 additional stamina.", "MeadStaminaMedium"),
            new Node("u_camp_respite", "A Moment's Respite", "After a direct melee kill, recover 6 additional health over 6 seconds. Taking enemy damage interrupts the remaining recovery. Once every 20 seconds.", "MeadHealthMedium")),
        new("u_secondwind", "Refuse to Yield",
            new Node("u_yield_firm", "Firm Resolve", "Take another 3% less stagger buildup.", "HelmetTrollLeather", Bonus.Stagger, .03f),
            new Node("u_yield_breath", "Measured Breathing", "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, .02f),
            new Node("u_yield_steady", "Steady Recovery", "Battle Composure's emergency recovery restores 2 additional health.", "ArmorIronChest"),
            new Node("u_yield_stand", "Still Standing", "When Battle Composure fires, gain 20% knockback resistance and take 20% less damage for 4 seconds. Shares its 60-second cooldown.", "ArmorPaddedCuirass")),
        new("u_mastery", "Versatile Retainer",
            new Node("u_arms_memory", "Long Memory", "The weapon-change combination window lasts 2 seconds longer.", "SwordBronze"),
            new Node("u_arms_grip", "Ready Grip", "A successful Master of Arms critical restores 3 stamina.", "MeadStaminaMedium"),
            new Node("u_arms_transition", "Practised Transition", "Master of Arms' cooldown falls from 12 to 10 seconds.", "AxeBronze"),
            new Node("u_arms_three", "Threefold Assault", "Strike the same enemy with three different melee weapon categories within 10 seconds. The third hit gains 40% damage and doubled stagger. Once every 20 seconds.", "SwordMistwalker")),
        new("u_mastery", "Trusted Weapon",
            new Node("u_trust_know", "Know Your Steel", "Repeated hits with the same weapon category against one enemy gain 1% damage each, capped at 3%. The bonus resets after 6 seconds without a hit.", "SwordIron"),
            new Node("u_trust_balanced", "Balanced Grip", "Weapon melee attacks cost another 2% less stamina.", "AxeIron", Bonus.AttackCost, .02f),
            new Node("u_trust_solid", "Solid Contact", "Weapon melee hits cause another 5% more stagger.", "MaceIron", Bonus.FistStagger, .05f),
            new Node("u_trust_measure", "Change of Measure", "Use both a weapon's primary and secondary attack on one enemy within 6 seconds. The finishing hit gains 25% damage and knockback. Every 15 seconds.", "SwordSilver"))
    ];
    /// <summary>
    /// This initializer depends on H and HForks being initialized above it. Static fields
    /// initialize in declaration order, so moving this line up would pass null to Build.
    /// </summary>
    public static IReadOnlyList<Talent> Huscarl { get; } = Build(H, HForks);
    /// <summary>
    /// The shieldbearer trunk follows the same layout as H. s_root is at index 0, and the six
    /// branches end in s_wall, s_bash, s_rally, s_rebuke, s_stand and s_cover at tier 4. In all
    /// three trunks, each tier-4 node has two forks, so Build marks no trunk node as a branch end;
    /// the last node of each fork carries that flag instead.
    /// </summary>
    private static readonly Node[] S =
    [
        new("s_root", "Shield Oath", "While a shield is equipped, blocking costs 5% less stamina. Shield combat talents require an equipped shield; maximum health and stamina do not.", "ShieldWood", Bonus.Block, .05f),
        new("s_rim", "Bound Rim", "Blocking costs another 5% less stamina.", "ShieldBanded", Bonus.Block, .05f),
        new("s_stance", "Planted Stance", "Take 5% less stagger buildup.", "ArmorBronzeLegs", Bonus.Stagger, .05f),
        new("s_grip", "Shield Grip", "Stamina regenerates 3% faster.", "MeadStaminaMinor", Bonus.Regen, .03f),
        new("s_wall", "Shieldwall", "A successful shield block restores 8 stamina and pushes visible enemies within 4 metres away. Once every 10 seconds. Failed or broken blocks do not count.", "ShieldBlackmetalTower"),
        new("s_shoulder", "Strong Shoulder", "Weapon melee attacks cost 3% less stamina.", "ShieldIronSquare", Bonus.AttackCost, .03f),
        new("s_weight", "Rim and Edge", "Weapon melee hits cause 5% more stagger.", "ShieldBronzeBuckler", Bonus.FistStagger, .05f),
        new("s_press", "Firm Pressure", "Weapon melee hits cause another 5% more stagger.", "MaceBronze", Bonus.FistStagger, .05f),
        new("s_bash", "Shield Counter", "A successful block primes your next melee hit within 5 seconds to add powerful knockback. Every 10 seconds. Large enemies resist through their mass.", "ShieldIronBuckler"),
        new("s_breath", "Shared Resolve", "Normal health regeneration is 3% faster.", "MeadHealthMinor", Bonus.Health, .03f),
        new("s_mail", "Stout Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "ArmorIronChest", Bonus.MaximumHealth, 5),
        new("s_vigil", "Long Vigil", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5),
        new("s_rally", "Rally at the Shield", "A successful block heals you and up to three friendly players within 6 metres 4 health each. Every 20 seconds. No revival or tame healing.", "ShieldSilver"),
        new("s_edge", "Iron Rim", "Weapon melee hits deal 2% more damage.", "Iron", Bonus.Damage, .02f),
        new("s_poise", "Poised Guard", "Take another 5% less stagger buildup.", "HelmetIron", Bonus.Stagger, .05f),
        new("s_turn", "Turn the Blow", "Blocking costs another 5% less stamina.", "ShieldSerpentscale", Bonus.Block, .05f),
        new("s_rebuke", "Rebuke", "A successful block returns 25% of the blocked damage to the attacker as blunt, capped at 12. Every 8 seconds; it triggers no further counters.", "ShieldBlackmetal"),
        new("s_endure", "Enduring Watch", "Normal health regeneration is another 2% faster.", "MeadHealthMinor", Bonus.Health, .02f),
        new("s_shell", "Unyielding Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "ArmorPaddedCuirass", Bonus.MaximumHealth, 5),
        new("s_resolve", "Unbowed", "Take another 5% less stagger buildup.", "HelmetDrake", Bonus.Stagger, .05f),
        new("s_stand", "Last Stand", "Survive a hit below 30% health to recover 8 health and 20 stamina and refuse new stagger for 4 seconds. Requires your shield. Every 60 seconds.", "ShieldCarapace"),
        new("s_march", "Keep Formation", "Running costs 5% less stamina.", "CapeLox", Bonus.Run, .05f),
        new("s_roll", "Reposition", "Dodging costs 5% less stamina.", "ArmorIronLegs", Bonus.Dodge, .05f),
        new("s_watch", "Ready Shield", "Blocking costs another 5% less stamina.", "ShieldCarapaceBuckler", Bonus.Block, .05f),
        new("s_cover", "Under My Shield", "A successful block grants you and up to three allies within 6 metres a 15-damage ward for 6 seconds. Every 25 seconds; it stacks with no other barrier.", "ShieldFlametal")
    ];
    /// <summary>
    /// Twelve forks, two for each tier-4 shieldbearer node. Last Wall and Aegis hold five nodes and
    /// so reach tier 9, while the rest hold four and stop at tier 8. Bonus nodes here count in
    /// Value just as trunk nodes do, because SAll includes them. The lane name Second Wind and the
    /// node s_stand_wind share a display name, which is harmless because only ids are matched.
    /// </summary>
    private static readonly Fork[] SForks =
    [
        new("s_wall", "Bulwark",
            new Node("s_wall_wide", "Wider Sweep", "Shieldwall's push reaches another metre.", "ShieldBlackmetalTower"),
            new Node("s_wall_firm", "Firm Footing", "Take another 3% less stagger buildup.", "ArmorIronLegs", Bonus.Stagger, .03f),
            new Node("s_wall_heavy", "Heavy Rim", "Shieldwall pushes harder.", "ShieldBanded"),
            new Node("s_wall_break", "Break the Charge", "Enemies pushed by Shieldwall have their movement slowed by 20% for 3 seconds, or 10% for bosses. It does not freeze them or interrupt their attacks.", "ShieldCarapace")),
        new("s_wall", "Second Wind",
            new Node("s_wall_breath", "Measured Guard", "Shieldwall restores 3 additional stamina.", "MeadStaminaMedium"),
            new Node("s_wall_regen", "Steady Breathing", "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, .02f),
            new Node("s_wall_ready", "Ready Arm", "Blocking costs another 3% less stamina.", "ShieldIronBuckler", Bonus.Block, .03f),
            new Node("s_wall_tireless", "Tireless Guard", "For 5 seconds after Shieldwall, blocking costs no stamina. Once every 20 seconds.", "ShieldSerpentscale")),
        new("s_bash", "Shield Breaker",
            new Node("s_bash_hold", "Patient Counter", "Shield Counter holds its primed hit open 2 seconds longer.", "ShieldIronSquare"),
            new Node("s_bash_edge", "Bound Edge", "Weapon melee hits deal another 2% more damage.", "SwordIron", Bonus.Damage, .02f),
            new Node("s_bash_force", "Full Weight", "The primed counter's knockback is stronger.", "MaceIron"),
            new Node("s_bash_stun", "Stagger the Line", "The primed counter causes double stagger and weakens that enemy's next damaging attack by 20%, or 10% for a boss, for 5 seconds. Every 15 seconds.", "ShieldBlackmetal")),
        new("s_bash", "Riposte",
            new Node("s_bash_keen", "Keen Rim", "The primed counter gains 15% bonus damage.", "ShieldBronzeBuckler"),
            new Node("s_bash_grip", "Sure Grip", "Weapon melee attacks cost another 2% less stamina.", "AxeIron", Bonus.AttackCost, .02f),
            new Node("s_bash_press", "Pressing Advance", "Weapon melee hits cause another 5% more stagger.", "MaceBronze", Bonus.FistStagger, .05f),
            new Node("s_bash_blood", "Open the Guard", "The primed counter opens a wound dealing 20% of the health damage inflicted, capped at 10 over 6 seconds. Every 15 seconds; wounds cannot stack.", "Bloodbag")),
        new("s_rally", "Field Medic",
            new Node("s_rally_reach", "Carrying Voice", "Rally at the Shield reaches another 2 metres.", "ShieldSilver"),
            new Node("s_rally_deep", "Deeper Draught", "Rally at the Shield heals 2 additional health.", "MeadHealthMedium"),
            new Node("s_rally_heart", "Warm Heart", "Normal health regeneration is another 2% faster.", "MeadHealthMinor", Bonus.Health, .02f),
            new Node("s_rally_rise", "Back on Your Feet", "Rally at the Shield also restores 10 stamina to every ally it heals.", "MeadStaminaMedium")),
        new("s_rally", "Standard Bearer",
            new Node("s_rally_banner", "Standard", "Rally at the Shield reaches one additional ally.", "ShieldCarapaceBuckler"),
            new Node("s_rally_vigil", "Long Watch", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5),
            new Node("s_rally_calm", "Calm Under Fire", "Take another 3% less stagger buildup.", "HelmetIron", Bonus.Stagger, .03f),
            new Node("s_rally_hold", "Hold the Line", "For 5 seconds after Rally at the Shield, you and every ally it healed take 15% less enemy damage. Once every 25 seconds.", "ArmorPaddedCuirass")),
        new("s_rebuke", "Iron Thorns",
            new Node("s_reb_sharp", "Sharpened Boss", "Rebuke returns another 10 percentage points of the blocked damage.", "ShieldBlackmetal"),
            new Node("s_reb_cap", "Heavier Return", "Rebuke's damage cap rises from 12 to 18.", "Iron"),
            new Node("s_reb_rim", "Studded Rim", "Weapon melee hits deal another 3% more damage.", "SwordBlackmetal", Bonus.Damage, .03f),
            new Node("s_reb_shatter", "Shatter", "Rebuke also strikes one other visible enemy within 3 metres for half its returned damage. The second strike cannot chain further.", "ShieldFlametal")),
        new("s_rebuke", "Perfect Guard",
            new Node("s_reb_time", "Timed Guard", "Rebuke's cooldown falls from 8 to 6 seconds.", "ShieldWood"),
            new Node("s_reb_plate", "Reinforced Plate", "Gain 2 armour.", "ArmorIronChest", Bonus.Armour, 2),
            new Node("s_reb_brace", "Braced", "Blocking costs another 3% less stamina.", "ShieldBanded", Bonus.Block, .03f),
            new Node("s_reb_deflect", "Deflection", "A successful block that triggers Rebuke also restores 4 stamina and prevents new stagger for 2 seconds. Once every 10 seconds.", "HelmetDrake")),
        new("s_stand", "Last Wall",
            new Node("s_stand_deep", "Deep Reserves", "Last Stand recovers 4 additional health.", "MeadHealthMedium"),
            new Node("s_stand_wind", "Second Wind", "Last Stand restores 10 additional stamina.", "MeadStaminaMedium"),
            new Node("s_stand_heart", "Iron Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "ArmorWolfChest", Bonus.MaximumHealth, 5),
            new Node("s_stand_long", "Long Endurance", "Last Stand's stagger immunity lasts 2 seconds longer.", "HelmetTrollLeather"),
            new Node("s_stand_ward", "Not Today", "Last Stand also grants a 15-damage ward for 6 seconds. Does not stack with other magic barriers.", "ShieldCarapace")),
        new("s_stand", "Cornered",
            new Node("s_stand_grit", "Layered Padding", "Gain 2 armour.", "ArmorBronzeChest", Bonus.Armour, 2),
            new Node("s_stand_fury", "Desperate Strength", "While below 30% health, weapon melee hits deal 10% more damage.", "SwordSilver"),
            new Node("s_stand_hold", "Set Stance", "Take another 3% less stagger buildup.", "ArmorBronzeLegs", Bonus.Stagger, .03f),
            new Node("s_stand_roar", "Defiant Roar", "When Last Stand triggers, push every visible enemy within 5 metres away and slow them by 20% for 3 seconds, or 10% for bosses.", "TrophyBoar")),
        new("s_cover", "Aegis",
            new Node("s_cov_thick", "Thicker Ward", "Under My Shield's ward absorbs 5 additional damage.", "ShieldSilver"),
            new Node("s_cov_long", "Lasting Ward", "Under My Shield's ward lasts 2 seconds longer.", "ShieldSerpentscale"),
            new Node("s_cov_quick", "Quick Cover", "Under My Shield's cooldown falls from 25 to 20 seconds.", "ShieldIronBuckler"),
            new Node("s_cov_brace", "Practised Cover", "Blocking costs another 3% less stamina.", "ShieldCarapaceBuckler", Bonus.Block, .03f),
            new Node("s_cov_mend", "Shelter and Mend", "When an Under My Shield ward breaks, the player carrying it recovers 6 health.", "MeadHealthMedium")),
        new("s_cover", "Shield Wall",
            new Node("s_cov_reach", "Wide Shelter", "Under My Shield reaches another 2 metres.", "ShieldFlametal"),
            new Node("s_cov_more", "Close Ranks", "Under My Shield reaches one additional ally.", "ShieldBlackmetalTower"),
            new Node("s_cov_march", "Steady March", "Running costs another 3% less stamina.", "CapeLox", Bonus.Run, .03f),
            new Node("s_fast", "Stand Fast", "Set your shield. For 8 seconds you take 30% less damage and cannot be newly staggered; allies within 6 metres take 15% less. 35 stamina, every 45 seconds.", "ArmorWolfLegs"))
    ];
    /// <summary>
    /// This must stay below S and SForks for the same static initialization order reason.
    /// </summary>
    public static IReadOnlyList<Talent> Shieldbearer { get; } = Build(S, SForks);
    /// <summary>
    /// v_grip at index 9 is the only node across the three trunks with a non-empty Parent. It still
    /// takes branch 2 and tier 1 from its position, so the override moves only its parent link to
    /// v_wings, which is branch 0, tier 4. v_breath after it hangs off v_grip by position as usual.
    /// As a result v_wings has three children: v_grip, v_storm_light and v_fall_soft.
    /// </summary>
    private static readonly Node[] V =
    [
        new("v_root", "Battle Maiden", "Jumping costs 5% less stamina. Class choice does not depend on character appearance.", "Feathers", Bonus.Jump, .05f),
        new("v_feather", "Feather Step", "Jumping costs another 5% less stamina.", "Feathers", Bonus.Jump, .05f),
        new("v_stride", "Swift Approach", "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, .05f),
        new("v_balance", "Airborne Balance", "Take 5% less stagger buildup.", "HelmetBronze", Bonus.Stagger, .05f),
        new("v_wings", "Wingstep", "Press jump again in midair for one extra jump at no extra stamina cost. Land to recharge. Changing class or resetting talents does not recharge it in the air.", "CapeFeather"),
        new("v_point", "Bright Spear", "Weapon melee hits deal 2% more damage.", "SpearBronze", Bonus.Damage, .02f),
        new("v_reach", "Long Reach", "Weapon melee hits cause 5% more stagger.", "SpearWolfFang", Bonus.FistStagger, .05f),
        new("v_edge", "Decisive Edge", "Weapon melee hits deal another 3% more damage.", "SwordSilver", Bonus.Damage, .03f),
        new("v_skystrike", "Skystrike", "A weapon melee hit while airborne deals 25% extra damage and adds knockback. Once every 10 seconds. Swimming and falling in a teleport do not count.", "SpearCarapace"),
        new("v_grip", "Light Grip", "Weapon melee attacks cost 3% less stamina.", "SpearFlint", Bonus.AttackCost, .03f, "v_wings"),
        new("v_breath", "Skyward Breath", "Stamina regenerates 3% faster.", "MeadStaminaMinor", Bonus.Regen, .03f),
        new("v_motion", "Flowing Steel", "Weapon melee attacks cost another 4% less stamina.", "SwordIron", Bonus.AttackCost, .04f),
        new("v_descent", "Herald's Descent", "After Wingstep, landing strikes up to three enemies within 3 metres for 8 blunt and knockback. Every 12 seconds. Cannot damage structures.", "AtgeirHimminAfl"),
        new("v_mend", "Battle Heart", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5),
        new("v_pace", "Answer the Call", "Running costs another 5% less stamina.", "CapeWolf", Bonus.Run, .05f),
        new("v_guard", "Steady Heart", "Take another 5% less stagger buildup.", "HelmetDrake", Bonus.Stagger, .05f),
        new("v_mercy", "Mercy of the Slain", "A melee kill heals you 4 health and the most injured friendly player within 8 metres 6. Every 15 seconds. No revival or tame healing.", "MeadHealthMedium"),
        new("v_turn", "Swift Intervention", "Dodging costs 5% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, .05f),
        new("v_mail", "Silver Mail", "Gain 2 armour.", "ArmorWolfChest", Bonus.Armour, 2),
        new("v_recover", "Gathering Breath", "Gain 5 maximum stamina while this class is active. Adds to food bonuses; does not refill stamina.", "MeadStaminaMinor", Bonus.MaximumStamina, 5),
        new("v_spear", "Call the Spear", "Conjure a spear and hurl it where you are aiming, with none equipped. It vanishes on impact. 25 stamina, every 12 seconds.", "SpearWolfFang"),
        new("v_step", "Soft Landing", "Dodging costs another 5% less stamina.", "ArmorWolfLegs", Bonus.Dodge, .05f),
        new("v_stamina", "Sure Hand", "Weapon melee attacks cost another 3% less stamina.", "SwordBronze", Bonus.AttackCost, .03f),
        new("v_spring", "Springing Step", "Jumping costs another 5% less stamina.", "Feathers", Bonus.Jump, .05f),
        new("v_windward", "Windward", "Absorb up to 20 fall damage once every 30 seconds. Small falls can become harmless; larger falls can still hurt or kill you.", "CapeFeather")
    ];
    /// <summary>
    /// Twelve forks, two for each tier-4 valkyrie node. Stormrider and Mercy's Reach hold five
    /// nodes and reach tier 9, and the others stop at tier 8. Bonus-carrying nodes such as
    /// v_storm_quick are summed by Value through VAll exactly like trunk bonuses.
    /// </summary>
    private static readonly Fork[] VForks =
    [
        new("v_wings", "Stormrider",
            new Node("v_storm_light", "Light Frame", "Jumping costs another 3% less stamina.", "Feathers", Bonus.Jump, .03f),
            new Node("v_storm_poise", "Air Poise", "Take another 3% less stagger buildup.", "HelmetBronze", Bonus.Stagger, .03f),
            new Node("v_storm_breath", "Rider's Breath", "Stamina regenerates another 2% faster.", "MeadStaminaMinor", Bonus.Regen, .02f),
            new Node("v_storm_quick", "Quick Ascent", "Jumping costs another 4% less stamina.", "CapeDeerHide", Bonus.Jump, .04f),
            new Node("v_storm_gale", "Ride the Gale", "Wingstep gains a free second midair jump. Using it also clears Skystrike's cooldown, once per airborne period. Landing recharges both jumps.", "CapeFeather")),
        new("v_wings", "Featherfall",
            new Node("v_fall_soft", "Softened Step", "Dodging costs another 3% less stamina.", "ArmorLeatherLegs", Bonus.Dodge, .03f),
            new Node("v_fall_light", "Light Bearing", "Running costs another 3% less stamina.", "CapeWolf", Bonus.Run, .03f),
            new Node("v_fall_calm", "Steady Nerve", "Take another 3% less stagger buildup.", "HelmetIron", Bonus.Stagger, .03f),
            new Node("v_fall_weight", "Weightless", "For 3 seconds after Wingstep you fall 40% more slowly. It does not stop a fall or prevent fall damage; landings are still governed by Windward.", "CapeFeather")),
        new("v_skystrike", "Thunderpoint",
            new Node("v_thunder_keen", "Keen Point", "Skystrike's bonus damage rises by 5 percentage points.", "SpearBronze"),
            new Node("v_thunder_edge", "Honed Edge", "Weapon melee hits deal another 2% more damage.", "SwordIron", Bonus.Damage, .02f),
            new Node("v_thunder_force", "Driving Weight", "Skystrike's knockback is stronger.", "AtgeirHimminAfl"),
            new Node("v_thunder_blood", "Spear of the Storm", "Skystrike opens a wound dealing 20% of the health damage inflicted, capped at 10 damage over 6 seconds. Wounds cannot stack or spread. Once every 15 seconds.", "Bloodbag")),
        new("v_skystrike", "Diving Arc",
            new Node("v_dive_swift", "Swift Descent", "Skystrike's cooldown falls from 10 to 8 seconds.", "SpearWolfFang"),
            new Node("v_dive_keen", "Widened Arc", "Skystrike's bonus damage rises by another 5 percentage points.", "SpearCarapace"),
            new Node("v_dive_grip", "Diving Grip", "Weapon melee attacks cost another 2% less stamina.", "SwordBronze", Bonus.AttackCost, .02f),
            new Node("v_dive_split", "Sky-Split", "Skystrike also strikes one other visible enemy within 3 metres for half its damage. The second strike cannot chain further.", "SwordSilver")),
        new("v_descent", "Thunderclap",
            new Node("v_clap_heavy", "Heavy Landing", "Herald's Descent deals 4 additional blunt damage.", "MaceIron"),
            new Node("v_clap_wide", "Wider Impact", "Herald's Descent reaches another metre.", "AtgeirHimminAfl"),
            new Node("v_clap_quick", "Quick Recovery", "Herald's Descent's cooldown falls from 12 to 9 seconds.", "AxeIron"),
            new Node("v_clap_shock", "Shockwave", "Every enemy Herald's Descent strikes is slowed 20% for 3 seconds, or 10% for bosses. It does not freeze them or interrupt their attacks.", "MaceBronze")),
        new("v_descent", "Valkyrja's Call",
            new Node("v_call_reach", "Carrying Voice", "Herald's Descent strikes two additional enemies.", "TrophyBoar"),
            new Node("v_call_heart", "Warm Heart", "Normal health regeneration is 5% faster.", "MeadHealthMinor", Bonus.Health, .05f),
            new Node("v_call_poise", "Unshaken", "Take another 3% less stagger buildup.", "HelmetDrake", Bonus.Stagger, .03f),
            new Node("v_call_horn", "Answer the Horn", "For 5 seconds after Herald's Descent, every visible friendly player within 6 metres takes 15% less enemy damage. Once every 25 seconds.", "ArmorPaddedCuirass")),
        new("v_mercy", "Chooser of the Slain",
            new Node("v_chos_deep", "Deeper Mercy", "Mercy of the Slain heals you 2 additional health.", "MeadHealthMedium"),
            new Node("v_chos_regen", "Quiet Recovery", "Normal health regeneration is another 2% faster.", "MeadHealthMinor", Bonus.Health, .02f),
            new Node("v_chos_edge", "Executioner's Edge", "Deal 3% more weapon damage to enemies below 25% health.", "SwordSilver"),
            new Node("v_chos_fallen", "Choose the Fallen", "Mercy of the Slain also restores 10 stamina to you and to every ally it heals.", "MeadStaminaMedium")),
        new("v_mercy", "Mercy's Reach",
            new Node("v_reach_far", "Carrying Mercy", "Mercy of the Slain reaches another 2 metres.", "CapeWolf"),
            new Node("v_reach_deep", "Generous Hand", "Mercy of the Slain heals each ally 2 additional health.", "MeadHealthMinor"),
            new Node("v_reach_calm", "Calm Under Fire", "Take another 3% less stagger buildup.", "HelmetIron", Bonus.Stagger, .03f),
            new Node("v_reach_swift", "Swift Mercy", "Mercy of the Slain's cooldown falls from 15 to 12 seconds.", "ArmorLeatherLegs"),
            new Node("v_reach_hands", "Hands of Mercy", "Mercy of the Slain heals up to three injured allies instead of one.", "MeadHealthMedium")),
        new("v_spear", "Spear Flight",
            new Node("v_flight_steady", "Steady Flight", "The conjured spear flies faster and travels further before fading.", "SpearBronze"),
            new Node("v_flight_keen", "Sharpened Point", "Call the Spear deals 20% more damage.", "SpearFlint"),
            new Node("v_flight_swift", "Swift Hand", "Call the Spear's cooldown falls from 12 to 9 seconds.", "SpearWolfFang"),
            new Node("v_flight_rain", "Rain of Spears", "Call the Spear hurls a fan of three spears instead of one. Each deals full damage and vanishes on impact.", "SpearCarapace")),
        new("v_spear", "Returning Spear",
            new Node("v_ret_grip", "Practised Throw", "Call the Spear costs 5 less stamina.", "MeadStaminaMinor"),
            new Node("v_ret_aim", "Steady Aim", "Call the Spear deals another 20% more damage.", "SpearFlint"),
            new Node("v_ret_breath", "Thrower's Breath", "Stamina regenerates another 2% faster.", "MeadStaminaMedium", Bonus.Regen, .02f),
            new Node("v_ret_return", "The Spear Returns", "When a conjured spear hits an enemy, half its stamina cost is refunded and its remaining cooldown is shortened by 3 seconds. A miss refunds nothing.", "SpearWolfFang")),
        new("v_windward", "Skyborne",
            new Node("v_sky_light", "Light Descent", "Windward absorbs 5 additional fall damage.", "CapeFeather"),
            new Node("v_sky_quick", "Ready Again", "Windward's cooldown falls from 30 to 20 seconds.", "Feathers"),
            new Node("v_sky_step", "Sure Footing", "Dodging costs another 3% less stamina.", "ArmorWolfLegs", Bonus.Dodge, .03f),
            new Node("v_sky_take", "Take the Sky", "Windward negates the whole fall rather than 20 damage of it, and the force it absorbs is returned to you as stamina.", "CapeLox")),
        new("v_windward", "Updraft",
            new Node("v_up_brace", "Braced Landing", "Take another 3% less stagger buildup.", "ArmorIronLegs", Bonus.Stagger, .03f),
            new Node("v_up_armour", "Windworn Plate", "Gain 2 armour.", "ArmorIronChest", Bonus.Armour, 2),
            new Node("v_up_force", "Gathering Force", "Herald's Descent deals another 2 blunt damage.", "MaceBronze"),
            new Node("v_up_crash", "Crashing Herald", "A fall Windward absorbs also strikes up to three enemies within 3 metres for 8 blunt and knockback, without needing Wingstep. Every 15 seconds.", "AtgeirHimminAfl"))
    ];
    /// <summary>
    /// This must stay below V and VForks for the same static initialization order reason.
    /// </summary>
    public static IReadOnlyList<Talent> Valkyrie { get; } = Build(V, VForks);

    /// <summary>
    /// These must be declared after H/S/V and their forks. Static field initializers run in textual
    /// order, so declaring them earlier would make Flatten read null arrays.
    /// </summary>
    private static readonly Node[] HAll = Flatten(H, HForks), SAll = Flatten(S, SForks), VAll = Flatten(V, VForks);

    /// <summary>
    /// The id matches a talent node id in the matching tree.
    /// </summary>
    public static IReadOnlyList<ClassSpell> ValkyrieSpells { get; } = Array.AsReadOnly(new[] { new ClassSpell("v_spear", "Call the Spear", "SpearFlint", "conjure a spear and hurl it where you are aiming, with none equipped.", 0, 12, 55, 1, SpellKind.Bolt, "valkyrie", 0, 25) });
    /// <summary>
    /// u_warcry is not on the trunk. It is the last node of the Breach fork under u_breaker, trunk
    /// index 8, so its Talent has branch 1, tier 8 and the end flag. The spell lists read no other
    /// static field, so unlike the talent lists their position among the initializers does not
    /// matter. The spell carries its own icon and text, separate from the node's.
    /// </summary>
    public static IReadOnlyList<ClassSpell> HuscarlSpells { get; } = Array.AsReadOnly(new[] { new ClassSpell("u_warcry", "Warcry", "AtgeirIron", "stagger every visible enemy within 8 metres and weaken the next attack each one makes.", 0, 20, 0, 6, SpellKind.Warcry, "huscarl", 0, 30) });
    /// <summary>
    /// s_fast is the fourth and last node of the Shield Wall fork under s_cover, which is branch 5
    /// and tier 4, so its Talent has tier 8 and the end flag. Array.AsReadOnly wraps a fresh
    /// one-element array, so callers cannot replace the entry through this list.
    /// </summary>
    public static IReadOnlyList<ClassSpell> ShieldbearerSpells { get; } = Array.AsReadOnly(new[] { new ClassSpell("s_fast", "Stand Fast", "ShieldBanded", "take 30% less enemy damage and no new stagger for 8 seconds, and shelter nearby allies for 15%.", 0, 45, 0, 4, SpellKind.Guard, "shieldbearer", 0, 35) });

    /// <summary>
    /// Matches the ClassId values that Value recognises.
    /// </summary>
    public static bool IsViking(string id) => id is "huscarl" or "shieldbearer" or "valkyrie";
    /// <summary>
    /// Sums Amount over the unlocked talents of the player's current class whose Bonus matches
    /// kind. An unknown ClassId sums an empty set and returns 0. Example: for a huscarl who has
    /// u_guard, u_timing and u_ctrl_close, Value(s, Bonus.Block) returns .05 + .05 + .03 = .13.
    /// Duplicate ids in a tree would be counted twice.
    /// </summary>
    public static float Value(Progression s, Bonus kind) => ((s.ClassId == "huscarl" ? HAll : s.ClassId == "shieldbearer" ? SAll : s.ClassId == "valkyrie" ? VAll : []).Where(n => n.Bonus == kind && s.Has(n.Id))).Sum(n => n.Amount);

    /// <summary>
    /// Produces the trunk followed by every fork's nodes, with forks in declaration order. This is
    /// the lookup set for Value, so a bonus is counted whether its node sits on the trunk or in a
    /// fork.
    /// </summary>
    private static Node[] Flatten(Node[] trunk, Fork[] forks)
    {
        // The list starts as a copy of the trunk's references. The Node objects in HAll, SAll and
        // VAll are therefore the same instances as in H, S and V; only the array holding them is
        // new.
        var all = new List<Node>(trunk);
        // Each fork's nodes are appended in chain order, and forks follow their declaration order.
        // For the huscarl tree that gives the 25 trunk nodes followed by 50 fork nodes: ten forks
        // of four and two of five, 75 in all.
        foreach (var fork in forks) all.AddRange(fork.Nodes);
        // Value scans this array linearly with Where and Sum, so the order affects only the order
        // of the float additions, not which nodes count.
        return [.. all];
    }

    /// <summary>
    /// Turns a trunk and its forks into the ordered talent list. The trunk comes first, in array
    /// order, and fork nodes follow. Index 0 of the trunk must be the class root.
    /// </summary>
    private static IReadOnlyList<Talent> Build(Node[] trunk, Fork[] forks)
    {
        // Filled in one pass: every trunk node in array order, then each fork's nodes as one
        // block. Each tree here produces 75 entries, with the trunk at indexes 0 to 24.
        var talents = new List<Talent>();
        // Uses ordinal comparison, so ids match exactly and case-sensitively. Later duplicate ids
        // replace earlier entries here, but both are kept in talents.
        var byId = new Dictionary<string, Talent>(StringComparer.Ordinal);
        // Trunk nodes are all processed before any fork, because the fork loop needs their Talent
        // objects in byId to copy Branch and Tier.
        for (var i = 0; i < trunk.Length; i++)
        {
            // Apart from the node's own fields, the position i is the only input. It decides the
            // parent (unless Parent is set), the branch and the tier.
            var node = trunk[i];
            // Each trunk node after the root gets its parent by position. Nodes 1, 5, 9, … start a
            // new branch under the root; every other node hangs off the node before it. A
            // non-empty Parent overrides this; v_grip uses it to sit under v_wings. Example: i = 5
            // gives (5 - 1) % 4 == 0, so the parent is trunk[0].
            var parent = i == 0 ? null : node.Parent.Length > 0 ? node.Parent :
                (i - 1) % 4 == 0 ? trunk[0].Id : trunk[i - 1].Id;
            // Branch is the group of four after the root. Example: i = 1..4 gives branch 0 and i =
            // 5..8 gives branch 1. The root is given -1 so it belongs to no branch. Inserting or
            // removing a trunk node shifts every later node into a different branch and tier.
            var branch = i == 0 ? -1 : (i - 1) / 4;
            // Tier runs 1..4 within each branch and is 0 for the root. Example: i = 8 gives (8 -
            // 1) % 4 + 1 = 4, the last slot of branch 1.
            var tier = i == 0 ? 0 : (i - 1) % 4 + 1;
            // This flag is true when at least one fork hangs off this node. It is passed as the
            // last Talent argument, and it also stops the node from being marked as a branch end.
            var forked = Array.Exists(forks, fork => fork.Parent == node.Id);
            // Maximum health and maximum stamina are the only bonuses copied onto Talent. Every
            // other bonus kind is read only through Value.
            var talent = new Talent(node.Id, node.Name, node.Text, parent, node.Icon, branch, tier,
                node.Bonus == Bonus.MaximumHealth ? node.Amount : 0,
                node.Bonus == Bonus.MaximumStamina ? node.Amount : 0,
                tier == 4 && !forked, forked);
            // Added in trunk order, so index i of the result holds trunk[i] for every i below
            // trunk.Length.
            talents.Add(talent);
            // byId holds trunk talents only. The fork loop reads it just to copy the parent's
            // Branch and Tier onto each fork node.
            byId[node.Id] = talent;
        }

        // Counts are kept per parent id, so numbering starts again at 1 for each trunk node.
        // u_counter's two forks get 1 and 2, and u_breaker's two forks again get 1 and 2.
        var forkCounts = new Dictionary<string, int>(StringComparer.Ordinal);
        // Forks are processed strictly in array order. That order fixes both where their talents
        // appear in the result and which laneIndex each receives.
        foreach (var fork in forks)
        {
            // The fork's Parent must name a trunk node. Fork nodes are never added to byId, so a
            // fork cannot hang off another fork, and an unknown id throws KeyNotFoundException
            // while the static initializer runs.
            var root = byId[fork.Parent];
            // When a parent has no entry yet, TryGetValue leaves sibling at 0. The increment then
            // numbers each fork under the same parent 1, 2, … in the order the forks are declared.
            // That number becomes laneIndex.
            forkCounts.TryGetValue(fork.Parent, out var sibling);
            forkCounts[fork.Parent] = ++sibling;
            // Fork nodes form a chain. The first node hangs off the trunk parent and each later
            // node hangs off the one before it.
            var previous = fork.Parent;
            // i counts from 0, so the first node of a fork sits exactly one tier above its parent,
            // and the last index decides the end flag.
            for (var i = 0; i < fork.Nodes.Length; i++)
            {
                // This node's own Parent field is ignored here; previous alone decides its link.
                var node = fork.Nodes[i];
                // Fork nodes keep the parent's branch and continue its tiers. Pursuit hangs off
                // u_advance at trunk index 16, branch 3, tier 4. u_pursuit_patient gets tier 5,
                // and u_pursuit_run, at i = 4, gets tier 9 and the end flag as the last of five.
                // Every node in one fork shares the same lane and laneIndex.
                talents.Add(new Talent(node.Id, node.Name, node.Text, previous, node.Icon,
                    root.Branch, root.Tier + 1 + i,
                    node.Bonus == Bonus.MaximumHealth ? node.Amount : 0,
                    node.Bonus == Bonus.MaximumStamina ? node.Amount : 0,
                    i == fork.Nodes.Length - 1, lane: fork.Lane, laneIndex: sibling));
                // Moving previous forward after the Add makes this node the parent of the next
                // one. For example, u_reply_keen's parent becomes u_reply_patient rather than
                // u_counter.
                previous = node.Id;
            }
        }
        // The returned list is a read-only wrapper over a fresh array.
        return Array.AsReadOnly(talents.ToArray());
    }
}
