using System;
using System.Collections.Generic;

namespace Warrior.Core
{
    public sealed class VikingCombat
    {
        private readonly Dictionary<string, double> _ready = new Dictionary<string, double>();

        private double _counterUntil, _advanceUntil, _cleaveUntil, _bashUntil, _standUntil;

        private double _killAt = double.NegativeInfinity;

        private double _lastWeaponAt, _pairPrimaryAt = double.NegativeInfinity,
            _pairSecondaryAt = double.NegativeInfinity;

        private string _lastTarget = "", _killTarget = "";

        private int _lastWeapon = -1;

        private double _composedUntil, _markUntil, _repeatAt;

        private string _markTarget = "", _repeatTarget = "", _pairTarget = "";

        private int _repeatCount, _repeatWeapon = -1;

        private string _armsTarget = "";
        private readonly Dictionary<int, double> _armsWeapons = new Dictionary<int, double>();

        private double _tirelessUntil, _deflectUntil, _guardUntil;

        private int _airUsed;
        private bool _descentArmed, _galeSpent;

        public static HuscarlTuning Tuning(Progression s) => new HuscarlTuning(s);

        public static ShieldbearerTuning ShieldTuning(Progression s) => new ShieldbearerTuning(s);

        public static ValkyrieTuning ValkTuning(Progression s) => new ValkyrieTuning(s);

        /// <summary>The health restored when wounded: the shieldbearer's Stand value, otherwise the
        /// composure value.</summary>
        public static float WoundedHealth(Progression s) =>
            s.ClassId == "shieldbearer" ? ShieldTuning(s).StandHealth : Tuning(s).ComposureHealth;

        public static float WoundedStamina(Progression s) =>
            s.ClassId == "shieldbearer" ? ShieldTuning(s).StandStamina : Tuning(s).ComposureStamina;

        /// <summary>Arms Tireless for 5 s; it also ends with the shield (LoseShield).</summary>
        public void ArmTireless(Progression s, double now)
        {
            if (Trigger(s, "s_wall_tireless", now, 20)) _tirelessUntil = now + 5;
        }

        public bool Tireless(Progression s, double now) => s.Has("s_wall_tireless") && now < _tirelessUntil;

        /// <summary>Arms Deflect for 2 s.</summary>
        public void ArmDeflect(Progression s, double now)
        {
            if (Trigger(s, "s_reb_deflect", now, 10)) _deflectUntil = now + 2;
        }

        public bool Deflecting(Progression s, double now) => s.Has("s_reb_deflect") && now < _deflectUntil;

        /// <summary>Opens a Stand Fast window of the given duration.</summary>
        public void BeginStandFast(double now, double duration) => _guardUntil = now + duration;

        public bool Guarding(Progression s, double now) => s.Has("s_fast") && now < _guardUntil;

        /// <summary>Fires a talent whose trigger condition has just occurred, arming its cooldown.</summary>
        public bool Trigger(Progression s, string talent, double now, double cooldown)
        {
            // A NaN or infinite time would store an unusable ready-time, so such calls fire
            // nothing and leave the cooldown untouched.
            if (!s.Has(talent) || double.IsNaN(now) || double.IsInfinity(now)) return false;
            // The cooldown ends exactly at the stored time: fired at 10 with cooldown 10, it can
            // fire again at 20 but not at 19.9.
            if (_ready.TryGetValue(talent, out double until) && now < until) return false;
            // The cooldown is armed only on success, so a talent the player lacks or a call during
            // cooldown never pushes the ready-time further out.
            _ready[talent] = now + cooldown;
            return true;
        }

        /// <summary>End every running combat buff (new trip / camp / region transition).</summary>
        public void CancelBuffs()
        {
            // Windows set to 0 close at any non-negative time, while ready-times in the cooldown
            // map are kept.
            _counterUntil = _advanceUntil = _cleaveUntil = _bashUntil = _standUntil = 0;
            _composedUntil = _markUntil = 0;
            _tirelessUntil = _deflectUntil = _guardUntil = 0;
            // Negative infinity, not 0, so the kill and pair checks cannot fire at time 0 after a
            // reset.
            _killAt = _pairPrimaryAt = _pairSecondaryAt = double.NegativeInfinity;
            _repeatAt = 0;
            _lastTarget = _killTarget = _markTarget = _repeatTarget = _pairTarget = _armsTarget = "";
            _lastWeapon = _repeatWeapon = -1;
            _repeatCount = 0;
            _armsWeapons.Clear();
            // The air charges and the gale flag are not reset here; only Land clears them.
            _descentArmed = false;
        }

