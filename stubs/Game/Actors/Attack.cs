// Stand-in for the game's attacks and projectiles. An Attack (part of a weapon's data) costs stamina
// when it starts; when it triggers it either strikes every destructible thing in reach in front of the
// attacker, or launches its projectile. A Projectile flies under gravity, hits the first valid
// destructible thing its path enters (and everything in its area), then is removed.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Simulates melee strikes and projectile flight with plain physics queries. Unlike the game,
/// nothing here plays the attack animation or spends ammunition, and the OnProjectileHit callback
/// is always told water is false.
/// </summary>
public delegate void OnProjectileHit(Collider collider, Vector3 hitPoint, bool water);

[Serializable]
public class Attack
{
    public string m_attackAnimation = "";
    public int m_attackChainLevels;
    public int m_attackRandomAnimations;
    public float m_attackStamina = 10f;
    public float m_damageMultiplier = 1f;
    public float m_attackRange = 2f;
    public float m_projectileVel = 30f;
    public GameObject m_attackProjectile;
    public EffectList m_triggerEffect = new EffectList();

    private Humanoid m_character;
    private ItemDrop.ItemData m_weapon;

    public Attack Clone() => (Attack)MemberwiseClone();

    /// <summary>Pays the stamina; false (and nothing paid) when the attacker has too little.</summary>
    public bool Start(Humanoid character, ItemDrop.ItemData weapon)
    {
        m_character = character;
        m_weapon = weapon;
        float stamina = GetAttackStamina();
        if (!character.HaveStamina(stamina)) return false;
        character.UseStamina(stamina);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetAttackStamina()
    {
        if (m_attackStamina <= 0f) return 0f;
        float stamina = m_attackStamina;
        m_character.GetSEMan().ModifyAttackStaminaUsage(m_attackStamina, ref stamina);
        return stamina;
    }

    public void OnAttackTrigger()
    {
        Vector3 origin = m_character.GetCenterPoint();
        Vector3 forward = m_character.transform.forward;
        Vector3 aim = m_character.GetLookDir();
        m_triggerEffect.Create(origin, m_character.transform.rotation, null, 1f, -1, m_character.GetZDOID());
        if (m_attackProjectile != null)
        {
            GameObject shot = UnityEngine.Object.Instantiate(m_attackProjectile, origin, Quaternion.LookRotation(aim));
            HitData hit = CreateHit(origin, aim, null);
            hit.m_ranged = true;
            Projectile projectile = shot.GetComponent<Projectile>();
            if (projectile != null) projectile.Setup(m_character, aim * m_projectileVel, 10f, hit, m_weapon, null);
            return;
        }
        Vector3 centre = origin + forward * (m_attackRange * 0.5f);
        var struck = new HashSet<IDestructible>();
        foreach (Collider collider in Physics.OverlapBox(centre, Vector3.one * (m_attackRange * 0.5f), m_character.transform.rotation, -1,
            QueryTriggerInteraction.Ignore))
        {
            IDestructible target = collider.GetComponentInParent<IDestructible>();
            if (target == null || ReferenceEquals(target, m_character) || !struck.Add(target)) continue;
            if (target is Character character && (character.IsDead() || !BaseAI.IsEnemy(m_character, character))) continue;
            Vector3 point = collider.bounds.ClosestPoint(origin);
            target.Damage(CreateHit(point, (point - origin).normalized, collider));
        }
    }

    /// <summary>The weapon's damage for this attack, after the attacker's status effects.</summary>
    private HitData CreateHit(Vector3 point, Vector3 dir, Collider collider)
    {
        Skills.SkillType skill = m_weapon.m_shared.m_skillType;
        var hit = new HitData
        {
            m_damage = m_weapon.GetDamage(),
            m_skill = skill,
            m_skillLevel = m_character is Player player ? player.GetSkillLevel(skill) : 0f,
            m_itemLevel = (short)m_weapon.m_quality,
            m_toolTier = (short)m_weapon.m_shared.m_toolTier,
            m_hitType = m_character.IsPlayer() ? HitData.HitType.PlayerHit : HitData.HitType.EnemyHit,
            m_point = point,
            m_dir = dir,
            m_hitCollider = collider
        };
        hit.m_damage.Modify(m_damageMultiplier);
        hit.SetAttacker(m_character);
        m_character.GetSEMan().ModifyAttack(skill, ref hit);
        return hit;
    }
}

public class Projectile : MonoBehaviour
{
    public float m_ttl = 4f;
    /// <summary>Downward acceleration in m/s².</summary>
    public float m_gravity;
    public float m_aoe;
    public float m_adrenaline;
    public bool m_hitFriendly;
    public bool m_noDamageFriendly;
    public bool m_hitOwner;
    /// <summary>
    /// m_spawnOnTtl, m_respawnItemOnHit, m_spawnOnHit and m_randomSpawnOnHit are read nowhere in
    /// this stub, whereas the game's projectile spawns these objects when it hits or runs out of
    /// time.
    /// </summary>
    public bool m_spawnOnTtl;
    public bool m_respawnItemOnHit;
    public bool m_doOwnerRaytest;
    public GameObject m_spawnOnHit;
    public List<GameObject> m_randomSpawnOnHit = new List<GameObject>();
    public EffectList m_hitEffects = new EffectList();
    public OnProjectileHit m_onHit;

