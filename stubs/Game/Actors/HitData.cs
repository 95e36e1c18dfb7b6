// Stand-in for the game's combat data: HitData (one hit with its damage parts, attacker and flags),
// Skills (skill levels that grow as they are used) and the small interfaces for things that can be
// hit, hovered or used.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class HitData
{
    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune
    }

    public enum HitType
    {
        Undefined,
        EnemyHit,
        PlayerHit,
        Fall
    }

    /// <summary>Damage parts. Chop and pickaxe are tool damage, only for trees and rocks; the total leaves them out.</summary>
    [Serializable]
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;

        public void Modify(float multiplier)
        {
            m_damage *= multiplier;
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_pierce *= multiplier;
            m_chop *= multiplier;
            m_pickaxe *= multiplier;
            m_fire *= multiplier;
            m_frost *= multiplier;
            m_lightning *= multiplier;
        }

        public float GetTotalDamage() => m_damage + GetTotalBlockableDamage();

        internal float GetTotalBlockableDamage() => m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning;

        internal float GetTotalPhysicalDamage() => m_blunt + m_slash + m_pierce;
    }

    public DamageTypes m_damage;
    public bool m_blockable = true;
    public bool m_dodgeable = true;
    public bool m_ranged;
    public float m_backstabBonus = 1f;
    public float m_pushForce;
    public float m_staggerMultiplier = 1f;
    public float m_skillLevel;
    public float m_skillRaiseAmount = 1f;
    public short m_itemLevel;
    public short m_toolTier;
    public Skills.SkillType m_skill;
    public HitType m_hitType;
    public Collider m_hitCollider;
    public Vector3 m_point;
    public Vector3 m_dir;
    public ZDOID m_attacker;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetTotalDamage() => m_damage.GetTotalDamage();

    public float GetTotalBlockableDamage() => m_damage.GetTotalBlockableDamage();

    public void ApplyModifier(float multiplier) => m_damage.Modify(multiplier);

    /// <summary>Armour takes its value off the hit's total, never below zero; every part shrinks in step.</summary>
    public void ApplyArmor(float armor)
    {
        float total = GetTotalDamage();
        if (armor <= 0f || total <= 0f) return;
        m_damage.Modify(Mathf.Max(0f, total - armor) / total);
    }

    /// <summary>A block takes its power off the blockable parts, never below zero.</summary>
    public void BlockDamage(float blockPower)
    {
        float blockable = GetTotalBlockableDamage();
        if (blockPower <= 0f || blockable <= 0f) return;
        float keep = Mathf.Max(0f, blockable - blockPower) / blockable;
        m_damage.m_blunt *= keep;
        m_damage.m_slash *= keep;
        m_damage.m_pierce *= keep;
        m_damage.m_fire *= keep;
        m_damage.m_frost *= keep;
        m_damage.m_lightning *= keep;
    }

    public void SetAttacker(Character attacker) => m_attacker = attacker != null ? attacker.GetZDOID() : ZDOID.None;

    public Character GetAttacker()
    {
        if (m_attacker.IsNone() || ZNetScene.instance == null) return null;
        GameObject found = ZNetScene.instance.FindInstance(m_attacker);
        return found != null ? found.GetComponent<Character>() : null;
    }

    public HitData Clone() => (HitData)MemberwiseClone();
}

/// <summary>A character's skill levels (0 to 100); using a skill raises it, one level per (level + 1) points of use.</summary>
public class Skills
{
    public enum SkillType
    {
        None,
        Swords,
        Knives,
        Clubs,
        Polearms,
        Spears,
        Axes,
        Bows,
        Crossbows,
        ElementalMagic,
        BloodMagic,
        Unarmed,
        Pickaxes
    }

    private readonly Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();
    private readonly Dictionary<SkillType, float> m_progress = new Dictionary<SkillType, float>();

    public float GetSkillLevel(SkillType skill) => m_levels.TryGetValue(skill, out float level) ? level : 0f;

    public float GetSkillFactor(SkillType skill) => GetSkillLevel(skill) / 100f;

    /// <summary>Adds use to the skill; true when that made it reach a new level.</summary>
    public bool RaiseSkill(SkillType skill, float factor)
    {
        if (skill == SkillType.None || factor <= 0f) return false;
        float level = GetSkillLevel(skill);
        if (level >= 100f) return false;
        m_progress.TryGetValue(skill, out float progress);
        progress += factor;
        float need = Mathf.Floor(level) + 1f;
        if (progress < need)
        {
            m_progress[skill] = progress;
            return false;
        }
        m_progress[skill] = progress - need;
        m_levels[skill] = Mathf.Min(100f, Mathf.Floor(level) + 1f);
        return true;
    }
}

/// <summary>Something that a hit can damage: characters, buildings, trees and rocks.</summary>
public interface IDestructible
{
    void Damage(HitData hit);
}

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}
