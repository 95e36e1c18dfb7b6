namespace Warrior.Core;

/// <summary>The modifiers class nodes put on a single melee hit.</summary>
public sealed class MartialStrike
{
    /// <summary>The hit's damage multiplier.</summary>
    public float Multiplier = 1f;
    /// <summary>The hit's stagger buildup multiplier.</summary>
    public float Stagger = 1f;
    /// <summary>
    /// These fields start at zero or false, so a new strike carries no extra effect until a node
    /// sets one. Multiplier and Stagger above start at 1 so other effects can multiply them.
    /// </summary>
    public float Push;
    public float Stamina;
    public bool Bleed;
    public bool Third;
    public bool Sweep;
    public bool Wave;
    public bool Unblockable;
    public bool Execute;
    public bool Finish;
    public bool Mortal;
    public bool Harvest;
    public bool FearPulse;
    public float Heal;
    public int Fractures;
    public bool Deny;
    public bool Shattered;
    public bool Quake;
}
