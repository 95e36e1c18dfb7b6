/*
 * Turns combat events for the martial classes (dodges, blocks, hurts, kills, wounds, falls, swings
 * and hits) into one-off payouts and per-hit MartialStrike modifiers. Every tuning value is
 * rebuilt from the Progression's owned talent ids on each call, so it always reflects the talents
 * held at that moment. Cooldowns sit in one table keyed by talent id, and short armed bonuses sit
 * in another that Strike spends. Per-target marks, denials and fractures are keyed by target id
 * and cleared by ForgetTarget. Callers pass the current time as now, in the same units as every
 * cooldown and duration added to it.
 */
using System;
using System.Collections.Generic;

namespace Warrior.Core
{
    /// <summary>
    /// Breaker numbers for one set of owned talents, with no state: each field is either a fixed
    /// value or chosen by whether a named talent id is owned.
    /// </summary>
    public readonly struct BreakerTuning
    {
        /// <summary>
        /// Stagger growth per fracture already on the target: Strike scales stagger by 1 + this ×
        /// fractures, so three fractures at .04 give ×1.12.
        /// </summary>
        public readonly float FractureStagger;
        /// <summary>
        /// How long a target's fracture stack lasts after its last refresh; Fractures drops the
        /// whole stack once now reaches it.
        /// </summary>
        public readonly float FractureHold;
        /// <summary>
        /// Ceiling on fractures per target, enforced by AddFractures.
        /// </summary>
        public readonly int FractureCap;
        /// <summary>
        /// Fractures landed on a target that has none; FractureQuake is what lands on a target
        /// already cracked.
        /// </summary>
        public readonly int FractureFirst;
        public readonly int FractureSpread;
        public readonly int FractureQuake;
        public readonly int FracturePush;
        public readonly int FractureSunder;
        public readonly bool FractureWide;
        public readonly bool FractureQuakes;
        public readonly bool FractureCracks;
        public readonly float QuakeReach;
        /// <summary>
        /// Damage gain per fracture consumed by a shatter: four fractures at .10 give ×1.4.
        /// </summary>
        public readonly float ShatterPer;
        public readonly float ShatterHeal;
        public readonly float ShatterStamina;
        public readonly float ShatterCooldown;
        /// <summary>
        /// Fractures left on the target after a shatter, never more than it had.
        /// </summary>
        public readonly int ShatterKeep;
        public readonly bool ShatterPays;
        public readonly float AnvilStagger;
        public readonly float AnvilResistance;
        public readonly bool AnvilUnmoved;
        public readonly float BiteBonus;
        public readonly float BiteCooldown;
        public readonly bool Bites;
        public readonly float EndureHealth;
        public readonly float EndureStamina;
        public readonly float EndureCooldown;
        public readonly float SunderReach;
        public readonly float SunderCooldown;
        public readonly float SunderPush;
        public readonly bool SunderRouts;
        public readonly float WreckShare;
        public readonly float WreckCap;
        public readonly float WreckCooldown;
        public readonly float CrashCooldown;
        public readonly bool WreckWide;
        public readonly bool WreckCrashes;
        public readonly bool WreckDenies;
        public readonly bool WreckPushes;
        /// <summary>
        /// Only handed out by CrowdDiscount when three or more enemies are near.
        /// </summary>
        public readonly float CrowdDiscount;
        /// <summary>
        /// Health returned by OnWounded for the Breaker, with DeathFree as the length of the
        /// tireless window it opens; both are zero without bk_thk_death.
        /// </summary>
        public readonly float DeathHealth;
        public readonly float DeathFree;

        /// <summary>
        /// Reads every talent at construction and never again, so a value built before a talent
        /// change keeps the old numbers.
        /// </summary>
        public BreakerTuning(Progression progression)
        {
            FractureStagger = progression.Has("bk_frc_deep") ? .06f : .04f;
            FractureCap = progression.Has("bk_frc_high") ? 6 : 4;
            FractureHold = progression.Has("bk_frc_hold") ? 14f : 8f;
            FractureWide = progression.Has("bk_frc_wide");
            FractureFirst = progression.Has("bk_frc_first") ? 2 : 1;
            FractureSpread = 1;
            FractureQuakes = progression.Has("bk_quake");
            FractureQuake = 1;
            FractureCracks = progression.Has("bk_aft_crack");
            FracturePush = 2;
            FractureSunder = progression.Has("bk_trm_deep") ? 5 : 3;
            QuakeReach = progression.Has("bk_aft_reach") ? 6f : 4f;
            ShatterPer = progression.Has("bk_run_deep") ? .15f : .10f;
            ShatterKeep = progression.Has("bk_run_keep") ? 2 : 0;
            ShatterPays = progression.Has("bk_run_take");
            ShatterHeal = 5f;
            ShatterStamina = 8f;
            ShatterCooldown = 8f;
            AnvilStagger = progression.Has("bk_anvil") ? .10f : 0f;
            // bk_imv_deep only counts when bk_anvil is owned (.05 becomes .09), while bk_stw_hard
            // adds .05 on its own, so the total ranges from 0 to .14.
            AnvilResistance = (progression.Has("bk_anvil") ? progression.Has("bk_imv_deep") ? .09f : .05f : 0f)
                + (progression.Has("bk_stw_hard") ? .05f : 0f);
            AnvilUnmoved = progression.Has("bk_irn_hold");
            Bites = progression.Has("bk_wht_bite");
            BiteBonus = 1.2f;
            BiteCooldown = 6f;
            // bk_stw_deep raises both Last Stand payouts together: 4 health and 6 stamina become
            // 10 and 14.
            EndureHealth = progression.Has("bk_stw_deep") ? 10f : 4f;
            EndureStamina = progression.Has("bk_stw_deep") ? 14f : 6f;
            EndureCooldown = progression.Has("bk_stw_quick") ? 5f : 8f;
            SunderReach = progression.Has("bk_trm_wide") ? 12f : 8f;
            SunderCooldown = progression.Has("bk_trm_quick") ? 32f : 45f;
            SunderPush = 30f;
            SunderRouts = progression.Has("bk_trm_rout");
            WreckPushes = progression.Has("bk_aft_push");
            WreckDenies = progression.Has("bk_run_deny");
            WreckWide = progression.Has("bk_clv_wide");
            WreckCrashes = progression.Has("bk_aft_wave");
            WreckShare = .3f;
            WreckCap = 12f;
            WreckCooldown = 8f;
            CrashCooldown = 10f;
            CrowdDiscount = progression.Has("bk_ftg_wind") ? .15f : 0f;
            DeathHealth = progression.Has("bk_thk_death") ? 10f : 0f;
            DeathFree = progression.Has("bk_thk_death") ? 4f : 0f;
        }
    }

