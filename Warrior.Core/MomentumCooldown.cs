namespace Warrior.Core;

/// <summary>
/// A ten-second cooldown started by a learned direct melee kill, so one fight
/// earns one restoration however many foes fall in it.
/// </summary>
public sealed class MomentumCooldown
{
    double _readyAt = double.NegativeInfinity;

    public bool TryTrigger(double now, bool learned, bool directMeleeKill)
    {
        // A non-finite clock or an unqualified kill never starts the cooldown; the first valid
        // kill always passes because the start time is negative infinity.
        if (double.IsNaN(now) || double.IsInfinity(now) || !learned || !directMeleeKill || now < _readyAt) return false;
        _readyAt = now + 10.0;
        return true;
    }
}
