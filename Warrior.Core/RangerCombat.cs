/*
 * Works out a Ranger's talent effects and keeps track of their timing. RangerTuning takes a
 * snapshot of the values that talents upgrade from a Progression. RangerCombat keeps a ready time
 * for each cooldown, the end time of each buff, and a hit streak on one target, and every entry
 * point receives the current Progression and the host's time. Most procs go through Trigger, which
 * fires when the talent is owned and its ready time has passed, and then pushes that time forward
 * by the cooldown.
 */
using System;

namespace Warrior.Core
{
    /// <summary>Ranger-tree modifiers resolved from the purchased talents.</summary>
    public readonly struct RangerTuning
    {
        public readonly float DeadeyeBonus;
        public readonly float DeadeyeWindow;
        public readonly float BarbedCap;
        public readonly float BarbedCooldown;
        public readonly int BarbedTicks;
        public readonly bool BarbedHunts;
        public readonly float ConcussivePush;
        public readonly float ConcussiveCooldown;
        public readonly bool ConcussiveWave;
        public readonly float EvasiveStamina;
        public readonly float EvasiveCooldown;
        public readonly float EvasiveBonus;
        public readonly float FallAbsorb;
        public readonly float FallCooldown;

        /// <summary>
        /// Each field takes its upgraded value when the matching talent is owned and its base value
        /// otherwise. Tune builds a new struct on every call, so a purchase or respec takes effect
        /// immediately.
        /// </summary>
        public RangerTuning(Progression s)
        {
            DeadeyeBonus = s.Has("r_dead_deep") ? 1.55f : 1.35f;
            DeadeyeWindow = s.Has("r_dead_hold") ? 12f : 8f;
            BarbedCap = s.Has("r_barb_deep") ? 18f : 12f;
            BarbedCooldown = s.Has("r_barb_quick") ? 6f : 8f;
            BarbedTicks = s.Has("r_barb_long") ? 5 : 3;
            BarbedHunts = s.Has("r_barb_hunt");
            ConcussivePush = s.Has("r_conc_force") ? 30f : 20f;
            ConcussiveCooldown = s.Has("r_conc_quick") ? 6f : 8f;
            ConcussiveWave = s.Has("r_conc_wave");
            EvasiveStamina = s.Has("r_eva_deep") ? 24f : 12f;
            EvasiveCooldown = s.Has("r_eva_quick") ? 7f : 10f;
            EvasiveBonus = s.Has("r_eva_ready") ? 1.25f : 1f;
            FallAbsorb = s.Has("r_tread_light") ? 30f : 20f;
            FallCooldown = s.Has("r_tread_quick") ? 20f : 30f;
        }
    }

    /// <summary>Mutable Ranger combat state.
    /// The `now` argument of every timed entry point is the host's clock in seconds; this type only
    /// compares and adds durations.</summary>
    public sealed class RangerCombat
    {
        /// <summary>
        /// The streak state for Critical: the number of hits, the target, and the time of the last
        /// hit.
        /// </summary>
        private int _hits;
        private string _target = "";
        private double _lastHit;
        /// <summary>
        /// Each ready field holds the time its cooldown ends. They start at 0, so the first trigger
        /// is available at any time of 0 or later.
        /// </summary>
        private double _barbedReady;
        private double _concussiveReady;
        private double _ricochetReady;
        private double _dodgeReady;
        /// <summary>
        /// Times at which the evasive buff and the snapshot buff run out.
        /// </summary>
        private double _evasiveUntil;
        private double _fallReady;
        private double _pinReady;
        private double _cripReady;
        private double _dropReady;
        private double _snapReady;
        private double _snapUntil;
        private double _breakReady;

        /// <summary>Clears volatile combat memory: the marked target and timed buffs.</summary>
        public void CancelBuffs() { _target = ""; _hits = 0; _evasiveUntil = 0; _snapUntil = 0; }

        public static RangerTuning Tune(Progression p) { return new RangerTuning(p); }

        /// <summary>Multiplies drawback costs (<c>&lt;1</c> is cheaper).</summary>
        public float AttackCost(Progression p) { return 1f - RangerTree.Value(p, Bonus.AttackCost); }
        public float ShotDamage(Progression p) { return 1f + RangerTree.Value(p, Bonus.Damage); }
        public float Impact(Progression p) { return 1f + RangerTree.Value(p, Bonus.Impact); }
        public float Flight(Progression p) { return 1f + RangerTree.Value(p, Bonus.Flight); }