        /// <summary>Losing the shield ends the effects that depend on it.</summary>
        public void LoseShield() => _bashUntil = _standUntil = _tirelessUntil = _deflectUntil = _guardUntil = 0;

        /// <summary>The player dodged (without being hit).</summary>
        public void Dodge(Progression s, double now)
        {
            // Each dodge restarts the window from now rather than extending it.
            if (s.Has("u_advance")) _advanceUntil = now + Tuning(s).AdvanceWindow;
        }

        /// <summary>The player blocked an attack.</summary>
        public void Block(Progression s, double now)
        {
            if (s.Has("u_counter")) _counterUntil = now + Tuning(s).CounterWindow;
            if (s.Has("s_bash")) _bashUntil = now + ShieldTuning(s).BashWindow;
        }

        /// <summary>The player slew a foe (melee only).</summary>
        public void Kill(Progression s, double now, bool melee)
        {
            // Ranged kills change nothing, so neither the cleave window nor the fresh-target check
            // is opened.
            if (!melee) return;
            if (s.Has("u_cleave")) _cleaveUntil = now + Tuning(s).CleaveWindow;
            _killAt = now;
            // The kill target is taken from the last struck foe, so it is only right when the
            // killing blow was routed through Strike.
            _killTarget = _lastTarget;
        }

        /// <summary>Stamina restored by a slaying blow: the Next-Victory return, plus — against a
        /// staggered foe only — Finish Certainly's; each on its own cooldown.</summary>
        public float KillStamina(Progression s, double now, bool staggered)
        {
            float restore = 0;
            // Each restore fires on its own cooldown, so one can pay out while the other is
            // cooling down.
            if (Trigger(s, "u_next_victory", now, 10)) restore += 2f;
            if (staggered && Trigger(s, "u_fin_sure", now, 10)) restore += 3f;
            return restore;
        }

        /// <summary>An unchallenged minute at camp — the caller evaluates the 60s; this honours the respite cooldown.</summary>
        public bool Respite(Progression s, double now) => Trigger(s, "u_camp_respite", now, 20);

