/*
 * Releases class abilities and spells, and keeps the class spell hint on the progress HUD up to
 * date. The melee releases walk a snapshot of every character, keep those that pass EnemyHit,
 * range and ClearPath, and apply a HitData they build themselves. The ranged releases instantiate
 * the equipped attack's projectile prefab, strip its own spawn, area and callback behaviour, and
 * hook m_onHit so that a hit can spawn a follow-up projectile from the struck enemy. Follow-ups in
 * one chain share a HashSet of ZDOIDs registered in MageChainHits, and the chain continues only
 * while the caster is still the local player with the spell active. UpdateSpellHint chooses a
 * dragonsworn, hunter or general layout and creates its text and bars the first time they are
 * needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using HarmonyLib;
using TMPro;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin
{
    /// <summary>
    /// Strikes at most spell.Count enemies within reach, taken in the order GetAllCharacters
    /// returns them rather than nearest first, each with one slash hit of the skill-scaled damage.
    /// </summary>
    private void ReleaseWhirlwind(Player player, ClassSpell spell,
        ItemDrop.ItemData item)
    {
        Vector3 origin = player.GetCenterPoint();
        // The null-conditional guards only a missing m_attack. The weapon's trigger effect plays
        // at the player's centre whether or not anything is hit.
        item.m_shared.m_attack?.m_triggerEffect.Create(origin,
            player.transform.rotation, null, 1f, -1, player.GetZDOID());
        WhirlwindVfx(player);

        float damage = SkillScaled(player, spell, Skills.SkillType.Axes);
        float reach = ClassMagic.Reach(_state, spell);
        bool drawsBlood = _state.Has("b_whirl_blood");
        int struck = 0;
        // ToArray gives the loop a fixed copy to walk, even if the character list changes while
        // hits are dealt.
        foreach (Character enemy in Character.GetAllCharacters().ToArray())
        {
            // The cap is checked at the top of each pass and struck grows only on real hits, so
            // enemies that are filtered out do not use up the count. A Count of 0 strikes nothing.
            if (struck >= spell.Count) break;
            if (enemy == null || enemy.GetHealth() <= 0f) continue;
            if (!EnemyHit(player, enemy)) continue;
            if (enemy.IsDodgeInvincible()) continue;
            Vector3 offset = enemy.GetCenterPoint() - origin;
            // Squared distances avoid a square root. With a reach of 5, offsets up to a
            // sqrMagnitude of 25 pass.
            if (offset.sqrMagnitude > reach * reach) continue;
            if (!ClearPath(origin, enemy)) continue;

            var hit = new HitData
            {
                m_skill = Skills.SkillType.Axes,
                m_skillLevel = player.GetSkillLevel(Skills.SkillType.Axes),
                m_skillRaiseAmount = 0.25f,
                m_itemLevel = 1,
                m_ranged = true,
                m_blockable = true,
                m_dodgeable = true,
                m_pushForce = 25f,
                m_backstabBonus = 1f,
                m_hitType = HitData.HitType.PlayerHit,
                m_staggerMultiplier = 2f,
                m_point = enemy.GetCenterPoint(),
                m_dir = offset.normalized
            };
            hit.m_damage.m_slash = damage;
            hit.SetAttacker(player);
            enemy.Damage(hit);
            StrikeSpark(player, enemy);
            // struck controls both the early exit and the skill raise after the loop.
            struck++;
            // Bleed uses the same damage as the slash hit, under the key b_whirl_blood, capped at
            // 12 and over 3 ticks.
            if (drawsBlood) BeginBleed(enemy, damage, "b_whirl_blood", 12f, 3);
        }
        // Axes is raised once per cast, not once per enemy, and only when at least one enemy was
        // hit.
        if (struck > 0) player.RaiseSkill(Skills.SkillType.Axes, 0.5f);
    }

    /// <summary>
    /// A single sword strike on the creature Aimed picks. The damage doubles on a wounded target
    /// and may be lifted to an execute when the hit would leave only a sliver of health.
    /// </summary>
    private void ReleaseBehead(Player player, ClassSpell spell,
        ItemDrop.ItemData item)
    {
        Vector3 origin = player.GetCenterPoint();
        item.m_shared.m_attack?.m_triggerEffect.Create(origin,
            player.transform.rotation, null, 1f, -1, player.GetZDOID());
        WhirlwindVfx(player);

        float damage = SkillScaled(player, spell, Skills.SkillType.Swords);
        float reach = ClassMagic.Reach(_state, spell);

        Character target = Aimed(player, reach);
        // With no target the cast effects have already played, but no damage is dealt and no skill
        // is gained.
        if (target == null)
        {
            CastNotice("The Headsman's Swing found nothing in front of you.");
            return;
        }
        // The health fraction is compared with 0.35 of maximum. For example, 100 damage against a
        // target at 30% health becomes 200.
        if (target.GetHealthPercentage() < 0.35f) damage *= 2f;

        var hit = new HitData
        {
            m_skill = Skills.SkillType.Swords,
            m_skillLevel = player.GetSkillLevel(Skills.SkillType.Swords),
            m_skillRaiseAmount = 0.5f,
            m_itemLevel = 1,
            m_ranged = true,
            m_blockable = true,
            m_dodgeable = true,
            m_pushForce = 40f,
            m_backstabBonus = 1f,
            m_hitType = HitData.HitType.PlayerHit,
            m_staggerMultiplier = 4f,
            m_point = target.GetCenterPoint(),
            m_dir = (target.GetCenterPoint() - origin).normalized
        };
        // Execute rule: a non-boss that would survive the hit with less than the threshold share
        // of its maximum health gets damage equal to its current health plus one. With max 200,
        // health 60 and damage 40, 20 would remain, which is below 30 (15%), so the damage becomes
        // 61.
        bool finisher = _state.Has("hl_hds_low");
        float threshold = finisher ? 0.25f : 0.15f;
        // A result of zero or less means the hit already suffices, so the damage is left
        // unchanged.
        float survives = target.GetHealth() - damage;
        if (!target.IsBoss() && survives > 0f
            && survives < target.GetMaxHealth() * threshold)
        {
            damage = target.GetHealth() + 1f;
        }
        hit.m_damage.m_slash = damage;
        hit.SetAttacker(player);
        target.Damage(hit);
        StrikeSpark(player, target);

        // With hl_hds_wide, other enemies within 4 units of the target, and with a clear path from
        // it, are passed to StaggerPulse with a push of 0. This method deals them no HitData.
        if (_state.Has("hl_hds_wide"))
        {
            foreach (Character nearby in Character.GetAllCharacters().ToArray())
            {
                if (nearby == null || nearby == target || nearby.GetHealth() <= 0f)
                    continue;
                if (!EnemyHit(player, nearby)) continue;
                if (Vector3.Distance(nearby.GetCenterPoint(),
                        target.GetCenterPoint()) > 4f) continue;
                if (!ClearPath(target.GetCenterPoint(), nearby)) continue;
                StaggerPulse(player, nearby, 0f);
            }
        }
        // Swords is raised whenever a target was found, whatever the hit's outcome.
        player.RaiseSkill(Skills.SkillType.Swords, 1f);
    }

    /// <summary>The creature the player is facing, the target of a
    /// Headsman's Swing.</summary>
    private Character Aimed(Player player, float reach)
    {
        Vector3 origin = player.GetCenterPoint();
        // The aim is normalized so that its dot product with a normalized offset is the cosine of
        // the angle between them.
        Vector3 aim = player.GetAimDir(origin).normalized;
        Character best = null;
        float bestScore = float.MaxValue;
        foreach (Character candidate in Character.GetAllCharacters().ToArray())
        {
            if (candidate == null || candidate.GetHealth() <= 0f) continue;
            if (!EnemyHit(player, candidate)) continue;
            if (candidate.IsDodgeInvincible()) continue;
            Vector3 offset = candidate.GetCenterPoint() - origin;
            float distance = offset.magnitude;
            if (distance > reach) continue;
            if (!ClearPath(origin, candidate)) continue;
            float facing = Vector3.Dot(aim, offset.normalized);
            // A dot product of 0.35 or more admits enemies roughly within 70 degrees of the aim.
            if (facing < 0.35f) continue;
            // The score weights distance by facing: dead ahead multiplies by 1, the edge of the
            // cone by 1.65. A centred enemy at 5 (score 5) therefore beats an edge enemy at 4
            // (score 6.6).
            float score = distance * (2f - facing);
            // The comparison is strict, so on a tie the first candidate found is kept.
            if (score < bestScore)
            {
                bestScore = score;
                best = candidate;
            }
        }
        return best;
    }

    /// <summary>
    /// Deals a blunt hit to the nearest spell.Count enemies within breaker.SunderReach. Each is
    /// staggered and given fractures first.
    /// </summary>
    private void ReleaseSunder(Player player, ClassSpell spell,
        ItemDrop.ItemData item)
    {
        Vector3 origin = player.GetCenterPoint();
        item.m_shared.m_attack?.m_triggerEffect.Create(origin,
            player.transform.rotation, null, 1f, -1, player.GetZDOID());
        SunderVfx(player);

        BreakerTuning breaker = MartialCombat.BreakTune(_state);
        int fractures = _martial.SunderFractures(_state);
        float damage = SkillScaled(player, spell, Skills.SkillType.Axes);
        // Unlike the whirlwind, candidates are ordered by squared distance, so the closest are
        // taken. Take returns fewer when fewer qualify.
        Character[] caught = Character.GetAllCharacters()
            .Where(c => c != null && c.GetHealth() > 0f && EnemyHit(player, c)
                    && !c.IsDodgeInvincible()
                    && (c.GetCenterPoint() - origin).sqrMagnitude
                        <= breaker.SunderReach * breaker.SunderReach
                    && ClearPath(origin, c))
            .OrderBy(c => (c.GetCenterPoint() - origin).sqrMagnitude)
            .Take(spell.Count).ToArray();

        int struck = 0;
        foreach (Character enemy in caught)
        {
            Vector3 direction = enemy.GetCenterPoint() - origin;
            // StaggerPulse runs before the damage, and the hit itself carries m_pushForce 0. Any
            // push therefore comes only from the StaggerPulse call with breaker.SunderPush.
            StaggerPulse(player, enemy, breaker.SunderPush);
            // Fractures are keyed by the enemy's ZDOID as a string and stamped with unscaled time.
            // This step is skipped when SunderFractures gives 0 or less.
            if (fractures > 0) _martial.AddFractures(_state,
                enemy.GetZDOID().ToString(), fractures, Time.unscaledTime);
            var hit = new HitData
            {
                m_skill = Skills.SkillType.Axes,
                m_skillLevel = player.GetSkillLevel(Skills.SkillType.Axes),
                m_skillRaiseAmount = 0.25f,
                m_itemLevel = 1,
                m_ranged = true,
                m_blockable = true,
                m_dodgeable = true,
                m_pushForce = 0f,
                m_backstabBonus = 1f,
                m_hitType = HitData.HitType.PlayerHit,
                m_staggerMultiplier = 2f,
                m_point = enemy.GetCenterPoint(),
                m_dir = direction.normalized
            };
            hit.m_damage.m_blunt = damage;
            hit.SetAttacker(player);
            enemy.Damage(hit);
            SunderStrikeVfx(enemy);
            struck++;
        }
        // When SunderRouts is set, BreakContact drops the aggro of enemies around the player. The
        // range is the reach converted to an int.
        if (breaker.SunderRouts)
            BreakContact(player, (int)breaker.SunderReach);
        if (struck > 0) player.RaiseSkill(Skills.SkillType.Axes, 0.5f);
        // The notice shows on every cast, even one that caught nothing.
        Notify("The ground gives.");
    }

    /// <summary>
    /// For each living enemy within range of centre (or of the player's centre when centre is
    /// null), this sets the alert state to false through the reflected SetAlerted handle. For
    /// MonsterAI it also clears both target fields. A null handle is skipped, and a failure is
    /// logged per enemy without stopping the loop.
    /// </summary>
    private void BreakContact(Player player, float range, Vector3? centre = null)
    {
        Vector3 origin = centre ?? player.GetCenterPoint();
        float sqrRange = range * range;
        foreach (Character enemy in Character.GetAllCharacters().ToArray())
        {
            if (enemy == null || enemy.GetHealth() <= 0f) continue;
            if (!EnemyHit(player, enemy)) continue;
            if ((enemy.GetCenterPoint() - origin).sqrMagnitude > sqrRange) continue;
            BaseAI ai = enemy.GetBaseAI();
            if (ai == null) continue;
            try
            {
                SetAlerted?.Invoke(ai, new object[] { false });
                if (ai is MonsterAI)
                {
                    TargetCreature?.SetValue(ai, null);
                    TargetStatic?.SetValue(ai, null);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("Breaking contact could not clear an enemy target: " + exception);
            }
        }
    }

    private void ReleasePierce(Player player, ClassSpell spell,
        ItemDrop.ItemData item)
    {
        // The start point is lifted 0.25 and then moved 0.45 along the aim, so the arrow begins
        // ahead of the player's centre.
        Vector3 origin = player.GetCenterPoint() + Vector3.up * 0.25f;
        Vector3 direction = player.GetAimDir(origin).normalized;
        origin += direction * 0.45f;
        item.m_shared.m_attack.m_triggerEffect.Create(origin,
            Quaternion.LookRotation(direction), null, 1f, -1, player.GetZDOID());
        PierceLaunchVfx(player, origin, direction);
        float damage = SkillScaled(player, spell, Skills.SkillType.Bows);
        int arrows = ClassMagic.Arrows(_state, spell);
        for (int i = 0; i < arrows; i++)
        {
            // Arrows fan out 3 degrees apart around the aim. Three arrows fly at -3, 0 and 3
            // degrees; four at -4.5, -1.5, 1.5 and 4.5.
            float spread = arrows == 1 ? 0f : (i - (arrows - 1) / 2f) * 3f;
            Vector3 shot = Quaternion.AngleAxis(spread, Vector3.up) * direction;
            // Each arrow starts at depth 0 with its own empty pierced set, so pass-throughs by one
            // arrow never affect its siblings.
            SpawnPierce(player, spell, item, origin, shot, damage,
                new HashSet<ZDOID>(), 0);
        }
        // Bows is raised once per cast whether or not any arrow hits.
        player.RaiseSkill(Skills.SkillType.Bows, 0.5f);
    }

    /// <summary>
    /// Fires one arrow. If depth + 1 is below ClassMagic.Count, a hook spawns the next arrow just
    /// past the first enemy this one hits, with the same damage, direction and shared pierced set.
    /// </summary>
    private void SpawnPierce(Player player, ClassSpell spell,
        ItemDrop.ItemData item, Vector3 origin, Vector3 direction,
        float damage, HashSet<ZDOID> pierced, int depth)
    {
        // The attack's own released arrow, including its prefab.
        Attack fired = item.m_shared.m_attack;
        // Nothing is spawned when the attack has no projectile prefab.
        if (fired?.m_attackProjectile == null) return;
        GameObject arrow = UnityEngine.Object.Instantiate(fired.m_attackProjectile,
            origin, Quaternion.LookRotation(direction));
        var projectile = arrow.GetComponent<Projectile>();
        // A spawned object without a Projectile component is discarded instead of being left in
        // the world.
        if (projectile == null) { DiscardSpawned(arrow); return; }
        // The prefab's own area damage, friendly and owner hits, spawns and callback are cleared,
        // so only the hit passed to Setup applies.
        projectile.m_aoe = 0f;
        projectile.m_hitFriendly = false;
        projectile.m_noDamageFriendly = true;
        projectile.m_hitOwner = false;
        projectile.m_adrenaline = 0f;
        projectile.m_spawnOnHit = null;
        projectile.m_randomSpawnOnHit = new List<GameObject>();
        projectile.m_spawnOnTtl = false;
        projectile.m_respawnItemOnHit = false;
        projectile.m_onHit = null;
        // With 3 seconds of life, no gravity and a speed of 60, an arrow flies straight for up to
        // about 180 units.
        projectile.m_ttl = 3f;
        projectile.m_gravity = 0f;
        // Only the first arrow of a chain (depth 0) has m_doOwnerRaytest set.
        projectile.m_doOwnerRaytest = depth == 0;
        projectile.Setup(player, direction * 60f, 20f, PierceHit(player, damage),
            item, null);
        PierceArrowVfx(arrow, projectile.m_ttl);
        // The arrow is registered with its shared pierced set in MageChainHits, the same table the
        // mage chains use.
        MageChainHits.Add(projectile, pierced);
        // The impact effect is installed first so that the pass-through handler below can wrap it.
        projectile.m_onHit = (_, point, _) =>
        {
            PierceImpactVfx(player, point, direction);
        };
        // This is where the chain ends. With a Count of 3, arrows exist at depths 0, 1 and 2, and
        // the depth-2 arrow returns here without a pass-through hook.
        if (depth + 1 >= ClassMagic.Count(_state, spell)) return;

        bool passed = false;
        OnProjectileHit impact = projectile.m_onHit;
        // The wrapper always plays the impact effect before any pass-through logic.
        projectile.m_onHit = (collider, point, water) =>
        {
            impact(collider, point, water);
            // passed limits each arrow to one pass-through. It also stops if the player is gone,
            // no longer local, or the ranger state no longer holds the spell.
            if (passed || player == null || player != Player.m_localPlayer
                || ActiveState(player, "ranger")?.Has(spell.Id) != true) return;
            passed = true;
            Character struck = collider != null
                ? collider.GetComponentInParent<Character>() : null;
            if (struck == null || !EnemyHit(player, struck)) return;
            // The struck enemy is recorded in the shared set before the next arrow is spawned.
            pierced.Add(struck.GetZDOID());
            // The next arrow starts 0.6 units past the struck enemy's centre along the original
            // direction, so the heading never changes.
            SpawnPierce(player, spell, item,
                struck.GetCenterPoint() + direction * 0.6f, direction,
                damage, pierced, depth + 1);
        };
    }

    /// <summary>
    /// Builds the pure-pierce HitData handed to Projectile.Setup. Point and direction are not set
    /// here.
    /// </summary>
    private static HitData PierceHit(Player player, float damage)
    {
        var hit = new HitData
        {
            m_skill = Skills.SkillType.Bows,
            m_skillLevel = player.GetSkillLevel(Skills.SkillType.Bows),
            m_skillRaiseAmount = 0.25f,
            m_itemLevel = 1,
            m_ranged = true,
            m_blockable = true,
            m_dodgeable = true,
            m_pushForce = 10f,
            m_backstabBonus = 1f,
            m_hitType = HitData.HitType.PlayerHit
        };
        hit.m_damage.m_pierce = damage;
        hit.SetAttacker(player);
        return hit;
    }

    /// <summary>
    /// Works out a damage multiplier, then either starts the nova coroutine or fires a fan of
    /// bolts.
    /// </summary>
    private void ReleaseMage(Player player, ClassSpell spell,
        ItemDrop.ItemData item)
    {
        Vector3 origin = player.GetCenterPoint() + Vector3.up * 0.25f;
        Vector3 direction = player.GetAimDir(origin).normalized;
        origin += direction * 0.45f;
        item.m_shared.m_triggerEffect.Create(origin,
            Quaternion.LookRotation(direction), null, 1f, -1, player.GetZDOID());
        item.m_shared.m_attack.m_triggerEffect.Create(origin,
            Quaternion.LookRotation(direction), null, 1f, -1, player.GetZDOID());
        MageTuning tune = new MageTuning(_state);
        // The multiplier grows with the ElementalMagic skill factor. For example, a tree
        // multiplier of 1.2 and a skill factor of 0.4 give 1.2 × 1.1 = 1.32, and a SurgeBonus of
        // 0.5 on top gives 1.98.
        float damage = MageTree.DamageMultiplier(_state)
            * (1f + 0.25f * player.GetSkillFactor(Skills.SkillType.ElementalMagic));
        if (_mageSurged) damage *= 1f + tune.SurgeBonus;
        if (spell.Kind == SpellKind.Nova)
        {
            // The nova reads only the prefab's Projectile for its hit effects. Nothing is
            // instantiated for it.
            Projectile released = item.m_shared.m_attack.m_attackProjectile
                .GetComponent<Projectile>();
            StartCoroutine(ReleaseNova(player, spell, released, origin, tune, damage));
            return;
        }
        // A volley fires one missile per release; the coroutine repeats the release.
        int count = spell.Kind == SpellKind.Volley ? 1
            : spell.Id == "m_ember" ? tune.EmberBolts
            : spell.Id == "m_storm" ? tune.StormBolts
            : spell.Count;
        // Storm uses the tuned spread; all others use 4 degrees, so three bolts fly at -4, 0 and
        // 4.
        float spread = spell.Id == "m_storm" ? tune.StormSpread : 4f;
        for (int i = 0; i < count; i++)
        {
            float angle = count == 1 ? 0f : (i - (count - 1) / 2f) * spread;
            Vector3 shot = Quaternion.AngleAxis(angle, Vector3.up) * direction;
            // Only Chain spells, and frost when FrostBounces is above 0, get a chain set; a null
            // set means the bolt never chains. The multiplier is passed separately so later jumps
            // can recompute their damage.
            SpawnMageProjectile(player, spell, item, origin, shot,
                ClassMagic.Damage(_state, spell) * damage,
                spell.Kind == SpellKind.Chain || (spell.Id == "m_frost" && tune.FrostBounces > 0) ? new HashSet<ZDOID>() : null, 0, damage);
        }
    }

    /// <summary>
    /// Runs NovaPulses pulses one second apart. The first is centred on the cast origin; later
    /// pulses follow the player's current centre.
    /// </summary>
    private IEnumerator ReleaseNova(Player player, ClassSpell spell,
        Projectile projectile, Vector3 origin, MageTuning tune, float multiplier)
    {
        for (int pulse = 0; pulse < tune.NovaPulses; pulse++)
        {
            // Every pulse rechecks that the player is still local, can progress and is a mage. If
            // any check fails, the remaining pulses are dropped.
            if (player == null || player != Player.m_localPlayer
                || !CanProgress || _state.ClassId != "mage") yield break;
            Vector3 centre = pulse == 0 ? origin
                : player.GetCenterPoint() + Vector3.up * 0.25f;
            // One burst at the centre at scale 2, plus eight bursts 45 degrees apart at half the
            // radius. A radius of 8 places the ring 4 units out.
            projectile.m_hitEffects.Create(centre, Quaternion.identity,
                null, 2f, -1, player.GetZDOID());
            for (int ray = 0; ray < 8; ray++)
                projectile.m_hitEffects.Create(centre + Quaternion.Euler(0f,
                    ray * 45f, 0f) * Vector3.forward * tune.NovaRadius * 0.5f,
                    Quaternion.identity, null, 1f, -1, player.GetZDOID());
            bool struck = false;
            foreach (Character enemy in Character.GetAllCharacters().ToArray())
            {
                if (enemy == null || enemy.GetHealth() <= 0f
                    || !EnemyHit(player, enemy)
                    || Vector3.Distance(centre, enemy.GetCenterPoint())
                        > tune.NovaRadius || !ClearPath(centre, enemy)) continue;
                // Each enemy gets its own HitData because point, direction and push are set per
                // hit.
                HitData hit = MageHit(player, spell,
                    ClassMagic.Damage(_state, spell) * multiplier);
                hit.m_point = enemy.GetCenterPoint();
                hit.m_dir = (hit.m_point - centre).normalized;
                // The nova's push replaces the default of 4 set in MageHit.
                hit.m_pushForce = tune.NovaPush;
                enemy.Damage(hit);
                struck = true;
            }
            // The skill is raised at most once per pulse.
            if (struck) player.RaiseSkill(Skills.SkillType.ElementalMagic, 0.5f);
            // There is no wait after the last pulse.
            if (pulse + 1 < tune.NovaPulses) yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Chooses the element from the staff: StaffFireball splits damage 80% fire and 20% blunt (100
    /// becomes 80 and 20), StaffIceShards is all frost, and any other staff is all lightning.
    /// </summary>
    private static HitData MageHit(Player player, ClassSpell spell, float damage)
    {
        var hit = new HitData
        {
            m_skill = Skills.SkillType.ElementalMagic,
            m_skillLevel = player.GetSkillLevel(Skills.SkillType.ElementalMagic),
            m_skillRaiseAmount = 0.25f,
            m_itemLevel = 1,
            m_ranged = true,
            m_blockable = true,
            m_dodgeable = true,
            m_pushForce = 4f,
            m_backstabBonus = 1f,
            m_hitType = HitData.HitType.PlayerHit
        };
        if (spell.Staff == "StaffFireball")
        {
            hit.m_damage.m_fire = damage * 0.8f;
            hit.m_damage.m_blunt = damage * 0.2f;
        }
        else if (spell.Staff == "StaffIceShards")
            hit.m_damage.m_frost = damage;
        else hit.m_damage.m_lightning = damage;
        hit.SetAttacker(player);
        return hit;
    }

    /// <summary>
    /// Spawns one mage bolt. When given a chain set and below the jump limit, the bolt's first hit
    /// on an enemy spawns another bolt aimed at the nearest unvisited enemy.
    /// </summary>
    private Projectile SpawnMageProjectile(Player player, ClassSpell spell,
        ItemDrop.ItemData item, Vector3 origin, Vector3 direction, float damage,
        HashSet<ZDOID> chain, int jump, float multiplier)
    {
        MageTuning tune = new MageTuning(_state);
        GameObject bolt = UnityEngine.Object.Instantiate(
            item.m_shared.m_attack.m_attackProjectile,
            origin,
            Quaternion.LookRotation(direction));
        var projectile = bolt.GetComponent<Projectile>();
        // Only fireball bolts have area damage. Ember and barrage use their tuned radius, and
        // other fireball spells use 2.
        projectile.m_aoe = spell.Staff != "StaffFireball" ? 0f
            : spell.Id == "m_ember" ? tune.EmberBlast
            : spell.Id == "m_barrage" ? tune.BarrageBlast : 2f;
        projectile.m_hitFriendly = false;
        projectile.m_noDamageFriendly = true;
        projectile.m_hitOwner = false;
        projectile.m_adrenaline = 0f;
        projectile.m_spawnOnHit = null;
        projectile.m_randomSpawnOnHit = new List<GameObject>();
        projectile.m_spawnOnTtl = false;
        projectile.m_respawnItemOnHit = false;
        projectile.m_onHit = null;
        // The prefab's CinderSpawner has its pending invokes cancelled and is disabled, so the
        // bolt spawns no cinders of its own.
        CinderSpawner cindered = bolt.GetComponent<CinderSpawner>();
        if (cindered != null)
        {
            cindered.CancelInvoke();
            cindered.enabled = false;
        }
        // The barrage fire patch is placed only by the local player's client. The chain hook below
        // replaces this handler when it is installed.
        if (spell.Id == "m_barrage" && tune.BarrageBurnsGround)
            projectile.m_onHit = (_, point, _) =>
            {
                if (player == Player.m_localPlayer)
                    BeginFirePatch(point, tune.BarrageBlast, 4f, 4f);
            };
        // Lightning bolts live 1 second with no gravity at speed 60. Every other staff gives 4
        // seconds, gravity 1 and speed 25.
        projectile.m_ttl = spell.Staff == "StaffLightning" ? 1 : 4;
        projectile.m_gravity = spell.Staff == "StaffLightning" ? 0 : 1;
        projectile.m_doOwnerRaytest = jump == 0;
        projectile.Setup(player, direction * (spell.Staff == "StaffLightning" ? 60 : 25),
            20f, MageHit(player, spell,
                damage), item, null);
        if (chain != null) MageChainHits.Add(projectile, chain);
        // With a limit of 2, bolts exist at jumps 0, 1 and 2, and only jumps 0 and 1 get a chain
        // hook.
        int limit = spell.Id == "m_frost" ? tune.FrostBounces : tune.ChainJumps;
        if (chain != null && jump < limit)
        {
            bool chained = false;
            projectile.m_onHit = (collider, _, _) =>
            {
                // chained limits each bolt to one jump. It also requires the player to still be
                // local with the mage state holding the spell.
                if (chained || player == null || player != Player.m_localPlayer
                    || ActiveState(player, "mage")?.Has(spell.Id) != true) return;
                chained = true;
                Character struck = collider != null
                    ? collider.GetComponentInParent<Character>() : null;
                if (struck == null || !EnemyHit(player, struck)) return;
                chain.Add(struck.GetZDOID());
                Vector3 from = struck.GetCenterPoint() + Vector3.up * 0.2f;
                float chainReach = spell.Id == "m_frost" ? 6f : tune.ChainRange;
                // Picks the nearest living enemy within chainReach of the struck point that is not
                // already in the chain set and has a clear path.
                Character next = Character.GetAllCharacters()
                    .Where(c => c != null && c.GetHealth() > 0f
                        && EnemyHit(player, c)
                        && !chain.Contains(c.GetZDOID())
                        && Vector3.Distance(from, c.GetCenterPoint()) <= chainReach
                        && ClearPath(from, c))
                    .OrderBy(c => (c.GetCenterPoint() - from).sqrMagnitude)
                    .FirstOrDefault();
                if (next != null)
                {
                    Vector3 heading = (next.GetCenterPoint() - from).normalized;
                    // Frost jumps deal 60% of base damage and ChainHolds keeps full base damage.
                    // Otherwise ClassMagic.Damage is called with 14 on the first jump and 9 after
                    // it.
                    float strength = spell.Id == "m_frost"
                        ? ClassMagic.Damage(_state, spell) * multiplier * 0.6f
                        : tune.ChainHolds ? ClassMagic.Damage(_state, spell) * multiplier
                        : ClassMagic.Damage(_state, spell, jump == 0 ? 14 : 9) * multiplier;
                    // The next bolt starts 0.6 units along the heading from the struck point and
                    // carries the same chain set.
                    SpawnMageProjectile(player, spell, item,
                        from + heading * 0.6f, heading, strength, chain, jump + 1, multiplier);
                }
            };
        }
        return projectile;
    }

    private void DestroySpellUi()
    {
        // Clears the reference and the selecting flag even when there was no UI to destroy.
        if (_spellUi != null) Destroy(_spellUi);
        _spellUi = null;
        _spellSelecting = false;
    }

    /// <summary>
    /// Creates the hint text on first use. Dragonsworn hands off to UpdateDragonHint and returns,
    /// the hunter layout shows regardless of visible, and every other class is gated by visible.
    /// </summary>
    private void UpdateSpellHint(bool visible)
    {
        if (_progressHud == null) return;
        if (_spellHint == null)
            _spellHint = Text(_progressHud, "ClassSpell", "", 320f, -1f, 390f,
                ProgressHudHeight, 15f, _progressHudClass, Pale,
                TextAlignmentOptions.Left);
        if (_state.ClassId == "dragonsworn" && CanProgress)
        {
            UpdateDragonHint();
            return;
        }
        // Outside the dragonsworn layout the whelp bars are hidden.
        if (_dragonHealth != null) _dragonHealth.gameObject.SetActive(false);
        if (_dragonHeight != null) _dragonHeight.gameObject.SetActive(false);
        bool hunter = _state.ClassId == "hunter" && CanProgress;
        _spellHint.fontSize = hunter ? 14 : 15;
        // Hunter height is 56 with the mend line and 42 without. Other classes start at 34, which
        // the general layout resets to 42 or 62 when shown.
        _spellHint.rectTransform.sizeDelta = new Vector2(390f,
            hunter ? (_state.Has("h_mend") ? 56 : 42) : 34);
        // The companion bar stays hidden for non-hunters and while the wolf is fallen.
        if (_hunterHealth != null) _hunterHealth.gameObject.SetActive(
            hunter && !_hunter.Fallen);
        if (hunter)
        {
            _spellHint.gameObject.SetActive(true);
            Character companion = CurrentHunterPet();
            string companionState = CompanionState(_hunterBroken, _hunter.Fallen, _hunter.Remaining(HunterNow), companion, "Wolf");
            long orderWait = _hunter.Cooldown("command", HunterNow);
            // The order line shows, in order of precedence: unavailable, no wolf, cooldown
            // seconds, Ready. The mend line is added only with h_mend.
            _spellHint.text = BindName(CompanionButton) + " · Set upon target · "
                + (_hunterBroken ? "unavailable"
                    : _hunter.Fallen || companion == null ? "no wolf"
                    : orderWait > 0L ? $"{orderWait}s" : "Ready")
                + "\n" + BindName(CompanionButton) + " · Call wolf · " + companionState
                + (_state.Has("h_mend")
                    ? "\n" + "Crouch + " + BindName(CompanionButton) + " · Mend"
                      + (_hunter.Cooldown("mend", HunterNow) > 0
                          ? $" · {_hunter.Cooldown("mend", HunterNow)}s" : "")
                    : "");
            // The companion bar is created once at first need, 180 by 3 units, and only when the
            // fill sprite exists.
            if (_hunterHealth == null && _progressHudFill != null)
                _hunterHealth = Skin(Rect(_progressHud, "CompanionHealth",
                    320f, 39f, 180f, 3f), _progressHudFill,
                    new Color(0.70f, 0.60f, 0.40f, 0.65f));
            if (_hunterHealth != null)
            {
                _hunterHealth.gameObject.SetActive(!_hunter.Fallen);
                // Width follows health: a fraction of 0.5 gives 90 of the 180 units, and the clamp
                // keeps the value between 0 and 1.
                _hunterHealth.rectTransform.sizeDelta = new Vector2(
                    180f * Mathf.Clamp01(_hunter.HealthFraction), 3f);
            }
            return;
        }
        _spellHint.gameObject.SetActive(visible);
        if (!visible) return;
        ClassSpell spell = ClassMagic.Find(_spellSelected);
        // The cooldown is looked up by spell id in unscaled time, and is 0 when no spell is
        // selected.
        float wait = spell == null ? 0f : _spells.Remaining(spell.Id, UnityEngine.Time.unscaledTime);
        bool single = ClassMagic.Single(_state.ClassId);
        // Warlocks with a defense rank see ward remaining against capacity plus a reform
        // countdown. Mages with a rank see current Eitr times efficiency. Everyone else gets no
        // barrier line.
        string barrier = _state.ClassId == "warlock" && DefenseTree.Rank(_state) > 0
            ? string.Format("\nSelf-Ward: {0:0}/{1:0}", _defense.WardRemaining,
                DefenseTree.Capacity(_state, Player.m_localPlayer.GetMaxHealth()))
              + (_defense.WardDelay(UnityEngine.Time.unscaledTime) > 0f
                  ? string.Format(" · Reforms in {0:0}s",
                      _defense.WardDelay(UnityEngine.Time.unscaledTime)) : "")
            : _state.ClassId == "mage" && DefenseTree.Rank(_state) > 0
                ? string.Format("\nEitr Shield: {0:0} absorption",
                    Player.m_localPlayer.GetEitr() * DefenseTree.EitrEfficiency(
                        DefenseTree.Rank(_state)))
            : "";
        _spellHint.rectTransform.sizeDelta = new Vector2(390f,
            barrier.Length > 0 ? 62 : 42);
        // With no spell chosen, the prompt depends on whether the class has a single ability.
        if (spell == null)
        {
            _spellHint.text = single
                ? BindName(CastButton) + " · Ability\nLearn it at a capstone"
                : BindName(SpellSelectorButton) + " · Spells\nLearn your first spell at a capstone";
            _spellHint.text += barrier;
            return;
        }
        float resource = ClassMagic.StaminaCost(_state, spell);
        float eitr = SpellEitrCost(spell);
        // Summon commands are free. Otherwise a stamina cost takes precedence over Eitr.
        string cost = spell.SummonCommand ? "Free" : resource > 0 ? $"{resource:0} stamina" : $"{eitr:0.#} Eitr";
        // Eitr readiness compares against the cost scaled by Game.m_eitrRate.
        bool ready = resource > 0 ? Player.m_localPlayer.HaveStamina(resource)
            : Player.m_localPlayer.GetEitr() >= eitr * Game.m_eitrRate;
        // A running cooldown is shown first. Without one, the line shows readiness or which
        // resource is short.
        string state = wait > 0 ? $"{wait:0.0}s" : ready ? "Ready" : resource > 0f ? "Not enough stamina" : "Not enough Eitr";
        // The hint appears when the next cast is a multiple of four: with _mageCasts at 3, (3 + 1)
        // % 4 is 0.
        string doubleHint = _state.ClassId == "mage" && _state.Has("m_st_double")
                && (_mageCasts + 1) % 4 == 0 ? "  ·  Double cast ready" : "";
        _spellHint.text = BindName(CastButton) + " · " + spell.Name + " · " + cost
            + (spell.HealthFraction > 0f ? " + 10% HP" : "") + doubleHint + "\n"
            + (single ? state : BindName(SpellSelectorButton) + " · Spells  ·  " + state);
        _spellHint.text += barrier;
    }

    /// <summary>
    /// Companion status in order of precedence: unavailable, fallen with countdown, ready to
    /// resummon, live health, ready to call.
    /// </summary>
    private static string CompanionState(bool broken, bool fallen, long remaining, Character pet, string noun) =>
        broken ? "Companion save unavailable"
        : fallen ? (remaining > 0L ? $"Fallen · {remaining}s" : "Ready to resummon")
        : pet != null ? $"{noun} · {pet.GetHealth():0}/{pet.GetMaxHealth():0} HP" : noun + " · Ready to call";

    /// <summary>
    /// The Dragonsworn hint: the stoop and call lines as the hunter's, with the whelp's health
    /// and banked height as two thin bars under them.
    /// </summary>
    private void UpdateDragonHint()
    {
        // The hunter bar is hidden because this layout draws its own bars.
        if (_hunterHealth != null) _hunterHealth.gameObject.SetActive(false);
        DragonTuning tune = new DragonTuning(_state);
        Character whelp = CurrentDragonPet();
        bool warm = _state.Has("dg_warm");
        _spellHint.gameObject.SetActive(true);
        _spellHint.fontSize = 14;
        // Height is 56 with the dg_warm line and 42 without.
        _spellHint.rectTransform.sizeDelta = new Vector2(390f, warm ? 56 : 42);
        string whelpState = CompanionState(_dragonBroken, _dragon.Fallen, _dragon.Remaining(DragonNow), whelp, "Whelp");
        long warmWait = _dragon.Cooldown("warm", DragonNow);
        // Before a stoop is ready, the line shows the banked height against StoopFloor as
        // percentages. Height 0.4 and floor 0.6 read "40% of 60% height".
        _spellHint.text = BindName(CompanionButton) + " · Stoop on target · "
            + (_dragonBroken ? "unavailable"
                : _dragon.Fallen || whelp == null ? "no whelp"
                : _dragonFlight.Ready(tune) ? "Ready"
                : $"{_dragonFlight.Height * 100f:0}% of {tune.StoopFloor * 100f:0}% height")
            + "\n" + BindName(CompanionButton) + " · Call whelp · " + whelpState
            + (warm
                ? "\n" + "Crouch + " + BindName(CompanionButton) + " · Warm the Scales"
                  + (warmWait > 0L ? $" · {warmWait}s" : "")
                : "");
        if (_dragonHealth == null && _progressHudFill != null)
            _dragonHealth = Skin(Rect(_progressHud, "WhelpHealth",
                320f, 39f, 180f, 3f), _progressHudFill,
                new Color(0.70f, 0.60f, 0.40f, 0.65f));
        // The height bar is built once, 5 units below the health bar, with its own colour.
        if (_dragonHeight == null && _progressHudFill != null)
            _dragonHeight = Skin(Rect(_progressHud, "WhelpHeight",
                320f, 44f, 180f, 3f), _progressHudFill,
                new Color(0.55f, 0.75f, 0.95f, 0.65f));
        // Both bars hide while the companion save is broken or the whelp has fallen. Their widths
        // scale 180 units by clamped fractions.
        bool present = !_dragonBroken && !_dragon.Fallen;
        if (_dragonHealth != null)
        {
            _dragonHealth.gameObject.SetActive(present);
            _dragonHealth.rectTransform.sizeDelta = new Vector2(
                180f * Mathf.Clamp01(_dragon.HealthFraction), 3f);
        }
        if (_dragonHeight != null)
        {
            _dragonHeight.gameObject.SetActive(present);
            _dragonHeight.rectTransform.sizeDelta = new Vector2(
                180f * Mathf.Clamp01(_dragonFlight.Height), 3f);
        }
    }

}