        /// <summary>Every third consecutive hit on one target is critical; the count resets after the talent's window.</summary>
        public bool Critical(Progression p, double now, string target)
        {
            if (!p.Has("r_deadeye")) return false;
            var tuning = Tune(p);
            // The streak resets when the target changes or the gap is longer than the window. With
            // an 8 s window, hits at 0, 4 and 8 count as three and crit on the third, while a hit
            // at 9 after one at 0 starts over.
            if (_target != target || now - _lastHit > tuning.DeadeyeWindow) _hits = 0;
            _target = target;
            _lastHit = now;
            if (++_hits < 3) return false;
            _hits = 0;
            return true;
        }

        // Per-talent cooldowns, consumed when granted.
        private static bool Trigger(Progression p, string talent, double now, double cooldown, ref double ready)
        {
            // When the talent is missing or still cooling down, the ready time is left unchanged.
            // Being exactly at the ready time counts as ready.
            if (!p.Has(talent) || now < ready) return false;
            ready = now + cooldown;
            return true;
        }

        /// <summary>Caller chooses the stack cap from <see cref="Tune"/>'s <c>BarbedCap</c>.</summary>
        public bool Barbed(Progression p, double now)
        {
            return Trigger(p, "r_barbed", now, Tune(p).BarbedCooldown, ref _barbedReady);
        }
        public bool Concussive(Progression p, double now)
        {
            return Trigger(p, "r_concussive", now, Tune(p).ConcussiveCooldown, ref _concussiveReady);
        }
        public bool Ricochet(Progression p, double now) { return Trigger(p, "r_ricochet", now, 10, ref _ricochetReady); }
        public bool Pinning(Progression p, double now) { return Trigger(p, "r_fletch_pin", now, 10, ref _pinReady); }
        public bool Crippling(Progression p, double now, bool bleeding)
        {
            // Bleeding is checked first, so a target that is not bleeding does not use up the
            // cooldown. Falling works the same way with airborne.
            return bleeding && Trigger(p, "r_trap_crip", now, 12, ref _cripReady);
        }
        public bool Falling(Progression p, double now, bool airborne)
        {
            return airborne && Trigger(p, "r_tread_drop", now, 10, ref _dropReady);
        }
        /// <summary>
        /// Only reads the window and does not use it up.
        /// </summary>
        public bool Snapshot(Progression p, double now) { return p.Has("r_path_snap") && now < _snapUntil; }
        public void OnDodge(Progression p, double now)
        {
            // The two triggers are checked separately, so one dodge can start both windows, each
            // lasting 5 s.
            if (Trigger(p, "r_evasive", now, Tune(p).EvasiveCooldown, ref _dodgeReady)) _evasiveUntil = now + 5;
            if (Trigger(p, "r_path_snap", now, 12, ref _snapReady)) _snapUntil = now + 5;
        }

        /// <summary>Consumes a pending evasive buff: returns the stamina granted (0 when none is active).</summary>
        public float Evasive(Progression p, double now)
        {
            if (!p.Has("r_evasive") || now >= _evasiveUntil) return 0;
            // Zeroing the expiry makes the buff pay out only once: 12 stamina, or 24 with
            // r_eva_deep.
            _evasiveUntil = 0;
            return Tune(p).EvasiveStamina;
        }

        public static float DistanceBonus(Progression p, float metres)
        {
            // metres / 40 is clamped to the range 0 to 1. At 20 m the result is 1.125, past 40 m
            // it stays at 1.25, and negative distances give 1.
            return p.Has("r_dead_far") ? 1f + 0.25f * Math.Max(0f, Math.Min(1f, metres / 40f)) : 1f;
        }

        public static float EnduranceFactor(Progression p, float staminaFraction)
        {
            return p.Has("r_wan_endure") && staminaFraction < 0.5f ? 0.6f : 1f;
        }

        /// <summary>Returns the bonus granted on a heavy wound (0 when not triggered).</summary>
        public float OnWounded(Progression p, double now, float healthFraction)
        {
            // Health has to be above 0 and below 0.3 before the 45 s cooldown is used, so a
            // killing blow or a light wound does not use it up.
            return healthFraction > 0 && healthFraction < 0.3f && Trigger(p, "r_wood_calm", now, 45, ref _breakReady) ? 8 : 0;
        }

        /// <summary>Returns the part of the fall damage that is absorbed (0 when not triggered).</summary>
        public float AbsorbFall(Progression p, double now, float damage)
        {
            var tuning = Tune(p);
            // With FallAbsorb at 20, a 35-damage fall has 20 absorbed and a 12-damage fall has all
            // 12 absorbed. Zero damage leaves the cooldown untouched.
            return damage > 0 && Trigger(p, "r_trailward", now, tuning.FallCooldown, ref _fallReady)
                ? Math.Min(tuning.FallAbsorb, damage) : 0;
        }
    }
}
