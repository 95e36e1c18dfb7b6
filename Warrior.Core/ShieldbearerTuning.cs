/*
 * Reads a Progression once, in the constructor, and fixes the Shieldbearer's wall, bash, rally,
 * rebuke, stand and cover numbers as immutable fields. Each value is a base plus a flat bonus for
 * one owned talent id, or one of two constants picked by an id. Nothing is refreshed when talents
 * change later.
 */
namespace Warrior.Core
{
    /// Every number path taste can change, with all ranks purchased.
    public readonly struct ShieldbearerTuning
    {
        public readonly float WallStamina, WallPush, WallRadius;
        public readonly float BashWindow, BashPush, BashBonus;
        public readonly float RallyHeal, RallyRange, RallyStamina;
        public readonly int RallyAllies;
        public readonly float RebukeFraction, RebukeCap, RebukeCooldown;
        public readonly float StandHealth, StandStamina, StandImmunity;
        public readonly float CoverWard, CoverDuration, CoverCooldown, CoverRange;
        public readonly int CoverAllies;

        public ShieldbearerTuning(Progression s)
        {
            WallStamina = 8 + (s.Has("s_wall_breath") ? 3 : 0);
            WallPush = s.Has("s_wall_heavy") ? 28 : 20;
            WallRadius = 4 + (s.Has("s_wall_wide") ? 1 : 0);
            BashWindow = 5 + (s.Has("s_bash_hold") ? 2 : 0);
            BashPush = s.Has("s_bash_force") ? 28 : 20;
            BashBonus = s.Has("s_bash_keen") ? .15f : 0f;
            RallyHeal = 4 + (s.Has("s_rally_deep") ? 2 : 0);
            RallyRange = 6 + (s.Has("s_rally_reach") ? 2 : 0);
            // Zero unless s_rally_rise is owned, then 10.
            RallyStamina = s.Has("s_rally_rise") ? 10 : 0;
            // 3 allies, or 4 with s_rally_banner; CoverAllies follows the same rule with
            // s_cov_more.
            RallyAllies = 3 + (s.Has("s_rally_banner") ? 1 : 0);
            // A fraction: .25 by default, .35 with s_reb_sharp.
            RebukeFraction = .25f + (s.Has("s_reb_sharp") ? .1f : 0f);
            RebukeCap = s.Has("s_reb_cap") ? 18 : 12;
            // Cooldowns shrink with their talent: rebuke from 8 to 6 here, cover from 25 to 20
            // below.
            RebukeCooldown = s.Has("s_reb_time") ? 6 : 8;
            StandHealth = 8 + (s.Has("s_stand_deep") ? 4 : 0);
            StandStamina = 20 + (s.Has("s_stand_wind") ? 10 : 0);
            StandImmunity = 4 + (s.Has("s_stand_long") ? 2 : 0);
            CoverWard = 15 + (s.Has("s_cov_thick") ? 5 : 0);
            CoverDuration = 6 + (s.Has("s_cov_long") ? 2 : 0);
            CoverCooldown = s.Has("s_cov_quick") ? 20 : 25;
            CoverRange = 6 + (s.Has("s_cov_reach") ? 2 : 0);
            CoverAllies = 3 + (s.Has("s_cov_more") ? 1 : 0);
        }
    }
}
