/*
 * Places and serves the Oathstone, an interactable beside the start temple that opens the skill
 * tree. Two Harmony postfixes attach an OathstoneSite marker to start temples, whether spawned by
 * the zone system or woken as scene objects. OathstoneSite keeps a static list of live stones,
 * which each Oathstone joins in Awake and leaves in OnDestroy. CreateStone uses that list to avoid
 * a second networked stone, building a local stone on clients and a networked one on the server.
 * TryAnchor and TryPosition find the temple and a free, dry spot around it.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Warrior.Mod;

/// <summary>
/// Attaches the Oathstone site to each spawned start temple location.
/// </summary>
[HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.SpawnLocation))]
internal static class OathstoneLocationPatch
{
    private static void Postfix(ZoneSystem.ZoneLocation location, GameObject __result)
    {
        // Matches the location prefab name exactly. Temples woken through Location.Awake are
        // matched by name prefix instead, and both paths attach the same marker.
        if (__result == null || location.m_prefab.Name != "StartTemple")
            return;
        OathstoneSite.Attach(__result);
    }
}

/// <summary>Also attaches the site to start temples that wake as scene objects.</summary>
[HarmonyPatch(typeof(Location), nameof(Location.Awake))]
internal static class OathstoneTempleAwakePatch
{
    private static void Postfix(Location __instance)
    {
        if (__instance != null && OathstoneSite.IsStartTemple(__instance.gameObject))
            OathstoneSite.Attach(__instance.gameObject);
    }
}

/// <summary>Marks a start temple as the stone's site and tracks the live stones.</summary>
public sealed class OathstoneSite : MonoBehaviour
{
    internal const float FallbackDelaySeconds = 15f;
    internal const int PlacementAttempts = 30;
    private static readonly List<Oathstone> s_stones = new();
    internal static bool IsStartTemple(GameObject candidate) =>
        candidate != null && candidate.name.StartsWith("StartTemple", StringComparison.Ordinal);

    internal static void Attach(GameObject location)
    {
        // Attach does nothing on a second call, so both patches may fire for one temple without
        // adding two sites.
        if (location == null || location.GetComponent<OathstoneSite>() != null) return;
        location.AddComponent<OathstoneSite>();
    }

    internal static void Register(Oathstone stone)
    {
        // Duplicates are ignored. Destroyed stones compare equal to null and are dropped later by
        // Prune.
        if (stone != null && !s_stones.Contains(stone)) s_stones.Add(stone);
    }

    internal static void Unregister(Oathstone stone) => s_stones.Remove(stone);
    private static void Prune() => s_stones.RemoveAll(s => s == null);
    internal static Oathstone FindNetworked()
    {
        Prune();
        // Only a stone with a ZNetView counts, so locally built stones do not stop the networked
        // one from being created.
        return s_stones.FirstOrDefault(s => s.GetComponent<ZNetView>() != null);
    }

    internal void CreateStone()
    {
        Oathstone existing = FindNetworked();
        if (existing != null) return;
        // With no ZNet instance at all, the code falls through to the server branch.
        if (ZNet.instance != null && !ZNet.instance.IsServer())
        {
            OathstonePrefab.BuildLocal(transform, transform.position, transform.rotation);
            return;
        }
        // Spawns the authority stone only if OathstonePrefab reports none yet.
        if (!OathstonePrefab.AuthorityStoneExists())
            OathstonePrefab.SpawnAuthority(transform.position, transform.rotation, out _);
    }

    internal static bool TryPosition(Vector3 center, Quaternion rotation, out Vector3 position)
    {
        // Tries rings at 17 m and then 21 m, each at 12 headings 30° apart starting at 225°
        // relative to the temple's rotation. The whole circle is covered before moving outward.
        foreach (float distance in new[] { 17f, 21f })
            for (int attempt = 0; attempt < 12; attempt++)
            {
                Vector3 offset = Quaternion.Euler(0f, 225f + attempt * 30f, 0f) * Vector3.forward;
                Vector3 candidate = center + rotation * offset * distance;
                if (!ZoneSystem.instance.GetGroundHeight(candidate, out float groundHeight)) continue;
                candidate.y = groundHeight;
                // Ground lower than 1 m above water level is rejected.
                if (groundHeight < ZoneSystem.instance.m_waterLevel + 1f) continue;
                // A 4.4 × 4 × 4.4 m box standing on the ground counts as occupied by any collider
                // except terrain heightmaps, characters, dropped items, tombstones or another
                // Oathstone.
                bool occupied = Physics.OverlapBox(candidate + Vector3.up * 2.1f, new Vector3(2.2f, 2f, 2.2f),
                    Quaternion.identity, ~0, QueryTriggerInteraction.Ignore)
                    .Any(c => c.GetComponent<Heightmap>() == null && c.GetComponentInParent<Character>() == null &&
                              c.GetComponentInParent<ItemDrop>() == null && c.GetComponentInParent<TombStone>() == null && c.GetComponentInParent<Oathstone>() == null);
                if (!occupied)
                {
                    position = candidate;
                    return true;
                }
            }
        position = default;
        return false;
    }

    internal static bool TryAnchor(out Vector3 center, out Quaternion rotation, out Transform parent)
    {
        // Prefer an already attached site before searching for the start temple.
        foreach (OathstoneSite attached in UnityEngine.Object.FindObjectsByType<OathstoneSite>(FindObjectsSortMode.None))
            if (attached != null)
            {
                center = attached.transform.position;
                rotation = attached.transform.rotation;
                parent = attached.transform;
                return true;
            }
        // Otherwise uses the start temple closest to the world origin, with no rotation and no
        // parent.
        if (ZoneSystem.instance != null && ZoneSystem.instance.FindClosestLocation("StartTemple", Vector3.zero, out ZoneSystem.LocationInstance temple))
        {
            center = temple.m_position;
            rotation = Quaternion.identity;
            parent = null;
            return true;
        }
        center = default;
        rotation = Quaternion.identity;
        parent = null;
        return false;
    }
}

/// <summary>Interactable stone that opens the skill tree.</summary>
public sealed class Oathstone : MonoBehaviour, Hoverable, Interactable
{
    private Collider _collider;

    private void Awake()
    {
        _collider = GetComponentInChildren<Collider>();
        OathstoneSite.Register(this);
    }

    private void OnDestroy() => OathstoneSite.Unregister(this);

    public string GetHoverName() => "Oathstone";
    public string GetHoverText() => Localization.instance.Localize("Oathstone\n[<color=yellow><b>$KEY_Use</b></color>] Commune");
    public float GetHoverOffset() => 0f;

    public bool InRange(Player player, float extra = 0f)
    {
        // The distance is measured from the player's eyes to the nearest point of the collider's
        // bounds, plus the caller's extra allowance.
        if (_collider == null || !gameObject.activeInHierarchy) return false;
        return Vector3.Distance(player.GetEyePoint(), _collider.bounds.ClosestPoint(player.GetEyePoint())) <= player.m_maxInteractDistance + extra;
    }

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        // Only a press, not a hold, opens the tree, and only for a player while Plugin.Instance
        // exists.
        if (!hold && user is Player player && Plugin.Instance != null)
            return Plugin.Instance.OpenTree(player, this);
        return false;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}
