/*
 * Builds a fixed snapshot of Highlander numbers from a Progression in one constructor pass. Most
 * fields pick one of two literals by whether state.Has reports a single node id. Some store that
 * bool directly, and several are constants that ignore state entirely. The struct is read-only, so
 * its values only change by constructing a new one from updated state.
 */
namespace Warrior.Core;

/// <summary>Highlander's class tree settings, read the way the others' are.</summary>
public readonly struct HighlanderTuning
{
    public readonly float ExecuteThreshold;
    public readonly float ExecuteBonus;
    public readonly float ExecuteCooldown;
    public readonly float FinishLine;
    public readonly bool ExecuteFree;
    public readonly float HarvestHeal;
    public readonly float HarvestStamina;
    public readonly float HarvestCooldown;
    public readonly float HarvestShare;
    public readonly float HarvestCap;
    public readonly float HarvestReach;
    public readonly bool HarvestPays;
    public readonly bool HarvestFears;
    public readonly bool HarvestReaps;
    public readonly float HeftBonus;
    public readonly float HeftWindow;
    public readonly float HeftMark;
    public readonly bool HeftBreaks;
    public readonly float MortalDuration;
    public readonly float MortalCooldown;
    public readonly float MortalBonus;
    public readonly float MortalLine;
    public readonly float BreakBonus;
    public readonly float BreakStamina;
    public readonly float BreakCooldown;
    public readonly bool BreakHolds;
    public readonly float ReachBonus;
    public readonly float ReachDistance;
    public readonly float RoomDiscount;
    public readonly float ResolveArmour;
    public readonly float ResolveDelay;
    public readonly float ResolveStagger;
    public readonly float ResolveDamage;
    public readonly bool ResolveUnmoved;
    public readonly bool ResolveUnpushed;
    public readonly float DeathHealth;
    public readonly float DeathFree;
    public readonly float TollCooldown;

    public HighlanderTuning(Progression state)
    {
        ExecuteThreshold = state.Has("hl_exe_low") ? 0.4f : 0.3f;
        ExecuteBonus = state.Has("hl_exe_deep") ? 1.9f : 1.6f;
        ExecuteCooldown = state.Has("hl_exe_quick") ? 4 : 6;
        ExecuteFree = state.Has("hl_exe_free");
        // FinishLine is a constant here, like HarvestCooldown, HarvestShare, HarvestCap,
        // HarvestReach, ReachDistance, ResolveStagger and TollCooldown: no node id changes any of
        // them.
        FinishLine = 0.1f;
        // HarvestPays is assigned before HarvestHeal and HarvestStamina because both read it. With
        // hl_har_take they become 10 and 15; without it both are 0. Keep this line above them.
        HarvestPays = state.Has("hl_har_take");
        HarvestHeal = HarvestPays ? 10 : 0;
        HarvestStamina = HarvestPays ? 15 : 0;
        HarvestCooldown = 10f;
        HarvestFears = state.Has("hl_har_fear");
        HarvestReaps = state.Has("hl_har_reap");
        HarvestShare = 0.4f;
        HarvestCap = 20f;
        HarvestReach = 6f;
        HeftBonus = state.Has("hl_hft_deep") ? 1.65f : 1.4f;
        HeftWindow = state.Has("hl_hft_quick") ? 1.5f : 2f;
        HeftBreaks = state.Has("hl_hft_break");
        // Fields a node adds to fall back to a neutral value when it is absent: HeftMark and
        // RoomDiscount to 0, ReachBonus and ResolveDamage to 1.
        HeftMark = state.Has("hl_hft_mark") ? 0.1f : 0f;
        MortalDuration = state.Has("hl_mor_long") ? 16 : 10;
        MortalCooldown = state.Has("hl_mor_quick") ? 5 : 8;
        MortalBonus = state.Has("hl_mor_deep") ? 1.18f : 1.1f;
        MortalLine = state.Has("hl_mor_low") ? 0.15f : 0.05f;
        BreakBonus = state.Has("hl_brk_deep") ? 1.55f : 1.35f;
        BreakStamina = state.Has("hl_brk_stam") ? 14 : 8;
        BreakCooldown = state.Has("hl_brk_quick") ? 4 : 6;
        BreakHolds = state.Has("hl_brk_hold");
        ReachBonus = state.Has("hl_rch_far") ? 1.12f : 1f;
        ReachDistance = 2.5f;
        RoomDiscount = state.Has("hl_rch_room") ? 0.2f : 0f;
        ResolveArmour = state.Has("hl_unf_deep") ? 6 : 3;
        ResolveDelay = state.Has("hl_unf_quick") ? 2.5f : 4f;
        ResolveStagger = 0.1f;
        ResolveUnmoved = state.Has("hl_unf_stand");
        // ResolveUnpushed is keyed on hl_irn_stand, not on an hl_unf id like the other Resolve
        // fields, so learning hl_unf_stand sets only ResolveUnmoved.
        ResolveUnpushed = state.Has("hl_irn_stand");
        ResolveDamage = state.Has("hl_unf_edge") ? 1.1f : 1f;
        // DeathHealth and DeathFree share one hl_rit_death check, giving 10 and 4 together or 0
        // and 0.
        DeathHealth = state.Has("hl_rit_death") ? 10 : 0;
        DeathFree = state.Has("hl_rit_death") ? 4 : 0;
        TollCooldown = 12f;
    }
}
