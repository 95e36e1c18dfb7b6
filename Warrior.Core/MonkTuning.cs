/*
 * Reads a Progression into Monk's fixed numbers. Each field is set once in the constructor from
 * whether state.Has reports one node id, either as a choice between two literals or as the bool
 * itself. No field reads another, so the assignments can be reordered freely, but a changed
 * progression needs a new struct.
 */
namespace Warrior.Core;

/// <summary>Monk's class tree settings, read the way the others are.</summary>
public readonly struct MonkTuning
{
    public readonly float ThirdBonus;
    public readonly float ThirdWindow;
    public readonly bool ThirdCarries;
    public readonly bool ThirdUnblockable;
    public readonly float PalmPush;
    public readonly float PalmCooldown;
    public readonly bool PalmWave;
    public readonly float BreathStamina;
    public readonly float BreathCooldown;
    public readonly float BreathFree;
    public readonly float SweepReach;
    public readonly float SweepCap;
    public readonly float SweepCooldown;
    public readonly int SweepTargets;
    public readonly float ParryStamina;
    public readonly float ParryCooldown;
    public readonly bool ParryTurn;
    public readonly bool Unmovable;

    public MonkTuning(Progression state)
    {
        ThirdBonus = state.Has("n_bell_deep") ? 1.75f : 1.5f;
        ThirdWindow = state.Has("n_bell_quick") ? 12 : 8;
        ThirdCarries = state.Has("n_bell_carry");
        // ThirdUnblockable tests n_cond_break rather than an n_bell id, so it can be true without
        // any of the n_bell nodes that set the other Third fields.
        ThirdUnblockable = state.Has("n_cond_break");
        PalmPush = state.Has("n_palm_force") ? 30 : 20;
        PalmCooldown = state.Has("n_palm_quick") ? 6 : 8;
        PalmWave = state.Has("n_palm_wave");
        BreathStamina = state.Has("n_ret_deep") ? 18 : 10;
        BreathCooldown = state.Has("n_ret_quick") ? 7 : 10;
        // BreathFree is 4 with n_ret_tireless and 0 without, so 0 is its off state.
        BreathFree = state.Has("n_ret_tireless") ? 4 : 0;
        SweepReach = state.Has("n_sweep_reach") ? 5 : 3;
        SweepCap = state.Has("n_sweep_hard") ? 14 : 8;
        SweepCooldown = state.Has("n_sweep_quick") ? 6 : 8;
        SweepTargets = state.Has("n_sweep_circle") ? 3 : 1;
        ParryStamina = state.Has("n_parry_deep") ? 12 : 6;
        ParryCooldown = state.Has("n_parry_quick") ? 7 : 10;
        ParryTurn = state.Has("n_parry_turn");
        Unmovable = state.Has("n_shake_stand");
    }
}
