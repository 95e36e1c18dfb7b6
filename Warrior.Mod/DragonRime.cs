/*
 * A movement-slowing status effect. SetLevel takes the slow fraction from skillLevel, clamped to
 * 0–0.6 and defaulting to 0.2 when not positive. It also takes the duration from itemLevel when
 * that is positive. ModifySpeed then applies the slow.
 */
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

public sealed class DragonRime : StatusEffect
{
    public const string Key = "Oathbound_Rimed";
    public static readonly int Hash = Key.GetStableHashCode();
    private float _slow = .2f;

    public override void SetLevel(int itemLevel, float skillLevel)
    {
        base.SetLevel(itemLevel, skillLevel);
        _slow = skillLevel > 0f ? Mathf.Clamp(skillLevel, 0f, .6f) : .2f;
        if (itemLevel > 0) m_ttl = itemLevel;
    }

    public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
    {
        // Bosses take half the slow. For example, a 0.4 slow leaves 60% speed, or 80% on a boss.
        speed *= 1f - (character != null && character.IsBoss() ? _slow * .5f : _slow);
    }

    public override string GetTooltipString() => $"Rimed\nMovement slowed by {_slow * 100f:0}%.";
}
