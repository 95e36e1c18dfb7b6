// Stand-in for the game's Character: a living creature or player with health, status effects,
// stagger, push-back, jumping and plain walking over the ground. A hit goes
// Damage -> RPC_Damage (block, status effects, armour) -> ApplyDamage (health) -> OnDeath at zero.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Keeps health, stagger, push-back and falling in local fields. Unlike the game, it shows no
/// damage or heal numbers, and m_defeatSetGlobalKey and m_bossEvent are read nowhere, so a boss's
/// death sets no global key.
/// </summary>
public class Character : MonoBehaviour, IDestructible
{
    public enum Faction
    {
        Players,
        AnimalsVeg,
        ForestMonsters,
        MountainMonsters,
        Undead,
        Boss
    }

    private static readonly List<Character> s_characters = new List<Character>();

    public string m_name = "";
    public Faction m_faction = Faction.AnimalsVeg;
    public bool m_boss;
    public bool m_dontHideBossHud;
    public string m_bossEvent = "";
    public string m_defeatSetGlobalKey = "";
    public bool m_tamed;
    public bool m_flying;
    /// <summary>Maximum health at level 1.</summary>
    public float m_health = 10f;
    public float m_speed = 4f;
    public float m_jumpForce = 8f;
    /// <summary>Seconds in which passive regeneration refills all health; zero for none.</summary>
    public float m_regenAllHPTime = 3600f;
    /// <summary>Stagger sets in when the stagger damage taken reaches this share of max health.</summary>
    public float m_staggerDamageFactor = 0.5f;

    protected ZNetView m_nview;
    protected SEMan m_seman;
    protected Rigidbody m_body;
    protected BaseAI m_baseAI;
    protected HitData m_lastHit;
    protected Vector3 m_moveDir;
    protected Vector3 m_lookDir = Vector3.forward;
    protected float m_noiseRange;
    protected bool m_dead;
    private Collider m_collider;
    private float m_maxHealth;
    private float m_currentHealth;
    private float m_staggerDamage;
    private float m_staggerUntil = -1f;
    private Vector3 m_pushForce;
    private bool m_onGround = true;
    private float m_groundY;
    private float m_fallFrom;

    public static List<Character> GetAllCharacters() => s_characters;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Awake()
    {
        s_characters.Add(this);
        m_nview = GetComponent<ZNetView>();
        m_body = GetComponent<Rigidbody>();
        m_baseAI = GetComponent<BaseAI>();
        m_collider = GetComponentInChildren<Collider>();
        m_seman = new SEMan(this);
        m_maxHealth = m_health;
        m_currentHealth = m_health;
        m_groundY = transform.position.y;
        m_lookDir = transform.forward;
    }

    protected virtual void OnDestroy() => s_characters.Remove(this);

    protected virtual void Update()
    {
        if (!Owned() || m_dead) return;
        float dt = Time.deltaTime;
        m_seman.Update(dt);
        if (m_staggerDamage > 0f)
            m_staggerDamage = Mathf.Max(0f, m_staggerDamage - GetMaxHealth() * m_staggerDamageFactor * 0.2f * dt);
        UpdateMotion(dt);
    }

    /// <summary>Walks along the move direction at the status-effect-modified speed, takes push-back, and
    /// with a rigidbody rises and falls under gravity; landing from high up hurts.</summary>
    private void UpdateMotion(float dt)
    {
        Vector3 position = transform.position;
        if (m_moveDir.sqrMagnitude > 0.0001f && !IsStaggering())
        {
            float speed = m_speed * (1f + GetEquipmentMovementModifier());
            m_seman.ModifySpeed(m_speed, ref speed, this, m_moveDir);
            position += m_moveDir.normalized * Mathf.Max(0f, speed) * dt;
        }
        position += m_pushForce * dt;
        m_pushForce *= Mathf.Max(0f, 1f - 4f * dt);
        m_noiseRange = (m_moveDir.sqrMagnitude > 0.0001f ? 15f : 5f) * (IsCrouching() ? 0.5f : 1f);

        // Unlike the game, which moves characters through Unity's rigidbody physics, this stub
        // sets the position directly. The height comes from ZoneSystem's ground height, or from
        // the last height stood on when that call fails.
        float ground = ZoneSystem.instance != null && ZoneSystem.instance.GetGroundHeight(position, out float height) ? height : m_groundY;
        if (m_body != null && !m_flying)
        {
            Vector3 velocity = m_body.linearVelocity;
            if (velocity.y > 0f || position.y > ground + 0.01f)
            {
                if (m_onGround) m_fallFrom = position.y;
                m_onGround = false;
                velocity.y -= 20f * dt;
                position.y += velocity.y * dt;
                m_fallFrom = Mathf.Max(m_fallFrom, position.y);
            }
            if (position.y <= ground)
            {
                position.y = ground;
                velocity.y = 0f;
                if (!m_onGround) Land(m_fallFrom - ground);
                m_onGround = true;
            }
            m_body.linearVelocity = velocity;
        }
        else if (!m_flying)
        {
            position.y = ground;
        }
        if (m_onGround) m_groundY = position.y;
        transform.position = position;
    }

