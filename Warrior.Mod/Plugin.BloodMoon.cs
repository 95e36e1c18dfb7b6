/*
 * Relays ability visuals between peers, runs the blood moon night cycle, and holds helper checks
 * for class weapons, crowd counts, defensive pulses and bleeds. A visual beat is written to a
 * routed package by BroadcastVfx, then checked and rate-limited per sender in ReceiveAbilityVfx.
 * It is queued in _pendingVfx and played by ApplyPendingVfx, which TickAbilityVfx retries each
 * frame until the beat's actor exists or its deadline passes. TickBloodMoon compares the current
 * night index with the synced interval, switches the sense and star multipliers, announces each
 * phase, and keeps asking ForceBloodMoonRaid to start one siege per blood night on the server.
 * BloodMoonEnvironment builds a reddened copy of an environment while the moon is up, and
 * EndBloodMoon clears its cached name so the next moon tints afresh.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Logger = Jotunn.Logger;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

// ================================================================== Plugin

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Plays the beat locally, except hand-spear beats, then sends the same fields to every peer;
    /// without a routed RPC instance, only the local play happens.
    /// </summary>
    private void BroadcastVfx(VfxKind kind, Vector3 position, Vector3 forward,
        ZDOID target = default, string item = "", float amount = 0f)
    {
        // With no local player the owner is ZDOID.None, so receivers find no player for it.
        var owner = Player.m_localPlayer != null ? Player.m_localPlayer.GetZDOID() : ZDOID.None;
        // The sender does not play a hand-spear's beats itself; only peers show them.
        if (kind != VfxKind.HandSpear && kind != VfxKind.HandSpearGone)
            PlayVfx(kind, position, forward, owner, target, item, amount);
        if (ZRoutedRpc.instance == null) return;
        // The write order here must match the read order in ReceiveAbilityVfx exactly, or every
        // field after a mismatch is misread.
        var package = new ZPackage();
        package.Write((int)kind);
        package.Write(position);
        package.Write(forward);
        package.Write(owner);
        package.Write(target);
        package.Write(item);
        package.Write(amount);
        ZRoutedRpc.instance.InvokeRoutedRPC(0L, VfxRpc, package);
    }

    /// <summary>
    /// Any read past the end of a short package throws, and the catch below logs it and drops the
    /// beat.
    /// </summary>
    private void ReceiveAbilityVfx(long sender, ZPackage package)
    {
        try
        {
            var kind = (VfxKind)package.ReadInt();
            var position = package.ReadVector3();
            var forward = package.ReadVector3();
            var owner = package.ReadZDOID();
            var target = package.ReadZDOID();
            var item = package.ReadString();
            var amount = package.ReadSingle();
            // An unknown kind number is dropped before any other field is used.
            if (!Enum.IsDefined(typeof(VfxKind), kind)) return;
            // Rejects NaN or infinite vectors and amounts, and item strings that are null or
            // longer than 64 characters.
            if (!Finite(position) || !Finite(forward) || !Finite(item) || !Finite(amount)) return;

            // A defence beat is attributed by the class it names, and that
            // class names the range and the colour. The sender only controls
            // its own copy of the character, so the message has to prove it is
            // his. Every other beat here is range-checked instead: an attacker
            // can forge those, and they only dress the scene.
            var attacker = VfxPlayer(owner);
            if (kind == VfxKind.DefenseReady || kind == VfxKind.DefenseHit
                || kind == VfxKind.DefenseBreak)
            {
                // A defence beat is dropped unless the owner's player is loaded, its ZDO is owned
                // by the sending peer, and the item names a known class.
                var docks = attacker == null ? null : attacker.GetComponent<ZNetView>();
                if (docks == null || docks.GetZDO()?.GetOwner() != sender
                    || Classes.Find(item) == null)
                    return;
            }
            else if (attacker != null && Vector3.Distance(attacker.transform.position, position) > VfxReach)
                return;

            // Only packets that passed every check count against the sender's budget.
            if (!SpendVfxBudget(sender)) return;
            // The sender stages his own scene around the cast it is playing for this frame, so
            // the echo dresses it for everyone else. Staging is idempotent already, but there is
            // no point echoing what we produced.
            if (owner == (Player.m_localPlayer != null ? Player.m_localPlayer.GetZDOID() : ZDOID.None))
                return;
            // The deadline only matters for beats that wait for an actor; the rest play in the
            // call below.
            _pendingVfx.Add(new VfxBeat
            {
                Kind = kind,
                Position = position,
                Forward = forward,
                Owner = owner,
                Target = target,
                Item = item,
                Amount = amount,
                Deadline = Time.unscaledTime + VfxBeatTtl
            });
            // Runs at once so a beat whose actor is already present plays in the frame it arrived.
            ApplyPendingVfx();
        }
        catch (Exception e) { Logger.LogWarning($"Rejected malformed Oathbound ability visual: {e.Message}"); }
    }

    private static bool Finite(Vector3 v)
        => float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z);

    private static bool Finite(float v) => float.IsFinite(v);
    private static bool Finite(string v) => v != null && v.Length <= 64;

    /// <summary>
    /// Counts packets per sender in a fixed window: the first packet opens a window of VfxWindow
    /// seconds, and once the clock passes it, the count restarts at zero. Packets numbered up to
    /// VfxBudget in a window pass and the rest are refused.
    /// </summary>
    private bool SpendVfxBudget(long sender)
    {
        if (!_vfxSpend.TryGetValue(sender, out var spend))
            _vfxSpend[sender] = spend = new VfxSpend { Window = Time.unscaledTime + VfxWindow };
        if (Time.unscaledTime > spend.Window)
        {
            spend.Window = Time.unscaledTime + VfxWindow;
            spend.Count = 0;
        }
        if (++spend.Count <= VfxBudget) return true;
        // One warning for a flood, not one per forged packet.
        if (spend.Count == 41)
            Logger.LogWarning($"Oathbound ability visuals from peer {sender} are arriving faster than a class can cast them; extras are dropped.");
        return false;
    }


    // ---------------------------------------------------------- proc visuals

    // Every visual answers a cast or a world event, so a dropped package only ever loses a
    // decoration, never a hit. Anything a beat points at — a missile still flying, or the
    // player holding a spear — is retried briefly until it has joined the scene, and every
    // other beat plays the moment it lands.
    private void ApplyPendingVfx()
    {
        // Walks backwards so RemoveAt never shifts an entry that is still to be visited.
        for (var i = _pendingVfx.Count - 1; i >= 0; i--)
        {
            var beat = _pendingVfx[i];
            // A beat that waits for an actor stays queued until the actor appears or the deadline
            // passes, whichever is first.
            if (NeedsActor(beat.Kind) && !ActorReady(beat))
            {
                // An expired beat is removed without playing.
                if (Time.unscaledTime >= beat.Deadline) _pendingVfx.RemoveAt(i);
                continue;
            }
            _pendingVfx.RemoveAt(i);
            PlayVfx(beat.Kind, beat.Position, beat.Forward, beat.Owner, beat.Target, beat.Item, beat.Amount);
        }
    }

    /// <summary>
    /// The four kinds that need something in the scene first: two missile flights and the two
    /// hand-spear beats.
    /// </summary>
    private static bool NeedsActor(VfxKind kind)
        => kind == VfxKind.SpearFlight || kind == VfxKind.PierceFlight || kind == VfxKind.HandSpear || kind == VfxKind.HandSpearGone;

    /// <summary>
    /// Flight beats wait for the projectile instance named by Target; hand-spear beats wait for the
    /// owner's player.
    /// </summary>
    private static bool ActorReady(VfxBeat beat)
    {
        if (beat.Kind == VfxKind.SpearFlight || beat.Kind == VfxKind.PierceFlight)
            return ZNetScene.instance != null && ZNetScene.instance.FindInstance(beat.Target) != null;
        return VfxPlayer(beat.Owner) != null;
    }

    // Lights a projectile already in flight, found by its network id, so every peer dresses
    // the same instance.
    private void AttachProjectileGlow(ZDOID target, bool arrow)
    {
        // Does nothing if the projectile has already gone; arrows get a smaller, shorter glow than
        // spears.
        var instance = ZNetScene.instance == null ? null : ZNetScene.instance.FindInstance(target);
        if (instance == null) return;
        Sparkle(instance.transform, arrow ? 0.5f : 0.7f);
        GlowOn(instance.transform, arrow ? 3f : 4f, arrow ? 6f : FlightGlowRange, arrow ? 0.7f : FlightGlowIntensity,
            arrow ? RangerGlow : SpearGlowColor, arrow ? 1.5f : 2f);
    }


    /// <summary>
    /// Removes any earlier spear first so each owner holds at most one, and stores the new visual
    /// only if one was built.
    /// </summary>
    private void AttachHandSpear(ZDOID owner, string item)
    {
        RemoveHandSpear(owner);
        var player = VfxPlayer(owner);
        if (player == null || string.IsNullOrEmpty(item)) return;
        var visual = AttachSpearVisual(player, item);
        if (visual != null) _remoteHandSpears[owner] = visual;
    }

    // Drops the spear shown in a peer's hand.
    private void RemoveHandSpear(ZDOID owner)
    {
        // The entry is removed even when its object is already destroyed.
        if (!_remoteHandSpears.TryGetValue(owner, out var visual)) return;
        _remoteHandSpears.Remove(owner);
        if (visual != null) Destroy(visual);
    }

    // Each frame: retries held beats and drops hand spears whose visual or holder is gone.
    private void TickAbilityVfx()
    {
        // Runs on every frame; the queue is only walked when something is waiting.
        RegisterAbilityVfx();
        if (_pendingVfx.Count > 0) ApplyPendingVfx();
        // A player who has logged out leaves no visual behind.
        foreach (var owner in new List<ZDOID>(_remoteHandSpears.Keys))
            if (_remoteHandSpears[owner] == null || VfxPlayer(owner) == null)
                RemoveHandSpear(owner);
    }

    /// <summary>
    /// Destroys every remote hand spear and defence burst and empties the queue and all send
    /// budgets, so each peer starts a fresh window afterwards.
    /// </summary>
    private void ClearAbilityVfx()
    {
        foreach (var visual in new List<GameObject>(_remoteHandSpears.Values))
            if (visual != null) Destroy(visual);
        _remoteHandSpears.Clear();
        _pendingVfx.Clear();
        _vfxSpend.Clear();
        foreach (var burst in _defenseBursts) if (burst != null) Destroy(burst);
        _defenseBursts.Clear();
        ResetDefenseVfxState();
    }

    // An axe wielded with the dual-axe stance.
    internal static bool IsPairedAxes(ItemDrop.ItemData item)
    {
        // Requires an axe-skill weapon whose animation state is the dual-axe stance.
        return item != null && item.IsWeapon()
            && item.m_shared.m_skillType == Skills.SkillType.Axes
            && item.m_shared.m_animationState == ItemDrop.ItemData.AnimationState.DualAxes;
    }

    private static bool WieldsPairedAxes(Character c)
    {
        // The weapon must also sit in the right or left hand field, read through the RightHand and
        // LeftHand accessors.
        return c is Humanoid h && IsPairedAxes(h.GetCurrentWeapon())
            && (RightHand.GetValue(h) != null || LeftHand.GetValue(h) != null);
    }

    internal static bool IsDragonTear(ItemDrop.ItemData item)
    {
        // Matches a drop prefab named exactly DragonTear, or a shared name containing dragontear
        // in any letter case; && binds tighter than ||, so each side is checked alone.
        return item != null
            && (item.m_dropPrefab != null && item.m_dropPrefab.name == "DragonTear"
                || item.m_shared?.m_name != null
                   && item.m_shared.m_name.IndexOf("dragontear", StringComparison.OrdinalIgnoreCase) >= 0);
    }

    // Equipping a class's weapon, or carrying a dragon tear, opens that class.
    private void DiscoverEquippedClasses(Player player)
    {
        // Skipped while the player's equipment is loading, when progress cannot be made, or for
        // any player other than the one tracked in _player.
        if (LoadingEquipment.Contains(player) || !CanProgress || player != _player) return;

        // Stops if the class is already open, no inventory item qualifies, or UnlockClass refuses;
        // only a real unlock saves state, resets _treeStamp to empty and shows the notice.
        void Discover(string classId, string title, Func<ItemDrop.ItemData, bool> qualifies)
        {
            if (_state.IsUnlocked(classId) || !player.GetInventory().GetAllItems().Any(qualifies)
                || !_state.UnlockClass(classId))
                return;
            Persist();
            _treeStamp = "";
            Notify($"{title} unlocked! Choose your new oath {ClassAccessDestination}.");
        }

        // The three weapon classes need the weapon equipped and allowed; the dragon tear only
        // needs to be carried.
        Discover("berserker", "Berserker", i => i.m_equipped && IsPairedAxes(i) && AllowedItem(i));
        Discover("highlander", "Highlander", i => i.m_equipped && IsGreatsword(i) && AllowedItem(i));
        Discover("breaker", "Breaker", i => i.m_equipped && IsTwoHandedAxe(i) && AllowedItem(i));
        Discover("dragonsworn", "Dragonsworn", IsDragonTear);
    }

    // ----------------------------------------------------------- Blood moon

    private void ConfigureBloodMoon()
    {
        // Enabled and Interval are admin-only and synced; the two multipliers are local, with
        // ranges 1 to 3 and 1 to 10.
        _bloodMoonEnabled = Config.Bind("BloodMoon", "Enabled", true,
            new ConfigDescription("Every few nights the moon runs red: enemies find you from much further away and spawn stronger. Server controls this setting.",
                null, AdminOnly()));
        _bloodMoonInterval = Config.Bind("BloodMoon", "Interval", 7,
            new ConfigDescription("Nights between blood moons. 7 means the night of day 7, 14, 21 and so on. Server controls this setting.",
                new AcceptableValueRange<int>(2, 99), AdminOnly()));
        _bloodMoonSenses = Config.Bind("BloodMoon", "SenseMultiplier", 1.6f,
            new ConfigDescription("How much further enemies see you, and how far your noise carries, during a blood moon. Local setting.",
                new AcceptableValueRange<float>(1f, 3f)));
        _bloodMoonStars = Config.Bind("BloodMoon", "StarMultiplier", 2.5f,
            new ConfigDescription("How much likelier a creature spawning during a blood moon carries stars. Local setting; the spawning host decides.",
                new AcceptableValueRange<float>(1f, 10f)));
    }

    /// <summary>
    /// Returns 0, which TickBloodMoon treats as off, whenever the plugin is disabled, the network
    /// is not ready or config has not synced; it reads the session value, not the local config
    /// entry.
    /// </summary>
    private int BloodMoonInterval => enabled && NetworkReady && ConfigSynced ? _sessionBloodMoonInterval : 0;

    internal bool BloodMoonNow => _bloodMoonActive;

    /// <summary>
    /// Returns night 0 while the environment or network is missing.
    /// </summary>
    private static int CurrentNight()
    {
        var env = EnvMan.instance;
        if (env == null || ZNet.instance == null) return 0;
        return BloodMoon.NightIndex(ZNet.instance.GetTimeSeconds(), env.m_dayLengthSec);
    }

    private static bool DarkNow()
    {
        var env = EnvMan.instance;
        return env != null && ZNet.instance != null
            && BloodMoon.IsNight(ZNet.instance.GetTimeSeconds(), env.m_dayLengthSec);
    }

    /// <summary>
    /// Example with interval 7: night 14 is a blood night, so after dark risen is true; during the
    /// day on night 14 only the warning fires.
    /// </summary>
    private void TickBloodMoon()
    {
        var interval = BloodMoonInterval;
        // With the moon off or no environment, an active moon is ended once and nothing else runs.
        if (interval <= 0 || EnvMan.instance == null)
        {
            if (_bloodMoonActive)
            {
                _bloodMoonActive = false;
                EndBloodMoon();
            }
            return;
        }

        var night = CurrentNight();
        var bloodNight = BloodMoon.IsBlood(night, interval);
        var dark = DarkNow();
        var risen = bloodNight && dark;
        // Multipliers are captured only on the rising edge, so config changes during a moon apply
        // from the next one.
        if (risen && !_bloodMoonActive)
        {
            _bloodMoonSenseNow = BloodMoon.Senses(_bloodMoonSenses.Value);
            _bloodMoonStarNow = BloodMoon.Stars(_bloodMoonStars.Value);
        }
        // EndBloodMoon runs only on the falling edge.
        if (!risen && _bloodMoonActive) EndBloodMoon();
        _bloodMoonActive = risen;
        // Called on every tick while risen; ForceBloodMoonRaid throttles itself.
        if (risen) ForceBloodMoonRaid(night);

        // Announcements need a local player and HUD; the state changes above still happen without
        // them.
        if (Player.m_localPlayer == null || MessageHud.instance == null) return;
        // Warns once per night index, in daylight before the moon rises.
        if (bloodNight && !risen && !dark && _bloodMoonWarned != night)
        {
            _bloodMoonWarned = night;
            Announce("The sky hangs red. A blood moon rises tonight.");
            return;
        }
        // Marking the night as warned too stops a daytime warning for the same index after the
        // rising.
        if (risen && _bloodMoonRisen != night)
        {
            _bloodMoonRisen = night;
            _bloodMoonWarned = night;
            Announce("The blood moon is up. Everything can find you, and something is coming.");
            return;
        }
        // Announces the setting once in daylight on a later night index; int.MinValue means no
        // rising is still unannounced.
        if (!risen && !dark && _bloodMoonRisen != int.MinValue && _bloodMoonRisen != night)
        {
            _bloodMoonRisen = int.MinValue;
            Announce("The blood moon sets.");
        }
    }

    private void EndBloodMoon()
    {
        // A multiplier of 1 is neutral, and the empty source name forces BloodMoonEnvironment to
        // tint again next time.
        _bloodMoonSenseNow = _bloodMoonStarNow = 1f;
        _bloodMoonEnvSource = "";
    }

    // Once per blood night the server calls a siege on an occupied outpost, unless one is
    // already under way.
    private void ForceBloodMoonRaid(int night)
    {
        // Scans at most every 5 seconds and stops for the night once a raid is recorded; the timer
        // is set before the server check, so clients are throttled too.
        if (_bloodMoonRaidNight == night || Time.unscaledTime < _bloodMoonRaidScan) return;
        _bloodMoonRaidScan = Time.unscaledTime + 5f;
        if (!SiegesEnabled || !ZNet.instance.IsServer()) return;

        // Anchors are ZDOs carrying the siege save key whose siege state can be read.
        var anchors = ZDOExtraData.GetAllZDOIDsWithHash(ZDOExtraData.Type.String, SiegeSave.GetStableHashCode())
            .Select(id => ZDOMan.instance.GetZDO(id))
            .Where(z => z != null && ReadSiege(z) != null)
            .ToArray();
        var active = anchors.Where(z => ReadSiege(z).Active).ToArray();
        // An active siege near players stands the blood raid down for the whole night.
        if (active.Any(z => SiegeOccupied(z.GetPosition())))
        {
            _bloodMoonRaidPending = int.MinValue;
            _bloodMoonRaidNight = night;
            ZLog.Log($"Oathbound blood moon stands down on night {night}: a siege is already under way");
            return;
        }

        // A raid was called on the last scan: if any siege is now active the night is spent;
        // otherwise the pending mark is cleared and, 25 seconds later, a fresh call can be made.
        if (_bloodMoonRaidPending == night)
        {
            _bloodMoonRaidPending = int.MinValue;
            if (active.Length > 0)
            {
                _bloodMoonRaidNight = night;
                ZLog.Log($"Oathbound blood moon spent on night {night}: its raid is under way");
                return;
            }
            _bloodMoonRaidScan = Time.unscaledTime + 25f;
            return;
        }

        // Only idle anchors near players with a non-zero owner qualify, since the RPC is sent to
        // that owner.
        var idle = anchors
            .Where(z => !ReadSiege(z).Active && SiegeOccupied(z.GetPosition()) && z.GetOwner() != 0L)
            .ToArray();
        if (idle.Length == 0) return;
        var called = CallSiege(idle, "Oathbound_SiegeBloodStart_1");
        _bloodMoonRaidPending = night;
        _bloodMoonRaidScan = Time.unscaledTime + 5f;
        ZLog.Log($"Oathbound blood moon called a siege on night {night} at the outpost anchors near {called.GetPosition()}");
    }

    /// <summary>
    /// Needs a non-empty array; picks one anchor at random and starts every candidate within
    /// ObjectiveRadius of it, the pick itself included at distance zero.
    /// </summary>
    private static ZDO CallSiege(ZDO[] candidates, string rpc)
    {
        var selected = candidates[UnityEngine.Random.Range(0, candidates.Length)];
        foreach (var anchor in candidates.Where(z => Vector3.Distance(z.GetPosition(), selected.GetPosition()) < ObjectiveRadius))
            ZRoutedRpc.instance.InvokeRoutedRPC(anchor.GetOwner(), anchor.m_uid, rpc);
        return selected;
    }

    /// <summary>
    /// Callers check that MessageHud.instance exists before calling this.
    /// </summary>
    private static void Announce(string message)
        => MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, message, 0, null, false, false);

    public static string SiegeBloodMoonEnvName(string sourceName) => "Oathbound_BloodMoon - " + sourceName;

    // A reddened copy of the current (or named) environment, built once and reused.
    internal string BloodMoonEnvironment(string sourceName = "")
    {
        if (!_bloodMoonActive || EnvMan.instance == null) return "";
        var source = sourceName.Length > 0
            ? EnvMan.instance.m_environments.FirstOrDefault(env => env.m_name == sourceName)
            : EnvMan.instance.GetCurrentEnvironment();
        if (source == null) return "";

        var name = sourceName.Length > 0 ? SiegeBloodMoonEnvName(sourceName) : BloodMoonEnvName;
        // The cached copy is reused while its name matches; EndBloodMoon clears that name.
        if (_bloodMoonEnv != null && _bloodMoonEnvSource == name) return name;
        // The current environment is already the tinted copy, so tinting it again would compound
        // the red.
        if (source.m_name == name) return name;

        // An entry with this name is reused, so repeated moons do not add duplicate environments.
        var tinted = EnvMan.instance.m_environments.FirstOrDefault(env => env.m_name == name);
        if (tinted == null)
        {
            tinted = new EnvSetup();
            EnvMan.instance.m_environments.Add(tinted);
        }
        try { Redden(source, tinted, name); }
        catch (Exception e)
        {
            Logger.LogWarning($"Oathbound could not tint the blood moon sky: {e.Message}");
            return "";
        }
        _bloodMoonEnv = tinted;
        _bloodMoonEnvSource = name;
        return name;
    }

    private static void Redden(EnvSetup source, EnvSetup tinted, string name)
    {
        // Copies every public instance field from the source, with reference fields shared, then
        // renames the copy, clears its default flag and pulls the night colours 80 to 90 percent
        // of the way towards red.
        foreach (var field in typeof(EnvSetup).GetFields(BindingFlags.Instance | BindingFlags.Public))
            field.SetValue(tinted, field.GetValue(source));
        tinted.m_name = name;
        tinted.m_default = false;
        tinted.m_ambColorNight = Blend(tinted.m_ambColorNight, new Color(0.42f, 0.05f, 0.05f), 0.8f);
        tinted.m_fogColorNight = Blend(tinted.m_fogColorNight, new Color(0.3f, 0.03f, 0.04f), 0.85f);
        tinted.m_fogColorSunNight = Blend(tinted.m_fogColorSunNight, new Color(0.65f, 0.06f, 0.06f), 0.85f);
        tinted.m_sunColorNight = Blend(tinted.m_sunColorNight, new Color(0.75f, 0.08f, 0.08f), 0.9f);
        // Night light is first raised to at least 0.25, then clamped between 0 and
        // 1.1. For example, 0.2 × 2.5 gives 0.5, before that floor and clamp are
        // applied.
        tinted.m_lightIntensityNight = Mathf.Clamp(Mathf.Max(tinted.m_lightIntensityNight * 2.5f, 0.25f), 0f, 1.1f);
        // Fog density grows by 40 percent up to 0.05; for example 0.02 becomes 0.028 and 0.04 is
        // capped at 0.05.
        tinted.m_fogDensityNight = Mathf.Min(tinted.m_fogDensityNight * 1.4f, 0.05f);
    }

    /// <summary>
    /// The amount is clamped to 0 to 1; 0.8 moves the colour 80 percent of the way to the target.
    /// </summary>
    private static Color Blend(Color from, Color to, float amount = 0.8f)
        => Color.Lerp(from, to, Mathf.Clamp01(amount));

    /// <summary>
    /// Static so callers without a plugin reference can ask; false when there is no Instance or the
    /// moon is down.
    /// </summary>
    public static bool BloodMoonSleepLocked()
    {
        return Instance != null && Instance._bloodMoonActive
            && EnvMan.instance != null && ZNet.instance != null
            && BloodMoon.SleepLocked(ZNet.instance.GetTimeSeconds(), EnvMan.instance.m_dayLengthSec);
    }

    /// <summary>
    /// Any two-handed weapon using the axe skill.
    /// </summary>
    internal static bool IsTwoHandedAxe(ItemDrop.ItemData item)
    {
        return item != null && item.IsWeapon() && item.IsTwoHanded()
            && item.m_shared.m_skillType == Skills.SkillType.Axes;
    }

    private static bool WieldsTwoHandedAxe(Character c)
    {
        return c is Humanoid h && IsTwoHandedAxe(h.GetCurrentWeapon())
            && (RightHand.GetValue(h) != null || LeftHand.GetValue(h) != null);
    }

    internal int NearEnemies => _nearEnemies;
    /// <summary>
    /// Counts living characters that EnemyHit accepts within the radius, stopping at 8, so the
    /// result is 0 to 8.
    /// </summary>
    private int EnemiesNear(Player player, float radius)
    {
        var count = 0;
        foreach (var character in Character.GetAllCharacters())
        {
            if (character == null || character.GetHealth() <= 0f) continue;
            if (!EnemyHit(player, character)) continue;
            if (Vector3.Distance(character.transform.position, player.transform.position) <= radius)
                if (++count >= 8) break;
        }
        return count;
    }
    /// <summary>
    /// Only for the breaker class, rescanning every 0.5 seconds within 8 metres; the count is 0
    /// unless a two-handed axe is held.
    /// </summary>
    private void TickBreaker(Player player)
    {
        if (!CanProgress || _state.ClassId != "breaker") return;
        if (Time.unscaledTime < _crowdScan) return;
        _crowdScan = Time.unscaledTime + 0.5f;

        _nearEnemies = WieldsTwoHandedAxe(player) ? EnemiesNear(player, 8f) : 0;
    }

    /// <summary>
    /// Shows at most one critical-hit notice every 2 seconds.
    /// </summary>
    private void CriticalNotice()
    {
        if (Time.unscaledTime < _criticalNoticeAt) return;
        _criticalNoticeAt = Time.unscaledTime + 2f;
        Notify($"{_state.ClassName} critical hit!");
    }

    // ----------------------------------------------------------- Defensive

    // Pushes every enemy inside the radius that has a clear line from the centre, optionally
    // slowing it as well.
    private void ShieldPulse(Player player, float radius = 4f, float force = 20f, bool slow = false, Vector3? centre = null, Character skip = null)
    {
        // Iterates a snapshot of the character list, and compares squared distances to avoid a
        // square root per creature.
        var point = centre ?? player.GetCenterPoint();
        foreach (var character in Character.GetAllCharacters().ToArray())
        {
            if (character == null || character == skip || character.GetHealth() <= 0f || !EnemyHit(player, character)) continue;
            var offset = character.GetCenterPoint() - point;
            // Creatures behind walls, pieces or terrain are neither slowed nor pushed.
            if (offset.sqrMagnitude > radius * radius || !ClearPath(point, character)) continue;
            if (slow) SlowEnemy(character);
            // A push along the direction from the centre, marked unblockable and undodgeable.
            var hit = new HitData
            {
                m_pushForce = force,
                m_dir = offset.normalized,
                m_point = character.GetCenterPoint(),
                m_ranged = true,
                m_dodgeable = false,
                m_blockable = false
            };
            hit.SetAttacker(player);
            character.Damage(hit);
        }
    }

    // The smaller pulse: an optional push, then a full stagger on the one creature.
    private void StaggerPulse(Player player, Character enemy, float force = 0f)
    {
        // Dead creatures and those EnemyHit rejects are ignored.
        if (enemy == null || enemy.GetHealth() <= 0f || !EnemyHit(player, enemy)) return;
        var offset = (enemy.GetCenterPoint() - player.GetCenterPoint()).normalized;
        // Optional knockback; the stagger below does the real work.
        if (force > 0f)
        {
            var hit = new HitData
            {
                m_pushForce = force,
                m_dir = offset,
                m_point = enemy.GetCenterPoint(),
                m_ranged = true,
                m_dodgeable = false,
                m_blockable = false
            };
            hit.SetAttacker(player);
            enemy.Damage(hit);
        }
        var view = enemy.GetComponent<ZNetView>();
        // Only the peer owning the creature's network view applies the stagger, through the
        // reflected AddStagger method with a null third argument.
        if (AddStagger == null || view == null || !view.IsValid() || !view.IsOwner()) return;
        // A heavy blow: a full stagger bar so a hammer opens reliably.
        var staggerHit = enemy.GetMaxHealth() * enemy.m_staggerDamageFactor;
        if (staggerHit <= 0f) return;
        try { AddStagger.Invoke(enemy, new object[] { staggerHit, offset, null }); }
        catch (Exception e) { Logger.LogWarning($"Stagger pulse could not reach a creature: {e.Message}"); }
    }

    /// <summary>
    /// Any collider on the default, static, piece or terrain layers between origin and target
    /// blocks the path; triggers are ignored.
    /// </summary>
    private static bool ClearPath(Vector3 origin, Character target)
    {
        var path = target.GetCenterPoint() - origin;
        return !Physics.Raycast(origin, path.normalized, path.magnitude,
            LayerMask.GetMask("Default", "static_solid", "piece", "terrain"),
            QueryTriggerInteraction.Ignore);
    }

    // Bleed.

    /// <summary>
    /// Keyed to the living instance rather than the prefab name, so a rebuilt
    /// prefab does not leave the mod believing the creature is already bleeding.
    /// </summary>
    private void BeginBleed(Character enemy, float attackDamage, string talent = "riposte", float cap = 30f, int ticks = 3)
    {
        // Non-positive, NaN or infinite damage starts no bleed.
        if (attackDamage <= 0f || float.IsNaN(attackDamage) || float.IsInfinity(attackDamage)) return;
        // Example: 100 damage gives 20, so each tick deals 20 / 3 ≈ 6.67; 200 damage reaches the
        // cap of 30, giving 10 per tick.
        var amount = Mathf.Min(cap, attackDamage * 0.2f);
        // A new bleed replaces any earlier one on the same creature; its first tick comes 2
        // seconds later.
        _bleeds[enemy.GetZDOID()] = new Bleed
        {
            ClassId = _state.ClassId,
            Talent = talent,
            Target = enemy,
            TickDamage = amount / 3f,
            NextTick = Time.unscaledTime + 2f,
            Remaining = ticks
        };
    }

    private bool Bleeding(Character enemy, string talent) => Bleeding(enemy.GetZDOID(), talent);

    /// <summary>
    /// Counts only a bleed from the given talent started under the current class, so bleeds left
    /// from another class are ignored.
    /// </summary>
    private bool Bleeding(ZDOID id, string talent)
        => _bleeds.TryGetValue(id, out var bleed) && bleed.Talent == talent && bleed.ClassId == _state.ClassId;

    /// <summary>
    /// True if the victim still carries a rend bleed, or a recorded rend death has not expired; the
    /// record is removed either way, so each death answers once.
    /// </summary>
    private bool DiedBleedingFromRend(ZDOID victim)
    {
        var bySource = Bleeding(victim, talent: "b_rend");
        var byBlackwood = _rendDeaths.TryGetValue(victim, out var until) && Time.unscaledTime <= until;
        _rendDeaths.Remove(victim);
        return bySource || byBlackwood;
    }
}