    /// <summary>
    /// The martial kit shared by Rogue, Monk, Berserker, Highlander and Breaker.
    /// These are short, self-activating windows rather than permanent multipliers.
    /// </summary>
    public sealed class MartialCombat
    {
        /// <summary>
        /// Talent id to the time its cooldown ends; a missing key means ready. CancelBuffs leaves
        /// this table alone, so cancelling buffs never refreshes a cooldown.
        /// </summary>
        private readonly Dictionary<string, double> _ready = new();
        /// <summary>
        /// Talent id to the time until which an armed one-shot bonus can be spent through Consume
        /// or the counter logic in Strike.
        /// </summary>
        private readonly Dictionary<string, double> _windows = new();
        /// <summary>
        /// Combo state shared by the Monk and Berserker counters; the Highlander and Breaker
        /// branches also write the target and last-hit time.
        /// </summary>
        private string _target = "";
        private string _markTarget = "";
        private int _hits;
        private double _lastHit;
        private double _vanishUntil;
        private double _focusUntil;
        private double _slipUntil;
        /// <summary>
        /// Strikes left during the current vanish that Strike treats as openings.
        /// </summary>
        private int _vanishStrikes;
        private double _shroudUntil;
        private double _markUntil;
        /// <summary>
        /// Boosted counter strikes left while the q_counter window is open.
        /// </summary>
        private int _counterHits;
        /// <summary>
        /// Starts at negative infinity so Unmovable holds before the first hurt.
        /// </summary>
        private double _lastHurt = double.NegativeInfinity;
        private double _tirelessUntil;
        /// <summary>
        /// Starts at negative infinity so the first Highlander swing counts as a full pause and can
        /// arm the heft.
        /// </summary>
        private double _lastAttack = double.NegativeInfinity;
        private bool _heftArmed;
        /// <summary>
        /// Per-target expiry tables; expired entries stay until ForgetTarget or CancelBuffs removes
        /// them, and every read checks the time.
        /// </summary>
        private readonly Dictionary<string, double> _splitUntil = new();
        private readonly Dictionary<string, double> _mortalUntil = new();
        private readonly Dictionary<string, int> _fractures = new();
        private readonly Dictionary<string, double> _fractureUntil = new();
        private readonly Dictionary<string, double> _denyUntil = new();
        /// <summary>
        /// Starts at negative infinity so Resolved holds before the first dodge.
        /// </summary>
        private double _lastDodge = double.NegativeInfinity;
        /// <summary>
        /// Swings closer together than this count as one pass in OnAttack.
        /// </summary>
        private const double SameSwing = .1;

        /// <summary>
        /// Builds fresh tuning from the current talents on every call; nothing is cached.
        /// </summary>
        public static RogueTuning RogueTune(Progression progression) => new(progression);
        public static MonkTuning MonkTune(Progression progression) => new(progression);

        /// <summary>
        /// The Monk's fist answers with weapon-class power; every other class keeps
        /// the plain fist.
        /// </summary>
        public static float MonkFistPower(Progression progression)
            => progression.ClassId == "monk" ? ClassMagic.LevelPower(progression) : 1f;
        public static BerserkerTuning BersTune(Progression progression) => new(progression);
        public static HighlanderTuning HighTune(Progression progression) => new(progression);
        public static BreakerTuning BreakTune(Progression progression) => new(progression);

        /// The earnings of chosen hurt: every 10% of strength given away thickens
        /// the hide by one, six at most.  Zero for classes without the aptitude.
        public static float ScarArmour(Progression progression, float healthFraction)
        {
            // Each class has its own talent id for the aptitude and must be that class; owning the
            // id while playing another class grants nothing.
            bool berserker = progression.ClassId == "berserker" && progression.Has("b_bark_scar");
            bool highlander = progression.ClassId == "highlander" && progression.Has("hl_crv_scar");
            bool breaker = progression.ClassId == "breaker" && progression.Has("bk_imv_scar");
            if (!berserker && !highlander && !breaker) return 0f;
            // Clamping first keeps out-of-range health inside zero to six: a fraction of .35 gives
            // missing .65, floor 6.5 = 6; a fraction above 1 gives 0 and one below 0 caps at 6.
            float missing = 1f - Math.Max(0f, Math.Min(1f, healthFraction));
            return Math.Min(6f, (float)Math.Floor(missing * 10f));
        }

