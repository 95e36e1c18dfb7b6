/*
 * Builds a networked whelp prefab at runtime by cloning the creature registered as "Dragon" and
 * registering the clone. It exposes the prefab only once the scene actually holds it. Tick is the
 * entry point: while a scene exists and the prefab is not registered, it calls Build at most once
 * every 30 seconds. It keeps the latest failure message and reports only the first failure per
 * session. Defuse strips boss traits, loot, persistence, messages, commanding, feeding and
 * breeding, and shrinks the creature to quarter scale. DragonWhelp also calls it on each spawned
 * instance.
 */
using System;
using Jotunn.Managers;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

internal static class DragonWhelpPrefab
{
    internal const string Name = "OathboundWhelp";
    internal const string SourceName = "Dragon";
    private const float BuildRetrySeconds = 30f;
    private static GameObject _prefab;
    private static float _retryAt;
    private static bool _reported;
    private static string _error;
    internal static string BuildError => _error;
    /// <summary>
    /// Requires that the current scene maps the name to this exact object, so a new scene without
    /// it counts as unregistered.
    /// </summary>
    private static bool Registered => _prefab != null && ZNetScene.instance != null &&
        ZNetScene.instance.GetPrefab(Name) == _prefab;

    /// <summary>
    /// Callers get null until registration is confirmed.
    /// </summary>
    internal static GameObject Ready => Registered ? _prefab : null;

    /// <summary>
    /// Clears the error and the retry delay, so the next Tick builds at once and a new failure is
    /// reported again; the cached prefab is kept.
    /// </summary>
    internal static void ResetSession()
    {
        _error = null;
        _reported = false;
        _retryAt = 0f;
    }

    internal static void Tick()
    {
        if (ZNetScene.instance == null || Registered || Time.unscaledTime < _retryAt) return;
        // The retry time is set before building, so a Build that throws still waits 30 seconds
        // before the next attempt.
        _retryAt = Time.unscaledTime + BuildRetrySeconds;
        try { Build(); }
        catch (Exception exception)
        {
            _error = exception.Message;
            // Later failures in the same session only update BuildError.
            if (_reported) return;
            _reported = true;
            Plugin.Instance?.StonePrefabError("Oathbound could not register the Dragonsworn whelp prefab; summoning will wait for registration to succeed. " + exception);
        }
    }

    private static void Build()
    {
        ZNetScene scene = ZNetScene.instance;
        if (scene == null) return;
        GameObject existing = scene.GetPrefab(Name);
        // A prefab already registered under the name is adopted as it is.
        if (existing != null) { _prefab = existing; _error = null; return; }
        // The clone is made once; later retries only repeat the registration steps.
        if (_prefab == null)
        {
            GameObject source = scene.GetPrefab(SourceName);
            if (source == null) throw new InvalidOperationException("No creature is registered under the prefab name \"Dragon\".");
            if (source.GetComponent<MonsterAI>() == null) throw new InvalidOperationException("\"Dragon\" carries no MonsterAI and cannot be led.");
            GameObject clone = PrefabManager.Instance.CreateClonedPrefab(Name, source);
            if (clone == null) throw new InvalidOperationException("Jotunn refused to clone \"Dragon\".");
            Defuse(clone);
            _prefab = clone;
        }
        PrefabManager.Instance.AddPrefab(_prefab);
        PrefabManager.Instance.RegisterToZNetScene(_prefab);
        if (scene.GetPrefab(Name) == null) throw new InvalidOperationException("ZNetScene did not accept the whelp prefab.");
        _error = null;
        Plugin.Instance?.StoneInfo("Oathbound registered the Dragonsworn whelp as a defused, quarter-scale clone of Dragon.");
    }

    internal static void Defuse(GameObject whelp)
    {
        Character character = whelp.GetComponent<Character>();
        if (character != null)
        {
            // Clearing these keeps the whelp from acting as a boss: no global key on defeat, no
            // boss event and no boss HUD.
            character.m_defeatSetGlobalKey = ""; character.m_bossEvent = "";
            character.m_boss = false; character.m_dontHideBossHud = false;
            character.m_name = "Dragonsworn's Whelp";
            AdoptCompanionFaction(character);
        }
        whelp.transform.localScale = Vector3.one * .25f;
        ZNetView view = whelp.GetComponent<ZNetView>();
        // Not persistent, so the whelp is not saved with the world.
        if (view != null) view.m_persistent = false;
        BaseAI ai = whelp.GetComponent<BaseAI>();
        if (ai != null) ai.m_spawnMessage = ai.m_alertedMessage = ai.m_deathMessage = "";
        MonsterAI monster = whelp.GetComponent<MonsterAI>();
        // An empty consume list leaves it nothing to eat.
        if (monster != null) monster.m_consumeItems = new();
        Tameable tame = whelp.GetComponent<Tameable>();
        if (tame != null) { tame.m_commandable = false; tame.m_unsummonDistance = 0f; tame.m_unsummonOnOwnerLogoutSeconds = 0f; }
        CharacterDrop drop = whelp.GetComponent<CharacterDrop>();
        if (drop != null) drop.m_drops = new();
        Procreation breeding = whelp.GetComponent<Procreation>();
        // CancelInvoke stops already scheduled breeding calls as well as disabling the component.
        if (breeding != null) { breeding.CancelInvoke(); breeding.enabled = false; }
    }

    private static void AdoptCompanionFaction(Character whelp)
    {
        ZNetScene scene = ZNetScene.instance;
        if (scene == null) return;
        Character wolf = scene.GetPrefab("Wolf")?.GetComponent<Character>();
        // Copies the Wolf prefab's faction. If there is no Wolf prefab, the faction is left as it
        // was.
        if (wolf != null) whelp.m_faction = wolf.m_faction;
    }
}
