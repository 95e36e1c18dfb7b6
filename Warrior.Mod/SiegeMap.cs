/*
 * Mirrors active siege outposts on the minimap. Refresh runs at most twice a second and adds, per
 * outpost, an event-area circle and an objective pin, plus one pin per living member. The pins are
 * kept in three dictionaries keyed by ZDO id, and any pin whose id was not seen in that pass is
 * removed. Style recolours enemy pins using the commander set filled by the last Refresh, and
 * OnDestroy removes every pin still held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Warrior.Core.SiegeRules;

namespace Warrior.Mod
{
    /// <summary>Shows active siege outposts and their living members as minimap pins.</summary>
    public sealed class SiegeMap : MonoBehaviour
    {
        private Minimap _map;
        private float _next;
        private readonly Dictionary<ZDOID, Minimap.PinData> _areas = new();
        private readonly Dictionary<ZDOID, Minimap.PinData> _objectives = new();
        private readonly Dictionary<ZDOID, Minimap.PinData> _enemies = new();
        /// <summary>
        /// Rebuilt on every Refresh that runs and read by Style.
        /// </summary>
        private readonly HashSet<ZDOID> _commanders = new();

        private void Awake() => _map = GetComponent<Minimap>();

        internal void Refresh()
        {
            // Throttles the work to one pass every half second of unscaled time.
            if (Time.unscaledTime < _next) return;
            _next = Time.unscaledTime + .5f;
            var areas = new HashSet<ZDOID>();
            var enemies = new HashSet<ZDOID>();
            _commanders.Clear();
            // With sieges disabled both sets stay empty, so the RemoveMissing calls below clear
            // every pin.
            if (Plugin.Instance?.SiegesEnabled == true)
                foreach (var outpost in SiegeOutpost.Outposts.Where(o => o != null && o.State.Active))
                {
                    var view = outpost.GetComponent<ZNetView>();
                    if (!view.IsValid()) continue;
                    var zdo = view.GetZDO();
                    var state = outpost.State;
                    areas.Add(zdo.m_uid);
                    // Area and objective pins are created together and pruned with the same keep
                    // set, so _objectives always has an entry when _areas does.
                    if (!_areas.ContainsKey(zdo.m_uid))
                    {
                        var area = _map.AddPin(zdo.GetPosition(), Minimap.PinType.EventArea, "", false, false);
                        area.m_worldSize = 200f;
                        _areas.Add(zdo.m_uid, area);
                        var objective = _map.AddPin(zdo.GetPosition(), Minimap.PinType.RandomEvent, "Defend outpost", false, false);
                        objective.m_doubleSize = true;
                        objective.m_animate = true;
                        _objectives.Add(zdo.m_uid, objective);
                    }
                    // Example: a paused siege is labelled with the band name and "Siege
                    // suspended"; stage 4 asks the player to defeat the commander; any other state
                    // reads "Defend outpost".
                    _objectives[zdo.m_uid].m_name = $"{state.Band.Name} — {(state.Paused ? "Siege suspended" : state.Stage == 4 ? $"Defeat {state.Band.CommanderName}" : "Defend outpost")}";
                    for (var i = 0; i < SiegeState.SlotCount; i++)
                    {
                        var id = zdo.GetZDOID($"oathbound.siege.member{i}");
                        var member = ZDOMan.instance.GetZDO(id);
                        // A member is skipped if its ZDO is gone, it belongs to another run, or
                        // its health is at most zero (unset health counts as 1). It is also
                        // skipped if its bit is set in Dead; for example, Dead = 5 skips slots 0
                        // and 2.
                        if (member == null || member.GetString("oathbound.siege.run") != state.Run || member.GetFloat(ZDOVars.s_health, 1f) <= 0f || (state.Dead & (1 << i)) != 0) continue;
                        enemies.Add(id);
                        var commander = i == SiegeState.CommanderSlot;
                        if (commander) _commanders.Add(id);
                        // Each member gets one pin for its lifetime; only the position is updated
                        // on later passes.
                        if (!_enemies.TryGetValue(id, out var pin))
                            _enemies[id] = pin = _map.AddPin(member.GetPosition(), commander ? Minimap.PinType.Boss : Minimap.PinType.Icon3, commander ? state.Band.CommanderName : "", false, false);
                        pin.m_pos = member.GetPosition();
                    }
                }
            RemoveMissing(_areas, areas);
            RemoveMissing(_objectives, areas);
            RemoveMissing(_enemies, enemies);
        }

        private void RemoveMissing(Dictionary<ZDOID, Minimap.PinData> pins, HashSet<ZDOID> keep)
        {
            // Keys are copied to an array first, so entries can be removed while looping.
            foreach (var id in pins.Keys.Where(id => !keep.Contains(id)).ToArray())
            {
                _map.RemovePin(pins[id]);
                pins.Remove(id);
            }
        }

        internal void Style()
        {
            foreach (var pin in _enemies)
            {
                var p = pin.Value;
                // Skips pins whose UI elements are not created yet or already destroyed.
                if (!p.m_iconElement || !p.m_uiElement) continue;
                var commander = _commanders.Contains(pin.Key);
                // Commanders are drawn gold at 1.1 scale; other members are drawn red at 0.65.
                p.m_iconElement.color = commander ? new Color(1, .72f, .12f) : new Color(1, .15f, .12f);
                p.m_uiElement.localScale = Vector3.one * (commander ? 1.1f : .65f);
            }
        }

        private void OnDestroy()
        {
            // If the Minimap is already destroyed, there is nothing to remove pins from.
            if (!_map) return;
            foreach (var pin in _areas.Values.Concat(_objectives.Values).Concat(_enemies.Values))
                _map.RemovePin(pin);
        }
    }
}