    private Character m_owner;
    private Vector3 m_vel;
    private HitData m_originalHitData;
    private float m_age;
    private bool m_didHit;

    /// <summary>
    /// Unlike the game's Setup, hitNoise, item and ammo are ignored here: no noise is raised and no
    /// item is kept to drop again on hit.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo)
    {
        m_owner = owner;
        m_vel = velocity;
        m_originalHitData = hitData;
        if (velocity.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(velocity);
    }

    /// <summary>The owner is hit only with m_hitOwner, and non-enemies only with m_hitFriendly.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsValidTarget(IDestructible destr)
    {
        if (!(destr is Character character)) return true;
        if (character.IsDead()) return false;
        if (character == m_owner) return m_hitOwner;
        return m_owner == null || m_hitFriendly || BaseAI.IsEnemy(m_owner, character);
    }

    private void Update()
    {
        if (m_didHit) return;
        float dt = Time.deltaTime;
        m_age += dt;
        m_vel += Vector3.down * (m_gravity * dt);
        Vector3 from = transform.position;
        Vector3 step = m_vel * dt;
        RaycastHit[] hits = Physics.RaycastAll(from, step, step.magnitude, -1, QueryTriggerInteraction.Ignore);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            IDestructible destr = hit.collider.GetComponentInParent<IDestructible>();
            // Those it may not hit are flown through.
            if (destr != null && !IsValidTarget(destr)) continue;
            OnHit(hit.collider, hit.point, destr);
            return;
        }
        transform.position = from + step;
        if (m_vel.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(m_vel);
        if (m_age >= m_ttl) Remove();
    }

    private void OnHit(Collider collider, Vector3 point, IDestructible destr)
    {
        m_didHit = true;
        transform.position = point;
        var struck = new HashSet<IDestructible>();
        if (destr != null)
        {
            struck.Add(destr);
            destr.Damage(HitAt(point, collider));
        }
        if (m_aoe > 0f)
        {
            foreach (Collider near in Physics.OverlapBox(point, Vector3.one * m_aoe, Quaternion.identity, -1, QueryTriggerInteraction.Ignore))
            {
                IDestructible other = near.GetComponentInParent<IDestructible>();
                if (other == null || struck.Contains(other) || !IsValidTarget(other)) continue;
                struck.Add(other);
                other.Damage(HitAt(near.bounds.ClosestPoint(point), near));
            }
        }
        m_hitEffects.Create(point, Quaternion.identity);
        m_onHit?.Invoke(collider, point, false);
        Remove();
    }

    private HitData HitAt(Vector3 point, Collider collider)
    {
        HitData hit = m_originalHitData != null ? m_originalHitData.Clone() : new HitData();
        hit.m_point = point;
        hit.m_dir = m_vel.normalized;
        hit.m_hitCollider = collider;
        return hit;
    }

    private void Remove()
    {
        m_didHit = true;
        Removal.Remove(gameObject);
    }
}
