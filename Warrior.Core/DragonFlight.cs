namespace Warrior.Core;

/// <summary>
/// The whelp's height: a fraction of its ceiling that only goes up while it is airborne and is spent on a stoop.
/// </summary>
public sealed class DragonFlight
{
    public float Height { get; private set; }

    public void Reset()
    {
        Height = 0f;
    }

    /// <summary>Climbs towards the ceiling over <see cref="DragonTuning.ClimbSeconds"/>, defaulting to 26 seconds.</summary>
    public void Climb(DragonTuning tune, float seconds, bool aloft)
    {
        // Grounded, zero, negative or non-finite time leaves height untouched, so height never
        // drops here.
        if (!aloft || seconds <= 0f || float.IsNaN(seconds) || float.IsInfinity(seconds))
        {
            return;
        }

        // A ClimbSeconds of 0, as in a default-constructed struct, falls back to 26 to avoid
        // dividing by zero. At 22 seconds, each second adds about 0.045.
        var total = tune.ClimbSeconds > 0f ? tune.ClimbSeconds : 26f;
        Height = System.Math.Min(1f, Height + seconds / total);
    }

    /// <summary>Puts the whelp at its ceiling at once.</summary>
    public void Fill()
    {
        Height = 1f;
    }

    /// <summary>Spends exactly <paramref name="amount"/> of height if that much is banked.</summary>
    public bool Intercept(float amount)
    {
        // Refuses rather than going negative. The height is unchanged on failure.
        if (amount <= 0f || float.IsNaN(amount) || float.IsInfinity(amount) || Height < amount)
        {
            return false;
        }

        Height -= amount;
        return true;
    }

    /// <summary>Whether enough height is banked for a stoop.</summary>
    public bool Ready(DragonTuning tune)
    {
        // The small tolerance lets a height that float drift leaves just under the floor, such as
        // 0.49999 for 0.5, still count as ready.
        return Height >= tune.StoopFloor - 1E-4f;
    }

    /// <summary>Returns the height the stoop is worth and keeps what <see cref="DragonTuning.DiveSpend"/> leaves.</summary>
    public float Spend(DragonTuning tune)
    {
        var due = Height;
        Height *= 1f - tune.DiveSpend;
        return due;
    }
}
