/*
 * Tracks and scores an outpost siege. SiegeState is a serialisable record that Begin starts at
 * stage 1 and Tick moves through stages 2 to 4 while the outpost is occupied. RecordDeath,
 * Progress and Strike reset its timers, and End or a commander kill closes it as stage 5 or 6.
 * SiegeRules holds stateless per-tier formulas, spawn helpers and eight-entry name tables.
 * SiegeWarband and SiegeTroop are immutable descriptions. SiegeNotices compares successive states
 * to emit each phase message once per run, two time units after the change.
 */
using System;
using System.Collections.Generic;

namespace Warrior.Core
{
    /// <summary>One keyed outpost's siege state, serialised for a durable lifecycle.</summary>
    [Serializable]
    public sealed class SiegeState
    {
        /// <summary>
        /// Valid rejects any state whose Version is not 1.
        /// </summary>
        public int Version = 1;
        public int Tier;
        /// <summary>
        /// Stage 0 means not yet begun, 1 to 4 mean active, 5 means won and 6 means ended
        /// otherwise.
        /// </summary>
        public int Stage;
        /// <summary>
        /// Spawned and Dead are bitmasks over slots 0 to 29, so bit n stands for slot n. SlotCount
        /// of 30 keeps every shift inside a 32-bit int.
        /// </summary>
        public int Spawned;
        public int Dead;
        public int Strikes;
        public int SpawnFailures;
        public int CommanderSpawnFailures;
        public float Age;
        public float Elapsed;
        public float Stalled;
        public float SinceStrike;
        public float Resume;
        public float Reinforce;
        /// <summary>
        /// Begin resets this to -1. Valid accepts any finite value, including that negative one.
        /// </summary>
        public float CommanderHealth = -1f;
        public string Run = "";
        public string Warband = "";
        public bool Portal;
        /// <summary>
        /// A new state starts paused, so Tick counts nothing until Begin runs or an occupied tick
        /// clears the flag.
        /// </summary>
        public bool Paused = true;

        public const int CommanderSlot = 12, SlotCount = 30;
        public SiegeWarband Band { get { return SiegeWarbands.Get(Tier, Warband); } }
        public bool Active { get { return Stage >= 1 && Stage <= 4; } }

        public void Begin(int tier, bool portal, string run, string warband = "")
        {
            // The tier is clamped to 0 through 7, so 9 becomes 7 and -2 becomes 0. This matches
            // Valid's Tier < 8 and the eight-entry tables.
            Tier = Math.Max(0, Math.Min(7, tier));
            Portal = portal;
            Run = run;
            Warband = warband;
            Stage = 1;
            // Age is not reset here; End zeroes it when the siege closes.
            Spawned = Dead = Strikes = SpawnFailures = CommanderSpawnFailures = 0;
            Elapsed = Stalled = SinceStrike = Reinforce = 0f;
            Resume = 10f;
            Paused = false;
            CommanderHealth = -1f;
        }

        /// <summary>Structural progress is one unit of discrete work. Only a complete unit relieves catch-up
        /// aggression, so 60 half-damage nibbles cannot clear 60 threshold crossings.</summary>
        public void Progress(float amount)
        {
            // Amounts below 1 do nothing. Otherwise Stalled drops by at most 20 and never below
            // zero. For example, with Stalled at 95, an amount of 30 leaves 75, while an amount of
            // 0.5 leaves 95.
            if (amount >= 1f) Stalled = Math.Max(0f, Stalled - Math.Min(20f, amount));
        }

        public void Tick(float seconds, bool occupied)
        {
            if (!occupied) { Paused = true; return; }
            // Coming back after a pause re-arms a 10-second grace period.
            if (Paused) { Paused = false; Resume = 10f; }
            // Each step is clamped to between 0 and 2 seconds, so a 5-second hitch counts as 2.
            // The tick that finishes the grace period drops its remainder.
            float dt = Math.Max(0f, Math.Min(2f, seconds));
            if (Resume > 0f) { Resume = Math.Max(0f, Resume - dt); return; }
            // Outside stages 1 to 4, only Age grows, which counts toward Ready.
            if (!Active) { Age += dt; return; }
            Elapsed += dt;
            Stalled += dt;
            SinceStrike += dt;
            Reinforce += dt;
            // Stages 1, 2 and 3 last 30, 75 and 90 seconds of Elapsed time. Stalled, SinceStrike
            // and Reinforce keep counting across stage changes, and stage 4 has no timeout here.
            if (Stage == 1 && Elapsed >= 30f) { Stage = 2; Elapsed = 0f; return; }
            if (Stage == 2 && Elapsed >= 75f) { Stage = 3; Elapsed = 0f; return; }
            if (Stage == 3 && Elapsed >= 90f) { Stage = 4; Elapsed = 0f; }
        }

