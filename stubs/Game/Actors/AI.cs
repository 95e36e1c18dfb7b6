// Stand-in for the game's creature behaviour: BaseAI (sight, hearing, alertness, patrol point and
// passive regeneration, run each frame on the owner), MonsterAI (picks the nearest enemy it sees or
// hears, chases and attacks it, or a static target, or follows its leader), Tameable (commands),
// Procreation (tame pairs breed), CharacterDrop (loot on death) and the data-only SpawnAbility and
// CinderSpawner.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class BaseAI : MonoBehaviour
{
    public float m_viewRange = 30f;
    public float m_viewAngle = 90f;
    public string m_spawnMessage = "";
    public string m_alertedMessage = "";
    public string m_deathMessage = "";

    protected Character m_character;
    protected ZNetView m_nview;
    protected bool m_alerted;
    protected bool m_patrol;
    protected Vector3 m_patrolPoint;
    private float m_regenTimer;

    protected virtual void Awake()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
    }

    private void Update()
    {
        if (m_character == null || m_character.IsDead()) return;
        if (m_nview != null && (!m_nview.IsValid() || !m_nview.IsOwner())) return;
        float dt = Time.deltaTime;
        UpdateRegeneration(dt);
        UpdateAI(dt);
    }

    /// <summary>Heals, once a second, the share of max health that refills it all in m_regenAllHPTime.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRegeneration(float dt)
    {
        m_regenTimer += dt;
        if (m_regenTimer < 1f) return;
        float elapsed = m_regenTimer;
        m_regenTimer = 0f;
        if (m_character.m_regenAllHPTime > 0f && m_character.GetHealth() < m_character.GetMaxHealth())
            m_character.Heal(m_character.GetMaxHealth() * elapsed / m_character.m_regenAllHPTime, false);
    }

    /// <summary>Walks to the patrol point, if there is one.</summary>
    public virtual void UpdateAI(float dt)
    {
        if (m_patrol) MoveTowards(m_patrolPoint, 2f);
        else StopMoving();
    }

    /// <summary>Players and tame creatures are on one side, everything else on the other.</summary>
    public static bool IsEnemy(Character a, Character b)
    {
        if (a == null || b == null || a == b) return false;
        return OnPlayersSide(a) != OnPlayersSide(b);
    }

    private static bool OnPlayersSide(Character c) => c.IsPlayer() || c.IsTamed() || c.m_faction == Character.Faction.Players;

    public bool IsEnemy(Character other) => IsEnemy(m_character, other);

    public bool CanSeeTarget(Character target) =>
        CanSeeTarget(transform, m_character.GetEyePoint(), m_viewRange, m_viewAngle, m_alerted, false, target);

    /// <summary>In range (shortened by a player's stealth), within the view cone unless alerted, and not
    /// behind a wall or rock.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSeeTarget(Transform me, Vector3 eyePoint, float viewRange, float viewAngle, bool alerted, bool passiveAggressive,
        Character target)
    {
        if (target == null) return false;
        Vector3 to = target.GetCenterPoint() - eyePoint;
        float range = viewRange * (target is Player player ? player.GetStealthFactor() : 1f);
        if (to.magnitude > range) return false;
        if (!alerted && Vector3.Angle(me.forward, to) > viewAngle * 0.5f) return false;
        return !Physics.Linecast(eyePoint, target.GetCenterPoint(), LayerMask.GetMask("static_solid", "piece"), QueryTriggerInteraction.Ignore);
    }

    /// <summary>Within the target's noise range.</summary>
    public bool CanHearTarget(Character target) =>
        target != null && Vector3.Distance(target.transform.position, transform.position) <= target.GetNoiseRange();

    public bool IsAlerted() => m_alerted;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAlerted(bool alert) => m_alerted = alert;

    public void SetPatrolPoint(Vector3 point)
    {
        m_patrol = true;
        m_patrolPoint = point;
    }

    /// <summary>There is no navigation mesh: a path exists when no wall or rock stands in the straight way.</summary>
    public bool HavePath(Vector3 target) =>
        !Physics.Linecast(transform.position + Vector3.up, target + Vector3.up, LayerMask.GetMask("static_solid", "piece"), QueryTriggerInteraction.Ignore);

    protected void MoveTowards(Vector3 point, float stopDistance)
    {
        Vector3 dir = point - transform.position;
        dir.y = 0f;
        if (dir.magnitude <= stopDistance)
        {
            StopMoving();
            return;
        }
        m_character.SetMoveDir(dir.normalized);
        m_character.SetLookDir(dir);
        transform.rotation = Quaternion.LookRotation(dir.normalized);
    }

    protected void StopMoving() => m_character.SetMoveDir(Vector3.zero);
}