        public double SlipUntil => _slipUntil;

        /// <summary>
        /// Clears the windows, timers, combo, marks and fractures but keeps the cooldowns and the
        /// last hurt, attack and dodge times, so Unmovable and Resolved keep counting across a
        /// cancel.
        /// </summary>
        public void CancelBuffs()
        {
            _windows.Clear();
            _vanishUntil = _focusUntil = _slipUntil = _shroudUntil = _tirelessUntil = 0;
            _vanishStrikes = 0;
            _target = ""; _hits = 0;
            _markTarget = ""; _markUntil = 0; _counterHits = 0;
            _heftArmed = false;
            _splitUntil.Clear(); _mortalUntil.Clear(); _denyUntil.Clear();
            _fractures.Clear(); _fractureUntil.Clear();
        }

        /// <summary>
        /// Overwrites any running vanish rather than adding to it; openings is how many strikes
        /// inside the window Strike treats as first-instance hits.
        /// </summary>
        public void BeginVanish(double now, double duration, int openings)
        {
            _vanishUntil = now + duration;
            _vanishStrikes = openings;
        }

        /// <summary>
        /// The timer alone is not enough: the character must also be a rogue owning q_vanish.
        /// </summary>
        public bool Vanished(Progression progression, double now)
            => progression.ClassId == "rogue" && progression.Has("q_vanish") && now < _vanishUntil;

        public bool Slipping(Progression progression, double now)
            => progression.ClassId == "rogue" && progression.Has("q_slip") && now < _slipUntil;

        public void BeginShroud(double now, double duration) => _shroudUntil = now + duration;

        /// <summary>
        /// Either talent is enough; the timer is set by BeginShroud or by a qualifying melee kill
        /// in OnKill.
        /// </summary>
        public bool Shrouded(Progression progression, double now)
            => progression.ClassId == "rogue"
               && now < _shroudUntil
               && (progression.Has("q_prowl_unseen") || progression.Has("q_surv_smoke"));

        /// <summary>
        /// The strongest active state wins and the factors never multiply: vanished and shrouded
        /// together give .5, not .3.
        /// </summary>
        public float StealthFactor(Progression progression, double now)
        {
            if (Vanished(progression, now)) return .5f;
            if (Shrouded(progression, now)) return .6f;
            return Slipping(progression, now) ? .7f : 1f;
        }

        /// <summary>
        /// Same priority as StealthFactor: vanish quarters the noise, shroud or slip halves it.
        /// </summary>
        public float NoiseFactor(Progression progression, double now)
        {
            if (Vanished(progression, now)) return .25f;
            return Shrouded(progression, now) || Slipping(progression, now) ? .5f : 1f;
        }

        public void BeginFocus(double now, double duration) => _focusUntil = now + duration;
        public bool Focused(Progression progression, double now)
            => progression.ClassId == "monk" && progression.Has("n_clear") && now < _focusUntil;
        /// <summary>
        /// One timer serves all four classes, set by OnWounded or by the Monk's n_return strike; it
        /// only counts for the class owning its matching talent.
        /// </summary>
        public bool Tireless(Progression progression, double now)
            => now < _tirelessUntil
               && ((progression.ClassId == "monk" && progression.Has("n_ret_tireless"))
                   || (progression.ClassId == "berserker" && progression.Has("b_thick_death"))
                   || (progression.ClassId == "highlander" && progression.Has("hl_rit_death"))
                   || (progression.ClassId == "breaker" && progression.Has("bk_thk_death")));

        /// <summary>
        /// True once five time units have passed without being hurt, and also before the first
        /// hurt.
        /// </summary>
        public bool Unmovable(Progression progression, double now)
            => progression.ClassId == "monk"
               && progression.Has("n_shake_stand")
               && now - _lastHurt >= 5;

        /// <summary>
        /// Recording the hurt restarts the Unmovable wait, and the armed n_cur_redirect gives the
        /// Monk's next strike within 5 a ×1.2 bonus, at most once per 10.
        /// </summary>
        public void OnHurt(Progression progression, double now)
        {
            _lastHurt = now;
            Arm(progression, "n_cur_redirect", now, 10);
        }

        /// <summary>
        /// Fails when the talent is not owned or its cooldown is still running; otherwise it starts
        /// the cooldown and succeeds. A success spends the cooldown even if the caller's other
        /// conditions then fail, which is why callers test cheap conditions first. Example:
        /// cooldown 10 taken at 3 is refused until 13, and at exactly 13 it succeeds again.
        /// </summary>
        private bool Trigger(Progression progression, string id, double now, double cooldown)
        {
            if (!progression.Has(id) || (_ready.TryGetValue(id, out double until) && now < until))
                return false;
            _ready[id] = now + cooldown;
            return true;
        }

        /// <summary>
        /// Opens a 5-long window only when the trigger succeeds, so a repeat event during the
        /// cooldown neither re-arms nor extends an open window.
        /// </summary>
        private void Arm(Progression progression, string id, double now, double cooldown)
        {
            if (Trigger(progression, id, now, cooldown)) _windows[id] = now + 5;
        }