        /// <summary>
        /// Storming requires stage 4, at least 90 seconds without a kill or a whole Progress unit,
        /// and at least 60 seconds since the last Strike. Because Strike resets SinceStrike, storms
        /// come at least 60 seconds apart.
        /// </summary>
        public bool CanStorm { get { return Active && Stage == 4 && Stalled >= 90f && SinceStrike >= 60f; } }

        public void Strike()
        {
            Strikes++;
            SinceStrike = 0f;
        }

        public void End(bool won)
        {
            // Zeroing Age and Resume starts the Ready countdown straight away on the next occupied
            // tick.
            Stage = won ? 5 : 6;
            Age = 0f;
            Resume = 0f;
            Paused = false;
        }

        public int CommanderLevel { get { return 4 + Tier; } }
        /// <summary>
        /// Tier 1 gives 0.06, tier 3 gives 0.13 and tier 7 gives 0.27. Tier 0 is fixed at 0.04.
        /// </summary>
        public float StructureStormFraction { get { return Tier == 0 ? 0.04f : Math.Min(0.28f, 0.025f + Tier * 0.035f); } }
        public float PlayerStormDamage { get { return 5 + Tier * 7; } }
        /// <summary>
        /// With an empty Run, the wait is 600 seconds if Portal is set and 1200 if not. With a
        /// non-empty Run, it is 1800. A null Run would throw here, which Valid rules out.
        /// </summary>
        public float ReadyAfter { get { return Run.Length == 0 ? (Portal ? 600 : 1200) : 1800; } }
        public bool Ready { get { return !Active && Age >= ReadyAfter; } }

        public bool Valid
        {
            get
            {
                // Finite also requires zero or more, so a negative timer fails. CommanderHealth
                // only has to be a real number.
                return Version == 1 && Tier >= 0 && Tier < 8 && Stage >= 0 && Stage <= 6 && Run != null &&
                    SpawnFailures >= 0 && CommanderSpawnFailures >= 0 &&
                    Finite(Age) && Finite(Elapsed) && Finite(Stalled) && Finite(SinceStrike) &&
                    Finite(Resume) && Finite(Reinforce) && !float.IsNaN(CommanderHealth) && !float.IsInfinity(CommanderHealth);
            }
        }

        private static bool Finite(float value) { return !float.IsNaN(value) && !float.IsInfinity(value) && value >= 0f; }

        public bool RecordDeath(int slot)
        {
            // This returns false when the siege is inactive, the slot is out of range, the slot
            // was never spawned, or the slot is already dead, so a repeated death is ignored. Any
            // accepted kill resets Stalled, and killing slot 12 wins the siege.
            if (!Active || slot < 0 || slot >= SlotCount || (Spawned & (1 << slot)) == 0 || (Dead & (1 << slot)) != 0) return false;
            Dead |= 1 << slot;
            Stalled = 0f;
            if (slot == CommanderSlot) End(true);
            return true;
        }
    }

    public sealed class SiegeTroop
    {
        public readonly string Prefab;
        public readonly int Count;
        public SiegeTroop(string prefab, int count) { Prefab = prefab; Count = count; }
    }

    /// <summary>One faction-distinct warband at a specific scaling tier.</summary>
    public sealed class SiegeWarband
    {
        public readonly int Tier;
        public readonly string Id, Name, Event, Commander, CommanderName, Warning;
        public readonly bool Blood;
        public readonly IReadOnlyList<SiegeTroop> Troops;

        public SiegeWarband(int tier, string id, string name, string source, string commander,
            string commanderName, string warning, params SiegeTroop[] troops)
        {
            Tier = tier;
            Id = id;
            Name = name;
            Event = source;
            Commander = commander;
            CommanderName = commanderName;
            Warning = warning;
            // Array.AsReadOnly wraps the caller's array rather than copying it.
            Troops = Array.AsReadOnly(troops);
        }

        public SiegeWarband(bool blood, int tier, string id, string name, string source,
            string commander, string commanderName, string warning, params SiegeTroop[] troops)
            : this(tier, id, name, source, commander, commanderName, warning, troops)
        {
            Blood = blood;
        }
    }

    public static class SiegeRules
    {
        public const int MaximumSpawnFailures = 120;

        /// <summary>Failure stays finite while outlasting an ordinary transient prefab-load hiccup.</summary>
        public static int NextSpawnFailures(int current, bool attempted, bool spawned)
        {
            if (!attempted || spawned) return 0;
            // A negative count is treated as 0 and the result is capped at 120, so 119 becomes 120
            // and 120 stays 120.
            return Math.Min(MaximumSpawnFailures, Math.Max(0, current) + 1);
        }

