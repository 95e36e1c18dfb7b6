using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>Mage's class tree and its fixed spells. <see cref="Find"/> looks up one of
/// the <see cref="Spells"/> by its id.</summary>
public static class MageTree
{
    /// <summary>Looks up a spell by its <see cref="ClassSpell.Id"/>.</summary>
    public static ClassSpell Find(string id)
    {
        // Returns null when no spell has this id. If two spells share an id, the first in list
        // order wins.
        return Spells.FirstOrDefault(s => s.Id == id);
    }

    /// <summary>
    /// Reads Spells, so Spells must stay declared above Trunk. Static initializers run in text
    /// order, and moving Spells below Trunk would make this throw inside the type initializer. The
    /// index is a position in Spells, so reordering Spells changes which spell each trunk capstone
    /// unlocks.
    /// </summary>
    private static TreeWeb.Node Cast(int index)
    {
        var spell = Spells[index];
        return new TreeWeb.Node(spell.Id, spell.Name, spell.Description, spell.Staff);
    }
    /// <summary>Mage's total for <paramref name="bonus"/> across its learned nodes. 0
    /// for any other class.</summary>
    public static float Value(Progression state, Bonus bonus)
    {
        // Another class's progression always yields 0, even if it happens to hold Mage node ids.
        // This makes every multiplier built on Value equal 1 for non-Mage players.
        if (state.ClassId != "mage") return 0f;
        // All is assigned from static initializers further down, which run before any call can
        // reach this method.
        return TreeWeb.Value(All, state, bonus);
    }
    /// <inheritdoc cref="Value(Progression, Bonus)"/>
    public static float Eitr(Progression state) => Value(state, Bonus.Eitr);
    /// <summary>1 plus Mage's damage bonus from its learned nodes.</summary>
    public static float DamageMultiplier(Progression state)
        => 1f + Value(state, Bonus.Damage);

    /// <summary>1 plus Mage's Eitr regeneration bonus from its learned nodes.</summary>
    public static float RegenMultiplier(Progression state)
        => 1f + Value(state, Bonus.EitrRegen);

    /// <summary>The six spells Mage always has, in the order its trunk unlocks them.</summary>
    public static IReadOnlyList<ClassSpell> Spells { get; } = Array.AsReadOnly(
    [
        new ClassSpell("m_ember", "Ember Bolt", "StaffFireball",
            "a fireball dealing 24 fire and 6 blunt damage in a 2m blast.", 12f, 2f, 30f,
            1, SpellKind.Bolt, "mage", 0f, 0f),
        new ClassSpell("m_frost", "Frost Volley", "StaffIceShards",
            "three aimed shards, each dealing 10 frost and the native slow.", 14f, 2.5f, 10f,
            3, SpellKind.Volley, "mage", 0f, 0f),
        new ClassSpell("m_storm", "Stormburst", "StaffLightning",
            "five lightning bolts in a short fan, each dealing 7 damage.", 16f, 3f, 7f,
            5, SpellKind.Bolt, "mage", 0f, 0f),
        new ClassSpell("m_barrage", "Cinder Barrage", "StaffFireball",
            "three fireballs, each dealing 12 fire and 3 blunt in a 2m blast.", 22f, 4f, 15f,
            3, SpellKind.Volley, "mage", 0f, 0f),
        new ClassSpell("m_nova", "Frost Nova", "StaffIceShards",
            "a 5m frost pulse dealing 18 frost damage, pushing enemies away.", 24f, 5f, 18f,
            1, SpellKind.Nova, "mage", 0f, 0f),
        new ClassSpell("m_chain", "Chain Lightning", "StaffLightning",
            "an aimed 22-damage bolt that jumps to two more enemies within 6m.", 24f, 5f, 22f,
            1, SpellKind.Chain, "mage", 0f, 0f)
    ]);