        /// <summary>
        /// Spends an armed window once; an expired window stays in the table but is refused, as is
        /// any window for a talent no longer owned.
        /// </summary>
        private bool Consume(Progression progression, string id, double now)
        {
            if (!progression.Has(id) || !_windows.TryGetValue(id, out double until) || now >= until)
                return false;
            _windows.Remove(id);
            return true;
        }

        /// Reaction effects: the dodge arms the short windows; the returned amount is
        /// what the caller grants back, zero when nothing triggered.
        public float OnDodge(Progression progression, double now, float selfHealth = 1f)
        {
            var u = RogueTune(progression);
            var m = MonkTune(progression);
            var b = BersTune(progression);
            // The counter is armed by hand with a hit count, because Strike spends it one boosted
            // hit at a time instead of through Consume.
            if (Trigger(progression, "q_counter", now, u.CounterCooldown))
            {
                _windows["q_counter"] = now + 5;
                _counterHits = u.CounterHits;
            }
            Arm(progression, "q_foot_push", now, 12);
            Arm(progression, "n_palm", now, m.PalmCooldown);
            Arm(progression, "n_return", now, m.BreathCooldown);
            Arm(progression, "n_wind_crash", now, 12);
            Arm(progression, "b_impact", now, b.RushCooldown);
            Arm(progression, "b_counter", now, b.CounterCooldown);
            // A Highlander dodge restarts the Resolved wait.
            if (progression.ClassId == "highlander") _lastDodge = now;
            if (Trigger(progression, "q_slip", now, 10))
                _slipUntil = now + 5;
            // The health test comes first, so the b_skir_wind cooldown is only spent when health
            // is above 0 and below half.
            return selfHealth > 0f && selfHealth < .5f
                   && Trigger(progression, "b_skir_wind", now, 10) ? 10 : 0;
        }

        /// <summary>
        /// Returns the stamina to grant back and arms n_parry, which gives the Monk's next strike
        /// within 5 a ×1.3 bonus; zero while the parry is on cooldown.
        /// </summary>
        public float OnBlock(Progression progression, double now)
        {
            var m = MonkTune(progression);
            if (!Trigger(progression, "n_parry", now, m.ParryCooldown)) return 0;
            _windows["n_parry"] = now + 5;
            return m.ParryStamina;
        }

        /// <summary>
        /// Only a rogue's melee kill with q_prowl_unseen opens a 4-long shroud, at most once per
        /// 20; true means the shroud started.
        /// </summary>
        public bool OnKill(Progression progression, double now, bool melee)
        {
            if (!melee || progression.ClassId != "rogue")
                return false;
            if (!Trigger(progression, "q_prowl_unseen", now, 20)) return false;
            _shroudUntil = now + 4;
            return true;
        }

        /// Survive Death is a short resurrection-style save.
        public float OnWounded(Progression progression, double now, float healthFraction)
        {
            // Only wounds that leave health above zero and below 30% qualify; a killing blow or a
            // lighter wound spends no cooldown.
            if (healthFraction <= 0f || healthFraction >= .3f) return 0f;
            // Each class branch returns, so a rogue whose save is on cooldown never falls through
            // to another class's save.
            if (progression.ClassId == "rogue")
            {
                var u = RogueTune(progression);
                return Trigger(progression, "q_survive", now, u.SurviveCooldown) ? u.SurviveHealth : 0f;
            }
            if (progression.ClassId == "berserker")
            {
                var b = BersTune(progression);
                if (!Trigger(progression, "b_thick_death", now, 45)) return 0f;
                _tirelessUntil = now + b.DeathFree;
                return b.DeathHealth;
            }
            if (progression.ClassId == "highlander")
            {
                var h = HighTune(progression);
                if (!Trigger(progression, "hl_rit_death", now, 45)) return 0f;
                _tirelessUntil = now + h.DeathFree;
                return h.DeathHealth;
            }
            if (progression.ClassId == "breaker")
            {
                var bk = BreakTune(progression);
                if (!Trigger(progression, "bk_thk_death", now, 45)) return 0f;
                _tirelessUntil = now + bk.DeathFree;
                return bk.DeathHealth;
            }
            // Any class not matched above uses n_calm: 6 health, at most once per 45.
            return Trigger(progression, "n_calm", now, 45) ? 6 : 0;
        }

        /// Tumble Landing absorbs a fall and arms a free, stronger first swing.
        public float Fall(Progression progression, double now, float damage)
        {
            // Harmless falls return before the cooldown is touched.
            if (damage <= 0f) return 0;
            var u = RogueTune(progression);
            if (!Trigger(progression, "q_fall", now, u.FallCooldown)) return 0;
            if (progression.Has("q_free_roll"))
                _windows["q_free_roll"] = now + 5;
            // Never absorbs more than the fall dealt: FallAbsorb above the damage returns the
            // damage itself.
            return Math.Min(u.FallAbsorb, damage);
        }

        /// Blood Pulse starts only on a fresh berserker hit below the blood threshold.
        public float OnBloodHit(Progression progression, double now, float healthFraction)
        {
            if (progression.ClassId != "berserker") return 0;
            var b = BersTune(progression);
            if (healthFraction <= 0f || healthFraction >= b.BloodThreshold
                || !Trigger(progression, "b_blood", now, b.BloodCooldown))
                return 0;
            // The doubled heal only applies below a quarter health, even when BloodThreshold is
            // higher.
            return b.BloodDoubles && healthFraction < .25f ? b.BloodHeal * 2f : b.BloodHeal;
        }