        /// <summary>Resolve a player strike into a <see cref="VikingStrike"/>.</summary>
        public VikingStrike Strike(Progression s, double now, string target, int weapon, bool airborne, bool staggered,
            bool lowHealth = false, bool behind = false, bool secondary = false, bool selfLowHealth = false)
        {
            float mult = 1;
            float push = 0;
            float cost = 0;
            float staggerMult = 1;
            bool cleave = false, mastery = false, bloodReward = false, controlGain = false;
            bool purMomentum = false, behindPressure = false, nextPass = false, divePierce = false;
            var tuning = Tuning(s);
            // Degenerate/no-target input is a no-op (it must also not masquerade as a repeated strike).
            if (target.Length == 0 || weapon < 0)
            {
                // The fixed reach, cap and target values here stand in for tuning, which this
                // early return does not read.
                return new VikingStrike(1, 0, 0, false, false, 1, 3, 15,
                    1, false, false, false, false, false, false);
            }

            // Counter first: it spends the counter charge.
            if (now < _counterUntil && Trigger(s, "u_counter", now, 10))
            {
                mult += tuning.CounterBonus; cost += tuning.CounterStamina; staggerMult += tuning.CounterStagger;
                _counterUntil = 0;
                // Follow-up talents are tried only inside a successful counter and each arms its
                // own cooldown then.
                if (Trigger(s, "u_reply_blood", now, 15)) bloodReward = true;
                if (Trigger(s, "u_ctrl_turn", now, 15)) controlGain = true;
            }

            if (staggered && Trigger(s, "u_breaker", now, 10))
            {
                mult += tuning.BreakerBonus; cost += tuning.BreakerStamina;
            }

            if (lowHealth && s.Has("u_fin_closing")) mult += 0.03f;

            if (staggered && lowHealth && Trigger(s, "u_fin_work", now, 15)) behindPressure = true;

            if (now < _cleaveUntil && Trigger(s, "u_cleave", now, 12))
            {
                cleave = true; _cleaveUntil = 0;
            }

            if (behind && s.Has("u_flank_back")) mult += 0.03f;

            // This is tested before the advance step below, which clears the advance window;
            // swapping them would stop this from ever firing.
            if (!airborne && behind && now < _advanceUntil && Trigger(s, "u_flank_out", now, 15))
            {
                mult += 0.35f; mastery = true;
            }

            if (!airborne && now < _advanceUntil && Trigger(s, "u_advance", now, 10))
            {
                push += 15; cost += tuning.AdvanceStamina; _advanceUntil = 0;
                if (Trigger(s, "u_pursuit_run", now, 15)) purMomentum = true;
            }

            // A marked target is consumed; otherwise a fresh target soon after a kill may mark itself.
            if (target == _markTarget && now < _markUntil)
            {
                mult += 0.15f; push += 15; _markTarget = ""; _markUntil = 0;
            }
            else if (s.Has("u_next_fresh") && now - _killAt <= 6 && target != _killTarget && target != _lastTarget)
            {
                mult += 0.05f;
                if (Trigger(s, "u_next_pass", now, 15))
                {
                    // The mark is set on this target, so the next strike on it within 5 s takes
                    // the bonus branch above.
                    nextPass = true; _markTarget = target; _markUntil = now + 5;
                }
            }

            if (s.Has("u_trust_know"))
            {
                // Consecutive same-weapon hits on one target within 6 s stack to at most 3, giving
                // at most +0.03; any break resets the count to 0.
                if (target == _repeatTarget && weapon == _repeatWeapon && now - _repeatAt <= 6)
                    _repeatCount = Math.Min(3, _repeatCount + 1);
                else _repeatCount = 0;
                mult += 0.01f * _repeatCount;
                _repeatTarget = target; _repeatWeapon = weapon; _repeatAt = now;
            }

            // Pair-readiness: a primary and a secondary strike on the same target within 6 s.
            if (s.Has("u_trust_measure"))
            {
                // Switching target restarts pair tracking, so a primary on one foe and a secondary
                // on another never combine.
                if (target != _pairTarget) { _pairTarget = target; _pairPrimaryAt = _pairSecondaryAt = double.NegativeInfinity; }
                if (secondary) _pairSecondaryAt = now; else _pairPrimaryAt = now;
                // Both stamps start at negative infinity, so the difference is infinite and fails
                // until each kind of strike has landed on this target; e.g. a primary at 10 and a
                // secondary at 14 fire at 14.
                if (now - _pairPrimaryAt <= 6 && now - _pairSecondaryAt <= 6 && Trigger(s, "u_trust_measure", now, 15))
                {
                    // Both stamps are cleared after firing, so the next pair needs two fresh
                    // strikes.
                    mult += 0.25f; push += 15; _pairPrimaryAt = _pairSecondaryAt = double.NegativeInfinity;
                }
            }

            // Mastery stamp: a different weapon on what was just the thing being hit.
            if (s.Has("u_mastery"))
            {
                // This reads the previous strike's target and weapon before they are overwritten
                // below, so the check compares with the prior strike, not this one.
                if (target == _lastTarget && _lastWeapon >= 0 && weapon != _lastWeapon &&
                    now - _lastWeaponAt <= tuning.MasteryWindow && Trigger(s, "u_mastery", now, tuning.MasteryCooldown))
                {
                    mult += 0.5f; cost += tuning.MasteryStamina; mastery = true;
                }
                _lastTarget = target; _lastWeapon = weapon; _lastWeaponAt = now;
            }

            // Three different weapons on the same target within 10 s.
            if (s.Has("u_arms_three"))
            {
                if (target != _armsTarget)
                {
                    _armsTarget = target;
                    _armsWeapons.Clear();
                }
                // Re-using a weapon only refreshes its time, so three strikes with one weapon
                // count once; e.g. weapons 0, 1, 2 within 10 s fire.
                _armsWeapons[weapon] = now;
                int fresh = 0;
                // Stale entries stay in the map and are only skipped by the age test until the
                // target changes or the bonus fires.
                foreach (var kv in _armsWeapons)
                    if (now - kv.Value <= 10) fresh++;
                if (fresh >= 3 && Trigger(s, "u_arms_three", now, 20))
                {
                    // Stagger is doubled after the additive counter bonus, so the order of these
                    // steps changes the final multiplier.
                    mult += 0.4f; staggerMult *= 2f; _armsWeapons.Clear();
                }
            }

            if (selfLowHealth && s.Has("s_stand_fury")) mult += 0.1f;

            // Bash, like counter, is tried only while the block window is open and closes it on
            // success.
            if (now < _bashUntil && Trigger(s, "s_bash", now, 10))
            {
                var shield = ShieldTuning(s);
                push += shield.BashPush; mult += shield.BashBonus; _bashUntil = 0;
                if (Trigger(s, "s_bash_stun", now, 15)) { staggerMult *= 2f; controlGain = true; }
                if (Trigger(s, "s_bash_blood", now, 15)) bloodReward = true;
            }

            var sky = ValkTuning(s);
            // Each airborne strike tries skystrike; TryAirStep can remove this cooldown entry so
            // it fires again.
            if (airborne && Trigger(s, "v_skystrike", now, sky.SkystrikeCooldown))
            {
                mult += sky.SkystrikeBonus; push += sky.SkystrikePush;
                if (Trigger(s, "v_thunder_blood", now, 15)) bloodReward = true;
                if (s.Has("v_dive_split")) divePierce = true;
            }

            // Without mastery the target is still recorded so that Kill and the fresh-target check
            // see the last foe struck.
            if (!s.Has("u_mastery")) _lastTarget = target;

            return new VikingStrike(mult, push, cost, cleave, mastery, staggerMult, tuning.CleaveReach,
                tuning.CleaveCap, tuning.CleaveTargets, bloodReward, controlGain,
                purMomentum, behindPressure, nextPass, divePierce);
        }

