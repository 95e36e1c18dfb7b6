using System;

namespace Warrior.Core;

/// <summary>
/// What one kill is worth. A cap keeps a huge health pool from turning into an
/// outsized reward.
/// </summary>
public static class KillRewards
{
    public static int Experience(float maximumHealth, bool boss, float strongestHit = 0f)
    {
        if (float.IsNaN(maximumHealth) || float.IsInfinity(maximumHealth) || maximumHealth <= 0f) return 0;
        // Twice the square root of maximum health, kept between 10 and 80. Example: 400 health
        // gives 40; 10000 gives 80; 9 gives 10.
        var baseValue = (int)Math.Max(10.0, Math.Min(80.0, Math.Floor(Math.Sqrt(maximumHealth) * 2.0)));
        // Bosses take four times the capped value, so a boss can exceed 80.
        if (boss) baseValue *= 4;
        if (float.IsNaN(strongestHit) || float.IsInfinity(strongestHit) || strongestHit < 30f) return baseValue;

        // One step per 30 damage of the strongest hit, capped at 15% of the base and at 5.
        var steps = strongestHit >= 150f ? 5 : (int)Math.Floor(strongestHit / 30f);
        // Example: base 40 and a 100 hit give 3 steps and a 6 cap, so 43. Base 10 caps the bonus
        // at 1.
        return baseValue + Math.Min(5, Math.Min((int)Math.Floor(baseValue * 0.15), steps));
    }
}