        /// <summary>
        /// A bleeding target hit in melee pays 12 and clears the rend or mortal cooldown, so the
        /// class's next strike can apply it again at once.
        /// </summary>
        public float OnFeast(Progression progression, double now, bool melee, bool bleeding)
        {
            if (!melee || !bleeding) return 0;
            if (progression.ClassId == "berserker" && Trigger(progression, "b_gore_feast", now, 15))
            {
                _ready.Remove("b_rend");
                return 12;
            }
            if (progression.ClassId == "highlander" && Trigger(progression, "hl_crv_feast", now, 15))
            {
                _ready.Remove("hl_mortal");
                return 12;
            }
            return 0;
        }

        /// <summary>
        /// Builds one MartialStrike for a hit by running only the branch for the current class.
        /// Multipliers compound within the branch, and each Trigger or Consume reached spends its
        /// cooldown or window even when later checks add nothing. The result also updates
        /// per-target state (marks, denials, fractures) that later strikes and the query methods
        /// read.
        /// </summary>
        public MartialStrike Strike(Progression progression, double now, string target,
            bool unaware, bool rear, bool airborne = false, float targetHealth = 1f,
            bool wounded = false, float selfHealth = 1f, bool staggered = false,
            float distance = 0f)
        {
            var strike = new MartialStrike();
            if (progression.ClassId == "rogue")
            {
                var u = RogueTune(progression);
                // A hit counts as an opening if the target is unaware, a vanish opening is spent,
                // or a drop strike triggers.
                bool firstInstance = unaware;
                if (Vanished(progression, now) && _vanishStrikes > 0)
                {
                    firstInstance = true;
                    _vanishStrikes--;
                }
                if (airborne && Trigger(progression, "q_drop_strike", now, 10))
                {
                    strike.Multiplier *= 1.3f; firstInstance = true;
                }
                // The mark is checked before the ambush below can set it, so only later hits on
                // the same target gain the ×1.15.
                if (progression.Has("q_amb_mark") && target == _markTarget && now < _markUntil)
                    strike.Multiplier *= 1.15f;
                if (firstInstance && Trigger(progression, "q_ambush", now, u.AmbushCooldown))
                {
                    strike.Multiplier *= u.AmbushBonus;
                    if (progression.Has("q_amb_mark")) { _markTarget = target; _markUntil = now + 8; }
                }
                // Rear hits can also open a bleed without being openings.
                if ((firstInstance || rear) && Trigger(progression, "q_vein", now, u.VeinCooldown))
                    strike.Bleed = true;
                if (wounded && progression.Has("q_blood_hunt"))
                    strike.Multiplier *= 1.15f;
                if (targetHealth > 0 && targetHealth < .25f && Trigger(progression, "q_cut_finish", now, 8))
                    strike.Multiplier *= 1.25f;
                // Each boosted hit spends one count, and the last removes the window: with
                // CounterHits 2, two hits inside 5 are boosted and the third is plain.
                if (_counterHits > 0 && _windows.TryGetValue("q_counter", out double counterUntil)
                    && now < counterUntil)
                {
                    strike.Multiplier *= u.CounterBonus;
                    if (--_counterHits <= 0) _windows.Remove("q_counter");
                }
                if (Consume(progression, "q_foot_push", now))
                    strike.Push = 20;
                if (Consume(progression, "q_free_roll", now))
                    strike.Multiplier *= 1.2f;
                if (selfHealth > 0 && selfHealth < .3f && progression.Has("q_hard_corner"))
                    strike.Multiplier *= 1.15f;
            }

            if (progression.ClassId == "monk")
            {
                var m = MonkTune(progression);
                // A consumed n_wind_crash sets the count to 2, so this very hit becomes the third.
                // Otherwise the count restarts on a new target unless ThirdCarries, or after a gap
                // longer than ThirdWindow: hits on A at 0 and 1, then B at 1.5 without carry,
                // count B as hit one.
                if (Consume(progression, "n_wind_crash", now)) _hits = 2;
                else if ((_target != target && !m.ThirdCarries) || now - _lastHit > m.ThirdWindow) _hits = 0;
                _target = target;
                _lastHit = now;
                // The count resets on every third hit; the sweep rolls its own cooldown whether or
                // not n_third is owned.
                if (++_hits == 3)
                {
                    _hits = 0;
                    if (progression.Has("n_third")) { strike.Third = true; strike.Multiplier *= m.ThirdBonus; strike.Unblockable = m.ThirdUnblockable; }
                    strike.Sweep = Trigger(progression, "n_sweep", now, m.SweepCooldown);
                }
                if (Consume(progression, "n_palm", now))
                { strike.Push = m.PalmPush; strike.Wave = m.PalmWave; }
                if (Consume(progression, "n_return", now))
                {
                    strike.Stamina = m.BreathStamina;
                    if (m.BreathFree > 0) _tirelessUntil = now + m.BreathFree;
                }
                if (Consume(progression, "n_parry", now)) strike.Multiplier *= 1.3f;
                if (Consume(progression, "n_cur_redirect", now)) strike.Multiplier *= 1.2f;
                // Max keeps the larger of this push and one already set by the palm.
                if (staggered && Trigger(progression, "n_root_topple", now, 8))
                { strike.Multiplier *= 1.3f; strike.Push = Math.Max(strike.Push, 25f); }
                if (Focused(progression, now))
                {
                    // Focus doubles stagger, and with n_clear_force guarantees a push of at least
                    // 20.
                    strike.Multiplier *= 1.2f; strike.Stagger *= 2;
                    if (progression.Has("n_clear_force")) strike.Push = Math.Max(strike.Push, 20f);
                }
            }

            if (progression.ClassId == "berserker")
            {
                var b = BersTune(progression);
                // Same combo rules as the Monk's, with the Berserker's own carry flag and window
                // and no wind-crash shortcut.
                if ((_target != target && !b.FrenzyCarries) || now - _lastHit > b.FrenzyWindow) _hits = 0;
                _target = target; _lastHit = now;
                if (++_hits == 3)
                {
                    _hits = 0;
                    if (progression.Has("b_frenzy")) { strike.Third = true; strike.Multiplier *= b.FrenzyBonus; }
                    strike.Sweep = Trigger(progression, "b_cleave", now, 8);
                }
                if (wounded && b.RendHunts)
                    strike.Multiplier *= 1.15f;
                // Rend is rolled on every hit and bleeds whenever its cooldown allows; OnFeast
                // clears that cooldown early.
                strike.Bleed = Trigger(progression, "b_rend", now, b.RendCooldown);
                if (Consume(progression, "b_impact", now)) { strike.Push = b.RushPush; strike.Wave = b.RushWave; }
                if (Consume(progression, "b_counter", now))
                {
                    strike.Stamina = b.CounterStamina; if (b.CounterAnswers) { strike.Multiplier *= 1.3f; strike.Unblockable = true; }
                }
                if (selfHealth > 0 && selfHealth < .5f && progression.Has("b_gang_rage")) { strike.Multiplier *= 1.2f; strike.Stagger *= 2; }
                // Below a quarter health with BloodDoubles, every hit becomes unblockable.
                if (selfHealth > 0 && selfHealth < .25f && b.BloodDoubles) strike.Unblockable = true;
            }

            if (progression.ClassId == "highlander")
            {
                var hl = HighTune(progression);
                // The armed heft is read and disarmed before use, so it powers exactly one strike.
                bool heft = _heftArmed;
                if (heft) _heftArmed = false;
                if (heft)
                {
                    strike.Multiplier *= hl.HeftBonus;
                    strike.Stagger *= 2;
                    strike.Third = true;
                    if (hl.HeftBreaks) strike.Unblockable = true;
                    if (hl.HeftMark > 0) _splitUntil[target] = now + 8;
                }
                // Marked is read before this hit can apply a new mortal mark, so the marking hit
                // gains no MortalBonus; ExecuteLine below is read afterwards and does include it.
                bool marked = Marked(target, now);
                if (marked) strike.Multiplier *= hl.MortalBonus;
                if (progression.Has("hl_mortal") && Trigger(progression, "hl_mortal", now, hl.MortalCooldown))
                {
                    strike.Mortal = true; strike.Deny = true;
                    _mortalUntil[target] = now + hl.MortalDuration;
                    _denyUntil[target] = now + hl.MortalDuration;
                }
                if (distance > hl.ReachDistance) strike.Multiplier *= hl.ReachBonus;
                if (staggered && progression.Has("hl_break")
                    && Trigger(progression, "hl_break", now, hl.BreakCooldown))
                {
                    strike.Multiplier *= hl.BreakBonus;
                    strike.Stamina += hl.BreakStamina;
                    if (hl.BreakHolds && marked) strike.Multiplier *= 1.2f;
                }
                if (Resolved(progression, now)) strike.Multiplier *= hl.ResolveDamage;
                float line = ExecuteLine(progression, now, target);
                // With ExecuteFree and the target below 15%, the short-circuit skips the trigger,
                // so a free execute leaves the cooldown untouched.
                if (progression.Has("hl_execute") && targetHealth > 0 && targetHealth < line
                    && ((hl.ExecuteFree && targetHealth < .15f)
                        || Trigger(progression, "hl_execute", now, hl.ExecuteCooldown)))
                {
                    strike.Execute = true;
                    strike.Multiplier *= hl.ExecuteBonus;
                    strike.Finish = true;
                    strike.Harvest = hl.HarvestReaps; strike.FearPulse = hl.HarvestFears;
                    if (hl.HarvestPays && Trigger(progression, "hl_har_take", now, hl.HarvestCooldown))
                    { strike.Heal = hl.HarvestHeal; strike.Stamina += hl.HarvestStamina; }
                }
                // Written for the shared combo fields, though the Highlander branch never reads
                // the hit count.
                _target = target; _lastHit = now;
            }

            if (progression.ClassId == "breaker")
            {
                var bk = BreakTune(progression);
                // Reading the stack first also clears an expired one, so stale fractures add
                // nothing.
                int before = Fractures(progression, target, now);
                strike.Fractures = before;
                if (before > 0)
                {
                    strike.Stagger *= 1f + bk.FractureStagger * before;
                    if (staggered && progression.Has("bk_shatter"))
                    {
                        // Example: four fractures at .10 multiply damage by 1.4; with ShatterKeep
                        // 2 the target keeps two, and with 0 its stack is removed.
                        strike.Multiplier *= 1f + bk.ShatterPer * before;
                        strike.Shattered = true;
                        SetFractures(target, Math.Min(bk.ShatterKeep, before), now + bk.FractureHold);
                        if (bk.ShatterPays && Trigger(progression, "bk_run_take", now, bk.ShatterCooldown))
                        { strike.Heal += bk.ShatterHeal; strike.Stamina += bk.ShatterStamina; }
                    }
                }
                // The bite only lands on a target at full health.
                if (bk.Bites && targetHealth >= 1f && Trigger(progression, "bk_wht_bite", now, bk.BiteCooldown))
                    strike.Multiplier *= bk.BiteBonus;
                if (progression.Has("bk_fracture"))
                {
                    // After a shatter, before is still above zero, so FractureQuake is added to
                    // what was kept: 4 fractures with keep 2 end at 3, and with keep 0 at 1.
                    int landed = before == 0 ? bk.FractureFirst : bk.FractureQuake;
                    AddFractures(progression, target, landed, now);
                    if (bk.FractureWide) strike.Quake = true;
                    if (staggered && bk.FractureQuakes) strike.Quake = true;
                }
                // Staggered targets unlock the wreck effects; each push uses Max so it never
                // lowers a push set earlier in the same strike.
                if (staggered)
                {
                    if (bk.WreckPushes) strike.Push = Math.Max(strike.Push, 30f);
                    if (bk.WreckDenies) { strike.Deny = true; _denyUntil[target] = now + 6; }
                    if (bk.WreckWide && Trigger(progression, "bk_clv_wide", now, bk.WreckCooldown))
                        strike.Sweep = true;
                    if (bk.WreckCrashes && Trigger(progression, "bk_aft_wave", now, bk.CrashCooldown))
                    { strike.Wave = true; strike.Push = Math.Max(strike.Push, 25f); }
                }
                _target = target; _lastHit = now;
            }
            return strike;
        }

