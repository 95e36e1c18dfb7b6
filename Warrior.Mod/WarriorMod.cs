/*
 * Runs a siege around a player base: SiegeOutpost sits on a networked piece and keeps the siege's
 * SiegeState as JSON in its ZDO, while SiegeRaider rides on each spawned attacker. Only the
 * outpost's ZDO owner advances the state, once a second in Update, filling numbered member slots
 * and scheduling a warned storm strike while the commander lives. A siege begins only through the
 * two start RPCs, which are accepted from the server's peer id. Raiders tag their ZDO with anchor
 * id, run id and slot, and report damage or death back through the Report RPC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod
{
    /// <summary>
    /// Requires a ZNetView on the same object; without a valid one it disables itself in Awake and
    /// registers nothing.
    /// </summary>
    public sealed class SiegeOutpost : MonoBehaviour
    {
        /// <summary>
        /// RPC name that raiders call with their ZDOID and a dead flag, handled by ReceiveReport.
        /// </summary>
        internal const string Report = "Oathbound_SiegeReport_1";
        /// <summary>
        /// Holds every outpost that passed Awake with a valid view; OnDestroy removes it, and Near
        /// searches it.
        /// </summary>
        internal static readonly HashSet<SiegeOutpost> Outposts = new HashSet<SiegeOutpost>();
        private ZNetView _view;
        /// <summary>
        /// Time.time of the next owner tick, spaced 1 second apart.
        /// </summary>
        private float _next;
        /// <summary>
        /// Time.time of the previous owner tick; the gap since then, capped at 2 seconds, is the
        /// elapsed time given to SiegeState.Tick.
        /// </summary>
        private float _lastOwnerTick;
        /// <summary>
        /// Stays false until this instance has seen itself as owner; the first owned frame pauses
        /// the siege instead of ticking it.
        /// </summary>
        private bool _wasOwner;
        /// <summary>
        /// Local Time.time at which the scheduled strike fires; 0 means none is pending.
        /// </summary>
        private float _stormDue;
        private Vector3 _strikePoint;
        /// <summary>
        /// Run id captured when the strike was scheduled, so a strike cannot land on a later run.
        /// </summary>
        private string _strikeRun = "";
        /// <summary>
        /// Last striketime value this client has seen, so the warning is raised once per scheduled
        /// strike.
        /// </summary>
        private long _seenStrike;

        internal static SiegeOutpost Near(Vector3 pos)
        {
            // Returns the closest outpost within 100 units that has an active siege, or null;
            // destroyed entries fail the Unity null check and are skipped.
            return Outposts.Where(o => o != null && Vector3.Distance(o.transform.position, pos) < 100f && o.State.Active).OrderBy(o => Vector3.Distance(o.transform.position, pos)).FirstOrDefault();
        }
        /// <summary>
        /// Read through Plugin.ReadSiege on each access; a null result becomes a new default
        /// SiegeState, so callers never get null.
        /// </summary>
        internal SiegeState State => Plugin.ReadSiege(_view.GetZDO()) ?? new SiegeState();

        private void Awake()
        {
            _view = GetComponent<ZNetView>();
            if (_view == null || !_view.IsValid())
            {
                enabled = false;
                return;
            }
            // Registered only after the view checks pass, so a disabled outpost never answers
            // these RPCs.
            _view.Register<ZDOID, bool>(Report, ReceiveReport);
            _view.Register(StartRpc, ReceiveStart);
            _view.Register(BloodStartRpc, ReceiveBloodStart);
            Outposts.Add(this);
        }

        private void OnDestroy()
        {
            Outposts.Remove(this);
            // Only the owner writes the shared state on unload; other peers leave it alone.
            if (_view != null && _view.IsValid() && _view.IsOwner())
            {
                var s = Plugin.ReadSiege(_view.GetZDO());
                if (s?.Active == true)
                {
                    // Unload/ownership changes are an interruption, not a loss or a holding.
                    s.Paused = true;
                    CancelStorm();
                    Save(s);
                }
            }
        }

        internal const string StartRpc = "Oathbound_SiegeStart_1";
        internal const string BloodStartRpc = "Oathbound_SiegeBloodStart_1";
        private void ReceiveStart(long sender)
        {
            if (!_view.IsValid() || !_view.IsOwner() || Plugin.Instance?.SiegesEnabled != true) return;
            // The sender must match the server's id: on the server that is its own UID, and on a
            // client it is the server peer's uid, or 0 when there is no server peer.
            if ((ZNet.instance.IsServer() ? ZNet.GetUID() : (ZNet.instance.GetServerPeer()?.m_uid ?? 0L)) != sender) return;
            var s = State;
            // rest holds the ticks at which the last siege ended (stamped in Save) or at which
            // Update anchored the idle clock; 0 means no anchor yet, which blocks the start.
            var rest = _view.GetZDO().GetLong("oathbound.siege.rest", 0L);
            // A start needs no active siege, at least ReadyAfter seconds since rest, an occupied
            // area, and this piece ranking as primary. Example: rest 600 s ago with ReadyAfter 900
            // ignores the request.
            if (s.Active || rest <= 0 || TimeSpan.FromTicks(ZNet.instance.GetTime().Ticks - rest).TotalSeconds < s.ReadyAfter || !Plugin.SiegeOccupied(transform.position) || !IsPrimary()) return;
            var tier = Plugin.SiegeTier(transform.position);
            // Passes the previous band id when an earlier run exists, plus a random seed; the
            // predicate admits only bands whose roster is available.
            var band = SiegeWarbands.Choose(tier, s.Run.Length > 0 ? s.Band.Id : null, (uint)UnityEngine.Random.Range(0, int.MaxValue), b => SiegeRoster.For(b).Available);
            // A new 32-hex-digit run id (Guid format N) tells this run's members apart from those
            // of older runs.
            s.Begin(tier, GetComponent<TeleportWorld>() != null, Guid.NewGuid().ToString("N"), band.Id);
            Save(s);
            ZLog.Log($"Oathbound siege started: {band.Id} tier={tier} run={s.Run}");
        }

        private void ReceiveBloodStart(long sender)
        {
            // Unlike ReceiveStart, this skips the rest cooldown and takes the global progress tier
            // instead of the tier at this position.
            if (!_view.IsValid() || !_view.IsOwner() || Plugin.Instance?.SiegesEnabled != true) return;
            if ((ZNet.instance.IsServer() ? ZNet.GetUID() : (ZNet.instance.GetServerPeer()?.m_uid ?? 0L)) != sender) return;
            var s = State;
            if (s.Active || !Plugin.SiegeOccupied(transform.position) || !IsPrimary()) return;
            var tier = Plugin.ProgressTier();
            var band = SiegeWarbands.Blood(tier);
            // Falls back to the ordinary band for the tier when the blood band's roster is
            // unavailable.
            if (!SiegeRoster.For(band).Available) band = SiegeWarbands.Get(tier, null);
            s.Begin(tier, GetComponent<TeleportWorld>() != null, Guid.NewGuid().ToString("N"), band.Id);
            Save(s);
            ZLog.Log($"Oathbound blood moon siege started: {band.Id} tier={tier} run={s.Run}");
        }

        private void Save(SiegeState s)
        {
            var zdo = _view.GetZDO();
            // Stamps rest only on the change from active to inactive, judged against what is still
            // stored, so this check must run before the new JSON replaces the old.
            if (!s.Active && (Plugin.ReadSiege(zdo)?.Active ?? false)) zdo.Set("oathbound.siege.rest", ZNet.instance.GetTime().Ticks);
            zdo.Set("oathbound.siege.state", JsonUtility.ToJson(s));
        }

        internal void ReceiveReport(long sender, ZDOID id, bool dead)
        {
            if (!_view.IsOwner()) return;
            var zdo = ZDOMan.instance.GetZDO(id);
            var s = State;
            // A report counts only when the reporting peer owns the raider ZDO, the raider names
            // this anchor and the current run, and the siege is active.
            if (zdo == null || zdo.GetOwner() != sender || zdo.GetZDOID("oathbound.siege.anchor") != _view.GetZDO().m_uid || zdo.GetString("oathbound.siege.run", "") != s.Run || !s.Active) return;
            var slot = zdo.GetInt("oathbound.siege.slot", -1);
            // The slot must be in range, and the anchor's member entry for it must name this same
            // ZDO, so a replaced member cannot report.
            if (slot < 0 || slot >= SiegeState.SlotCount || _view.GetZDO().GetZDOID("oathbound.siege.member" + slot) != id) return;
            // A death marks the slot; a damage report adds 10 progress.
            if (dead) s.RecordDeath(slot); else s.Progress(10f);
            Save(s);
        }

        private void Update()
        {
            // Nothing runs until the plugin reports that its siege settings are loaded.
            if (!_view.IsValid() || Plugin.Instance?.SiegeSettingsReady != true) return;
            // With sieges switched off, the owner ends any active siege with End(false) and clears
            // the pending strike.
            if (!Plugin.Instance.SiegesEnabled)
            {
                var disabled = Plugin.ReadSiege(_view.GetZDO());
                if (_view.IsOwner() && disabled?.Active == true)
                {
                    disabled.End(false);
                    CancelStorm();
                    Save(disabled);
                }
                return;
            }
            // Fail closed for siege-shaped state we cannot parse. Without this, a transient
            // JSON-read failure targets/spawns outside the run and then clears that run's members.
            if (_view.GetZDO().GetString("oathbound.siege.state", "").Length > 0 && Plugin.ReadSiege(_view.GetZDO()) == null) return;
            var s = State;
            s.Portal = GetComponent<TeleportWorld>() != null;
            var player = Player.m_localPlayer;
            var strike = _view.GetZDO().GetLong("oathbound.siege.striketime", 0L);
            // Runs on every client, owner or not, each time the shared striketime changes.
            if (strike != _seenStrike)
            {
                _seenStrike = strike;
                // Seconds until the strike in network time. Example: a strike set 6 s ahead and
                // first seen 1 s later gives left = 5.
                var left = (float)TimeSpan.FromTicks(strike - ZNet.instance.GetTime().Ticks).TotalSeconds;
                // The warning is purely a client-side cue: its timeout visually expires
                // during downtime/lag, but the ordered siege result still resolves.
                // Do not start or hide a fabricated warning for an unrelated tick.
                if (left > 0 && s.Active && !s.Paused && s.Resume <= 0 && player != null && Vector3.Distance(player.transform.position, transform.position) < 100f)
                    SiegeStrikeWarning.Create(_view.GetZDO().GetVec3("oathbound.siege.strikepos", transform.position), left, _view.GetZDO().m_uid);
            }
            // Non-owners stop here; losing ownership also drops the locally scheduled strike, and
            // regaining it goes through the pause path below.
            if (!_view.IsOwner())
            {
                _wasOwner = false;
                _stormDue = 0;
                return;
            }
            if (!_wasOwner)
            {
                // A freshly loaded/restarted owner has no proof of continuous sieging.
                _wasOwner = true;
                _lastOwnerTick = Time.time;
                s.Paused = true;
                CancelStorm();
                Save(s);
                // The first real tick waits one more second after taking ownership.
                _next = Time.time + 1f;
                return;
            }
            if (Time.time < _next) return;
            // The cap keeps a hitch or a long gap from advancing the siege by more than 2 s.
            // Example: a 10 s stall counts as 2 s.
            var ownerElapsed = Mathf.Min(2f, Time.time - _lastOwnerTick);
            _lastOwnerTick = Time.time;
            _next = Time.time + 1f;
            var occupied = Plugin.SiegeOccupied(transform.position);
            s.Tick(ownerElapsed, occupied);
            // While idle, Age becomes the seconds since the rest anchor; a missing or future
            // anchor is reset to now, giving Age 0.
            if (!s.Active)
            {
                var now = ZNet.instance.GetTime().Ticks;
                // Remove an anchor's old meaning after a failed/corrupt duration adoption.
                var anchor = _view.GetZDO().GetLong("oathbound.siege.rest", 0L);
                if (anchor <= 0 || anchor > now) { anchor = now; _view.GetZDO().Set("oathbound.siege.rest", anchor); }
                s.Age = (float)TimeSpan.FromTicks(now - anchor).TotalSeconds; // verified downtime
            }
            // An unoccupied area cancels any pending strike and saves the ticked state without
            // spawning.
            if (!occupied) { CancelStorm(); Save(s); return; }
            // A positive Resume holds off both spawning and strikes.
            if (s.Active && s.Resume <= 0)
            {
                SpawnMembers(s);
                // A strike is scheduled only when the state allows one, none is pending and the
                // member12 commander is alive; the shared time and position are written 6 s ahead
                // so nearby clients show the warning.
                if (s.CanStorm && _stormDue == 0 && HasCommander(s))
                {
                    // The strike aims at the outpost itself and is fixed when scheduled.
                    _strikePoint = transform.position;
                    _strikeRun = s.Run;
                    _stormDue = Time.time + 6f;
                    _view.GetZDO().Set("oathbound.siege.striketime", ZNet.instance.GetTime().AddSeconds(6d).Ticks);
                    _view.GetZDO().Set("oathbound.siege.strikepos", _strikePoint);
                    s.Strike();
                }
                if (_stormDue > 0 && Time.time >= _stormDue)
                {
                    // The strike lands only if the run is unchanged and the commander still lives;
                    // otherwise it is dropped.
                    if (_strikeRun == s.Run && HasCommander(s))
                    {
                        // Saved before Storm and re-read after it, so any state written while the
                        // damage is applied is kept instead of being overwritten by the final
                        // Save.
                        Save(s);
                        Storm(s, _strikePoint);
                        s = State;
                    }
                    _stormDue = 0;
                }
            }
            else CancelStorm();
            Save(s);
        }

        // Starting/loading the clock already announces the attack. A later adopted destroy/build
        // pass is work caught while the clock catches up, so it may persist without replaying the
        // original placement/strike warning. Cancel that obsolete short window explicitly.
        private void CancelStorm()
        {
            // Setting striketime to 0 changes the value clients compare, but left is then
            // negative, so no new warning appears.
            _stormDue = 0;
            _view.GetZDO().Set("oathbound.siege.striketime", 0L);
        }

        private bool IsPrimary()
        {
            var near = new List<Piece>();
            // Only pieces within 90 units count.
            Piece.GetAllPiecesInRadius(transform.position, 90f, near);
            var anchors = near.Where(p => p.IsPlacedByPlayer() && (p.GetComponent<TeleportWorld>() || p.GetComponent<CraftingStation>())).ToArray();
            // An outpost that is not a portal needs at least 6 player-placed pieces nearby.
            if (!GetComponent<TeleportWorld>() && near.Count(p => p.IsPlacedByPlayer()) < 6) return false;
            // Portals sort first ("0"), crafting stations second ("1"), then by the ZDO id's
            // string form under ordinal comparison, so the choice among candidates is fixed.
            string Key(Piece p) => (p.GetComponent<TeleportWorld>() ? "0" : "1") + p.GetComponent<ZNetView>().GetZDO().m_uid;
            var primary = anchors.Where(p => p.GetComponent<ZNetView>()?.IsValid() == true).OrderBy(Key, StringComparer.Ordinal).FirstOrDefault();
            // Only the top-ranked anchor may start a siege, and this object must be that piece.
            if (primary == null || primary.gameObject != gameObject) return false;
            // Any nearby piece that already carries an active siege blocks the start.
            foreach (var piece in near)
                if (Plugin.ReadSiege(piece.GetComponent<ZNetView>()?.GetZDO())?.Active == true) return false;
            return true;
        }

        private bool HasCommander(SiegeState s)
        {
            var commander = _view.GetZDO().GetZDOID("oathbound.siege.member12");
            var zdo = ZDOMan.instance.GetZDO(commander);
            // A missing health value counts as alive because the default is 1.
            return zdo != null && zdo.GetString("oathbound.siege.run", "") == s.Run && zdo.GetFloat(ZDOVars.s_health, 1f) > 0;
        }

        private void SpawnMembers(SiegeState s)
        {
            // Nothing spawns before stage 2.
            if (s.Stage < 2) return;
            var anchor = _view.GetZDO();
            var commanderZdo = ZDOMan.instance.GetZDO(anchor.GetZDOID("oathbound.siege.member12"));
            if (commanderZdo != null && commanderZdo.GetString("oathbound.siege.run", "") == s.Run)
                // ZDOVars.s_health alone may be a stale creation-time ZDO. If this
                // unload/teleport path skips Character.Save, keep the last session value.
                s.CommanderHealth = commanderZdo.GetFloat(ZDOVars.s_health, -1f);
            // At stage 4, a missing or foreign commander that is not marked dead (bit 12 of Dead)
            // is respawned on its own, and support spawning waits for a later tick.
            if (s.Stage == 4 && (commanderZdo == null || commanderZdo.GetString("oathbound.siege.run", "") != s.Run) && (s.Dead & (1 << 12)) == 0)
            {
                // Retry independently of the editable support-group cadence. If the
                // authenticated member ZDO disappeared while this owner was unloaded,
                // do not touch live support as a side-effect of recovering it.
                TryMember(s, SiegeState.CommanderSlot);
                return;
            }
            var roster = SiegeRoster.For(s);
            // Reinforce builds up between waves; no wave starts until it reaches the roster
            // interval, and it then resets.
            if (s.Reinforce < roster.Interval) return;
            s.Reinforce = 0;
            int spawnedNow = 0;
            bool attempted = false;
            // Stage 2 uses a smaller cap: 70% of capacity rounded up, at least 3, never above
            // capacity. Example: capacity 10 gives min(10, max(3, 7)) = 7, and capacity 2 gives 2.
            int cap = s.Stage == 2 ? Math.Min(roster.Capacity, Math.Max(3, Mathf.CeilToInt(roster.Capacity * 0.7f))) : roster.Capacity;
            for (int i = 0; i < cap; ++i)
            {
                // Indexes skip the commander slot, so an i at or past CommanderSlot maps one slot
                // higher.
                int slot = i < SiegeState.CommanderSlot ? i : i + 1;

                var prior = ZDOMan.instance.GetZDO(anchor.GetZDOID("oathbound.siege.member" + slot));
                // A slot whose member still exists for this run is left alone.
                if (prior != null && prior.GetString("oathbound.siege.run", "") == s.Run) continue;

                // A previous run's stale id must not keep a real member dead across future runs.
                s.Spawned &= ~(1 << slot);
                s.Dead &= ~(1 << slot);
                attempted = true;
                // The pass stops once GroupSize members have spawned.
                if (TrySpawn(s, slot) && ++spawnedNow >= roster.GroupSize) break;
            }
            // The failure count follows from whether anything was tried and anything spawned;
            // reaching the maximum ends the siege.
            s.SpawnFailures = SiegeRules.NextSpawnFailures(s.SpawnFailures, attempted, spawnedNow > 0);
            if (s.SpawnFailures >= SiegeRules.MaximumSpawnFailures) s.End(false);
        }

        private bool TryMember(SiegeState s, int slot)
        {
            if (TrySpawn(s, slot))
            {
                if (slot == SiegeState.CommanderSlot) s.CommanderSpawnFailures = 0; else s.SpawnFailures = 0;
                return true;
            }
            // Commander failures are counted separately and capped at the maximum; a warning is
            // logged on the first and every 15th failure.
            if (slot == SiegeState.CommanderSlot)
            {
                s.CommanderSpawnFailures = Math.Min(SiegeRules.MaximumSpawnFailures, s.CommanderSpawnFailures + 1);
                if (s.CommanderSpawnFailures == 1 || s.CommanderSpawnFailures % 15 == 0)
                    ZLog.LogWarning($"Oathbound chieftain spawn blocked for run {s.Run} (attempt {s.CommanderSpawnFailures})");
                if (s.CommanderSpawnFailures >= SiegeRules.MaximumSpawnFailures) s.End(false);
            }
            else
            {
                s.SpawnFailures = SiegeRules.NextSpawnFailures(s.SpawnFailures, true, false);
                if (s.SpawnFailures >= SiegeRules.MaximumSpawnFailures) s.End(false);
            }
            return false;
        }

        internal bool TrySpawn(SiegeState s, int slot)
        {
            var roster = SiegeRoster.For(s);
            // The commander slot takes the roster's commander prefab; other slots take their own
            // per-slot prefab.
            var prefab = ZNetScene.instance.GetPrefab(slot == SiegeState.CommanderSlot ? roster.Commander : roster.PrefabFor(slot));
            if (!prefab) return false;
            Vector3 at = Vector3.zero;
            bool placed = false;
            int failures = slot == SiegeState.CommanderSlot ? s.CommanderSpawnFailures : s.SpawnFailures;
            // The commander gets 32 placement tries and other members get 16.
            int attempts = slot == SiegeState.CommanderSlot ? 32 : 16;
            for (int i = 0; i < attempts; ++i)
            {
                float a = SiegeRules.SpawnAngleDegrees(slot, i, failures, s.Strikes) * Mathf.Deg2Rad;
                // Each try moves outward with radius 24 + 2i, so try 0 is 24 units away and try 15
                // is 54; the angle depends on slot, try, failure count and strikes.
                var p = transform.position + new Vector3(Mathf.Sin(a), 0, Mathf.Cos(a)) * (24 + i * 2);
                // Skips a point when no ground height is found or the height is below 31.
                if (!ZoneSystem.instance.GetGroundHeight(p, out var h) || h < 31f) continue;
                p.y = h + 1;
                var near = new List<Piece>();
                Piece.GetAllPiecesInRadius(p, 5f, near);
                // Rejects points within 5 units of player-built pieces, and points where a 0.6
                // sphere overlaps pieces or solid geometry.
                if (near.Any(piece => piece.IsPlacedByPlayer())) continue;
                if (Physics.CheckSphere(p, 0.6f, LayerMask.GetMask("piece", "Default", "static_solid"))) continue;
                at = p;
                placed = true;
                break;
            }
            if (!placed) return false;
            var monster = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
            var raider = monster.GetComponent<Character>();
            var zdo = monster.GetComponent<ZNetView>().GetZDO();
            // These tags tie the creature to this anchor, run and slot, which ReceiveReport and
            // the member checks compare.
            zdo.Set("oathbound.siege.anchor", _view.GetZDO().m_uid);
            zdo.Set("oathbound.siege.run", s.Run);
            zdo.Set("oathbound.siege.slot", slot);
            zdo.Persistent = true;
            if (slot == SiegeState.CommanderSlot)
            {
                raider.SetLevel(s.CommanderLevel);
                // Max health is set first so the resumed health is clamped to it: a stored 500
                // with max 400 resumes at 400, and 0 or less starts at full health.
                raider.SetMaxHealth(SiegeRules.CommanderHealth(s.Tier));
                // Resume the running session health. A placeholder larger than the ZDO's
                // parsed max can truncate on the next save, so initialize the true value.
                raider.SetHealth(s.CommanderHealth > 0 ? Mathf.Min(s.CommanderHealth, raider.GetMaxHealth()) : raider.GetMaxHealth());
            }
            raider.m_faction = Character.Faction.Boss;
            raider.GetComponent<MonsterAI>()?.SetDespawnInDay(false);
            if (monster.GetComponent<SiegeRaider>() == null) monster.AddComponent<SiegeRaider>();
            // The member id is recorded on the anchor before Save writes the updated Spawned mask.
            _view.GetZDO().Set("oathbound.siege.member" + slot, zdo.m_uid);
            s.Spawned |= 1 << slot;
            Save(s);
            return true;
        }

        private void Storm(SiegeState s, Vector3 pos)
        {
            // Without a loaded commander instance, the strike does nothing.
            var attacker = ZNetScene.instance.FindInstance(_view.GetZDO().GetZDOID("oathbound.siege.member12"))?.GetComponent<Character>();
            if (attacker == null) return;
            // Players within 5 units take the state's lightning damage, credited to the commander.
            foreach (var c in Character.GetAllCharacters().Where(c => c.IsPlayer() && Vector3.Distance(c.transform.position, pos) < 5f))
            {
                var hit = new HitData { m_point = c.GetCenterPoint(), m_dir = Vector3.up };
                hit.m_damage.m_lightning = s.PlayerStormDamage;
                hit.SetAttacker(attacker);
                c.Damage(hit);
            }
            var near = new List<Piece>();
            Piece.GetAllPiecesInRadius(pos, 5f, near);
            foreach (var p in near.Where(pp => pp.IsPlacedByPlayer()))
            {
                var wear = p.GetComponent<WearNTear>();
                if (wear == null) continue;
                var hit = new HitData { m_point = p.transform.position };
                var wearZdo = wear.GetComponent<ZNetView>()?.GetZDO();
                // Each player piece within 5 units loses a fraction of its stored health, or of
                // its base health when none is stored. Example: 800 health with a fraction of 0.25
                // deals 200.
                hit.m_damage.m_damage = (wearZdo != null ? wearZdo.GetFloat(ZDOVars.s_health, wear.m_health) : wear.m_health) * s.StructureStormFraction;
                hit.SetAttacker(attacker);
                wear.Damage(hit);
            }
        }
    }

    public sealed class SiegeRaider : MonoBehaviour
    {
        private Character _character;
        private ZNetView _view;
        private float _next;
        /// <summary>
        /// Earliest time the next progress report may be sent.
        /// </summary>
        private float _report;
        /// <summary>
        /// Health at the last report; progress is measured as the loss since then.
        /// </summary>
        private float _health;
        private ZDOID _id;
        private Character _retaliate;
        private Character _defender;
        private float _retaliateUntil;
        private float _targetCheck;

        internal bool CanAct
        {
            get
            {
                // True only while sieges are enabled and this raider's siege is active, unpaused,
                // not waiting on Resume, with its anchor area occupied.
                var s = Plugin.RaiderState(_view?.GetZDO());
                return (Plugin.Instance?.SiegesEnabled ?? false) && s != null && s.Active && !s.Paused && s.Resume <= 0 && Plugin.SiegeOccupied(AnchorPosition());
            }
        }
        private Vector3 AnchorPosition()
        {
            // Falls back to the raider's own position when the anchor ZDO is unknown.
            return ZDOMan.instance.GetZDO(_view.GetZDO().GetZDOID("oathbound.siege.anchor"))?.GetPosition() ?? transform.position;
        }

        private void Awake()
        {
            _character = GetComponent<Character>();
            _view = GetComponent<ZNetView>();
            _health = _character.GetHealth();
            _id = _view.GetZDO().m_uid;
            Plugin.RememberRaider(_id);
            _character.m_faction = Character.Faction.Boss;
            var s = Plugin.RaiderState(_view.GetZDO());
            // Only the owner resets the commander's max health from the tier; the current health
            // is left as stored.
            if (s != null && _view.IsOwner() && _view.GetZDO().GetInt("oathbound.siege.slot", 0) == SiegeState.CommanderSlot) _character.SetMaxHealth(SiegeRules.CommanderHealth(s.Tier));
        }

        private void OnDestroy() { if (!_id.IsNone()) Plugin.RememberRaider(_id); }

        private void Update()
        {
            // Runs for the owner only, every 2 seconds.
            if (!_view.IsValid() || !_view.IsOwner() || Time.time < _next) return;
            _next = Time.time + 2f;
            if (Plugin.Instance?.SiegeSettingsReady != true) return;
            var s = Plugin.RaiderState(_view.GetZDO());
            // A raider whose siege is missing or inactive, or that finds sieges switched off, is
            // destroyed.
            if (Plugin.Instance?.SiegesEnabled != true || s == null || !s.Active) { ZNetScene.instance.Destroy(gameObject); return; }
            // Within 150 units, or when the siege cannot act, the raider keeps its own AI; beyond
            // that it is patrolled back to the anchor through the private SetPatrolPoint.
            if (Vector3.Distance(transform.position, AnchorPosition()) <= 150f || !CanAct) return;
            var ai = GetComponent<BaseAI>();
            if (ai != null) AccessTools.Method(typeof(BaseAI), "SetPatrolPoint", new Type[] { typeof(Vector3) }).Invoke(ai, new object[] { AnchorPosition() });
        }

        internal void AttackedBy(Character attacker)
        {
            // A hit from a player opens a 12 s retaliation window and makes the next Defender call
            // re-evaluate at once.
            if (attacker != null && attacker.IsPlayer()) { _retaliate = attacker; _retaliateUntil = Time.time + 12f; _targetCheck = 0; }
        }

        internal Character Defender(Character current)
        {
            // Targets are re-evaluated at most once per second; between checks the cached defender
            // is returned while it is alive.
            if (Time.time < _targetCheck) return _defender != null && !_defender.IsDead() ? _defender : null;
            _targetCheck = Time.time + 1f; _defender = null;
            var ai = GetComponent<BaseAI>();
            bool Visible(Character c, float range) { return c != null && c.IsPlayer() && !c.IsDead() && ai.IsEnemy(c) && Vector3.Distance(c.transform.position, transform.position) <= range && (ai.CanSeeTarget(c) || ai.CanHearTarget(c)) && (bool)AccessTools.Method(typeof(BaseAI), "HavePath", null, null).Invoke(ai, new object[] { c.transform.position }); }
            // Priority: the recent attacker within 35, then the current target within 20, then the
            // nearest player within 12; each must be a living enemy player that is seen or heard
            // and reachable by a path.
            if (Time.time < _retaliateUntil && Visible(_retaliate, 35f)) _defender = _retaliate;
            else if (Visible(current, 20f)) _defender = current;
            else _defender = Player.GetAllPlayers().Where(p => Visible(p, 12f)).OrderBy(p => (p.transform.position - transform.position).sqrMagnitude).FirstOrDefault();
            return _defender;
        }

        internal StaticTarget Objective()
        {
            // The commander has no structural objective.
            if (_view.GetZDO().GetInt("oathbound.siege.slot", 0) == SiegeState.CommanderSlot) return null;
            var core = ZNetScene.instance.FindInstance(_view.GetZDO().GetZDOID("oathbound.siege.anchor"));
            if (!core) return null;
            // Casts from 1 unit above the raider to 1 unit above the core; the nearest
            // player-built piece with a StaticTarget on that line becomes the target, otherwise
            // the core itself.
            var to = core.transform.position + Vector3.up - transform.position - Vector3.up;
            var hits = Physics.RaycastAll(transform.position + Vector3.up, to.normalized, to.magnitude, LayerMask.GetMask("piece")).OrderBy(h => h.distance);
            foreach (var hit in hits)
            {
                var piece = hit.collider.GetComponentInParent<Piece>();
                if (piece && piece.IsPlacedByPlayer()) { var target = piece.GetComponent<StaticTarget>(); if (target) return target; }
            }
            return core.GetComponent<StaticTarget>();
        }

        internal void ReportProgress()
        {
            // Reports at most every 5 s, and only after losing at least 1.5% of max health (at
            // least 1) since the last report. Example: a max of 1000 needs 15 lost.
            if (!_view.IsOwner() || Time.time < _report || _health - _character.GetHealth() < Mathf.Max(1f, _character.GetMaxHealth() * 0.015f)) return;
            _health = _character.GetHealth(); _report = Time.time + 5f; Send(false);
        }

        internal void Died() { if (_view.IsOwner()) Send(true); }

        private void Send(bool dead)
        {
            var anchor = ZNetScene.instance.FindInstance(_view.GetZDO().GetZDOID("oathbound.siege.anchor"))?.GetComponent<ZNetView>();
            // The report is sent only when the anchor instance is loaded on this peer.
            if (anchor != null) anchor.InvokeRPC(SiegeOutpost.Report, _view.GetZDO().m_uid, dead);
        }
    }
}
