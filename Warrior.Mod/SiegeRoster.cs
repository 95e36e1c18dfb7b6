/*
 * Turns a warband into spawn slots, taken from its own troop list or from the matching random
 * event's spawn table. When that list fails the checks, it falls back to the tier's default troop
 * and commander. Rosters are cached per band id and thrown away whenever the RandEventSystem or
 * ZNetScene instance changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Warrior.Core.SiegeRules;

namespace Warrior.Mod
{
    /// <summary>
    /// The spawn roster of a warband, taken from its troops or from its
    /// event's spawn table, cycled through the raid's member slots.
    /// </summary>
    internal sealed class SiegeRoster
    {
        private static RandEventSystem _source;
        private static ZNetScene _scene;
        internal readonly string Event;
        internal readonly string Music;
        internal readonly string Commander;
        internal readonly string[] Slots;
        internal readonly float Interval;
        internal readonly int GroupSize;
        internal readonly bool Available;
        internal int Capacity => Slots.Length;
        /// <summary>
        /// Skips the commander slot: members below CommanderSlot index directly, members above it
        /// shift down by one, and the result wraps with modulo. With 3 slots and CommanderSlot
        /// below 4, member 4 maps to (4-1)%3 = 0.
        /// </summary>
        internal string PrefabFor(int member) => Slots[(member < SiegeState.CommanderSlot ? member : member - 1) % Slots.Length];
        private static readonly Dictionary<string, SiegeRoster> Cache = new();
        /// <summary>
        /// True only when ZNetScene has a prefab of that name carrying MonsterAI.
        /// </summary>
        private static bool CombatPrefab(string name) => ZNetScene.instance.GetPrefab(name)?.GetComponent<MonsterAI>() != null;

        private SiegeRoster(Warrior.Core.SiegeWarband band)
        {
            Event = band.Event;
            var source = RandEventSystem.instance.m_events.FirstOrDefault(e => e.m_name == Event);
            var rows = new List<string>();
            // Keeps enabled rows whose prefab has MonsterAI; a tier-0 band with no troops keeps
            // only the Greydwarf and Greyling rows.
            var spawn = source == null ? null : source.m_spawn.Where(s =>
                s.m_enabled && s.m_prefab && s.m_prefab.GetComponent<MonsterAI>() &&
                (band.Tier != 0 || band.Troops.Count > 0 || s.m_prefab.name == "Greydwarf" || s.m_prefab.name == "Greyling")).ToArray();
            if (band.Troops.Count > 0)
            {
                // Interleaves the troops round by round: troop A with count 2 and troop B with
                // count 1 give A, B, A.
                for (var i = 0; i < band.Troops.Max(t => t.Count); i++)
                    foreach (var troop in band.Troops)
                        if (i < troop.Count) rows.Add(troop.Prefab);
            }
            else if (spawn != null)
            {
                foreach (var row in spawn)
                    for (var i = 0; i < Math.Min(20, row.m_maxSpawned); i++) rows.Add(row.m_prefab.name);
            }
            // Usable only if the event exists, the list is non-empty and shorter than SlotCount,
            // and every entry and the commander are combat prefabs; otherwise ten copies of the
            // tier's default troop are used.
            Available = source != null && rows.Count > 0 && rows.Count < SiegeState.SlotCount && rows.All(CombatPrefab) && CombatPrefab(band.Commander);
            if (!Available)
            {
                rows.Clear();
                for (var i = 0; i < 10; i++) rows.Add(Troops[band.Tier]);
            }
            Slots = rows.Take(29).ToArray();
            Commander = CombatPrefab(band.Commander) ? band.Commander : Commanders[band.Tier];
            // Takes the shortest spawn interval clamped to 2–8 seconds, so 1.5 becomes 2, or 5
            // when there are no rows; group size works the same way from the largest group,
            // clamped to 3–4.
            Interval = spawn == null || spawn.Length == 0 ? 5f : Mathf.Clamp(spawn.Min(s => s.m_spawnInterval), 2f, 8f);
            GroupSize = spawn == null || spawn.Length == 0 ? 3 : Mathf.Clamp(spawn.Max(s => s.m_groupSizeMax), 3, 4);
            Music = string.IsNullOrEmpty(source?.m_forceMusic) ? "CombatEventL2" : source.m_forceMusic;
        }

        internal static SiegeRoster For(Warrior.Core.SiegeState state) => For(state.Band);

        internal static SiegeRoster For(Warrior.Core.SiegeWarband band)
        {
            // A new RandEventSystem or ZNetScene empties the cache, so rosters built against
            // earlier instances are not reused.
            if (_source != RandEventSystem.instance || _scene != ZNetScene.instance)
            {
                _source = RandEventSystem.instance; _scene = ZNetScene.instance; Cache.Clear();
            }
            if (!Cache.TryGetValue(band.Id, out var roster)) Cache[band.Id] = roster = new(band);
            return roster;
        }
    }
}