        /// <summary>
        /// Call once every time the player's swing actually leaves the sword.  Arms
        /// Heft of Steel when the pause since the previous swing reaches its window.
        /// </summary>
        public void OnAttack(Progression progression, double now)
        {
            if (progression.ClassId != "highlander") return;
            if (now - _lastAttack < SameSwing)       // a multi-hit pass is one swing
            {
                // Refreshing the time inside a pass measures the next pause from the pass's last
                // hit, so hits 0.05 apart keep chaining as one swing.
                _lastAttack = now;
                return;
            }
            // The heft flag is rewritten on every swing: an armed heft no strike used is lost
            // unless this swing re-arms it, and the toll window is only spent when the pause alone
            // falls short.
            var hl = HighTune(progression);
            // Toll the Axe carries the heft over to the next swing without waiting.
            _heftArmed = progression.Has("hl_heft")
                         && (now - _lastAttack >= hl.HeftWindow || Consume(progression, "hl_grv_toll", now));
            _lastAttack = now;
        }

        public bool HeftArmed(Progression progression) => progression.ClassId == "highlander" && _heftArmed;

        /// <summary>
        /// True while no dodge has happened for ResolveDelay, including before the first dodge.
        /// </summary>
        public bool Resolved(Progression progression, double now)
            => progression.ClassId == "highlander" && progression.Has("hl_resolve")
               && now - _lastDodge >= HighTune(progression).ResolveDelay;

