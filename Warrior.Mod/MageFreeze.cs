using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

/// <summary>Frost hold: non-bosses are stopped, bosses slow to three-quarter speed.</summary>
public sealed class MageFreeze : StatusEffect
{
    public const string Key = "Oathbound_FrozenSolid";
    /// <summary>
    /// The stable hash matches on every client, unlike string.GetHashCode.
    /// </summary>
    public static readonly int Hash = Key.GetStableHashCode();

    public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
    {
        // Bosses keep three-quarter speed; everything else is held in place.
        speed *= character != null && character.IsBoss() ? 0.75f : 0f;
    }

    public override string GetTooltipString() => "Frozen Solid\nHeld fast by frost.";
}
