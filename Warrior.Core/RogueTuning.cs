/*
 * Reads a Progression into Rogue's fixed numbers with one state.Has check per field, each choosing
 * between two literals or storing the bool itself. The struct keeps those values until it is built
 * again.
 */
namespace Warrior.Core;

/// <summary>Rogue's class tree settings, read from the learned nodes.</summary>
public readonly struct RogueTuning
{
    public readonly float AmbushBonus;
    public readonly float AmbushCooldown;
    public readonly float VeinCap;
    public readonly float VeinCooldown;
    public readonly int VeinTicks;
    public readonly float CounterBonus;
    public readonly float CounterCooldown;
    public readonly int CounterHits;
    public readonly float SurviveHealth;
    public readonly float SurviveStamina;
    public readonly float SurviveCooldown;
    public readonly bool SurviveBreaks;
    public readonly float FallAbsorb;
    public readonly float FallCooldown;
    public readonly float FallStamina;

    public RogueTuning(Progression state)
    {
        AmbushBonus = state.Has("q_amb_edge") ? 1.5f : 1.35f;
        AmbushCooldown = state.Has("q_amb_quick") ? 7 : 10;
        VeinCap = state.Has("q_blood_deep") ? 18 : 12;
        VeinCooldown = state.Has("q_blood_quick") ? 6 : 8;
        VeinTicks = state.Has("q_blood_long") ? 5 : 3;
        CounterBonus = state.Has("q_rip_edge") ? 1.4f : 1.25f;
        CounterCooldown = state.Has("q_rip_swift") ? 7 : 10;
        // CounterHits is an int, 2 with q_rip_twin and 1 otherwise, so it is never below 1.
        CounterHits = state.Has("q_rip_twin") ? 2 : 1;
        SurviveHealth = state.Has("q_surv_deep") ? 8 : 4;
        SurviveStamina = state.Has("q_surv_wind") ? 20 : 12;
        SurviveCooldown = state.Has("q_surv_swift") ? 30 : 45;
        SurviveBreaks = state.Has("q_surv_smoke");
        FallAbsorb = state.Has("q_free_light") ? 30 : 20;
        FallCooldown = state.Has("q_free_quick") ? 20 : 30;
        // FallStamina falls back to 0 without q_free_roll. The other Fall fields keep a nonzero
        // value either way, with FallAbsorb at 20 and FallCooldown at 30 by default.
        FallStamina = state.Has("q_free_roll") ? 15 : 0;
    }
}