        public float ResolveArmour(Progression progression, double now)
            => Resolved(progression, now) ? HighTune(progression).ResolveArmour : 0f;

        /// <summary>
        /// ResolveUnmoved takes priority and returns full resistance 1 in place of ResolveStagger.
        /// </summary>
        public float ResolveStagger(Progression progression, double now)
            => Resolved(progression, now)
                ? HighTune(progression).ResolveUnmoved ? 1f : HighTune(progression).ResolveStagger
                : 0f;

        public bool ResolveUnpushed(Progression progression, double now)
            => Resolved(progression, now) && HighTune(progression).ResolveUnpushed;

        /// <summary>
        /// Expiry is strict: at exactly the stored time the mark has already lapsed.
        /// </summary>
        public bool Marked(string target, double now)
            => _mortalUntil.TryGetValue(target, out double until) && now < until;

        public bool Denied(string target, double now)
            => _denyUntil.TryGetValue(target, out double until) && now < until;

        /// <summary>
        /// The execute threshold grows with each active mark: a base of .2 plus MortalLine .1 on a
        /// mortal-marked target gives .3 (illustrative figures), and a live split mark adds
        /// HeftMark on top.
        /// </summary>
        public float ExecuteLine(Progression progression, double now, string target)
        {
            if (progression.ClassId != "highlander") return 0f;
            var hl = HighTune(progression);
            float line = hl.ExecuteThreshold;
            if (Marked(target, now)) line += hl.MortalLine;
            if (hl.HeftMark > 0f && _splitUntil.TryGetValue(target, out double until) && now < until)
                line += hl.HeftMark;
            return line;
        }

        /// <summary>
        /// A qualifying kill clears the execute cooldown and opens a 6-long window that OnAttack
        /// can spend to arm the heft without waiting.
        /// </summary>
        public bool OnHighlanderKill(Progression progression, double now)
        {
            if (progression.ClassId != "highlander" || !progression.Has("hl_grv_toll")
                || !Trigger(progression, "hl_grv_toll", now, HighTune(progression).TollCooldown))
                return false;
            _ready.Remove("hl_execute");
            _windows["hl_grv_toll"] = now + 6;
            return true;
        }

