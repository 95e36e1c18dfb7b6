// Stand-in for the game's status effects: a StatusEffect is a template asset (registered in ObjectDB by
// its name) that SEMan copies onto a character; it runs for m_ttl seconds (0 = until removed) and may
// slow its bearer or take part of incoming hits. SE_Frost and SE_Shield are the game's own kinds.
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public float m_ttl;
    public EffectList m_startEffects = new EffectList();
    [System.NonSerialized]
    public Character m_character;
    protected float m_time;

    public int NameHash() => name.GetStableHashCode();

    /// <summary>A fresh copy of this template that keeps its name (and so its hash).</summary>
    public StatusEffect Clone()
    {
        StatusEffect copy = Instantiate(this);
        copy.name = name;
        return copy;
    }

    public virtual bool CanAdd(Character character) => true;

    public virtual void Setup(Character character)
    {
        m_character = character;
        m_time = 0f;
        m_startEffects?.Create(character.GetCenterPoint(), character.transform.rotation, character.transform);
    }

    public virtual void SetLevel(int itemLevel, float skillLevel) { }

    public virtual void UpdateStatusEffect(float dt) => m_time += dt;

    public virtual bool IsDone() => m_ttl > 0f && m_time >= m_ttl;

    public void ResetTime() => m_time = 0f;

    public virtual void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir) { }

    public virtual void OnDamaged(HitData hit, Character attacker) { }

    public virtual string GetTooltipString() => m_tooltip;
}

public class SE_Frost : StatusEffect
{
}

public class SE_Shield : StatusEffect
{
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_breakEffects = new EffectList();
}
