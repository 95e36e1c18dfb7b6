/*
 * Reads a Progression once, by calling Has on talent ids, and fixes every whelp number as a
 * readonly field, so each value reflects the talents held when the struct was built. Each field
 * picks either a base value or an upgraded one. Where two talents touch the same field, the deeper
 * one is tested first and wins. DiveMultiplier is the one computed value, turning a banked height
 * into a damage factor.
 */
namespace Warrior.Core;

/// <summary>The whelp's numbers, resolved from the talents a character has taken.</summary>
public readonly struct DragonTuning
{
    public readonly float RimeSlow;
    public readonly float RimeAmp;
    public readonly float RimeSeconds;
    public readonly float RimeCooldown;
    public readonly bool RimeShatters;

    public readonly float BreathShare;
    public readonly float BreathRange;
    public readonly float BreathAngle;
    public readonly bool BreathRimes;

    public readonly float ClimbSeconds;
    public readonly float StoopFloor;
    public readonly float DiveSpend;
    public readonly float DiveScale;
    public readonly float StoopRange;
    public readonly float CeilingShot;
    public readonly bool CeilingCalm;
    public readonly bool CeilingFall;

    public readonly float MarkWindow;
    public readonly float MarkBonus;

    public readonly float GalePush;
    public readonly float GaleRange;
    public readonly bool GaleRimes;
    public readonly bool GaleStaggers;
    public readonly bool DiveChases;
    public readonly bool DiveHeals;
    public readonly bool DiveRoars;

    public readonly float WarmFraction;
    public readonly float WarmCooldown;
    public readonly float WarmRange;
    public readonly bool WarmWards;
    public readonly bool WarmClimbs;

    public readonly float TitheHealth;
    public readonly float TitheStamina;
    public readonly float TitheCooldown;
    public readonly float StrikeRange;

    // Its own axis, not the player's - the whelp is not the player's extra health bar.
    public readonly float PetDamageTaken;
    public readonly float PetRegenSeconds;
    public readonly bool Refuses;
    public readonly bool NeverFreezes;
    public readonly int ReviveSeconds;

    public DragonTuning(Progression s)
    {
        RimeSlow = s.Has("dg_rime_slow") ? 0.35f : 0.20f;
        RimeAmp = s.Has("dg_rime_deep") ? 1.18f : 1.10f;
        RimeSeconds = s.Has("dg_rime_long") ? 12f : 8f;
        RimeCooldown = s.Has("dg_rime_quick") ? 5f : 8f;
        RimeShatters = s.Has("dg_rime_shatter");
        // Zero means the stoop has no breath. Without Frost Breath, Full Throat changes nothing,
        // though range, angle and Whiteout still resolve.
        BreathShare = !s.Has("dg_spread_cone") ? 0f
            : s.Has("dg_spread_share") ? 0.55f
            : 0.35f;
        BreathRange = s.Has("dg_spread_reach") ? 9f : 6f;
        BreathAngle = s.Has("dg_spread_wide") ? 70f : 45f;
        BreathRimes = s.Has("dg_spread_rime");
        // Rising Air is tested before Thermals, so holding both gives 18 seconds, not 22.
        ClimbSeconds = s.Has("dg_up_fast") ? 18f
            : s.Has("dg_thermal") ? 22f
            : 26f;
        StoopFloor = s.Has("dg_up_half") ? 0.5f : 1f;
        DiveSpend = s.Has("dg_up_keep") ? 0.75f : 1f;
        // Sets the damage added at full height: 0.5 by default, 0.6 with High Ceiling, and 1 with
        // Terminal Velocity, which overrides High Ceiling.
        DiveScale = s.Has("dg_up_dive") ? 1f : s.Has("dg_ceiling") ? 0.6f : 0.5f;
        StoopRange = s.Has("dg_glide") ? 26f : 20f;
        CeilingShot = !s.Has("dg_shadow") ? 0f
            : s.Has("dg_over_mark") ? 0.15f
            : 0.08f;
        CeilingCalm = s.Has("dg_over_calm");
        CeilingFall = s.Has("dg_over_fall");
        MarkWindow = 6f;
        MarkBonus = 1.12f;
        // 22.5 is 15 increased by half again, as Full Gale describes.
        GalePush = s.Has("dg_gale_force") ? 22.5f : 15f;
        GaleRange = s.Has("dg_gale_wide") ? 8f : 5f;
        GaleRimes = s.Has("dg_gale_rime");
        GaleStaggers = s.Has("dg_gale_stagger");
        DiveChases = s.Has("dg_chase_free");
        DiveHeals = s.Has("dg_tithe_dive");
        DiveRoars = s.Has("dg_dread_roar");
        WarmFraction = s.Has("dg_hearth_full") ? 1f : 0.6f;
        WarmCooldown = s.Has("dg_hearth_quick") ? 22f : 35f;
        WarmRange = s.Has("dg_hearth_far") ? 20f : 10f;
        WarmWards = s.Has("dg_hearth_ward");
        WarmClimbs = s.Has("dg_nest_climb");
        TitheHealth = s.Has("dg_tithe_deep") ? 6f : 3f;
        TitheStamina = s.Has("dg_tithe_deep") ? 10f : 5f;
        TitheCooldown = s.Has("dg_tithe_quick") ? 8f : 12f;
        StrikeRange = s.Has("dg_tithe_far") ? 70f : 40f;
        // A multiplier on damage the whelp takes. Coldproof's 0.8 overrides Plated Hide's 0.9.
        PetDamageTaken = s.Has("dg_iron_cold") ? 0.8f : s.Has("dg_plate") ? 0.9f : 1f;
        // Seconds to full regeneration: 480 is 8 minutes, 1200 is 20 and 3600 is 60.
        PetRegenSeconds = s.Has("dg_nest_rest") ? 480f : s.Has("dg_rest") ? 1200f : 3600f;
        Refuses = s.Has("dg_iron_last");
        NeverFreezes = s.Has("dg_ward_warm");
        ReviveSeconds = s.Has("dg_nest_call") ? 90 : 180;
    }

    // Linear in the height fraction, and equal to 1 at height 0.
    public float DiveMultiplier(float height)
    {
        // Height is clamped to 0..1 first, so NaN or a negative height gives 1. With High Ceiling,
        // height 0.5 gives 1 + 0.5 × 0.6 = 1.3.
        return 1f + Clamp01(height) * DiveScale;
    }

    private static float Clamp01(float value)
    {
        return float.IsNaN(value) ? 0f
            : value < 0f ? 0f
            : value > 1f ? 1f
            : value;
    }
}
