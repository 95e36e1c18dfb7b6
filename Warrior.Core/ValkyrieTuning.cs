/*
 * Reads a Progression once, in the constructor, and stores the Valkyrie's wingstep, skystrike,
 * descent, mercy, spear and windward numbers as immutable fields. Most values are a base plus flat
 * bonuses for owned talent ids. Cooldowns and a few counts switch between two constants. One flag
 * is the talent check itself, and nothing is refreshed if talents change later.
 */
namespace Warrior.Core
{
    /// Every number path taste can change, with all ranks purchased.
    public readonly struct ValkyrieTuning
    {
        public readonly int WingstepCharges;
        public readonly float SkystrikeBonus;
        public readonly float SkystrikePush;
        public readonly float SkystrikeCooldown;
        public readonly float DescentDamage;
        public readonly float DescentReach;
        public readonly float DescentCooldown;
        public readonly int DescentTargets;
        public readonly float MercySelf, MercyAlly, MercyReach, MercyCooldown, MercyStamina;
        public readonly int MercyAllies;
        public readonly float SpearCooldown, SpearStamina, SpearSpeed, SpearTtl;
        public readonly int SpearCount;
        public readonly float WindwardAbsorb, WindwardCooldown;
        public readonly bool WindwardWhole;

        public ValkyrieTuning(Progression s)
        {
            WingstepCharges = 1 + (s.Has("v_storm_gale") ? 1 : 0);
            // The two keen talents stack: .25 with neither, .30 with one, .35 with both.
            SkystrikeBonus = .25f + (s.Has("v_thunder_keen") ? .05f : 0f)
                + (s.Has("v_dive_keen") ? .05f : 0f);
            SkystrikePush = 12 + (s.Has("v_thunder_force") ? 6 : 0);
            SkystrikeCooldown = s.Has("v_dive_swift") ? 8 : 10;
            // Also stacks: 8, plus 4 for v_clap_heavy and 2 for v_up_force, so at most 14.
            DescentDamage = 8 + (s.Has("v_clap_heavy") ? 4 : 0) + (s.Has("v_up_force") ? 2 : 0);
            DescentReach = 3 + (s.Has("v_clap_wide") ? 1 : 0);
            DescentCooldown = s.Has("v_clap_quick") ? 9 : 12;
            DescentTargets = 3 + (s.Has("v_call_reach") ? 2 : 0);
            MercySelf = 4 + (s.Has("v_chos_deep") ? 2 : 0);
            MercyAlly = 6 + (s.Has("v_reach_deep") ? 2 : 0);
            MercyReach = 8 + (s.Has("v_reach_far") ? 2 : 0);
            MercyCooldown = s.Has("v_reach_swift") ? 12 : 15;
            MercyStamina = s.Has("v_chos_fallen") ? 10 : 0;
            // Replaced, not added: one ally, or three with v_reach_hands.
            MercyAllies = s.Has("v_reach_hands") ? 3 : 1;
            SpearCooldown = s.Has("v_flight_swift") ? 9 : 12;
            // The only value a talent subtracts from: 25, or 20 with v_ret_grip.
            SpearStamina = 25 - (s.Has("v_ret_grip") ? 5 : 0);
            // v_flight_steady raises speed from 30 to 40, and on the next line the lifetime from 4
            // to 6.
            SpearSpeed = s.Has("v_flight_steady") ? 40 : 30;
            SpearTtl = s.Has("v_flight_steady") ? 6 : 4;
            SpearCount = s.Has("v_flight_rain") ? 3 : 1;
            WindwardAbsorb = 20 + (s.Has("v_sky_light") ? 5 : 0);
            WindwardCooldown = s.Has("v_sky_quick") ? 20 : 30;
            // Stored as the talent check itself, with no number attached.
            WindwardWhole = s.Has("v_sky_take");
        }
    }
}
