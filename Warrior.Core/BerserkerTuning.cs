/*
 * Turns a Progression into a fixed set of Berserker numbers. The constructor calls state.Has once
 * per field with one node id. It then either picks between two literals or, for the bool fields,
 * stores the answer itself. The values are copied in once, so a struct built before the
 * progression changes keeps its old numbers until it is constructed again.
 */
namespace Warrior.Core;

/// <summary>Berserker's class tree settings, read from the learned nodes.</summary>
public readonly struct BerserkerTuning
{
    public readonly float FrenzyBonus;
    public readonly float FrenzyWindow;
    public readonly bool FrenzyCarries;
    public readonly float RendCap;
    public readonly float RendCooldown;
    public readonly int RendTicks;
    public readonly bool RendHunts;
    public readonly float RushPush;
    public readonly float RushCooldown;
    public readonly bool RushWave;
    public readonly float CounterStamina;
    public readonly float CounterCooldown;
    public readonly bool CounterAnswers;
    public readonly float BloodHeal;
    public readonly float BloodCooldown;
    public readonly float BloodThreshold;
    public readonly bool BloodDoubles;
    public readonly float DeathHealth;
    public readonly float DeathFree;

    public BerserkerTuning(Progression state)
    {
        FrenzyBonus = state.Has("b_fren_deep") ? 1.55f : 1.35f;
        FrenzyWindow = state.Has("b_fren_hold") ? 12 : 8;
        FrenzyCarries = state.Has("b_fren_carry");
        RendCap = state.Has("b_rend_deep") ? 18 : 12;
        RendCooldown = state.Has("b_rend_quick") ? 6 : 8;
        RendTicks = state.Has("b_rend_long") ? 5 : 3;
        RendHunts = state.Has("b_rend_scent");
        RushPush = state.Has("b_rush_force") ? 30 : 20;
        RushCooldown = state.Has("b_rush_quick") ? 6 : 8;
        RushWave = state.Has("b_rush_wave");
        CounterStamina = state.Has("b_cnt_deep") ? 16 : 8;
        CounterCooldown = state.Has("b_cnt_quick") ? 7 : 10;
        CounterAnswers = state.Has("b_cnt_answer");
        BloodHeal = state.Has("b_life_deep") ? 8 : 3;
        BloodCooldown = state.Has("b_life_quick") ? 8 : 12;
        BloodThreshold = state.Has("b_life_tide") ? 0.7f : 0.5f;
        BloodDoubles = state.Has("b_life_pay");
        // DeathHealth and DeathFree both test b_thick_death, so they are 10 and 4 together or both
        // 0. The two lines must keep the same id or they fall out of step.
        DeathHealth = state.Has("b_thick_death") ? 10 : 0;
        DeathFree = state.Has("b_thick_death") ? 4 : 0;
    }
}