        /// <summary>Spawn positions orbit in fixed 37-degree increments per slot and 53 degrees per attempt;
        /// the extra 29 degrees per earlier failed cycle and 11 degrees per strike then retarget the whole ring.</summary>
        public static float SpawnAngleDegrees(int slot, int attempt, int failedCycles, int strikes)
        {
            // The sum is computed in long so it cannot overflow before the modulo. For example,
            // slot 12, attempt 3, two failed cycles and no strikes gives 444 + 159 + 58 = 661,
            // which is 301 degrees.
            return (slot * 37L + attempt * 53L + Math.Max(0, failedCycles) * 29L +
                Math.Max(0, strikes) * 11L) % 360L;
        }

        /// <summary>The tier counts bosses beaten in order. Dragon is required before Goblin King; neither
        /// can be skipped by later progress.</summary>
        public static int ProgressTier(Func<string, bool> beaten)
        {
            int tier = 0;
            // Counting stops at the first unbeaten key. If the first two bosses are beaten, the
            // third is not, and the fourth is, the tier is 2. With seven keys, the result ranges
            // from 0 to 7.
            foreach (string key in ProgressionKeys) { if (!beaten(key)) break; tier++; }
            return tier;
        }

        public static float CommanderHealth(int tier) { return 180 + tier * 180; }
        public static int Coins(int tier) { return 20 + tier * 15; }

        public static float StructureDamage(int tier, float maximumHealth, float damage, bool storm)
        {
            // Above tier 0, damage passes through unchanged. At tier 0, with 50 damage against
            // 1000 maximum health, a normal hit gives min(17.5, 10) = 10 and a storm hit gives
            // min(50, 40) = 40.
            return tier > 0 ? damage : Math.Min(damage * (storm ? 1f : 0.35f), maximumHealth * (storm ? 0.04f : 0.01f));
        }

        // Dragon then King is the canonical Tier order.
        public static readonly string[] ProgressionKeys = { "defeated_eikthyr", "defeated_gdking", "defeated_bonemass",
            "defeated_dragon", "defeated_goblinking", "defeated_queen", "defeated_fader" };
        public static readonly string[] Troops = { "Greydwarf", "Greydwarf", "Draugr", "Wolf", "Goblin",
            "Seeker", "Charred_Melee", "Wolf" };
        public static readonly string[] Commanders = { "Greydwarf_Shaman", "Greydwarf_Elite", "Draugr_Elite",
            "Fenring", "GoblinBrute", "SeekerBrute", "Charred_Melee", "Fenring" };
        public static readonly string[] Names = { "The Greenwood Caller", "The Rootbreaker", "The Mire Captain",
            "The Rime Stalker", "The Warcaller", "The Brood Warden", "The Cinder Captain", "The Northbound Warlord" };
    }

    /// <summary>One-shot local informational phase notices.</summary>
    public sealed class SiegeNotices
    {
        private readonly Dictionary<string, int> _shown = new Dictionary<string, int>();
        private readonly Queue<string> _runs = new Queue<string>();
        private string _run = "", _pending = "";
        private int _phase;
        private double _due;
        private bool _active;

        public string Observe(SiegeState state, double now)
        {
            // A null state clears the tracking but keeps the per-run history in _shown.
            if (state == null) { _run = _pending = ""; _phase = 0; _active = false; return ""; }
            bool same = state.Run == _run, changed = !same || state.Stage != _phase; if (!same) _pending = "";
            int phase; bool shown = _shown.TryGetValue(state.Run, out phase);
            string text = "";
            // An active stage is announced only when this run has no recorded phase or a lower
            // one. The closing message also requires that this same run was active and that
            // something was recorded for it.
            if (changed && state.Active && (!shown || phase < state.Stage))
                text = state.Stage == 1 ? state.Band.Name + ": " + state.Band.Warning + " Defend this outpost." :
                    state.Stage == 2 ? state.Band.Name + ": the first assault begins" :
                    state.Stage == 3 ? state.Band.Name + ": reinforcements approach" :
                    "Defeat " + state.Band.CommanderName + " to break the siege";
            else if (changed && same && _active && !state.Active && shown)
                text = state.Stage == 5 ? "The commander has fallen. The siege is broken." : "The warband withdraws";
            _run = state.Run;
            _active = state.Active;
            _phase = state.Stage;
            // Every change replaces any pending text, even with an empty string. For example,
            // stage 1 seen at time 0 and stage 2 at time 1 means the stage 1 message is never
            // returned, and the stage 2 message is due at 3.
            if (changed) { _pending = text; _due = now + 2; }
            if (_pending.Length == 0 || now < _due) return "";
            // The history is recorded only when a message is delivered. It keeps at most 256 runs
            // and drops the oldest first.
            if (!_shown.ContainsKey(_run)) { _runs.Enqueue(_run); if (_runs.Count > 256) _shown.Remove(_runs.Dequeue()); }
            _shown[_run] = _phase;
            text = _pending;
            _pending = "";
            return text;
        }
    }
}