    // Eitr, health and casting - what the class does with no lane taken.
    private static readonly TreeWeb.Node[] Trunk =
    [
        new("m_attune", "Attunement", "Gain 20 maximum Eitr while Mage is active. It regenerates naturally and adds to food Eitr. Spells unlock only at capstones; the first is reachable at level 6.", "Eitr", Bonus.Eitr, 20f),
        new("m_emberwell", "Ember Well", "Gain another 5 maximum Eitr.", "SurtlingCore", Bonus.Eitr, 5f),
        new("m_discipline", "Apprentice's Grip", "Melee attacks cost 3% less stamina, helping you fight before learning spells.", "Flint", Bonus.AttackCost, 0.03f),
        new("m_kindling", "Kindling", "Mage class spells deal 5% more damage.", "Coal", Bonus.Damage, 0.05f),
        Cast(0),
        new("m_frostwell", "Frost Well", "Gain another 5 maximum Eitr.", "FreezeGland", Bonus.Eitr, 5f),
        new("m_stride", "Quiet Stride", "Running costs 5% less stamina.", "CapeDeerHide", Bonus.Run, 0.05f),
        new("m_flow", "Gentle Flow", "Eitr regenerates 5% faster when it can normally regenerate.", "MushroomMagecap", Bonus.EitrRegen, 0.05f),
        Cast(1),
        new("m_stormwell", "Storm Well", "Gain another 5 maximum Eitr.", "Thunderstone", Bonus.Eitr, 5f),
        new("m_step", "Light Step", "Jumping costs 10% less stamina.", "Feathers", Bonus.Jump, 0.1f),
        new("m_current", "Living Current", "Eitr regenerates another 5% faster.", "YggdrasilWood", Bonus.EitrRegen, 0.05f),
        Cast(2),
        new("m_reservoir", "Deep Reservoir", "Gain another 10 maximum Eitr.", "Sap", Bonus.Eitr, 10f),
        new("m_breath", "Measured Breath", "Stamina regenerates 3% faster when it can normally regenerate.", "MeadStaminaMinor", Bonus.Regen, 0.03f),
        new("m_intensity", "Intensity", "Mage class spells deal another 5% damage.", "SurtlingCore", Bonus.Damage, 0.05f),
        Cast(3),
        new("m_rimewell", "Rime Well", "Gain another 10 maximum Eitr.", "Crystal", Bonus.Eitr, 10f),
        new("m_balance", "Centred Stance", "Take 10% less stagger buildup.", "Stone", Bonus.Stagger, 0.1f),
        new("m_stillness", "Stillness", "Eitr regenerates another 5% faster.", "MeadEitrMinor", Bonus.EitrRegen, 0.05f),
        Cast(4),
        new("m_tempestwell", "Tempest Well", "Gain another 10 maximum Eitr.", "GreydwarfEye", Bonus.Eitr, 10f),
        new("m_recovery", "Arcane Vitality", "Gain 5 maximum health while this class is active. Adds to food bonuses; does not refill health.", "MeadHealthMinor", Bonus.MaximumHealth, 5f),
        new("m_horizon", "Wider Horizon", "Gain another 10 maximum Eitr.", "Eitr", Bonus.Eitr, 10f),
        Cast(5),
    ];