        /// <summary>The next skyward step — gated by the tier's charge count. The descent offer and
        /// the storm-gale cooldown refund both arm here, so an uncharged ask can never arm or refund
        /// anything.</summary>
        public bool TryAirStep(Progression s)
        {
            if (!s.Has("v_wings")) return false;
            var sky = ValkTuning(s);
            // Charges reset only in Land, so extra steps fail until the player lands.
            if (_airUsed >= sky.WingstepCharges) return false;
            _airUsed++;
            _descentArmed = true;
            // The gale's free step: the second charge refunds the skystrike cooldown, once per
            // airborne cycle.
            if (_airUsed > 1 && s.Has("v_storm_gale") && !_galeSpent)
            {
                _ready.Remove("v_skystrike");
                _galeSpent = true;
            }
            return true;
        }

        /// <summary>Whether the player has the fall-weight talent.</summary>
        public bool Weightless(Progression s) => s.Has("v_fall_weight");

        /// <summary>Landing fires Descent if a step was taken this cycle, and resets the charges.</summary>
        public bool Land(Progression s, double now)
        {
            // The trigger is reached only when a step was taken, so a landing without a step never
            // arms the descent cooldown.
            bool descent = _descentArmed && Trigger(s, "v_descent", now, ValkTuning(s).DescentCooldown);
            // Counters are reset even when descent does not fire, so each landing starts a fresh
            // airborne cycle.
            _airUsed = 0;
            _descentArmed = false;
            _galeSpent = false;
            return descent;
        }

        /// <summary>The fall damage absorbed by Windward (0 on non-falls or on cooldown):
        /// all of it with <see cref="ValkyrieTuning.WindwardWhole"/>, otherwise up to the absorb cap.</summary>
        public float Fall(Progression s, double now, float damage)
        {
            // Zero, negative, NaN or infinite damage returns before Trigger, so it never spends
            // the windward cooldown.
            if (damage <= 0 || float.IsNaN(damage) || float.IsInfinity(damage)) return 0;
            var sky = ValkTuning(s);
            if (!Trigger(s, "v_windward", now, sky.WindwardCooldown)) return 0;
            // With a cap of 20 and damage of 35 this absorbs 20; with damage of 12 it absorbs 12.
            return sky.WindwardWhole ? damage : Math.Min(sky.WindwardAbsorb, damage);
        }

        public bool FallStamina(Progression s) => s.Has("v_sky_take");

        public bool FallStrike(Progression s, double now) => Trigger(s, "v_up_crash", now, 15);

        /// <summary>Player fell below 30% health. The guardian takes Stand first (if off
        /// cooldown); otherwise Secondwind.</summary>
        public bool Wounded(Progression s, double now, float healthFraction)
        {
            // Zero and NaN are excluded: a dead player is not wounded.
            if (healthFraction <= 0 || healthFraction >= 0.3f || float.IsNaN(healthFraction)) return false;
            // Stand is tried first; when it fires secondwind is not tried, so its cooldown stays
            // unspent.
            if (Trigger(s, "s_stand", now, 60))
            {
                _standUntil = now + ShieldTuning(s).StandImmunity;
                return true;
            }
            // Secondwind shares its ready-time with no other key; kill recovery uses a separate
            // one.
            if (!Trigger(s, "u_secondwind", now, 60)) return false;
            if (s.Has("u_yield_stand")) _composedUntil = now + 4;
            return true;
        }

        public bool Stands(Progression s, double now) => s.Has("s_stand") && now < _standUntil;

        public bool Composed(Progression s, double now) => s.Has("u_yield_stand") && now < _composedUntil;

        /// <summary>Secondwind's kill recovery, on its own 10-s cooldown, separate from the 60-s
        /// wound cooldown.</summary>
        public bool KillRecovery(Progression s, double now)
        {
            if (!s.Has("u_secondwind")) return false;
            // This repeats Trigger's check under a separate key, so it needs the secondwind talent
            // and ignores the wound cooldown.
            if (_ready.TryGetValue("u_secondwind_kill", out double until) && now < until) return false;
            _ready["u_secondwind_kill"] = now + 10;
            return true;
        }
    }
}
