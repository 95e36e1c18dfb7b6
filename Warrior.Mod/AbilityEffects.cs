/*
 * Status effects that change movement or incoming damage: a fixed speed multiplier, a flat
 * reduction against non-player attackers, and two wards that soak hits from a pool set in
 * SetLevel. Each ward takes what it absorbs out of Remaining and scales the hit by the unabsorbed
 * share. It plays hit effects, and when the pool reaches zero it plays break effects and may heal
 * by Mend. IsDone ends a ward once Remaining is zero, so SetLevel must run before damage arrives
 * or the ward finishes at once. Both wards refuse SE_Shield, and OathWard also yields to
 * BloodWard.
 */
using System.Linq;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

public sealed class HuscarlSlow : StatusEffect
{
    public const string Key="Oathbound_RunThemDown"; public static readonly int Hash=Key.GetStableHashCode();
    /// <summary>
    /// Bosses keep 90% of their speed and everything else keeps 80%; a null character takes the 80%
    /// branch.
    /// </summary>
    public override void ModifySpeed(float baseSpeed,ref float speed,Character character,Vector3 dir){speed*=character!=null&&character.IsBoss()?.9f:.8f;}
    public override string GetTooltipString()=>"Run Down\nMovement slowed.";
}
public sealed class OathResolve : StatusEffect
{
    public const string Key="Oathbound_OathResolve"; public static readonly int Hash=Key.GetStableHashCode();
    /// <summary>
    /// Totals that are not positive, NaN or infinite, a missing attacker and player attackers all
    /// leave the hit untouched; otherwise damage is scaled to 85%.
    /// </summary>
    public override void OnDamaged(HitData hit,Character attacker){float d=hit.GetTotalDamage();if(d<=0||float.IsNaN(d)||float.IsInfinity(d)||attacker==null||attacker.IsPlayer())return;hit.m_damage.Modify(.85f);}
    public override string GetTooltipString()=>"Hold the Line\nTaking 15% less enemy damage.";
}
public sealed class OathWard : StatusEffect
{
    public const string Key="Oathbound_OathWard"; public static readonly int Hash=Key.GetStableHashCode();
    public const string MendingKey=Key+"Mending"; public static readonly int MendingHash=MendingKey.GetStableHashCode();
    public EffectList HitEffects=new EffectList(),BreakEffects=new EffectList(); public float Remaining{get;private set;}
    public float Mend;
    static bool OtherBarrier(Character c)=>c.GetSEMan().GetStatusEffects().Any(s=>s is SE_Shield||s is BloodWard);
    /// <summary>
    /// Refused while any SE_Shield or BloodWard is active, or while this ward or the effect keyed
    /// by MendingHash is present, so it never stacks.
    /// </summary>
    public override bool CanAdd(Character c)=>!OtherBarrier(c)&&!c.GetSEMan().HaveStatusEffect(Hash)&&!c.GetSEMan().HaveStatusEffect(MendingHash);
    /// <summary>
    /// skillLevel becomes the absorb pool, falling back to 15 when zero or negative; a positive
    /// itemLevel replaces the duration, so SetLevel(30, 0) gives 15 points for 30 seconds.
    /// </summary>
    public override void SetLevel(int itemLevel,float skillLevel){base.SetLevel(itemLevel,skillLevel);Remaining=skillLevel>0?skillLevel:15;if(itemLevel>0)m_ttl=itemLevel;}
    public override void OnDamaged(HitData hit,Character attacker)
    {
        // Another barrier takes precedence, and IsDone then also reports true so this ward ends.
        if(OtherBarrier(m_character))return;
        float raw=hit.GetTotalDamage();if(raw<=0f||float.IsNaN(raw)||float.IsInfinity(raw))return;
        float absorbed=Mathf.Min(Remaining,raw);Remaining-=absorbed;
        // With Remaining 15, a 40-point hit absorbs 15 and is scaled by 25/40 = 0.625. A 10-point
        // hit is scaled by 0 and leaves 5 in the pool. raw was checked positive above, so the
        // division is sound.
        hit.m_damage.Modify((raw-absorbed)/raw);HitEffects.Create(hit.m_point,Quaternion.identity,m_character.transform);
        // Mend heals only a living Player, and only on the hit that empties the pool.
        if(Remaining<=0){BreakEffects.Create(m_character.GetCenterPoint(),Quaternion.identity,null);if(Mend>0&&m_character is Player healed&&!healed.IsDead())healed.Heal(Mend,false);}
    }
    public override bool IsDone()=>Remaining<=0||OtherBarrier(m_character)||base.IsDone();
    public override string GetTooltipString()=>$"Oathward\n{Remaining:0} damage remaining · {m_ttl:0} seconds\nDoes not stack with other magic barriers.";
}
public sealed class BloodWard : StatusEffect
{
    public const string Key="Oathbound_BloodWard"; public static readonly int Hash=Key.GetStableHashCode();
    public const string MendingKey=Key+"Mending"; public static readonly int MendingHash=MendingKey.GetStableHashCode();
    public float Remaining{get;private set;}
    public float Mend;
    public EffectList HitEffects=new EffectList(),BreakEffects=new EffectList();
    public override void SetLevel(int itemLevel,float skillLevel)
    {
        // The pool is clamped to 0..WarlockTree.MaxWard and the duration to 1..60 seconds, so an
        // itemLevel of zero still lasts one second.
        base.SetLevel(itemLevel,skillLevel);Remaining=Mathf.Clamp(skillLevel,0,WarlockTree.MaxWard);m_ttl=Mathf.Clamp(itemLevel,1,60);
    }
    public override bool CanAdd(Character character)=>!character.GetSEMan().GetStatusEffects().Any(s=>s is SE_Shield);
    public override void OnDamaged(HitData hit,Character attacker)
    {
        // Only a native SE_Shield suspends this ward; an OathWard does not.
        if(m_character.GetSEMan().GetStatusEffects().Any(s=>s is SE_Shield))return;
        float damage=hit.GetTotalDamage(),absorbed=Mathf.Min(Remaining,damage);
        // Also exits once Remaining is zero, which keeps the division below from running on a zero
        // or negative total.
        if(damage<=0||absorbed<=0)return;
        Remaining-=absorbed;
        // With 20 left, a 50-point hit is scaled by 30/50 = 0.6 and the pool is emptied.
        hit.ApplyModifier((damage-absorbed)/damage);
        HitEffects.Create(hit.m_point,Quaternion.identity,m_character.transform);
        // Break effects and the Mend heal happen only on the hit that empties the pool.
        if(Remaining>0)return;
        BreakEffects.Create(m_character.GetCenterPoint(),Quaternion.identity,null);
        if(Mend>0&&!m_character.IsDead())m_character.Heal(Mend,false);
    }
    public override bool IsDone()=>Remaining<=0||base.IsDone();
    public override string GetTooltipString()=>$"Blood Ward\n{Remaining:0} damage remaining · {m_ttl:0} seconds"+(Mend>0?$"\nRestores {Mend:0} health when it breaks":"")+"\nDoes not stack with a native magic barrier.";
}
