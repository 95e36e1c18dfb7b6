// Stand-in for the game's Player: the local player character with stamina and eitr pools that drain
// and regenerate through the SEMan hooks, base health/stamina totals (there is no food here), skills,
// dodging, running and sneaking, custom data saved to and loaded from a ZPackage, and death and
// respawn. Also PlayerController (keys to controls), GameCamera (mouse capture) and ZCursor.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();

    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
    public float m_maxInteractDistance = 5f;
    public float m_maxCarryWeight = 300f;
    public float m_baseHP = 25f;
    public float m_baseStamina = 50f;
    public float m_baseHealthRegen = 1f;
    public float m_staminaRegen = 6f;
    public float m_staminaRegenDelay = 1f;
    public float m_eitrRegen = 2f;
    public float m_runStaminaDrain = 10f;
    public float m_sneakStaminaDrain = 5f;
    public float m_jumpStaminaUsage = 10f;
    public float m_dodgeStaminaUsage = 10f;

    private readonly Skills m_skills = new Skills();
    private float m_stamina;
    private float m_maxStamina;
    private float m_eitr;
    private float m_maxEitr;
    private float m_lastStaminaUse = -1000f;
    private float m_foodTimer;
    private float m_dodgeUntil = -1f;
    private bool m_running;
    private bool m_crouching;

    public static List<Player> GetAllPlayers() => s_players;

    public override void Awake()
    {
        base.Awake();
        s_players.Add(this);
        UpdateFood(0f, true);
        SetHealth(GetMaxHealth());
        m_stamina = m_maxStamina;
        m_eitr = m_maxEitr;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    protected override void Update()
    {
        base.Update();
        if (!Owned() || m_dead) return;
        float dt = Time.deltaTime;
        UpdateStamina(dt);
        if (m_maxEitr > 0f && m_eitr < m_maxEitr)
        {
            float multiplier = 1f;
            m_seman.ModifyEitrRegen(ref multiplier);
            m_eitr = Mathf.Min(m_maxEitr, m_eitr + m_eitrRegen * multiplier * dt);
        }
        UpdateFood(dt, false);
    }

    /// <summary>Running and sneaking drain stamina while moving; after a pause without use it refills.</summary>
    private void UpdateStamina(float dt)
    {
        if (m_moveDir.sqrMagnitude > 0.0001f && (m_running || m_crouching))
        {
            float use = (m_crouching ? m_sneakStaminaDrain : m_runStaminaDrain) * dt;
            if (m_crouching) m_seman.ModifySneakStaminaUsage(use, ref use);
            else m_seman.ModifyRunStaminaDrain(use, ref use);
            UseStamina(use);
            if (m_stamina <= 0f) m_running = false;
        }
        if (Time.time - m_lastStaminaUse < m_staminaRegenDelay || m_stamina >= m_maxStamina) return;
        float multiplier = 1f;
        m_seman.ModifyStaminaRegen(ref multiplier);
        m_stamina = Mathf.Min(m_maxStamina, m_stamina + m_staminaRegen * multiplier * dt);
    }

    /// <summary>Once a second (or at once when forced) the totals set the maximums; health regenerates.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFood(float dt, bool forceUpdate)
    {
        m_foodTimer += dt;
        if (!forceUpdate && m_foodTimer < 1f) return;
        float elapsed = m_foodTimer;
        m_foodTimer = 0f;
        GetTotalFoodValue(out float hp, out float stamina, out float eitr);
        SetMaxHealth(hp, true);
        SetMaxStamina(stamina, true);
        SetMaxEitr(eitr, true);
        if (forceUpdate || GetHealth() >= GetMaxHealth()) return;
        float multiplier = 1f;
        m_seman.ModifyHealthRegen(ref multiplier);
        Heal(m_baseHealthRegen * multiplier * elapsed, false);
    }

    /// <summary>The base totals: this stand-in has no food.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = m_baseHP;
        stamina = m_baseStamina;
        eitr = 0f;
    }

    /// <summary>
    /// The flashBar argument is ignored here and in SetMaxStamina and SetMaxEitr, so no HUD bar
    /// flashes as it does in the game.
    /// </summary>
    public void SetMaxHealth(float health, bool flashBar) => SetMaxHealth(health);

    // ---- stamina ----

    public void SetMaxStamina(float stamina, bool flashBar)
    {
        m_maxStamina = Mathf.Max(0f, stamina);
        m_stamina = Mathf.Min(m_stamina, m_maxStamina);
    }

    public float GetStamina() => m_stamina;

    public override float GetStaminaPercentage() => m_maxStamina > 0f ? m_stamina / m_maxStamina : 0f;

    public override bool HaveStamina(float amount = 0f) => m_stamina > amount;

    public override void AddStamina(float v) => m_stamina = Mathf.Clamp(m_stamina + v, 0f, m_maxStamina);

    public override void UseStamina(float stamina)
    {
        if (stamina <= 0f) return;
        // The RPC method runs directly on this object instead of being sent over the network to
        // the ZDO's owner as in the game; the sender passed is the owner's id, or 0 without a
        // valid view.
        RPC_UseStamina(m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetOwner() : 0L, stamina);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_UseStamina(long sender, float v)
    {
        m_stamina = Mathf.Max(0f, m_stamina - v);
        m_lastStaminaUse = Time.time;
    }

    // ---- eitr ----

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMaxEitr(float eitr, bool flashBar)
    {
        m_maxEitr = Mathf.Max(0f, eitr);
        m_eitr = Mathf.Min(m_eitr, m_maxEitr);
    }

    public float GetEitr() => m_eitr;

    public float GetMaxEitr() => m_maxEitr;

    public void AddEitr(float v) => m_eitr = Mathf.Clamp(m_eitr + v, 0f, m_maxEitr);

    public void UseEitr(float eitr)
    {
        if (eitr <= 0f) return;
        // As with stamina, the eitr RPC is called locally rather than sent to the owner over the
        // network.
        RPC_UseEitr(m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetOwner() : 0L, eitr);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_UseEitr(long sender, float v) => m_eitr = Mathf.Max(0f, m_eitr - v);

    /// <summary>Paying with health (not a hit): it can still kill.</summary>
    public void UseHealth(float hp)
    {
        if (hp <= 0f || m_dead) return;
        SetHealth(GetHealth() - hp);
        if (GetHealth() <= 0f) OnDeath();
    }

    // ---- skills ----

    public float GetSkillLevel(Skills.SkillType skill) => m_skills.GetSkillLevel(skill);

    public float GetSkillFactor(Skills.SkillType skill) => m_skills.GetSkillFactor(skill);

    public void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
        if (m_skills.RaiseSkill(skill, value)) OnSkillLevelup(skill, m_skills.GetSkillLevel(skill));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSkillLevelup(Skills.SkillType skill, float level) =>
        Message(MessageHud.MessageType.TopLeft, "Skill improved " + skill + ": " + level);

    // ---- controls and state ----

    public void SetControls(Vector3 moveDir, bool run, bool crouch, bool block)
    {
        m_moveDir = moveDir;
        m_running = run && !crouch;
        m_crouching = crouch;
        m_blocking = block;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput() => !m_dead && !InCutscene() && !IsTeleporting();

    /// <summary>A quick side step of 3 m that makes the player untouchable for 0.7 s.</summary>
    public void Dodge(Vector3 dodgeDir)
    {
        if (m_dead || InDodge() || InAttack() || !IsOnGround()) return;
        float stamina = m_dodgeStaminaUsage;
        m_seman.ModifyDodgeStaminaUsage(m_dodgeStaminaUsage, ref stamina);
        if (stamina > 0f && !HaveStamina(stamina)) return;
        UseStamina(stamina);
        m_dodgeUntil = Time.time + 0.7f;
        Vector3 flat = new Vector3(dodgeDir.x, 0f, dodgeDir.z);
        if (flat.sqrMagnitude > 0.0001f) transform.position += flat.normalized * 3f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnJump()
    {
        float stamina = m_jumpStaminaUsage;
        m_seman.ModifyJumpStaminaUsage(m_jumpStaminaUsage, ref stamina);
        UseStamina(stamina);
    }

    public override bool InDodge() => Time.time < m_dodgeUntil;

    public override bool IsDodgeInvincible() => InDodge();

    public override bool IsCrouching() => m_crouching;

    /// <summary>How far away enemies can see the player, as a share of their view range: half when sneaking.</summary>
    public float GetStealthFactor()
    {
        float stealth = m_crouching ? 0.5f : 1f;
        m_seman.ModifyStealth(stealth, ref stealth);
        return stealth;
    }

    public override bool IsEncumbered() => m_inventory.GetTotalWeight() > m_maxCarryWeight;

    public float GetMaxCarryWeight() => m_maxCarryWeight;

    /// <summary>
    /// InIntro, InPlaceMode and IsDebugFlying always give false in this stub, while the game
    /// reports whether the player is really in the intro, placing a build piece or debug flying.
    /// </summary>
    public bool InIntro() => false;

    public bool InPlaceMode() => false;

    public bool IsDebugFlying() => false;

    /// <summary>
    /// The fromPoint argument is ignored and the look direction returned as it is; the game works
    /// out the aim from that point.
    /// </summary>
    public Vector3 GetAimDir(Vector3 fromPoint) => m_lookDir;

    public Vector3 GetMoveDir() => m_moveDir;

    public VisEquipment GetVisEquipment() => GetComponent<VisEquipment>();

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    /// <summary>The armour of the worn helmet, chest, legs and hands.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override float GetBodyArmor()
    {
        float armor = 0f;
        foreach (ItemDrop.ItemData item in new[] { m_helmetItem, m_chestItem, m_legItem, m_handsItem })
        {
            if (item != null) armor += item.m_shared.m_armor;
        }
        return armor;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDamaged(HitData hit) { }

    // ---- death ----

    /// <summary>The player falls and stays (dead) until OnRespawn.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDeath()
    {
        // Death in this stub only stops the controls and shows a message; the game's player also
        // leaves a tomb stone that holds the inventory.
        m_dead = true;
        SetControls(Vector3.zero, false, false, false);
        Message(MessageHud.MessageType.Center, "You died");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnRespawn()
    {
        m_dead = false;
        SetHealth(GetMaxHealth());
        m_stamina = m_maxStamina;
        m_eitr = m_maxEitr;
    }

    // ---- save ----

    /// <summary>Writes the inventory (prefab name, equipped) and the custom data.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save(ZPackage pkg)
    {
        List<ItemDrop.ItemData> items = m_inventory.GetAllItems().FindAll(i => i.m_dropPrefab != null);
        pkg.Write(items.Count);
        foreach (ItemDrop.ItemData item in items)
        {
            pkg.Write(item.m_dropPrefab.name);
            pkg.Write(item.m_equipped);
        }
        pkg.Write(m_customData.Count);
        foreach (KeyValuePair<string, string> pair in m_customData)
        {
            pkg.Write(pair.Key);
            pkg.Write(pair.Value);
        }
    }

    /// <summary>Reads what Save wrote: the items come back from ObjectDB's prefabs and are equipped again.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Load(ZPackage pkg)
    {
        foreach (ItemDrop.ItemData item in m_inventory.GetAllItems().ToArray())
        {
            UnequipItem(item, false);
            m_inventory.RemoveItem(item);
        }
        int items = pkg.ReadInt();
        for (int i = 0; i < items; i++)
        {
            string prefab = pkg.ReadString();
            bool equipped = pkg.ReadBool();
            ItemDrop.ItemData item = m_inventory.AddItem(ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(prefab) : null);
            if (item != null && equipped) EquipItem(item, false);
        }
        m_customData.Clear();
        int count = pkg.ReadInt();
        for (int i = 0; i < count; i++)
        {
            string key = pkg.ReadString();
            m_customData[key] = pkg.ReadString();
        }
    }
}

/// <summary>Turns held keys into the local player's controls: W A S D walk, Shift runs, Ctrl sneaks,
/// right mouse blocks, Space jumps, Alt dodges, left / middle mouse attack.</summary>
public class PlayerController : MonoBehaviour
{
    private Player m_character;

    private void Awake() => m_character = GetComponent<Player>();

    private void Update()
    {
        if (m_character == null || m_character != Player.m_localPlayer) return;
        if (!TakeInput(false))
        {
            m_character.SetControls(Vector3.zero, false, false, false);
            return;
        }
        Quaternion yaw = m_character.GetLookYaw();
        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) move += yaw * Vector3.forward;
        if (Input.GetKey(KeyCode.S)) move -= yaw * Vector3.forward;
        if (Input.GetKey(KeyCode.D)) move += yaw * Vector3.right;
        if (Input.GetKey(KeyCode.A)) move -= yaw * Vector3.right;
        m_character.SetControls(move.normalized, Input.GetKey(KeyCode.LeftShift), Input.GetKey(KeyCode.LeftControl), Input.GetKey(KeyCode.Mouse1));
        if (Input.GetKeyDown(KeyCode.Space)) m_character.Jump();
        if (Input.GetKeyDown(KeyCode.LeftAlt)) m_character.Dodge(move.sqrMagnitude > 0f ? move : yaw * Vector3.forward);
        if (Input.GetKeyDown(KeyCode.Mouse0)) m_character.StartAttack(null, false);
        if (Input.GetKeyDown(KeyCode.Mouse2)) m_character.StartAttack(null, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput(bool look) => m_character != null && m_character.TakeInput();
}

/// <summary>The game camera: it captures the mouse while the local player takes input.</summary>
public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void LateUpdate() => UpdateMouseCapture();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateMouseCapture()
    {
        bool capture = Player.m_localPlayer != null && Player.m_localPlayer.TakeInput();
        ZCursor.LockState = capture ? CursorLockMode.Locked : CursorLockMode.None;
        if (capture) ZCursor.Hide();
        else ZCursor.Show();
    }
}

/// <summary>The game's cursor state.</summary>
public static class ZCursor
{
    /// <summary>
    /// These fields only hold the state; nothing here passes it on to Unity's Cursor, as the game's
    /// ZCursor does.
    /// </summary>
    public static CursorLockMode LockState;
    public static bool Visible = true;

    public static void Show() => Visible = true;

    public static void Hide() => Visible = false;
}
