/*
 * Estimates how hard a creature can hit from its prefab's own weapon data, scaled by the level
 * stored on its network object. StrongestHit looks up a per-prefab base value in a static cache
 * and fills it on first use through StrongestBaseHit. That method walks every item AttackItems
 * yields and keeps the largest damage times attack multiplier. Reset empties the cache, so values
 * are recomputed on the next lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

/// <summary>
/// Content-derived enemy threat: strongest 100%-base weapon hit on the creature's
/// prefab × its Level meter. Computed by the static damage readers
/// (ItemData.GetDamage().GetTotalDamage()), so it tracks real content values and
/// needs no per-enemy catalogue.
/// </summary>
internal static class EnemyThreat
{
    /// <summary>
    /// Keyed by the victim ZDO's prefab hash. A result of 0 is cached too, so prefabs with no
    /// humanoid or no usable weapon are not rescanned.
    /// </summary>
    private static readonly Dictionary<int, float> BaseHitByPrefab = new();

    internal static void Reset() => BaseHitByPrefab.Clear();

    /// <summary>Content strongest-hit × Level meter; 0 when unknowable.</summary>
    internal static float StrongestHit(ZDO victim, GameObject prefab)
    {
        int key = victim.GetPrefab();
        if (!BaseHitByPrefab.TryGetValue(key, out float bestBase))
        {
            bestBase = StrongestBaseHit(prefab);
            BaseHitByPrefab[key] = bestBase;
        }

        // Level is clamped to 1..10, and each level above 1 adds half the base: level 3 gives
        // bestBase × 2, and level 10 gives × 5.5.
        int level = Math.Max(1, Math.Min(10, victim.GetInt(ZDOVars.s_level, 1)));
        return bestBase * (1f + 0.5f * (level - 1));
    }

    /// <summary>Content max true hit at 100% base.</summary>
    internal static float StrongestBaseHit(GameObject prefab)
    {
        var humanoid = prefab != null ? prefab.GetComponent<Humanoid>() : null;
        if (humanoid == null) return 0f;
        float best = 0f;
        foreach (GameObject itemObject in AttackItems(humanoid))
        {
            if (itemObject == null) continue;
            ItemDrop drop = itemObject.GetComponent<ItemDrop>();
            ItemDrop.ItemData item = drop != null ? drop.m_itemData : null;
            if (item == null || !item.IsWeapon()) continue;
            float damage = item.GetDamage().GetTotalDamage();
            if (float.IsNaN(damage) || float.IsInfinity(damage) || damage <= 0f) continue; // not meaningful
            // Starting at 1 means an attack multiplier below 1 never lowers the hit. A 20-damage
            // weapon whose secondary attack has multiplier 1.5 counts as 30.
            float attackMultiplier = 1f;
            if (item.m_shared.m_attack != null)
                attackMultiplier = Math.Max(attackMultiplier, item.m_shared.m_attack.m_damageMultiplier);
            if (item.m_shared.m_secondaryAttack != null)
                attackMultiplier = Math.Max(attackMultiplier, item.m_shared.m_secondaryAttack.m_damageMultiplier);
            best = Math.Max(best, damage * Math.Max(0f, attackMultiplier));
        }
        return best;
    }

    /// <summary>
    /// Yields candidates from every equipment source without removing duplicates. Entries may be
    /// null, and the caller skips them.
    /// </summary>
    private static IEnumerable<GameObject> AttackItems(Humanoid humanoid)
    {
        if (humanoid.m_unarmedWeapon != null) yield return humanoid.m_unarmedWeapon.gameObject;
        if (humanoid.m_defaultItems != null)
            foreach (GameObject item in humanoid.m_defaultItems) yield return item;
        if (humanoid.m_randomWeapon != null)
            foreach (GameObject item in humanoid.m_randomWeapon) yield return item;
        if (humanoid.m_randomSets != null)
            foreach (Humanoid.ItemSet set in humanoid.m_randomSets)
                if (set?.m_items != null)
                    foreach (GameObject item in set.m_items) yield return item;
        if (humanoid.m_randomItems != null)
            foreach (Humanoid.RandomItem entry in humanoid.m_randomItems)
                if (entry != null) yield return entry.m_prefab;
    }
}