public class MonsterAI : BaseAI
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();

    private Character m_targetCreature;
    private StaticTarget m_targetStatic;
    private GameObject m_follow;
    // Kept for the callers; there is no day/night despawning or event bookkeeping in the stand-in.
    private bool m_despawnInDay;
    private bool m_eventCreature;

    /// <summary>Chases and attacks the target creature it senses, else the static target, else follows
    /// its leader, else patrols.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void UpdateAI(float dt)
    {
        Humanoid humanoid = m_character as Humanoid;
        UpdateTarget(humanoid, dt, out bool canHearTarget, out bool canSeeTarget);
        if (m_targetCreature != null && (canHearTarget || canSeeTarget))
            Engage(humanoid, m_targetCreature.transform.position, m_targetCreature);
        else if (m_targetStatic != null)
            Engage(humanoid, m_targetStatic.transform.position, null);
        else if (m_follow != null)
            MoveTowards(m_follow.transform.position, 3f);
        else
            base.UpdateAI(dt);
    }

    private void Engage(Humanoid humanoid, Vector3 position, Character target)
    {
        ItemDrop.ItemData weapon = humanoid != null ? humanoid.GetCurrentWeapon() : null;
        float reach = weapon != null ? weapon.m_shared.m_attack.m_attackRange : 2f;
        MoveTowards(position, reach * 0.8f);
        if (humanoid != null && Vector3.Distance(transform.position, position) <= reach) humanoid.StartAttack(target, false);
    }

    /// <summary>Keeps a living target; without one, takes the nearest enemy it can see or hear.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateTarget(Humanoid humanoid, float dt, out bool canHearTarget, out bool canSeeTarget)
    {
        if (m_targetCreature != null && m_targetCreature.IsDead()) m_targetCreature = null;
        if (m_targetCreature == null)
        {
            float best = float.MaxValue;
            foreach (Character other in Character.GetAllCharacters())
            {
                if (other.IsDead() || !IsEnemy(other) || !(CanSeeTarget(other) || CanHearTarget(other))) continue;
                float distance = Vector3.Distance(other.transform.position, transform.position);
                if (distance >= best) continue;
                best = distance;
                m_targetCreature = other;
            }
        }
        canHearTarget = m_targetCreature != null && CanHearTarget(m_targetCreature);
        canSeeTarget = m_targetCreature != null && CanSeeTarget(m_targetCreature);
        if (canHearTarget || canSeeTarget) SetAlerted(true);
    }

    public void Alert() => SetAlerted(true);

    public void SetFollowTarget(GameObject go) => m_follow = go;

    public GameObject GetFollowTarget() => m_follow;

    public void ResetPatrolPoint() => SetPatrolPoint(transform.position);

    public void SetDespawnInDay(bool despawn) => m_despawnInDay = despawn;

    public void SetEventCreature(bool eventCreature) => m_eventCreature = eventCreature;
}

public class Tameable : MonoBehaviour
{
    public bool m_commandable = true;
    public float m_unsummonDistance;
    public float m_unsummonOnOwnerLogoutSeconds;

    private Character m_character;
    private ZNetView m_nview;