    // Two lanes branch from each of the six spells.
    private static readonly TreeWeb.Lane[] Lanes =
    [
        new("m_ember", "Firestorm",
        [
            new("m_em_wide", "Wider Blast", "Ember Bolt's blast grows from 2 to 3.5 metres.", "Coal"),
            new("m_em_heavy", "Heavier Ember", "Ember Bolt deals 30% more damage.", "SurtlingCore"),
            new("m_em_twin", "Twin Embers", "Ember Bolt looses two fireballs side by side instead of one.", "StaffFireball"),
            new("m_em_storm", "Firestorm", "Ember Bolt looses four fireballs in a spread, each with its own full blast.", "StaffFireball")
        ]),
        new("m_ember", "Wellspring",
        [
            new("m_em_well", "Deeper Well", "Gain another 10 maximum Eitr.", "Eitr", Bonus.Eitr, 10f),
            new("m_em_flow", "Swift Flow", "Eitr regenerates another 5% faster.", "MushroomMagecap", Bonus.EitrRegen, 0.05f),
            new("m_em_thrift", "Thrift", "Mage class spells cost 10% less Eitr.", "MeadEitrMinor", Bonus.EitrCost, 0.1f),
            new("m_em_surge", "Surge", "A spell cast while your Eitr is full deals 40% more damage.", "Eitr")
        ]),
        new("m_frost", "Shardstorm",
        [
            new("m_fr_more", "More Shards", "Frost Volley looses five shards instead of three.", "StaffIceShards"),
            new("m_fr_keen", "Keen Shards", "Frost Volley deals 30% more damage.", "Crystal"),
            new("m_fr_rico", "Ricochet", "A Frost Volley shard that hits an enemy bounces to one other within 6 metres for 60% of its damage.", "FreezeGland"),
            new("m_fr_split", "Splintering", "A ricocheting shard bounces a second time.", "Crystal"),
            new("m_fr_hail", "Hailstorm", "Frost Volley looses its whole flight twice.", "StaffIceShards")
        ]),
        new("m_frost", "Overflow",
        [
            new("m_fr_calm", "Cold Focus", "Eitr regenerates another 5% faster.", "FreezeGland", Bonus.EitrRegen, 0.05f),
            new("m_fr_cheap", "Frugal Casting", "Mage class spells cost another 10% less Eitr.", "MeadEitrMinor", Bonus.EitrCost, 0.1f),
            new("m_fr_cantrip", "Cantrip", "Ember Bolt costs 4 Eitr instead of 12, whatever else has made it cheaper.", "StaffFireball"),
            new("m_fr_over", "Overcharge", "A spell that costs more Eitr than you have is cast anyway, the missing Eitr paid at three health each. A cast that would kill you is refused.", "Bloodbag")
        ]),
        new("m_storm", "Thunderhead",
        [
            new("m_st_more", "More Bolts", "Stormburst fires eight bolts instead of five.", "StaffLightning"),
            new("m_st_wide", "Wide Fan", "Stormburst's fan spreads twice as wide.", "Thunderstone"),
            new("m_st_keen", "Charged Bolts", "Stormburst deals 30% more damage.", "Thunderstone"),
            new("m_st_head", "Thunderhead", "Stormburst fires twelve bolts.", "StaffLightning")
        ]),
        new("m_storm", "Abandon",
        [
            new("m_st_focus", "Reckless Focus", "Mage class spells deal another 5% damage.", "SurtlingCore", Bonus.Damage, 0.05f),
            new("m_st_quick", "Quickened", "Mage class spell cooldowns are 20% shorter.", "Feathers"),
            new("m_st_frail", "Frail Brilliance", "Mage class spells deal another 10% damage, and you take 5% more damage.", "Eitr", Bonus.Damage, 0.1f),
            new("m_st_double", "Double Cast", "Every fourth spell you cast costs no Eitr and is cast twice.", "StaffLightning")
        ]),
        new("m_barrage", "Conflagration",
        [
            new("m_ba_more", "More Cinders", "Cinder Barrage throws five fireballs instead of three.", "StaffFireball"),
            new("m_ba_wide", "Wider Cinders", "Each of Cinder Barrage's blasts grows from 2 to 3 metres.", "Coal"),
            new("m_ba_fast", "Rapid Barrage", "Cinder Barrage's fireballs come twice as fast.", "SurtlingCore"),
            new("m_ba_heavy", "Heavy Cinders", "Cinder Barrage deals 30% more damage.", "Coal"),
            new("m_ba_rain", "Cinder Rain", "Cinder Barrage throws eight fireballs, and every blast leaves the ground burning for 4 seconds: 4 fire damage a second to anything standing in it.", "StaffFireball")
        ]),
        new("m_barrage", "Emberborn",
        [
            new("m_ba_burn", "Burning", "Your fire spells set the enemy alight for 3 fire damage a second over 6 seconds. Refreshes rather than stacking.", "Coal"),
            new("m_ba_long", "Long Burn", "Burning lasts 10 seconds instead of 6.", "Coal"),
            new("m_ba_hot", "White Heat", "Burning deals 6 a second instead of 3, and your fire spells deal 10% more damage to an enemy already burning.", "SurtlingCore"),
            new("m_ba_pyre", "Pyre", "A burning enemy that dies bursts for 40 fire damage within 5 metres, setting alight everything the burst catches.", "StaffFireball")
        ]),
        new("m_nova", "Blizzard",
        [
            new("m_no_wide", "Wider Nova", "Frost Nova's pulse reaches 8 metres instead of 5.", "StaffIceShards"),
            new("m_no_heavy", "Deeper Cold", "Frost Nova deals 40% more damage.", "Crystal"),
            new("m_no_push", "Shockfront", "Frost Nova's push is half again as strong.", "FreezeGland"),
            new("m_no_three", "Blizzard", "Frost Nova pulses three times over two seconds.", "StaffIceShards")
        ]),
        new("m_nova", "Rimebound",
        [
            new("m_no_chill", "Deep Chill", "Your frost spells slow what they hit for 4 seconds, on top of the native frost slow.", "FreezeGland"),
            new("m_no_numb", "Numbing Cold", "Your frost spells deal 10% more damage to an enemy already slowed by Deep Chill.", "Crystal"),
            new("m_no_freeze", "Frozen Solid", "A third frost hit on the same enemy within 6 seconds freezes it in place for 2 seconds.", "Crystal"),
            new("m_no_shatter", "Shatter", "Any Mage spell that hits a frozen enemy deals 60% more damage and ends the freeze.", "StaffIceShards")
        ]),
        new("m_chain", "Tempest",
        [
            new("m_ch_far", "Longer Arc", "Chain Lightning jumps up to 10 metres instead of 6.", "Thunderstone"),
            new("m_ch_more", "More Jumps", "Chain Lightning jumps to four enemies instead of two.", "StaffLightning"),
            new("m_ch_keen", "Heavier Bolt", "Chain Lightning deals 30% more damage.", "Thunderstone"),
            new("m_ch_storm", "Tempest", "Chain Lightning jumps six times, and its jumps no longer lose power.", "StaffLightning")
        ]),
        new("m_chain", "Charged",
        [
            new("m_ch_arc", "Arcing", "Your lightning spells leave what they hit charged for 4 seconds.", "Thunderstone"),
            new("m_ch_near", "Close Thunder", "Your lightning spells deal 15% more damage to enemies within 8 metres of you.", "Thunderstone"),
            new("m_ch_spark", "Static", "Your lightning spells deal 20% more damage to an enemy that is already charged.", "Thunderstone"),
            new("m_ch_call", "Stormcaller", "Every lightning hit arcs to one other enemy within 6 metres for half its damage. Once per enemy per cast.", "StaffLightning")
        ])
    ];

