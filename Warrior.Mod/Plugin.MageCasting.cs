/*
 * Keeps the mage's short-lived combat state: charged, frozen and chilled enemies with expiry
 * times, a bounded list of burning ground patches, and a cast counter for double casts.
 * MageDoubleCast checks whether the coming cast is a fourth one, and MageCommitCast then advances
 * the counter, so the check has to come before the commit. Freezing uses a status effect added to
 * ObjectDB on demand, and burning uses the shared _bleeds table. TickMage expires timed entries
 * and makes fire patches deal damage each second.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using Warrior.Core;
using UnityEngine;

namespace Warrior.Mod;

public sealed partial class Plugin
{
    internal void ClearMageState()
    {
        _mageCharged.Clear();
        _mageFrozen.Clear();
        _mageChill.Clear();
        _mageFires.Clear();
        _mageSurged = false;
        _mageDoubled = false;
        _mageCasts = 0;
    }

    /// <summary>
    /// The counter starts at zero: with _mageCasts at 3, 4 % 4 == 0, so the fourth cast doubles; at
    /// 7, the eighth cast does.
    /// </summary>
    private bool MageDoubleCast(ClassSpell spell) =>
        spell.ClassId == "mage" && new MageTuning(_state).DoubleCasts &&
            (_mageCasts + 1) % 4 == 0;

    private void MageCommitCast(ClassSpell spell)
    {
        if (spell.ClassId == "mage" &&
            new MageTuning(_state).DoubleCasts) _mageCasts++;
    }

    private float MageOvercharge(
        Player player,
        ClassSpell spell,
        float missing)
    {
        if (spell.ClassId != "mage" ||
            !new MageTuning(_state).Overcharges || missing <= 0f)
            return 0f;
        // Missing resource is paid with three times as much health, only while the cost stays
        // below current health; 10 missing costs 30, which is refused at 30 health or less.
        float cost = missing * 3f;
        return cost < player.GetHealth() ? cost : 0f;
    }

    private void RegisterMageEffects()
    {
        var db = ObjectDB.instance;
        // Nothing is done while the same ObjectDB instance is already handled; a different
        // instance is registered again.
        if (db == null || db == _mageDatabase) return;
        var shield = db.GetStatusEffect("Staff_shield".GetStableHashCode())
            as SE_Shield;
        // The freeze borrows the staff shield's icon, so nothing is registered when that effect is
        // absent.
        if (shield == null) return;
        if (db.GetStatusEffect(MageFreeze.Hash) == null)
        {
            var freeze = ScriptableObject.CreateInstance<MageFreeze>();
            freeze.name = "Oathbound_FrozenSolid";
            freeze.m_name = "Frozen Solid";
            freeze.m_tooltip = "Held fast by a Mage's frost.";
            freeze.m_icon = shield.m_icon;
            freeze.m_ttl = 2f;
            db.m_StatusEffects.Add(freeze);
        }
        _mageDatabase = db;
    }

    private void FreezeEnemy(
        Character enemy)
    {
        RegisterMageEffects();
        if (_mageDatabase == null || enemy == null || enemy.IsDead()) return;
        enemy.GetSEMan().AddStatusEffect(MageFreeze.Hash, true);
        // The local record lasts two seconds, the same as the effect's m_ttl.
        _mageFrozen[enemy.GetZDOID()] = Time.unscaledTime + 2f;
    }

    private void BeginBurn(
        Character enemy,
        MageTuning tune)
    {
        if (enemy == null || enemy.GetHealth() <= 0f) return;
        // A burn uses the bleed table and replaces any existing bleed on that enemy. Ticks come
        // every two seconds, so each carries two seconds of damage; BurnSeconds 9 gives
        // Mathf.RoundToInt(4.5) = 4 ticks.
        _bleeds[enemy.GetZDOID()] = new Bleed
        {
            ClassId = _state.ClassId,
            Talent = "m_ba_burn",
            Target = enemy,
            TickDamage = tune.BurnDamage * 2f,
            NextTick = Time.unscaledTime + 2f,
            Remaining = Mathf.RoundToInt(tune.BurnSeconds / 2f),
            Fire = true
        };
    }

    private bool Burning(
        Character enemy) => Bleeding(enemy, "m_ba_burn");

    private void MagePyre(
        Player player,
        Character corpse,
        MageTuning tune)
    {
        var point = corpse.GetCenterPoint();
        // The ToArray snapshot lets hits kill characters without changing the list being walked.
        foreach (var other in Character.GetAllCharacters().ToArray())
            if (other != null && other != corpse &&
                other.GetHealth() > 0f && EnemyHit(player, other) &&
                Vector3.Distance(point, other.GetCenterPoint()) <= 5f &&
                ClearPath(point, other))
            {
                // Each living enemy within 5 units of the corpse with a clear path takes 40 bonus
                // damage, and starts burning when Burns is set.
                DealBonusHit(player, other, 40f, false, false, true,
                    false, false);
                if (tune.Burns) BeginBurn(other, tune);
            }
        MageFireBurst(point, 5f);
    }

    private void BeginFirePatch(
        Vector3 point,
        float radius,
        float seconds,
        float perSecond)
    {
        // At 24 patches the oldest is dropped before the new one is added, so the list stays
        // bounded.
        if (_mageFires.Count >= 24) _mageFires.RemoveAt(0);
        _mageFires.Add(new FirePatch
        {
            Point = point,
            Radius = radius,
            Until = Time.unscaledTime + seconds,
            NextTick = Time.unscaledTime + 1f,
            Damage = perSecond
        });
    }

    private void TickMage(
        Player player)
    {
        float now = Time.unscaledTime;
        foreach (var key in _mageCharged.Where(p =>
            now > p.Value).Select(p => p.Key).ToArray())
            _mageCharged.Remove(key);
        foreach (var key in _mageFrozen.Where(p =>
            now > p.Value).Select(p => p.Key).ToArray())
            _mageFrozen.Remove(key);
        foreach (var key in _mageChill.Where(p => now > p.Value.Item2)
            .Select(p => p.Key).ToArray()) _mageChill.Remove(key);
        if (_mageFires.Count == 0) return;
        // All fire patches are cleared once progress is not allowed or the class is no longer
        // mage.
        if (!CanProgress || _state.ClassId != "mage")
        {
            _mageFires.Clear();
            return;
        }
        // The loop walks backward so RemoveAt does not skip entries. Expired patches are removed,
        // and live ones pulse at most once per second.
        for (int i = _mageFires.Count - 1; i >= 0; i--)
        {
            var fire = _mageFires[i];
            if (now > fire.Until)
                _mageFires.RemoveAt(i);
            else if (now >= fire.NextTick)
            {
                fire.NextTick = now + 1f;
                MageFireBurst(fire.Point, fire.Radius);
                foreach (var enemy in Character.GetAllCharacters()
                    .ToArray())
                    if (enemy != null && enemy.GetHealth() > 0f &&
                        EnemyHit(player, enemy) &&
                        Vector3.Distance(fire.Point,
                            enemy.GetCenterPoint()) <= fire.Radius)
                        DealBonusHit(player, enemy, fire.Damage,
                            false, false, true, false, false);
            }
        }
    }

    private void MageFireBurst(
        Vector3 origin,
        float radius)
    {
        // Borrows the hit effects of the fire staff's projectile; if any link in the chain is
        // missing, the visuals are skipped.
        var projectile = ObjectDB.instance
            ?.GetItemPrefab("StaffFireball")
            ?.GetComponent<ItemDrop>()?.m_itemData?.m_shared.m_attack
            ?.m_attackProjectile?.GetComponent<Projectile>();
        if (projectile == null) return;
        projectile.m_hitEffects.Create(origin, Quaternion.identity);
        // Four extra bursts go out at 0, 90, 180 and 270 degrees, at 0.6 of the radius (3 units
        // for radius 5), with .6 passed as the last argument.
        for (int i = 0; i < 4; i++)
            projectile.m_hitEffects.Create(origin +
                Quaternion.Euler(0f, i * 90f, 0f) *
                    Vector3.forward * radius * .6f,
                Quaternion.identity, null, .6f);
    }
}
