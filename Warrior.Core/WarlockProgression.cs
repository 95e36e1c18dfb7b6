/*
 * Declares the bonus kinds, spell kinds and armour materials, plus WarlockTuning, which turns the
 * talents a Progression reports into fixed numbers. The tuning struct fills every field once in
 * its constructor, each from one or two Has checks that choose between literal values. Because it
 * is a readonly struct, it keeps the talents held when it was built, so a new one is needed after
 * the talents change.
 */
namespace Warrior.Core;

/// <summary>
/// None comes first, so it is the value of any Bonus left unset.
/// </summary>
public enum Bonus
{
    None,

    // Stealth.
    Sneak, Stealth, Noise,

    // Offence, resilience, and endurance.
    Damage, Dodge, Run, Stagger, Regen,
    Health, Jump, Fist, AttackCost, FistStagger,
    Armour, Block, MaximumHealth, MaximumStamina, Swim,
    Impact, Flight,

    // Summoner.
    PetHealth, PetDamage, PetStagger,

    // Eitr.
    Eitr, EitrRegen, EitrCost,

    Ward,

    Burden,

    Frost,
}

/// <summary>
/// Warlock's numbers as the chosen talents set them.
/// </summary>
public readonly struct WarlockTuning
{
    public readonly float WardSeconds;
    public readonly bool  WardMends;

    public readonly bool PactUnbroken, PactHeals;
    public readonly float PactRange, PactReturn;

    public readonly int   SummonSlots;
    public readonly float SummonGuard, SummonRegen;

    public readonly float ArcherHealth;
    public readonly bool  TwinRaising, EndlessRites;

    public readonly float SiphonCap, SiphonRange;
    public readonly bool  SiphonThirsts, SiphonDrains, SiphonWounds;

    public readonly float CurseSeconds, CurseStrength, CurseBossStrength, CurseRange,
        CurseVulnerability;
    public readonly bool  CurseSpreads, CurseRepays;

    public readonly float BloodFraction;
    public readonly bool  BloodstoneWaives, PactHalves;

    public WarlockTuning(Progression s)
    {
        WardSeconds = s.Has("w_ward_long") ? 30f : 20f;
        WardMends   = s.Has("w_ward_mend");

        PactUnbroken = s.Has("w_pac_renew");
        PactHeals    = s.Has("w_pac_mend");
        PactRange    = s.Has("w_pac_reach") ? 12f : 6f;
        PactReturn   = s.Has("w_pac_back")  ? 5f  : 0f;

        // Has is checked for four slots first, so holding both slot talents gives 4, holding only
        // w_gua_slots gives 3, and holding neither gives 2.
        SummonSlots  = s.Has("w_gua_four") ? 4 : s.Has("w_gua_slots") ? 3 : 2;
        SummonGuard  = s.Has("w_gua_iron") ? 0.8f : 1f;
        // Same precedence as the slots: w_gua_long gives 4 even when w_gua_knit is also held,
        // w_gua_knit alone gives 2, and neither gives 0.
        SummonRegen  = s.Has("w_gua_long") ? 4f : s.Has("w_gua_knit") ? 2f : 0f;

        ArcherHealth = s.Has("w_arc_health") ? 80f : 55f;
        TwinRaising  = s.Has("w_arc_pair");
        EndlessRites = s.Has("w_arc_rites");

        // float.MaxValue stands for no cap, and it beats w_sip_heal, so holding both gives no cap,
        // w_sip_heal alone gives 8 and neither gives 4.
        SiphonCap      = s.Has("w_sip_glut") ? float.MaxValue : s.Has("w_sip_heal") ? 8f : 4f;
        SiphonRange    = s.Has("w_sip_reach") ? 30f : 20f;
        SiphonThirsts  = s.Has("w_sip_thirst");
        SiphonDrains   = s.Has("w_sip_drain");
        SiphonWounds   = s.Has("w_sip_wound");

        CurseSeconds       = s.Has("w_wit_long") ? 14f : 8f;
        // One talent changes both strengths together: the normal value goes from 0.8 to 0.65 and
        // the boss value from 0.9 to 0.83.
        CurseStrength      = s.Has("w_wit_deep") ? 0.65f : 0.8f;
        CurseBossStrength  = s.Has("w_wit_deep") ? 0.83f : 0.9f;
        CurseRange         = s.Has("w_wit_reach") ? 30f : 20f;
        CurseVulnerability = s.Has("w_wit_rot") ? 1.15f : 1f;
        CurseSpreads       = s.Has("w_wit_spread");
        CurseRepays        = s.Has("w_wit_veil");

        BloodFraction    = s.Has("w_ward_vein") ? 0.07f : 0.10f;
        BloodstoneWaives = s.Has("w_ward_stone");
        PactHalves       = s.Has("w_pac_blood");
    }
}

/// <summary>
/// Bolt comes first, so it is the value of any SpellKind left unset.
/// </summary>
public enum SpellKind
{
    Bolt,
    Volley, Nova, Chain,
    Ward,
    Guardian,
    Archer,
    Siphon, Pact, Wither, Warcry, Guard, Pierce, Vanish, Focus, Whirl, Behead, Sunder,
    Unsummon, RecallSummons,
}

public enum ArmourMaterial { Light, Metal, Unknown }
