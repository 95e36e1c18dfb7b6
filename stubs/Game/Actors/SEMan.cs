// Stand-in for the game's status effect manager (SEMan): the status effects on one character, their
// lifetimes, and the Modify... hooks through which stamina costs, regeneration, attacks, fall damage,
// noise and stealth pass. The hooks change nothing themselves except through the effects' own
// ModifySpeed / OnDamaged; they are where patches adjust the values.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class SEMan
{
    private readonly Character m_character;
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character) => m_character = character;

    /// <summary>Ages every effect and removes those that are done.</summary>
    public void Update(float dt)
    {
        foreach (StatusEffect effect in m_statusEffects.ToArray()) effect.UpdateStatusEffect(dt);
        foreach (StatusEffect effect in m_statusEffects.ToArray())
        {
            if (effect.IsDone()) RemoveStatusEffect(effect, false);
        }
    }

    /// <summary>Adds a copy of the status effect registered in ObjectDB under that name hash.</summary>
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f, int variant = -1)
    {
        StatusEffect existing = GetStatusEffect(nameHash);
        if (existing != null)
        {
            if (resetTime)
            {
                existing.ResetTime();
                existing.SetLevel(itemLevel, skillLevel);
            }
            return existing;
        }
        StatusEffect template = ObjectDB.instance != null ? ObjectDB.instance.GetStatusEffect(nameHash) : null;
        if (template == null || !template.CanAdd(m_character)) return null;
        StatusEffect effect = template.Clone();
        m_statusEffects.Add(effect);
        effect.Setup(m_character);
        effect.SetLevel(itemLevel, skillLevel);
        return effect;
    }

    public bool RemoveStatusEffect(int nameHash, bool quiet = false) => RemoveStatusEffect(GetStatusEffect(nameHash), quiet);

    public bool RemoveStatusEffect(StatusEffect se, bool quiet = false) => se != null && m_statusEffects.Remove(se);

    public StatusEffect GetStatusEffect(int nameHash) => m_statusEffects.Find(e => e.NameHash() == nameHash);

    public bool HaveStatusEffect(int nameHash) => GetStatusEffect(nameHash) != null;

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;

    /// <summary>Each effect may take its share of the hit before armour and health.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDamaged(HitData hit, Character attacker)
    {
        foreach (StatusEffect effect in m_statusEffects.ToArray()) effect.OnDamaged(hit, attacker);
    }

    public void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
    {
        foreach (StatusEffect effect in m_statusEffects) effect.ModifySpeed(baseSpeed, ref speed, character, dir);
    }

    /// <summary>
    /// Here ModifyAttack and the other Modify hooks leave their value as it is, except that
    /// ModifyBlockStaminaUsage raises a negative cost to zero when minZero is set. In the game's
    /// SEMan, each of these hooks instead passes the value through the matching Modify method of
    /// every status effect on the character.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyAttackStaminaUsage(float baseStaminaUse, ref float staminaUse) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyBlockStaminaUsage(float baseStaminaUse, ref float staminaUse, bool minZero)
    {
        if (minZero && staminaUse < 0f) staminaUse = 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyDodgeStaminaUsage(float baseStaminaUse, ref float staminaUse) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyJumpStaminaUsage(float baseStaminaUse, ref float staminaUse) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifySneakStaminaUsage(float baseStaminaUse, ref float staminaUse) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifySwimStaminaUsage(float baseStaminaUse, ref float staminaUse) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyRunStaminaDrain(float baseDrain, ref float drain) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyStaminaRegen(ref float staminaMultiplier) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyHealthRegen(ref float regenMultiplier) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyEitrRegen(ref float eitrMultiplier) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyFallDamage(float baseDamage, ref float damage) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyNoise(float baseNoise, ref float noise) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyStealth(float baseStealth, ref float stealth) { }
}
