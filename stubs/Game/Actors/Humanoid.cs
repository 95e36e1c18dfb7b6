// Stand-in for the game's Humanoid: a character with an inventory, hands and armour slots, default
// and random gear given once when it starts, blocking, and attacks with the current weapon
// (StartAttack -> Attack.Start pays stamina -> OnAttackTrigger strikes or shoots).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Humanoid : Character
{
    [Serializable]
    public class ItemSet
    {
        public GameObject[] m_items = new GameObject[0];
    }

    [Serializable]
    public class RandomItem
    {
        public GameObject m_prefab;
        public float m_chance = 0.5f;
    }

    public GameObject[] m_defaultItems = new GameObject[0];
    public GameObject[] m_randomWeapon = new GameObject[0];
    public ItemSet[] m_randomSets = new ItemSet[0];
    public RandomItem[] m_randomItems = new RandomItem[0];
    public ItemDrop m_unarmedWeapon;
    public float m_blockStaminaDrain = 10f;

    protected Inventory m_inventory = new Inventory();
    protected ItemDrop.ItemData m_rightItem;
    protected ItemDrop.ItemData m_leftItem;
    protected ItemDrop.ItemData m_helmetItem;
    protected ItemDrop.ItemData m_chestItem;
    protected ItemDrop.ItemData m_legItem;
    protected ItemDrop.ItemData m_handsItem;
    protected Attack m_currentAttack;
    protected bool m_currentAttackIsSecondary;
    protected bool m_blocking;
    private float m_attackUntil;
    private bool m_defaultItemsGiven;

    protected virtual void Start()
    {
        if (Owned() && !m_defaultItemsGiven) GiveDefaultItems();
    }

    /// <summary>Puts the default items, one random weapon, one random set and the random items that
    /// pass their chance into the inventory, and equips them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GiveDefaultItems()
    {
        m_defaultItemsGiven = true;
        foreach (GameObject prefab in m_defaultItems) GiveItem(prefab);
        if (m_randomWeapon.Length > 0) GiveItem(m_randomWeapon[UnityEngine.Random.Range(0, m_randomWeapon.Length)]);
        if (m_randomSets.Length > 0)
        {
            foreach (GameObject prefab in m_randomSets[UnityEngine.Random.Range(0, m_randomSets.Length)].m_items) GiveItem(prefab);
        }
        foreach (RandomItem random in m_randomItems)
        {
            if (UnityEngine.Random.value <= random.m_chance) GiveItem(random.m_prefab);
        }
    }

    private void GiveItem(GameObject prefab)
    {
        ItemDrop.ItemData item = m_inventory.AddItem(prefab);
        if (item != null) EquipItem(item, false);
    }

    public Inventory GetInventory() => m_inventory;

    /// <summary>Puts an item of the inventory in its hand or armour slot, taking off what was there.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null || !m_inventory.ContainsItem(item)) return false;
        switch (item.m_shared.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.OneHandedWeapon:
                UnequipItem(m_rightItem, false);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
            case ItemDrop.ItemData.ItemType.Bow:
                UnequipItem(m_rightItem, false);
                UnequipItem(m_leftItem, false);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Shield:
                if (m_rightItem != null && m_rightItem.IsTwoHanded()) UnequipItem(m_rightItem, false);
                UnequipItem(m_leftItem, false);
                m_leftItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Helmet:
                UnequipItem(m_helmetItem, false);
                m_helmetItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Chest:
                UnequipItem(m_chestItem, false);
                m_chestItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Legs:
                UnequipItem(m_legItem, false);
                m_legItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Hands:
                UnequipItem(m_handsItem, false);
                m_handsItem = item;
                break;
            default:
                return false;
        }
        // Both triggerEquipEffects arguments are ignored in this stub, so equipping and
        // unequipping play no effects, unlike the game's Humanoid, which plays them when the flag
        // is true.
        item.m_equipped = true;
        return true;
    }

    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return;
        if (m_rightItem == item) m_rightItem = null;
        if (m_leftItem == item) m_leftItem = null;
        if (m_helmetItem == item) m_helmetItem = null;
        if (m_chestItem == item) m_chestItem = null;
        if (m_legItem == item) m_legItem = null;
        if (m_handsItem == item) m_handsItem = null;
        item.m_equipped = false;
    }

    /// <summary>The weapon in hand, else the bare hands.</summary>
    public ItemDrop.ItemData GetCurrentWeapon()
    {
        if (m_rightItem != null && m_rightItem.IsWeapon()) return m_rightItem;
        if (m_leftItem != null && m_leftItem.IsWeapon()) return m_leftItem;
        return m_unarmedWeapon != null ? m_unarmedWeapon.m_itemData : null;
    }

    internal float EquipmentMovementModifier()
    {
        float modifier = 0f;
        foreach (ItemDrop.ItemData item in new[] { m_rightItem, m_leftItem, m_helmetItem, m_chestItem, m_legItem, m_handsItem })
        {
            if (item != null) modifier += item.m_shared.m_movementModifier;
        }
        return modifier;
    }

    // ---- attack ----

    public bool StartAttack(Character target, bool secondaryAttack)
    {
        if (InAttack() || IsDead() || IsStaggering()) return false;
        ItemDrop.ItemData weapon = GetCurrentWeapon();
        Attack template = weapon == null ? null : secondaryAttack ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack;
        if (template == null) return false;
        if (target != null) SetLookDir(target.GetCenterPoint() - GetCenterPoint());
        transform.rotation = GetLookYaw();
        Attack attack = template.Clone();
        if (!attack.Start(this, weapon)) return false;
        m_currentAttack = attack;
        m_currentAttackIsSecondary = secondaryAttack;
        // The attack lasts a fixed half second and strikes at once in this stub; in the game the
        // attack animation's events decide when it triggers and when it ends.
        m_attackUntil = Time.time + 0.5f;
        OnAttackTrigger();
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnAttackTrigger()
    {
        if (m_currentAttack != null) m_currentAttack.OnAttackTrigger();
    }

    public override bool InAttack() => m_currentAttack != null && Time.time < m_attackUntil;

    // ---- block ----

    public override bool IsBlocking() => m_blocking && !InAttack();

    /// <summary>Blocking with the shield (or else the weapon) costs stamina and takes the block power
    /// off the blockable damage; false when there is nothing to block with or too little stamina.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool BlockAttack(HitData hit, Character attacker)
    {
        ItemDrop.ItemData blocker = m_leftItem != null && m_leftItem.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield
            ? m_leftItem : GetCurrentWeapon();
        if (blocker == null) return false;
        float stamina = m_blockStaminaDrain;
        m_seman.ModifyBlockStaminaUsage(m_blockStaminaDrain, ref stamina, true);
        if (!HaveStamina(stamina)) return false;
        UseStamina(stamina);
        hit.BlockDamage(blocker.m_shared.m_blockPower);
        return true;
    }
}

/// <summary>Where a character's gear hangs: the right hand bone.</summary>
public class VisEquipment : MonoBehaviour
{
    public Transform m_rightHand;
}