    private void Awake()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
    }

    public void Command(Humanoid user, bool message = true) =>
        RPC_Command(m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetOwner() : 0L, user.GetZDOID(), message);

    /// <summary>A tame creature told by a character follows it, or stays if it already followed it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Command(long sender, ZDOID characterID, bool message)
    {
        MonsterAI ai = GetComponent<MonsterAI>();
        GameObject user = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(characterID) : null;
        if (!m_commandable || !m_character.IsTamed() || ai == null || user == null) return;
        bool following = ai.GetFollowTarget() == user;
        ai.ResetPatrolPoint();
        ai.SetFollowTarget(following ? null : user);
        Player player = user.GetComponent<Player>();
        if (message && player != null) player.Message(MessageHud.MessageType.Center, m_character.m_name + (following ? " stays" : " follows"));
    }
}

/// <summary>Every m_updateInterval seconds a tame creature with a tame partner of its kind close by
/// breeds, while there are fewer than m_maxCreatures of its kind around.</summary>
public class Procreation : MonoBehaviour
{
    public float m_updateInterval = 10f;
    public float m_partnerCheckRange = 4f;
    public float m_totalCheckRange = 10f;
    public int m_maxCreatures = 4;
    public GameObject m_offspring;

    private Character m_character;
    private float m_timer;

    private void Awake() => m_character = GetComponent<Character>();

    private void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer < m_updateInterval) return;
        m_timer = 0f;
        Procreate();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Procreate()
    {
        if (m_character == null || !m_character.IsTamed() || m_offspring == null) return;
        int kin = 0;
        bool partner = false;
        foreach (Character other in Character.GetAllCharacters())
        {
            if (other == m_character || other.m_name != m_character.m_name) continue;
            float distance = Vector3.Distance(other.transform.position, transform.position);
            if (distance <= m_totalCheckRange) kin++;
            if (distance <= m_partnerCheckRange && other.IsTamed()) partner = true;
        }
        if (!partner || kin + 1 >= m_maxCreatures) return;
        GameObject young = Instantiate(m_offspring, transform.position + transform.forward, transform.rotation);
        Character child = young.GetComponent<Character>();
        if (child != null) child.SetTamed(true);
    }
}

public class CharacterDrop : MonoBehaviour
{
    [Serializable]
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
    }

    public List<Drop> m_drops = new List<Drop>();

    /// <summary>Each drop that passes its chance, with an amount between its minimum and maximum.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<KeyValuePair<GameObject, int>> GenerateDropList()
    {
        var list = new List<KeyValuePair<GameObject, int>>();
        foreach (Drop drop in m_drops)
        {
            if (drop.m_prefab == null || UnityEngine.Random.value > drop.m_chance) continue;
            int amount = UnityEngine.Random.Range(drop.m_amountMin, drop.m_amountMax + 1);
            if (amount > 0) list.Add(new KeyValuePair<GameObject, int>(drop.m_prefab, amount));
        }
        return list;
    }

    /// <summary>Puts the loot on the ground: an item as one stack, anything else once per unit.</summary>
    public void OnDeath()
    {
        foreach (KeyValuePair<GameObject, int> drop in GenerateDropList())
        {
            bool item = drop.Key.GetComponent<ItemDrop>() != null;
            for (int i = 0; i < (item ? 1 : drop.Value); i++)
            {
                GameObject spawned = Instantiate(drop.Key, transform.position + Vector3.up * 0.5f, Quaternion.identity);
                if (item) spawned.GetComponent<ItemDrop>().m_itemData.m_stack = drop.Value;
            }
        }
    }
}

/// <summary>What a summoning projectile raises, and the effect played when it does.</summary>
public class SpawnAbility : MonoBehaviour
{
    public GameObject[] m_spawnPrefab = new GameObject[0];
    public EffectList m_spawnEffects = new EffectList();
}

/// <summary>Drops burning cinders from a flying fire bolt; nothing burns in the stand-in world.</summary>
public class CinderSpawner : MonoBehaviour
{
}