    /// <summary>Mage's class tree, built from its trunk and lanes.</summary>
    public static IReadOnlyList<Talent> Talents { get; } = TreeWeb.Build(Trunk, Lanes);

    /// <summary>
    /// Must come after both Trunk and Lanes, because field initializers run in text order and an
    /// earlier position would see them as null. Value sums over this array, so a node left out of
    /// it never counts toward a bonus.
    /// </summary>
    private static readonly TreeWeb.Node[] All = TreeWeb.Flatten(Trunk, Lanes);

    /// <summary>
    /// This is the ceiling if every Eitr node were learned, not what a given player has. The trunk
    /// alone contributes 20+5+5+5+10+10+10+10 = 75. Being last in the type, it sees All already
    /// built.
    /// </summary>
    public static readonly float MaxEitr = All.Where(n => n.Kind == Bonus.Eitr).Sum(n => n.Amount);
}

/// <summary>What Mage's learned nodes change about how its spells behave. Every field
/// falls back to the spell's plain behaviour where the node that could change it is
/// not learned.</summary>
public readonly struct MageTuning
{
    /// <summary>Ember Bolt's blast radius. 3.5m from "Wider Blast"; 2m otherwise.</summary>
    public readonly float EmberBlast;
    /// <summary>Ember Bolts per cast: 4 from "Firestorm", 2 from "Twin Embers", 1 otherwise.</summary>
    public readonly int EmberBolts;
    /// <summary>Frost Volley shards per cast: 5 from "More Shards", 3 otherwise.</summary>
    public readonly int FrostShards;
    /// <summary>Times each frost shard bounces on from a hit: 2 from "Splintering", 1
    /// from "Ricochet", 0 otherwise.</summary>
    public readonly int FrostBounces;
    /// <summary>Frost Volley flights per cast: 2 from "Hailstorm", 1 otherwise.</summary>
    public readonly int FrostFlights;
    /// <summary>Stormburst bolts per cast: 12 from "Thunderhead", 8 from "More
    /// Bolts", 5 otherwise.</summary>
    public readonly int StormBolts;
    /// <summary>Stormburst's fan spread: 8 from "Wide Fan", 4 otherwise.</summary>
    public readonly float StormSpread;
    /// <summary>Cinder Barrage's fireball count: 8 from "Cinder Rain", 5 from "More
    /// Cinders", 3 otherwise.</summary>
    public readonly int BarrageCount;
    /// <summary>Cinder Barrage's blast radius: 3m from "Wider Cinders", 2m otherwise.</summary>
    public readonly float BarrageBlast;
    /// <summary>Seconds between Cinder Barrage's fireballs: 0.09 from "Rapid
    /// Barrage", 0.18 otherwise.</summary>
    public readonly float BarrageDelay;
    /// <summary>Whether Cinder Barrage's fireballs leave the ground burning, under
    /// "Cinder Rain".</summary>
    public readonly bool BarrageBurnsGround;
    /// <summary>Frost Nova's pulse radius: 8m from "Wider Nova", 5m otherwise.</summary>
    public readonly float NovaRadius;
    /// <summary>Frost Nova's push force: 27 from "Shockfront", 18 otherwise.</summary>
    public readonly float NovaPush;
    /// <summary>Frost Nova's pulse count per cast: 3 from "Blizzard", 1 otherwise.</summary>
    public readonly int NovaPulses;
    /// <summary>Chain Lightning's jumps: 6 from "Tempest", 4 from "More Jumps", 2
    /// otherwise.</summary>
    public readonly int ChainJumps;
    /// <summary>Chain Lightning's jump range: 10m from "Longer Arc", 6m otherwise.</summary>
    public readonly float ChainRange;
    /// <summary>Whether Chain Lightning's jumps keep full damage, under "Tempest".</summary>
    public readonly bool ChainHolds;
    /// <summary>Whether Mage's own fire spells set what they hit alight, under "Burning".</summary>
    public readonly bool Burns;
    /// <summary>Whether a burning enemy's death bursts nearby enemies alight, under "Pyre".</summary>
    public readonly bool Pyres;
    /// <summary>Whether Mage's frost spells slow what they hit again, on top of the
    /// frost impact's own slow, under "Deep Chill".</summary>
    public readonly bool Chills;
    /// <summary>Whether a third frost hit in window freezes the enemy in place, under "Frozen Solid".</summary>
    public readonly bool Freezes;
    /// <summary>Whether Mage's own spells shatter the frozen for more damage, under "Shatter".</summary>
    public readonly bool Shatters;
    /// <summary>Whether Mage's lightning spells charge what they hit, under "Arcing".</summary>
    public readonly bool Charges;
    /// <summary>Whether every lightning hit arcs to one other enemy, under "Stormcaller".</summary>
    public readonly bool Arcs;
    /// <summary>Burn damage a second: 6 from "White Heat", 3 otherwise.</summary>
    public readonly float BurnDamage;
    /// <summary>Burn duration in seconds: 10 from "Long Burn", 6 otherwise.</summary>
    public readonly float BurnSeconds;
    /// <summary>The extra Mage damage a fire spell deals against a burning enemy:
    /// 10% from "White Heat".</summary>
    public readonly float BurnBonus;
    /// <summary>The extra Mage damage a frost spell deals against a chilled enemy:
    /// 10% from "Numbing Cold".</summary>
    public readonly float ChillBonus;
    /// <summary>The extra Mage damage a lightning spell deals against an enemy within
    /// 8m, from "Close Thunder".</summary>
    public readonly float NearBonus;
    /// <summary>The extra Mage damage a lightning spell deals against an enemy
    /// already charged, from "Static".</summary>
    public readonly float ChargedBonus;
    /// <summary>The fraction of a spell's Eitr bill Mage actually pays: 1 minus
    /// everything its tree learned to make Mage spells cheaper.</summary>
    public readonly float CostMultiplier;
    /// <summary>The fraction of a cooldown Mage actually waits out.</summary>
    public readonly float CooldownMultiplier;
    /// <summary>The extra damage a Mage spell deals cast while Eitr is full: 40% from
    /// "Surge".</summary>
    public readonly float SurgeBonus;
    /// <summary>The multiplier on damage Mage takes: 1.05 from "Frail Brilliance".</summary>
    public readonly float FrailPenalty;
    /// <summary>Whether a spell that costs more Eitr than Mage has is cast anyway,
    /// the shortfall at three health each, under "Overcharge".</summary>
    public readonly bool Overcharges;
    /// <summary>Whether every fourth Mage cast goes out twice and drains no Eitr, under "Double Cast".</summary>
    public readonly bool DoubleCasts;

    /// <summary>
    /// The Has checks below do not look at the class id. Only CostMultiplier goes through
    /// MageTree.Value, which is 0 for other classes. A field's fallback is the spell's plain value
    /// listed in its summary.
    /// </summary>
    public MageTuning(Progression state)
    {
        EmberBlast = state.Has("m_em_wide") ? 3.5f : 2f;
        // The higher tier is tested first, so a player who learned both Twin Embers and Firestorm
        // gets 4, not 2. The same ordering rule holds for every chained conditional below.
        EmberBolts = state.Has("m_em_storm") ? 4
            : state.Has("m_em_twin") ? 2
            : 1;
        FrostShards = state.Has("m_fr_more") ? 5 : 3;
        // Splintering is checked before Ricochet, so having both gives 2 bounces. Having only
        // Splintering also gives 2.
        FrostBounces = state.Has("m_fr_split") ? 2 : state.Has("m_fr_rico") ? 1 : 0;
        FrostFlights = state.Has("m_fr_hail") ? 2 : 1;
        StormBolts = state.Has("m_st_head") ? 12
            : state.Has("m_st_more") ? 8
            : 5;
        StormSpread = state.Has("m_st_wide") ? 8f : 4f;
        BarrageCount = state.Has("m_ba_rain") ? 8
            : state.Has("m_ba_more") ? 5
            : 3;
        BarrageBlast = state.Has("m_ba_wide") ? 3f : 2f;
        BarrageDelay = state.Has("m_ba_fast") ? 0.09f : 0.18f;
        // Uses the same node as BarrageCount's top tier, so eight fireballs and burning ground
        // always come together.
        BarrageBurnsGround = state.Has("m_ba_rain");
        NovaRadius = state.Has("m_no_wide") ? 8f : 5f;
        NovaPush = state.Has("m_no_push") ? 27f : 18f;
        NovaPulses = state.Has("m_no_three") ? 3 : 1;
        ChainJumps = state.Has("m_ch_storm") ? 6
            : state.Has("m_ch_more") ? 4
            : 2;
        ChainRange = state.Has("m_ch_far") ? 10f : 6f;
        ChainHolds = state.Has("m_ch_storm");
        Burns = state.Has("m_ba_burn");
        // The integer literals widen to float. White Heat drives both this value and BurnBonus
        // below, so the two change together.
        BurnDamage = state.Has("m_ba_hot") ? 6 : 3;
        BurnSeconds = state.Has("m_ba_long") ? 10 : 6;
        BurnBonus = state.Has("m_ba_hot") ? 0.1f : 0f;
        Pyres = state.Has("m_ba_pyre");
        Chills = state.Has("m_no_chill");
        ChillBonus = state.Has("m_no_numb") ? 0.1f : 0f;
        Freezes = state.Has("m_no_freeze");
        Shatters = state.Has("m_no_shatter");
        Charges = state.Has("m_ch_arc");
        NearBonus = state.Has("m_ch_near") ? 0.15f : 0f;
        ChargedBonus = state.Has("m_ch_spark") ? 0.2f : 0f;
        Arcs = state.Has("m_ch_call");
        // Thrift and Frugal Casting each add 0.1 to EitrCost. With both learned, 1 − 0.2 = 0.8 of
        // the bill is paid; with neither, 1. Cantrip's flat cost for Ember Bolt is not part of
        // this value.
        CostMultiplier = 1f - MageTree.Value(state, Bonus.EitrCost);
        // Quickened is read here directly rather than summed through Value, so it applies the
        // fixed 0.8 without checking the class id.
        CooldownMultiplier = state.Has("m_st_quick") ? 0.8f : 1f;
        SurgeBonus = state.Has("m_em_surge") ? 0.4f : 0f;
        // 1 means unchanged; multiplying incoming damage by 1.05 is the 5% penalty.
        FrailPenalty = state.Has("m_st_frail") ? 1.05f : 1f;
        Overcharges = state.Has("m_fr_over");
        DoubleCasts = state.Has("m_st_double");
    }
}
