/*
 * Decides, one event at a time, whether a Warrior talent fires, and keeps every cooldown and buff
 * window as an absolute time on the caller's clock. Each event method checks the talent with Has
 * and compares now with a ready time. When the event fires, the method sets the next ready time
 * and usually an until time, and the cost, stagger and damage queries then read that time. Every
 * call must pass now from the same steadily rising clock. Land must run on touchdown, or
 * TryAirStep grants no further midair jump.
 */
using System;

namespace Warrior.Core;

/// <summary>
/// Warrior's moment-to-moment rules: Battle Trance, Shieldwall, Riposte, Second Wind,
/// Defiance and Windstride midair jumps. The host applies the results.
/// </summary>
public sealed class WarriorCombat
{
    /// <summary>
    /// The ready fields hold the earliest time an effect may fire again, and the until fields hold
    /// when a buff ends; all start at 0, so each effect is available on its first event with now at
    /// 0 or later.
    /// </summary>
    double _shieldReady, _tranceReady, _riposteReady, _strideReady, _windReady, _defianceReady, _tranceUntil,
        _riposteUntil, _strideUntil, _defianceUntil, _retaliationReady;
    bool _airStepUsed;

    public bool IsTranceActive(Progression state, double now) =>
        state.Has("battletrance") && now < _tranceUntil;
    public bool IsRiposteReady(Progression state, double now) =>
        state.Has("riposte") && now < _riposteUntil;
    /// <summary>
    /// The roll must lie in [0, 0.25), so a roll spread evenly over [0, 1) crits one time in four
    /// and a negative roll never crits.
    /// </summary>
    public bool IsCritical(Progression state, double now, double roll) =>
        IsTranceActive(state, now) && roll >= 0 && roll < 0.25;

    public void Land() => _airStepUsed = false;
    public bool TryAirStep(Progression state)
    {
        if (!state.Has("windstride") || _airStepUsed) return false;
        // Allows one midair jump per airborne stretch, until Land clears the flag.
        _airStepUsed = true;
        return true;
    }
    public float Retaliation(Progression state, double now, float damage)
    {
        if (!state.Has("defiance") || now >= _defianceUntil || now < _retaliationReady
            || damage <= 0 || float.IsNaN(damage)) return 0f;
        // Returns are at least 0.5 apart; damage 100 gives min(20, 25) = 20, and damage 40 gives
        // 10.
        _retaliationReady = now + 0.5;
        return Math.Min(20f, damage * 0.25f);
    }
    /// <summary>
    /// Only the buff windows are cleared, not the cooldowns or the air-step flag, so a cancelled
    /// effect cannot fire again until its ready time passes.
    /// </summary>
    public void CancelBuffs() => _tranceUntil = _riposteUntil = _strideUntil = _defianceUntil = 0;

    public bool OnKill(Progression state, double now, bool melee)
    {
        if (!melee || !state.Has("battletrance") || now < _tranceReady) return false;
        _tranceReady = now + 15; _tranceUntil = now + 6; return true;
    }
    public float OnBlock(Progression state, double now)
    {
        // Riposte is armed before the Shieldwall check, so a block still arms it when Shieldwall
        // is missing or cooling down.
        if (state.Has("riposte") && now >= _riposteReady)
        { _riposteReady = now + 10; _riposteUntil = now + 5; }
        if (!state.Has("shieldwall") || now < _shieldReady) return 0f;
        _shieldReady = now + 10; return 8f;
    }
    public bool OnDodge(Progression state, double now)
    {
        if (!state.Has("windstride") || now < _strideReady) return false;
        _strideReady = now + 10; _strideUntil = now + 3; return true;
    }
    public bool OnWounded(Progression state, double now, float fraction)
    {
        // Only fractions strictly between 0 and 0.3 count: 0.29 passes, while 0.3 and 0 do not.
        // Defiance is armed before the Second Wind check, so it still starts when Second Wind is
        // absent or cooling down, even though the return value reports only Second Wind.
        if (fraction <= 0 || fraction >= 0.3f || float.IsNaN(fraction)) return false;
        if (state.Has("defiance") && now >= _defianceReady) { _defianceReady = now + 45; _defianceUntil = now + 4; }
        if (!state.Has("secondwind") || now < _windReady) return false;
        _windReady = now + 60; return true;
    }

    /// <summary>
    /// Battle Trance halves whatever Progression supplies, so a multiplier of 0.9 becomes 0.45
    /// while the trance lasts.
    /// </summary>
    public float AttackCost(Progression state, double now)
        => state.MeleeStaminaMultiplier * (state.Has("battletrance") && now < _tranceUntil ? 0.5f : 1f);
    public float RunCost(Progression state, double now)
        => state.Has("windstride") && now < _strideUntil ? 0f : state.RunStaminaMultiplier;
    public float Stagger(Progression state, double now)
        => state.Has("defiance") && now < _defianceUntil ? 0f : state.StaggerMultiplier;
    /// <summary>Damage multiplier; riposte's bonus is one swing only.</summary>
    public float MeleeDamage(Progression state, double now)
    {
        float bonus = state.Has("riposte") && now < _riposteUntil ? 0.2f : 0f;
        // The window is cleared on every call, even when no bonus applied, which limits the bonus
        // to one swing; calling this for anything but a real swing uses up a pending riposte.
        _riposteUntil = 0;
        return state.MeleeDamageMultiplier + bonus;
    }
}
