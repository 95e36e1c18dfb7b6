// Stand-in for the game's items: ItemDrop is the component of an item prefab; ItemData is one item
// (in an inventory or in a hand) with its SharedData (name, kind, skill, damage, attacks, icons).
// Inventory is a plain list of items.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public enum ItemType
        {
            None,
            Material,
            OneHandedWeapon,
            Bow,
            Shield,
            Helmet,
            Chest,
            Legs,
            Hands,
            TwoHandedWeapon
        }

        public enum AnimationState
        {
            Unarmed,
            OneHanded,
            DualAxes
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType = ItemType.Material;
            public AnimationState m_animationState = AnimationState.OneHanded;
            public Skills.SkillType m_skillType = Skills.SkillType.None;
            public Sprite[] m_icons = new Sprite[0];
            public float m_weight = 1f;
            public float m_armor;
            public float m_blockPower;
            public int m_toolTier;
            public float m_movementModifier;
            public HitData.DamageTypes m_damages;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public EffectList m_triggerEffect = new EffectList();
        }

        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;
        public bool m_equipped;
        public GameObject m_dropPrefab;

        public ItemData Clone() => (ItemData)MemberwiseClone();

        public bool IsWeapon() =>
            m_shared.m_itemType == ItemType.OneHandedWeapon || m_shared.m_itemType == ItemType.TwoHandedWeapon ||
            m_shared.m_itemType == ItemType.Bow;

        public bool IsTwoHanded() => m_shared.m_itemType == ItemType.TwoHandedWeapon || m_shared.m_itemType == ItemType.Bow;

        /// <summary>
        /// Quality does not raise the damage in this stub, unlike the game, which adds per-level
        /// damage for each quality above one.
        /// </summary>
        public HitData.DamageTypes GetDamage() => m_shared.m_damages;

        public Sprite GetIcon() => m_shared.m_icons.Length > 0 ? m_shared.m_icons[0] : null;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    /// <summary>A new item made from the item prefab (one with an ItemDrop); null for anything else.</summary>
    public ItemDrop.ItemData AddItem(GameObject prefab)
    {
        // Nothing limits how many items fit in this stub's list; the game's Inventory is a grid
        // that refuses items once it is full.
        ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
        if (drop == null) return null;
        ItemDrop.ItemData item = drop.m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_equipped = false;
        m_inventory.Add(item);
        return item;
    }

    public bool RemoveItem(ItemDrop.ItemData item) => m_inventory.Remove(item);

    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);

    public float GetTotalWeight()
    {
        float weight = 0f;
        foreach (ItemDrop.ItemData item in m_inventory) weight += item.m_shared.m_weight * item.m_stack;
        return weight;
    }
}