    /// <summary>A fall of more than 4 m costs 8 health per further metre, before status effects.</summary>
    private void Land(float fall)
    {
        if (fall <= 4f) return;
        float damage = (fall - 4f) * 8f;
        m_seman.ModifyFallDamage(damage, ref damage);
        if (damage <= 0f) return;
        var hit = new HitData { m_hitType = HitData.HitType.Fall, m_point = transform.position, m_dir = Vector3.down, m_blockable = false, m_dodgeable = false };
        hit.m_damage.m_damage = damage;
        Damage(hit);
    }

    protected bool Owned() => m_nview == null || (m_nview.IsValid() && m_nview.IsOwner());

    // ---- damage ----

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (m_nview != null && !m_nview.IsValid()) return;
        RPC_Damage(m_nview != null ? m_nview.GetZDO().GetOwner() : 0L, hit);
    }

    /// <summary>On the owner: dodge, block, status effects, armour, then health; then stagger and push-back.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (!Owned() || m_dead || GetHealth() <= 0f || IsTeleporting() || InCutscene()) return;
        if (hit.m_dodgeable && IsDodgeInvincible()) return;
        Character attacker = hit.GetAttacker();
        // Players do not hurt each other.
        if (attacker != null && attacker != this && attacker.IsPlayer() && IsPlayer()) return;
        if (hit.m_blockable && this is Humanoid humanoid && humanoid.IsBlocking()) humanoid.BlockAttack(hit, attacker);
        m_seman.OnDamaged(hit, attacker);
        hit.ApplyArmor(GetBodyArmor());
        m_lastHit = hit;
        ApplyDamage(hit, true, true, HitData.DamageModifier.Normal);
        if (attacker is Player player && hit.m_skill != Skills.SkillType.None) player.RaiseSkill(hit.m_skill, hit.m_skillRaiseAmount);
        if (!m_dead)
        {
            float stagger = hit.m_damage.GetTotalPhysicalDamage() * hit.m_staggerMultiplier;
            if (stagger > 0f) AddStaggerDamage(stagger, hit.m_dir, hit);
            if (hit.m_pushForce > 0f)
            {
                Vector3 push = hit.m_dir * hit.m_pushForce;
                AddPushbackForce(ref push);
            }
        }
        OnDamaged(hit);
    }

    /// <summary>Reads the hit's total twice: once to skip empty hits, and once for the amount taken.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod = HitData.DamageModifier.Normal)
    {
        if (m_dead || hit.GetTotalDamage() <= 0f) return;
        float damage = hit.GetTotalDamage();
        SetHealth(GetHealth() - damage);
        if (GetHealth() <= 0f) OnDeath();
    }

    public virtual void OnDamaged(HitData hit) { }

    /// <summary>Drops the loot and removes the creature.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeath()
    {
        m_dead = true;
        CharacterDrop drop = GetComponent<CharacterDrop>();
        if (drop != null) drop.OnDeath();
        Removal.Remove(gameObject);
    }

    /// <summary>True when this damage made the character stagger.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddStaggerDamage(float damage, Vector3 forceDirection, HitData hit)
    {
        if (m_staggerDamageFactor <= 0f || damage <= 0f) return false;
        m_staggerDamage += damage;
        if (m_staggerDamage < GetMaxHealth() * m_staggerDamageFactor) return false;
        m_staggerDamage = 0f;
        m_staggerUntil = Time.time + 1f;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPushbackForce(ref Vector3 pushForce) => m_pushForce += pushForce;

    // ---- health ----

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Heal(float hp, bool showText = true)
    {
        if (hp <= 0f || m_dead) return;
        RPC_Heal(m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetOwner() : 0L, hp, showText);
    }

    /// <summary>
    /// showText has no effect in this stub, while the game shows the healed amount as floating
    /// text.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Heal(long sender, float hp, bool showText)
    {
        if (!Owned() || m_dead) return;
        SetHealth(Mathf.Min(GetHealth() + hp, GetMaxHealth()));
    }

    public float GetHealth() => m_currentHealth;

    public void SetHealth(float health) => m_currentHealth = Mathf.Min(health, GetMaxHealth());

    public float GetMaxHealth() => m_maxHealth;

    public void SetMaxHealth(float health)
    {
        m_maxHealth = health;
        if (m_currentHealth > health) m_currentHealth = health;
    }

    public float GetHealthPercentage() => m_maxHealth > 0f ? m_currentHealth / m_maxHealth : 0f;

    /// <summary>Each level above the first adds the base health once more.</summary>
    public void SetLevel(int level)
    {
        SetMaxHealth(m_health * Mathf.Max(1, level));
        SetHealth(GetMaxHealth());
    }

    public bool IsDead() => m_dead;

    public virtual float GetBodyArmor() => 0f;

    // ---- stamina (players have a pool; creatures never run out) ----

    public virtual void AddStamina(float v) { }

    public virtual void UseStamina(float stamina) { }

    public virtual bool HaveStamina(float amount = 0f) => true;

    public virtual float GetStaminaPercentage() => 1f;

    // ---- movement ----

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Jump(bool force = false)
    {
        if (!force && (!IsOnGround() || m_dead || InAttack() || InDodge() || IsEncumbered() || IsKnockedBack() || IsStaggering() || !HaveStamina())) return;
        Vector3 velocity = m_body != null ? m_body.linearVelocity : Vector3.zero;
        velocity.y = m_jumpForce;
        ForceJump(velocity, true);
    }

    /// <summary>Sets off upwards at this velocity; the jump costs what OnJump charges.</summary>
    public void ForceJump(Vector3 velocity, bool effects = true)
    {
        if (m_body == null) return;
        m_body.linearVelocity = velocity;
        if (m_onGround) m_fallFrom = transform.position.y;
        m_onGround = false;
        OnJump();
    }

    public virtual void OnJump() { }

    public void SetMoveDir(Vector3 dir) => m_moveDir = dir;

    public void SetLookDir(Vector3 dir)
    {
        if (dir.sqrMagnitude > 0.0001f) m_lookDir = dir.normalized;
    }

    internal Vector3 GetLookDir() => m_lookDir;

    public Quaternion GetLookYaw()
    {
        Vector3 flat = new Vector3(m_lookDir.x, 0f, m_lookDir.z);
        return flat.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(flat.normalized) : transform.rotation;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetEquipmentMovementModifier() => this is Humanoid humanoid ? humanoid.EquipmentMovementModifier() : 0f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetNoiseRange()
    {
        float noise = m_noiseRange;
        m_seman.ModifyNoise(m_noiseRange, ref noise);
        return noise;
    }

    public Vector3 GetCenterPoint() => m_collider != null ? m_collider.bounds.center : transform.position + Vector3.up;

    public Vector3 GetEyePoint()
    {
        if (m_collider == null) return transform.position + Vector3.up * 1.6f;
        Bounds bounds = m_collider.bounds;
        return new Vector3(bounds.center.x, bounds.max.y - 0.2f, bounds.center.z);
    }

    public ZDOID GetZDOID() => m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None;

    public SEMan GetSEMan() => m_seman;

    public BaseAI GetBaseAI() => m_baseAI;

    // ---- state ----

    public bool IsPlayer() => this is Player;

    public bool IsBoss() => m_boss;

    public bool IsTamed() => m_tamed;

    public void SetTamed(bool tamed)
    {
        m_tamed = tamed;
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_tamed, tamed);
    }

    public bool IsOnGround() => m_onGround || m_flying;

    public bool IsFlying() => m_flying;

    public bool IsStaggering() => Time.time < m_staggerUntil;

    public bool IsKnockedBack() => m_pushForce.sqrMagnitude > 1f;

    /// <summary>There is no water in the stand-in world.</summary>
    public bool IsSwimming() => false;

    public virtual bool IsEncumbered() => false;

    public virtual bool InAttack() => false;

    public virtual bool InDodge() => false;

    public virtual bool IsDodgeInvincible() => false;

    public virtual bool IsBlocking() => false;

    public virtual bool IsCrouching() => false;

    public virtual bool InCutscene() => false;

    public virtual bool IsTeleporting() => false;
}
