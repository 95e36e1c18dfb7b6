/*
 * Holds two immutable value records for Huscarl melee. VikingStrike describes one swing.
 * HuscarlTuning reads a Progression once, in its constructor, and turns owned talent ids into
 * fixed numbers. Each tuning value is either a base plus a flat bonus when an id is owned, or one
 * of two constants picked by an id. A tuning built before a purchase keeps the older numbers.
 */
namespace Warrior.Core
{
    /// What one swing does: multiplier, push, stamina, stagger, cleave
    /// shape and the effects it carries.
    public readonly struct VikingStrike
    {
        public readonly float Multiplier;
        public readonly float Push;
        public readonly float Stamina;
        public readonly float Stagger;
        public readonly float CleaveReach;
        public readonly float CleaveCap;
        public readonly int CleaveTargets;
        public readonly bool Cleave, Critical, Wound, Weaken, Slow, Finisher, Mark, SkySplit;
        /// <summary>
        /// Only multiplier, push, stamina, cleave and critical must be given. The defaults set
        /// stagger to 1, cleave reach to 3, cleave cap to 15, cleave targets to 1 and every effect
        /// flag to false. Those cleave defaults equal HuscarlTuning's values when no sweep talent
        /// is owned.
        /// </summary>
        public VikingStrike(float multiplier, float push, float stamina, bool cleave, bool critical,
            float stagger = 1f, float cleaveReach = 3f, float cleaveCap = 15f, int cleaveTargets = 1,
            bool wound = false, bool weaken = false, bool slow = false, bool finisher = false,
            bool mark = false, bool skySplit = false)
        {
            Multiplier = multiplier; Push = push; Stamina = stamina;
            Cleave = cleave; Critical = critical; Stagger = stagger;
            CleaveReach = cleaveReach; CleaveCap = cleaveCap; CleaveTargets = cleaveTargets;
            Wound = wound; Weaken = weaken; Slow = slow; Finisher = finisher; Mark = mark; SkySplit = skySplit;
        }
    }

    /// Every number that paths taste can change about Huscarl's melee,
    /// with all ranks purchased.
    public readonly struct HuscarlTuning
    {
        public readonly float CounterWindow;
        public readonly float CounterBonus;
        public readonly float CounterStamina;
        public readonly float CounterStagger;
        public readonly float BreakerBonus;
        public readonly float BreakerStamina;
        public readonly float CleaveWindow;
        public readonly float CleaveReach;
        public readonly float CleaveCap;
        public readonly int CleaveTargets;
        public readonly float AdvanceWindow;
        public readonly float AdvanceStamina;
        public readonly float MasteryWindow;
        public readonly float MasteryCooldown;
        public readonly float MasteryStamina;
        public readonly float ComposureHealth;
        public readonly float ComposureStamina;

        public HuscarlTuning(Progression s)
        {
            // Additive: 5 without u_reply_patient, 7 with it.
            CounterWindow = 5 + (s.Has("u_reply_patient") ? 2 : 0);
            CounterBonus = .25f + (s.Has("u_reply_keen") ? .05f : 0f);
            // Zero unless u_reply_breath is owned; the same holds for CounterStagger and
            // MasteryStamina with their own ids.
            CounterStamina = s.Has("u_reply_breath") ? 2 : 0;
            CounterStagger = s.Has("u_ctrl_heavy") ? .15f : 0f;
            BreakerBonus = .2f + (s.Has("u_breach_commit") ? .05f : 0f);
            BreakerStamina = 6 + (s.Has("u_breach_follow") ? 2 : 0);
            CleaveWindow = 8 + (s.Has("u_sweep_held") ? 3 : 0);
            CleaveReach = 3f + (s.Has("u_sweep_wider") ? .5f : 0f);
            // Replaced rather than added to: 15 by default, 18 with u_sweep_heavy.
            CleaveCap = s.Has("u_sweep_heavy") ? 18 : 15;
            // An integer count, 1 by default and 2 with u_sweep_reap.
            CleaveTargets = s.Has("u_sweep_reap") ? 2 : 1;
            AdvanceWindow = 5 + (s.Has("u_pursuit_patient") ? 2 : 0);
            AdvanceStamina = 5 + (s.Has("u_flank_measured") ? 2 : 0);
            MasteryWindow = 8 + (s.Has("u_arms_memory") ? 2 : 0);
            // The one field here that a talent lowers: 12 by default, 10 with u_arms_transition.
            MasteryCooldown = s.Has("u_arms_transition") ? 10 : 12;
            MasteryStamina = s.Has("u_arms_grip") ? 3 : 0;
            ComposureHealth = 8 + (s.Has("u_yield_steady") ? 2 : 0);
            ComposureStamina = 20 + (s.Has("u_camp_gather") ? 5 : 0);
        }
    }
}