        /// The kit keys its targets by id; forget one the moment it is gone.
        public void ForgetTarget(string target)
        {
            _mortalUntil.Remove(target);
            _splitUntil.Remove(target);
            _denyUntil.Remove(target);
            _fractures.Remove(target);
            _fractureUntil.Remove(target);
        }

        /// <summary>
        /// Reading mutates: an expired stack is removed here rather than when it lapses. Null,
        /// empty targets and characters without bk_fracture always read zero.
        /// </summary>
        public int Fractures(Progression progression, string target, double now)
        {
            if (progression.ClassId != "breaker" || !progression.Has("bk_fracture")
                || target == null || target.Length == 0)
                return 0;
            if (!_fractures.TryGetValue(target, out int count)) return 0;
            if (!_fractureUntil.TryGetValue(target, out double until) || now >= until)
            {
                _fractures.Remove(target); _fractureUntil.Remove(target);
                return 0;
            }
            return count;
        }

        /// <summary>
        /// Zero unless a Breaker owns bk_fracture, mirroring the gate on Fractures and
        /// AddFractures.
        /// </summary>
        public int FractureCap(Progression progression)
            => progression.ClassId == "breaker" && progression.Has("bk_fracture")
                ? BreakTune(progression).FractureCap : 0;

        /// <summary>
        /// A count of zero or less removes both entries together, keeping the count and expiry
        /// tables in step.
        /// </summary>
        private void SetFractures(string target, int count, double until)
        {
            if (target == null || target.Length == 0) return;
            if (count <= 0) { _fractures.Remove(target); _fractureUntil.Remove(target); return; }
            _fractures[target] = count;
            _fractureUntil[target] = until;
        }

        /// Add fractures (cap-limited) and refresh the hold; returns the new total.
        public int AddFractures(Progression progression, string target, int count, double now)
        {
            if (progression.ClassId != "breaker" || !progression.Has("bk_fracture")
                || count <= 0 || target == null || target.Length == 0)
                return 0;
            var bk = BreakTune(progression);
            // The hold refreshes even when capped: cap 4 with 3 present plus 2 stores 4 with a new
            // expiry.
            int next = Math.Min(bk.FractureCap, Fractures(progression, target, now) + count);
            SetFractures(target, next, now + bk.FractureHold);
            return next;
        }

        /// Cracks a neighbour would take if the foe being cleaved or shoved broke into someone
        /// else.
        public int SpreadFractures(Progression progression)
            => progression.ClassId == "breaker" ? BreakTune(progression).FractureSpread : 0;

        /// <summary>
        /// Zero without bk_aft_crack; otherwise the fixed FracturePush of 2.
        /// </summary>
        public int PushFractures(Progression progression)
            => progression.ClassId == "breaker" && progression.Has("bk_aft_crack")
                ? BreakTune(progression).FracturePush : 0;

        /// <summary>
        /// Zero without bk_sunder; otherwise 3, or 5 with bk_trm_deep.
        /// </summary>
        public int SunderFractures(Progression progression)
            => progression.ClassId == "breaker" && progression.Has("bk_sunder")
                ? BreakTune(progression).FractureSunder : 0;

        public float QuakeReach(Progression progression)
            => progression.ClassId == "breaker" ? BreakTune(progression).QuakeReach : 0f;

        /// Killing back is how Last Stand is paid for; zero health and stamina when the
        /// tier is not earned, so the caller never has to check.
        public float OnBreakerKill(Progression progression, double now, out float stamina)
        {
            // The out value is set before any early return, so a refused kill always reports zero
            // stamina.
            stamina = 0f;
            if (progression.ClassId != "breaker" || !progression.Has("bk_endure")) return 0f;
            var bk = BreakTune(progression);
            if (!Trigger(progression, "bk_endure", now, bk.EndureCooldown)) return 0f;
            stamina = bk.EndureStamina;
            return bk.EndureHealth;
        }

        /// A Breaker's kill while laden pays back a little health.
        public float OnLadenKill(Progression progression, double now, bool laden)
            => progression.ClassId == "breaker" && laden && Trigger(progression, "bk_qry_take", now, 10) ? 8f : 0f;

        public float AnvilResistance(Progression progression)
            => progression.ClassId == "breaker" ? BreakTune(progression).AnvilResistance : 0f;

        public float AnvilStagger(Progression progression)
            => progression.ClassId == "breaker" ? BreakTune(progression).AnvilStagger : 0f;

        public bool Unmoved(Progression progression)
            => progression.ClassId == "breaker" && BreakTune(progression).AnvilUnmoved;

        /// <summary>
        /// Three enemies near is the threshold; two give nothing even with bk_ftg_wind owned.
        /// </summary>
        public float CrowdDiscount(Progression progression, int enemiesNear)
            => progression.ClassId == "breaker" && enemiesNear >= 3
                ? BreakTune(progression).CrowdDiscount : 0f;

        /// <summary>
        /// Only a highlander whose caller reports the room clear gets RoomDiscount.
        /// </summary>
        public float RoomDiscount(Progression progression, bool clear)
            => progression.ClassId == "highlander" && clear
                ? HighTune(progression).RoomDiscount : 0f;
    }
}
