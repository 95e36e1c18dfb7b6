/*
 * Enforces class rules on equipment, decides how players reach class management, routes kill
 * experience between peers, and starts the plugin. Each item is reduced to an EquipmentItem by
 * Describe and checked against the active class by Equipment.Allows. When the ZNet instance
 * changes, per-session state is reset and the settings are snapshotted. A client takes its
 * snapshot again on the first server config sync, and only then does class access open. A kill is
 * reported by the peer that owns the enemy. The server checks it, counts it once, and sends scaled
 * experience to the killer. Each tick, the server keeps one networked Oathstone, while a client
 * builds a local copy after a delay and removes it once the networked stone appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Warrior.Core;
using TMPro;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Rogue and monk states apply whatever is wielded. Berserker, highlander and breaker states
    /// count only while their matching weapon is held. The first non-null state in this order wins,
    /// so a character with both rogue and berserker states always gets the rogue state.
    /// </summary>
    private static Progression MartialState(Character c)
    {
        return ActiveState(c, "rogue") ?? ActiveState(c, "monk")
            ?? (WieldsPairedAxes(c) ? ActiveState(c, "berserker") : null)
            ?? (WieldsGreatsword(c) ? ActiveState(c, "highlander") : null)
            ?? (WieldsTwoHandedAxe(c) ? ActiveState(c, "breaker") : null);
    }
    /// <summary>
    /// True only for a Humanoid with both hand slots empty, as read through the RightHand and
    /// LeftHand accessors. Any other Character returns false.
    /// </summary>
    private static bool BareHands(Character c)
    {
        return c is Humanoid h
            && RightHand.GetValue(c) == null && LeftHand.GetValue(c) == null;
    }
    /// <summary>
    /// Counts as fists when the hands are empty or either hand holds an item that IsFist accepts.
    /// The casts assume the accessors return ItemData or null.
    /// </summary>
    private static bool Fists(Character c)
    {
        return c is Humanoid h && (BareHands(h) || IsFist((ItemDrop.ItemData)RightHand.GetValue(h))
            || IsFist((ItemDrop.ItemData)LeftHand.GetValue(h)));
    }
    /// <summary>
    /// Returns zero when MartialState finds no applicable class, so callers can add the result
    /// without a null check.
    /// </summary>
    private static float MartialBonus(Character c, Bonus bonus)
    {
        Progression state = MartialState(c);
        return state == null ? 0f : MartialTrees.Value(state, bonus);
    }
    /// <summary>
    /// Excludes two-handed axes and items using the dual-axe animation, so paired axes never count
    /// as a single axe.
    /// </summary>
    internal static bool IsSingleAxe(ItemDrop.ItemData item)
    {
        return item != null && item.m_shared.m_skillType == Skills.SkillType.Axes
            && !item.IsTwoHanded() && item.m_shared.m_animationState != ItemDrop.ItemData.AnimationState.DualAxes;
    }
    internal static bool IsPickaxe(ItemDrop.ItemData item) => item != null && item.m_shared.m_skillType == Skills.SkillType.Pickaxes;
    /// <summary>
    /// Both conditions are required: an Unarmed-skill item that is not typed as a two-handed weapon
    /// is not a fist.
    /// </summary>
    internal static bool IsFist(ItemDrop.ItemData item) => item != null && item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon && item.m_shared.m_skillType == Skills.SkillType.Unarmed;
    /// <summary>
    /// Only chest, legs, helmet and hands slots count as armour here; capes, shields and other
    /// types never reach the metal-material check.
    /// </summary>
    private static bool IsArmourPiece(ItemDrop.ItemData item)
    {
        ItemDrop.ItemData.ItemType t = item.m_shared.m_itemType;
        return t == ItemDrop.ItemData.ItemType.Chest || t == ItemDrop.ItemData.ItemType.Legs
            || t == ItemDrop.ItemData.ItemType.Helmet || t == ItemDrop.ItemData.ItemType.Hands;
    }
    // The name the inventory shows is the localised display string, so equipment classification
    // reasons about the prefab name. Returns null when the prefab name cannot be established.
    private static string PrefabNameOf(ItemDrop.ItemData item)
    {
        // The drop prefab's name is preferred. Otherwise the first ObjectDB entry whose shared
        // m_name token matches is used, so two prefabs sharing a token resolve to whichever comes
        // first.
        if (item.m_dropPrefab != null) return item.m_dropPrefab.name;
        ObjectDB db = ObjectDB.instance;
        if (db == null) return null;
        foreach (GameObject go in db.m_items)
        {
            if (go.GetComponent<ItemDrop>() is ItemDrop drop
                && drop.m_itemData.m_shared.m_name == item.m_shared.m_name)
                return go.name;
        }
        return null;
    }
    private static string ArmourName(ItemDrop.ItemData item, string prefab)
    {
        // An explicit prefab argument skips the lookup entirely.
        string identity = prefab ?? PrefabNameOf(item);
        // As a last resort the raw localisation token stands in, but only when it starts with "$".
        // Otherwise null reaches Equipment.MaterialOf.
        if (identity == null && item.m_shared.m_name.StartsWith("$")) identity = item.m_shared.m_name;
        return identity;
    }
    private static EquipmentItem Describe(ItemDrop.ItemData item, string prefab = null)
    {
        // The material lookup runs only for armour pieces, so the possible ObjectDB scan in
        // PrefabNameOf is skipped for weapons and tools.
        bool armour = IsArmourPiece(item);
        return new EquipmentItem(
            item.IsWeapon(), item.IsTwoHanded(),
            item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield,
            IsPairedAxes(item), IsSingleAxe(item), IsPickaxe(item), IsGreatsword(item), IsFist(item), armour,
            armour && Equipment.MaterialOf(ArmourName(item, prefab)) == ArmourMaterial.Metal,
            item.m_shared.m_skillType is Skills.SkillType.Bows or Skills.SkillType.Crossbows,
            IsTwoHandedAxe(item));
    }

    private bool AllowedItem(ItemDrop.ItemData item) => Equipment.Allows(_state.ClassId, Describe(item));
    /// <summary>
    /// The metal-armour message wins over the class-specific one, because any class may be refused
    /// metal regardless of its weapon rules.
    /// </summary>
    private string Refusal(ItemDrop.ItemData item)
    {
        EquipmentItem it = Describe(item);
        if (it.MetalArmour) return _state.ClassName + " wears hide and cloth, not metal armour.";
        return _state.ClassId switch
        {
            "rogue" => "Rogue keeps to one-handed weapons, bows and the pickaxe, and never a shield.",
            "monk" => "Monk keeps to fists, claws and tools, and never a shield.",
            "berserker" => "Berserker keeps to axes and pickaxes, and never a shield.",
            "highlander" => "Highlander keeps to two-handed swords, and never a shield.",
            "breaker" => "Breaker keeps to two-handed axes and the pickaxe, and never a shield.",
            _ => "That item cannot be equipped."
        };
    }
    private void EnforceClassEquipment(Player player)
    {
        if (!CanProgress) return;
        // ToArray finishes every AllowedItem check before the first UnequipItem call, so the query
        // is never re-enumerated while items are being removed.
        foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems().Where(i => !AllowedItem(i)).ToArray())
            player.UnequipItem(item, false);
        // Re-learn the equipment -> class binding from whatever this character is actually wearing.
        DiscoverEquippedClasses(player);
    }

    /// <summary>
    /// A server counts as synced by itself. A client waits for OnConfigurationSynchronized to set
    /// _clientConfigSynced.
    /// </summary>
    private bool ConfigSynced => ZNet.instance != null && (ZNet.instance.IsServer() || _clientConfigSynced);

    // Class access is taken from the server's synchronized values, never from this machine's
    // config. On a client this gate opens only after the server's settings arrived.
    private bool ClassSettingsReady => NetworkReady && ConfigSynced;
    internal bool MenuClassAccess => ClassSettingsReady && _sessionClassAccess == ClassAccessMode.MenuButton;
    /// <summary>
    /// Before settings are ready both MenuClassAccess and OathstoneAccess are false. Only
    /// afterwards is OathstoneAccess the complement of menu access.
    /// </summary>
    internal bool OathstoneAccess => ClassSettingsReady && !MenuClassAccess;

    // The access hint and destination a player sees depend on the mode actually being enforced
    // this session, never on the local config the user is free to edit.
    private string ClassAccessHint => ClassAccessStalled ? "No class access"
        : MenuClassAccess ? "Open inventory > Classes" : "Visit an Oathstone";
    private string ClassAccessDestination => ClassAccessStalled ? "once class access is restored"
        : MenuClassAccess ? "in inventory > Classes" : "at the Oathstone";

    private void ConfigureClassAccess()
    {
        _classAccess = Config.Bind("Classes", "AccessMode", ClassAccessMode.Oathstone,
            new ConfigDescription(
                "Oathstone: visit the stone near spawn to manage classes. MenuButton: no stone; use Classes in inventory anywhere. Server controls this setting. Applies on the next world/server start; clients reconnect.",
                null, AdminOnly()));
    }
    internal static ConfigurationManagerAttributes AdminOnly() => new() { IsAdminOnly = true };
    /// <summary>
    /// extra widens the stone's range check. In menu mode, access counts as in range only while the
    /// window was not opened from a stone, which OpenMenuTree ensures by clearing _openStone.
    /// </summary>
    private bool ClassAccessInRange(Player player, float extra = 0f)
    {
        if (!ClassSettingsReady) return false; // no access until the server's mode has arrived
        if (MenuClassAccess) return _openStone == null;
        return _openStone != null && _openStone.InRange(player, extra);
    }

    private void TickClassAccessButton()
    {
        InventoryGui gui = InventoryGui.instance;
        // Outside menu mode, or without an inventory GUI or local player, the button is hidden but
        // kept for reuse.
        if (!MenuClassAccess || gui == null || Player.m_localPlayer == null)
        {
            if (_classMenuButton != null) _classMenuButton.gameObject.SetActive(false);
            return;
        }
        // During a failure backoff nothing is rebuilt; the catch branch has already destroyed the
        // broken button.
        if (Time.unscaledTime < _classButtonRetryAt) return;
        try
        {
            // The button is rebuilt when it is missing or when the InventoryGui instance has been
            // replaced, because the old button belongs to the old GUI's hierarchy.
            if (_classMenuButton == null || _classButtonOwner != gui)
            {
                DestroyClassAccessButton();
                LoadUiSkins();
                RectTransform row = Rect(gui.transform.Find("root"), "OathboundClasses", 0, 0, 156, 38);
                row.anchorMin = row.anchorMax = row.pivot = new Vector2(0.5f, 1f);
                row.anchoredPosition = new Vector2(0, -24);
                Image background = Skin(row, _buttonSkin.GetComponent<Image>(), Color.white);
                background.raycastTarget = true;
                _classMenuButton = row.gameObject.AddComponent<Button>();
                _classMenuButton.targetGraphic = background;
                _classMenuButton.transition = _buttonSkin.transition;
                _classMenuButton.colors = _buttonSkin.colors;
                _classMenuButton.spriteState = _buttonSkin.spriteState;
                Text(row, "Label", "Classes", 8, 0, 140, 38, 20, _bodySkin, Amber, TextAlignmentOptions.Center);
                _classMenuButton.onClick.AddListener(() => StartCoroutine(OpenMenuTree()));
                _classButtonOwner = gui;
            }
            // Hidden while the class window is open, so the window cannot be opened twice.
            _classMenuButton.gameObject.SetActive(!_open);
            _classMenuButton.interactable = CanProgress && !Player.m_localPlayer.InCutscene() && !Player.m_localPlayer.IsTeleporting();
            _classButtonFailures = 0;
        }
        catch (Exception exception)
        {
            DestroyClassAccessButton();
            _classButtonFailures++;
            // Backoff grows by 5 seconds per consecutive failure and is capped at 60. For example,
            // the third failure waits 15 seconds, and the twelfth and every later one waits 60.
            _classButtonRetryAt = Time.unscaledTime + Mathf.Min(60f, 5f * _classButtonFailures);
            // Logs the first failure in full, then logs a short warning on every tenth, which
            // keeps repeated failures from flooding the log.
            if (_classButtonFailures == 1) Logger.LogError("Oathbound Classes button unavailable; retrying in 5s: " + exception);
            else if (_classButtonFailures % 10 == 0) Logger.LogWarning("Oathbound Classes button still unavailable after " + _classButtonFailures + " attempts: " + exception.Message);
        }
    }

    /// <summary>
    /// Runs over several frames: it hides the inventory, waits up to one second of unscaled time
    /// for it to close, then checks every condition again.
    /// </summary>
    private IEnumerator OpenMenuTree()
    {
        Player player = Player.m_localPlayer;
        if (!MenuClassAccess || player == null || !CanProgress || !InventoryGui.IsVisible() || _open || player.InCutscene() || player.IsTeleporting()) yield break;
        InventoryGui.instance.Hide();
        float deadline = Time.unscaledTime + 1f;
        while (InventoryGui.IsVisible() && Time.unscaledTime < deadline) yield return null;
        // These checks are repeated because the player, the access mode or other UI may change
        // during the wait.
        if (player != Player.m_localPlayer || !MenuClassAccess || !CanProgress || OtherUi() || player.InCutscene()
            || player.IsTeleporting()) yield break;
        // A null _openStone marks the window as menu-opened, which is what ClassAccessInRange
        // expects in menu mode.
        _openStone = null; _open = true; _confirmRespec = false; _choosingClass = false;
    }

    private void DestroyClassAccessButton()
    {
        if (_classMenuButton != null) UnityEngine.Object.Destroy(_classMenuButton.gameObject);
        _classMenuButton = null; _classButtonOwner = null;
    }
    /// <summary>
    /// Only bare-handed unarmed hits by a player with an active monk state qualify. A resource
    /// needing a higher tool tier than the monk's level provides is left untouched.
    /// </summary>
    internal static void MonkGather(HitData hit, int minToolTier)
    {
        if (hit == null || hit.m_skill != Skills.SkillType.Unarmed || hit.GetAttacker() is not Player p || !BareHands(p)) return;
        Progression monk = ActiveState(p, "monk");
        if (monk == null) return;
        int tier = Equipment.MonkHardness(monk.Level);
        if (minToolTier > tier) return;
        float blunt = hit.m_damage.m_blunt; if (blunt <= 0f) return;
        // The blunt damage is added in full to both chop and pickaxe. For example, 20 blunt adds
        // 20 chop and 20 pickaxe, and the tool tier is raised to at least the monk tier but never
        // lowered.
        hit.m_damage.m_chop += blunt; hit.m_damage.m_pickaxe += blunt; hit.m_toolTier = (short)Math.Max(hit.m_toolTier, tier);
        // Skill is raised on every qualifying hit, including hits that deal only the converted
        // damage.
        p.RaiseSkill(Skills.SkillType.Unarmed, GatherSkill);
    }
    internal bool NetworkReady => ZNet.instance != null && (ZNet.instance.IsServer() || ZNet.instance.GetServerPeer() != null);
    private void ResetNetwork(ZNet network)
    {
        // Called when a new ZNet instance appears. It clears per-session kill, threat, blood-moon,
        // VFX and Oathstone state and reopens the client sync gate. The snapshot it takes comes
        // from local config and is replaced on clients at the initial sync.
        _network = network; _serverDeaths.Clear(); _receivedDeaths.Clear(); EnemyThreat.Reset(); _open = false; _player = null;
        _bloodMoonActive = false; _bloodMoonRisen = int.MinValue; _bloodMoonWarned = int.MinValue; EndBloodMoon(); ClearAbilityVfx(); ResetOathstoneSession(); _clientConfigSynced = false; SnapshotServerSettings();
    }

    private void SnapshotServerSettings()
    {
        _sessionSiegesEnabled = _siegesEnabled.Value;
        // A disabled blood moon is stored as interval 0, not as a flag.
        _sessionBloodMoonInterval = _bloodMoonEnabled.Value
            ? BloodMoon.Interval(_bloodMoonInterval.Value) : 0;
        // Any mode other than MenuButton becomes Oathstone, so the session mode always has one of
        // these two values.
        _sessionClassAccess = _classAccess.Value == ClassAccessMode.MenuButton
            ? ClassAccessMode.MenuButton : ClassAccessMode.Oathstone;
    }
    internal void OnConfigurationSynchronized(object sender, ConfigurationSynchronizationEventArgs e)
    {
        // Only a client's initial synchronization is applied, so the session values stay fixed for
        // the rest of the session even if the server config changes later.
        if (ZNet.instance == null || ZNet.instance.IsServer() || !e.InitialSynchronization) return;
        SnapshotServerSettings();
        _clientConfigSynced = true;
        Logger.LogInfo("Oathbound applied the server's settings: sieges " + (_sessionSiegesEnabled ? "on" : "off") + ", class access " + _sessionClassAccess + ", blood moon interval " + _sessionBloodMoonInterval + ".");
        // -1 forces the progress HUD to redraw with the new access hint.
        _progressHudXp = -1;
    }

    private void RegisterPeer(ZNetPeer peer)
    {
        if (_network != ZNet.instance) ResetNetwork(ZNet.instance);
        // The death handler acts only on the server, and it identifies the sender by matching the
        // RPC connection against the connected peers rather than trusting anything in the packet.
        peer.m_rpc.Register(DeathRpc, (ZRpc rpc, ZPackage package) =>
        {
            if (ZNet.instance == null || !ZNet.instance.IsServer()) return;
            ZNetPeer sender = ZNet.instance.GetPeers().FirstOrDefault(p => p.m_rpc == rpc);
            if (sender == null) return;
            try { RouteDeath(sender.m_uid, package); }
            catch (Exception exception) { Logger.LogWarning("Rejected malformed Warrior death report: " + exception.Message); }
        });
        // Rewards are accepted only on a client and only when they arrive over the server peer's
        // own connection.
        peer.m_rpc.Register(RewardRpc, (ZRpc rpc, ZPackage package) =>
        {
            if (ZNet.instance == null || ZNet.instance.IsServer() || ZNet.instance.GetServerPeer()?.m_rpc != rpc || !NetworkReady) return;
            try { ReceiveReward(package); }
            catch (Exception exception) { Logger.LogWarning("Rejected malformed Warrior reward: " + exception.Message); }
        });
    }
    private void TickNetwork()
    {
        if (ZNet.instance == null) return;
        if (_network != ZNet.instance) ResetNetwork(ZNet.instance);
    }
    private void ReportDeath(Character enemy, Player killer, HitData hit)
    {
        ZPackage package = new();
        package.Write(enemy.GetZDOID()); package.Write(killer.GetZDOID()); package.Write(enemy.GetMaxHealth()); package.Write(enemy.IsBoss());
        package.Write(!hit.m_ranged && IsMelee(hit.m_skill) && !IsBloodSummon(hit.GetAttacker()) && !IsOathboundCompanion(hit.GetAttacker()));
        // On the server the package is rewound with SetPos(0) so RouteDeath can read from the
        // start without a network round trip.
        if (ZNet.instance.IsServer()) { package.SetPos(0); RouteDeath(ZNet.GetUID(), package); }
        else ZNet.instance.GetServerPeer().m_rpc.Invoke(DeathRpc, package);
    }
    private void RouteDeath(long sender, ZPackage packet)
    {
        ZDOID enemyId = packet.ReadZDOID(), killer = packet.ReadZDOID(); float reported = packet.ReadSingle();
        bool boss = packet.ReadBool(), melee = packet.ReadBool();
        // Rejects empty ids, self-kills and enemies already routed this session.
        if (enemyId.IsNone() || killer.IsNone() || enemyId == killer || _serverDeaths.Contains(enemyId)) return;
        ZDO enemy = ZDOMan.instance.GetZDO(enemyId);
        // Only the peer owning the enemy may report its death.
        if (enemy == null || enemy.GetOwner() != sender || enemy.GetBool(ZDOVars.s_tamed)) return;
        GameObject prefab = ZNetScene.instance.GetPrefab(enemy.GetPrefab());
        Character enemyCharacter = prefab != null ? prefab.GetComponent<Character>() : null;
        // The reported boss flag must match the prefab's own flag, and player prefabs never yield
        // experience.
        if (enemyCharacter == null || enemyCharacter is Player || enemyCharacter.IsBoss() != boss) return;
        // Experience comes from the reported health and boss flag plus the strongest hit
        // EnemyThreat recorded. A zero result ends routing with nothing recorded.
        int baseXp = KillRewards.Experience(reported, boss, EnemyThreat.StrongestHit(enemy, prefab));
        if (baseXp == 0) return;
        ZNetPeer killerPeer = ZNet.instance.GetPeers().FirstOrDefault(p => p.m_characterID == killer);
        bool hostKill = Player.m_localPlayer != null && Player.m_localPlayer.GetZDOID() == killer;
        // The killer must be the host's own player or a connected peer.
        if (!hostKill && killerPeer == null) return;
        // The enemy is recorded only after every check passes, so a rejected report does not block
        // a later valid one. If Add fails, nothing is sent.
        if (!_serverDeaths.Add(enemyId)) return;
        ZPackage reward = new(); reward.Write(enemyId); reward.Write(killer);
        // The multiplier is applied on the server and rounded. For example, 40 base experience at
        // 1.5 sends 60.
        reward.Write(Mathf.RoundToInt(baseXp * _xpMultiplier.Value)); reward.Write(melee);
        if (hostKill) { reward.SetPos(0); ReceiveReward(reward); }
        else killerPeer.m_rpc.Invoke(RewardRpc, reward);
        Logger.LogInfo("Warrior kill routed once: " + enemyId);
    }
    private void ReceiveReward(ZPackage packet)
    {
        ZDOID enemyId = packet.ReadZDOID(), killer = packet.ReadZDOID(); int experience = packet.ReadInt(); bool melee = packet.ReadBool();
        // Ignores rewards meant for another character and amounts outside 0 to 3200.
        Player local = Player.m_localPlayer; if (local == null || local.GetZDOID() != killer || enemyId.IsNone() || experience < 0 || experience > 3200) return;
        // _receivedDeaths stops a repeated reward for the same enemy from being applied twice on
        // this machine.
        EnsurePlayer(local); if (!CanProgress || _state.Definition == null || !_receivedDeaths.Add(enemyId)) return;
        ApplyReward(experience, melee, enemyId);
    }
    // ---- Oathstone -----------------------------------------------------------
    internal bool ClassAccessKnown => ClassSettingsReady;
    internal bool ClassAccessStalled => _classAccessStalled;

    internal void StonePrefabError(string message) { Logger.LogError(message); }
    internal void StoneInfo(string message) { Logger.LogInfo(message); }

    internal void TickOathstone()
    {
        // Prefab upkeep and the stall check run in every mode. The stone steps below run only when
        // Oathstone access is in force.
        OathstonePrefab.Tick();
        TickClassAccessState();
        if (MenuClassAccess) NoticeMenuAccess();
        if (!OathstoneAccess) return;
        TickOathstoneAuthority();
        TickOathstoneFallback();
        TickOathstoneReconcile();
    }

    // A working game with no way to manage classes is never silent. Until the server's mode
    // arrives nothing may be built, so after the grace period this machine finds out loudly
    // instead (player notice plus a log pointing at the likely causes).
    private void TickClassAccessState()
    {
        if (Player.m_localPlayer == null || ClassSettingsReady)
        {
            _classAccessWaitSince = -1f;
            _classAccessStalled = false;
            return;
        }
        // The wait timer starts on the first tick with a local player but no settings, and any
        // tick where settings are ready or there is no player resets it.
        if (_classAccessWaitSince < 0f) _classAccessWaitSince = Time.unscaledTime;
        if (_classAccessStalled
            || Time.unscaledTime - _classAccessWaitSince < ClassAccessGraceSeconds) return;
        _classAccessStalled = true;
        // -1 forces the progress HUD to redraw with the stalled hint.
        _progressHudXp = -1;
        Logger.LogWarning("Oathbound class access was never granted on this client after "
            + ClassAccessGraceSeconds + "s. The server delivered no class-access setting, so"
            + " neither the Oathstone nor the Classes button can be created here. Check that the"
            + " server runs the same Oathbound build and that this client's log shows a verified"
            + " handshake.");
        // The on-screen notice appears at most once until ResetOathstoneSession clears the flag.
        // The log warning can repeat after each reset.
        if (_classAccessNoticeShown) return;
        _classAccessNoticeShown = true;
        Notify("No Oathbound class access - see the mod log");
    }

    private void NoticeMenuAccess()
    {
        // This flag is not cleared by ResetOathstoneSession, so the notice is logged once per
        // plugin instance.
        if (_menuAccessNoticeShown) return;
        _menuAccessNoticeShown = true;
        Logger.LogInfo("Oathbound: the server's Classes.AccessMode is MenuButton, so no Oathstone is created here; use Classes in the inventory instead.");
    }

    // The authority every machine agrees on: one non-persistent networked object created by the
    // server for this session only.
    private void TickOathstoneAuthority()
    {
        if (ZNet.instance == null || !ZNet.instance.IsServer()) return;
        // Throttled to one attempt every StoneTickSeconds.
        if (Time.unscaledTime < _stoneTickAt) return;
        _stoneTickAt = Time.unscaledTime + StoneTickSeconds;

        if (OathstonePrefab.AuthorityStoneExists())
        {
            OathstonePrefab.MaintainAuthority();
            return;
        }
        // Nothing is spawned until the prefab is ready and OathstoneSite finds an anchor. Each
        // miss waits for the next tick.
        if (OathstonePrefab.Ready == null) return;
        if (!OathstoneSite.TryAnchor(out Vector3 spot, out Quaternion rotation, out _)) return;

        try
        {
            // The diagnosis must be taken before spawning: afterwards a live object always exists.
            string absence = OathstonePrefab.DescribeAbsence();
            OathstonePrefab.SpawnAuthority(spot, rotation, out Vector3 placed);
            _stoneAuthorityFailures = 0;
            Logger.LogInfo("Oathstone: spawned the networked stone at " + placed + " (non-persistent, this session only). Reason none was found: " + absence + ".");
        }
        catch (Exception exception)
        {
            _stoneAuthorityFailures++;
            // The first failure is logged at info level. A warning follows only when the failure
            // count exactly equals PlacementAttempts, and the elapsed time shown is that count
            // multiplied by the tick interval.
            if (!_stoneAuthorityReported)
            {
                _stoneAuthorityReported = true;
                Logger.LogInfo("Oathstone: waiting to place the networked stone: " + exception.Message);
            }
            else if (_stoneAuthorityFailures == OathstoneSite.PlacementAttempts)
            {
                Logger.LogWarning("Oathstone: the networked stone still cannot be placed after " + (int)(_stoneAuthorityFailures * StoneTickSeconds) + "s: " + exception.Message);
            }
        }
    }

    // The server is authority; this is the bounded client fallback for a stone that did not arrive.
    private void TickOathstoneFallback()
    {
        if (ZNet.instance != null && ZNet.instance.IsServer()) return;
        if (Player.m_localPlayer == null) return;
        // A remote stone already seen is the authoritative reference for this session, even after
        // it is later destroyed, so no local duplicate is built.
        if (_networkedStoneSeen) return;
        if (_localFallback != null || OathstoneSite.FindNetworked() != null) return;
        // The fallback deadline is set once per session, on the first tick with no stone present.
        if (_stoneFallbackAt <= 0f) _stoneFallbackAt = Time.unscaledTime + OathstoneSite.FallbackDelaySeconds;
        if (Time.unscaledTime < _stoneFallbackAt) return;
        // Shares _stoneTickAt with the authority tick, which is safe because the authority tick
        // returns early on clients.
        if (Time.unscaledTime < _stoneTickAt) return;
        _stoneTickAt = Time.unscaledTime + StoneTickSeconds;
        if (!OathstoneSite.TryAnchor(out Vector3 spot, out Quaternion rotation, out Transform anchor)) return;
        // With no anchor transform, a new root object named WarriorOathstoneSite is created to
        // hold the local copy.
        if (anchor == null) anchor = new GameObject("WarriorOathstoneSite").transform;
        try
        {
            _localFallback = OathstonePrefab.BuildLocal(anchor, spot, rotation).GetComponent<Oathstone>();
            _stoneFallbackFailures = 0;
            Logger.LogWarning("Oathstone: the networked stone had not arrived after " + OathstoneSite.FallbackDelaySeconds + "s, so this client built a local copy at " + _localFallback.transform.position + ". It is retired automatically if the networked stone arrives.");
        }
        catch (Exception exception)
        {
            _stoneFallbackFailures++;
            // As with the authority stone, the first failure is logged at info level, and
            // StoneError is called only when the failure count reaches PlacementAttempts.
            if (_stoneFallbackFailures == 1) Logger.LogInfo("Oathstone: waiting to place the local copy: " + exception.Message);
            else if (_stoneFallbackFailures == OathstoneSite.PlacementAttempts)
            {
                StoneError(exception);
            }
        }
    }

    // A networked stone, once seen, retires this client's local copy.
    private void TickOathstoneReconcile()
    {
        Oathstone remote = OathstoneSite.FindNetworked();
        // Setting this flag also stops TickOathstoneFallback from ever building another copy this
        // session.
        if (remote != null) _networkedStoneSeen = true;
        if (_localFallback == null || remote == null) return;
        UnityEngine.Object.Destroy(_localFallback.gameObject);
        _localFallback = null;
        Logger.LogInfo("Oathstone: the networked stone arrived; retired this client's local copy.");
    }

    internal void ResetOathstoneSession()
    {
        // Clears prefab caches, timers, failure counters, the fallback reference and the stall
        // state, so a new session starts from scratch. The fallback object itself is not destroyed
        // here.
        OathstonePrefab.ResetSession();
        DragonWhelpPrefab.ResetSession();
        _stoneTickAt = 0; _stoneFallbackAt = 0; _stoneAuthorityFailures = 0; _stoneFallbackFailures = 0;
        _stoneAuthorityReported = false; _networkedStoneSeen = false; _localFallback = null;
        _classAccessWaitSince = -1f; _classAccessStalled = false;
        _classAccessNoticeShown = false;
    }

    /// <summary>
    /// BlocksLook lacks the spell-casting window, so the camera can still turn while a cast is in
    /// progress but other input cannot.
    /// </summary>
    internal static bool BlocksInput => Instance != null && (Instance._open || Instance._spellSelecting || Time.unscaledTime < Instance._spellCastingUntil || Time.unscaledTime < Instance._blockInputUntil) && Player.m_localPlayer != null;
    internal static bool BlocksLook => Instance != null && (Instance._open || Instance._spellSelecting || Time.unscaledTime < Instance._blockInputUntil) && Player.m_localPlayer != null;
    /// <summary>
    /// Progress needs a living tracked player, a ready network and no load error. Most UI and
    /// enforcement paths check this first.
    /// </summary>
    private bool CanProgress => _player != null && !_player.IsDead() && NetworkReady && _loadError == null;
    /// <summary>
    /// Config is bound and the sync handler is attached before patching, so settings exist even if
    /// integration fails.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        ConfigureSpells();
        ConfigureHunter();
        ConfigureKeybinds();
        ConfigureSieges();
        ConfigureBloodMoon();
        ConfigureClassAccess();
        _xpMultiplier = Config.Bind("Progression", "ExperienceMultiplier", 1f, new ConfigDescription("Enemy EXP multiplier. In multiplayer the server controls this value.", new AcceptableValueRange<float>(.1f, 10)));
        SynchronizationManager.OnConfigurationSynchronized += OnConfigurationSynchronized;
        try
        {
            // Hook signatures are verified before any patch is applied, so a mismatch aborts
            // before the game is changed.
            VerifyHooks();
            Logger.LogInfo($"Oathbound 0.21.6: hook signatures verified on Valheim {Version.GetVersionString(false)}.");
            _harmony = new(Id);
            _harmony.PatchAll(typeof(Plugin).Assembly);
            Logger.LogInfo($"Oathbound 0.21.6: applied {HarmonyLib.Harmony.GetAllPatchedMethods().Count()} patched methods; all hook signatures verified.");
        }
        catch (Exception exception)
        {
            // On failure, any patches already applied are removed and the component disables
            // itself.
            _harmony?.UnpatchSelf();
            Logger.LogError($"Oathbound 0.21.6 disabled because game integration failed: {exception}");
            enabled = false;
        }
    }
}
