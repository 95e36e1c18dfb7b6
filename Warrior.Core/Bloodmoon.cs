/*
 * Turns a running clock in seconds and a day length into night numbers, night and moonrise tests
 * and the Bloodmoon schedule, and clamps the configurable interval and multipliers into fixed
 * ranges. Each time-based method works on the fraction of the day, where night spans 0.85 of one
 * day to 0.15 of the next.
 */
using System;

namespace Warrior.Core;

/// <summary>Bloodmoon timing and multiplier rules.</summary>
public static class BloodMoon
{
    public const int DefaultInterval = 7;
    public const int MinimumInterval = 2;
    public const int MaximumInterval = 99;
    public const float MinimumSenses = 1f;
    public const float MaximumSenses = 3f;
    public const float DefaultSenses = 1.6f;
    public const float MinimumStars = 1f;
    public const float MaximumStars = 10f;
    public const float DefaultStars = 2.5f;
    /// <summary>Night runs from 0.85 of a day to 0.15 of the next.</summary>
    public const double NightOffset = 0.15;
    public const double SleepLockSeconds = 90;

    /// <summary>
    /// Values below 2 fall back to 7 rather than to the minimum, while values above 99 are capped:
    /// 0 gives 7, 5 gives 5, 150 gives 99.
    /// </summary>
    public static int Interval(int interval) => interval < MinimumInterval ? DefaultInterval : Math.Min(interval, MaximumInterval);
    public static float Senses(float multiplier) => Clamp(multiplier, MinimumSenses, MaximumSenses);
    public static float Stars(float multiplier) => Clamp(multiplier, MinimumStars, MaximumStars);

    /// <summary>
    /// Math.Clamp returns NaN unchanged, so NaN is mapped to the lower bound here.
    /// </summary>
    private static float Clamp(float value, float low, float high) => float.IsNaN(value) ? low : Math.Clamp(value, low, high);

    public static int NightIndex(double timeSeconds, double dayLengthSeconds)
    {
        if (dayLengthSeconds <= 0 || double.IsNaN(timeSeconds) || double.IsInfinity(timeSeconds) || double.IsNaN(dayLengthSeconds)) return 0;
        // Shifting back by 0.15 of a day makes the index change when a night ends, so a whole
        // night shares one index: with a 1800 s day, times 1620 and 2000 both give 0, while time 0
        // gives floor(-270/1800) = -1.
        double n = Math.Floor((timeSeconds - dayLengthSeconds * NightOffset) / dayLengthSeconds);
        if (n < int.MinValue) return int.MinValue;
        if (n > int.MaxValue) return int.MaxValue;
        return (int)n;
    }

    /// <summary>True for the Bloodmoon's moonrise transition and lunar night.</summary>
    public static bool IsNightFraction(double fraction)
    {
        if (double.IsNaN(fraction) || double.IsInfinity(fraction)) return false;
        // Wraps into [0, 1), so -0.1 becomes 0.9 and counts as night.
        fraction -= Math.Floor(fraction);
        return fraction < NightOffset || fraction >= 1 - NightOffset;
    }

    public static bool IsNight(double timeSeconds, double dayLengthSeconds)
    {
        if (dayLengthSeconds <= 0 || double.IsNaN(dayLengthSeconds) || double.IsInfinity(dayLengthSeconds) ||
            double.IsNaN(timeSeconds) || double.IsInfinity(timeSeconds)) return false;
        return IsNightFraction(timeSeconds / dayLengthSeconds);
    }

    /// <summary>True during the fixed 90-second window after moonrise.</summary>
    public static bool SleepLocked(double timeSeconds, double dayLengthSeconds)
    {
        double elapsed = SecondsSinceMoonrise(timeSeconds, dayLengthSeconds);
        return elapsed >= 0 && elapsed < SleepLockSeconds;
    }

    /// <summary>Seconds since the visible moonrise, or -1 during the rest of the day.</summary>
    public static double SecondsSinceMoonrise(double timeSeconds, double dayLengthSeconds)
    {
        if (dayLengthSeconds <= 0 || double.IsNaN(dayLengthSeconds) || double.IsInfinity(dayLengthSeconds) ||
            double.IsNaN(timeSeconds) || double.IsInfinity(timeSeconds)) return -1;
        double fraction = timeSeconds / dayLengthSeconds;
        fraction -= Math.Floor(fraction);
        // A very small day length can make the ratio overflow to infinity, and infinity minus its
        // floor is NaN.
        if (double.IsNaN(fraction)) return -1;
        if (fraction >= 1 - NightOffset) return (fraction - (1 - NightOffset)) * dayLengthSeconds;
        // Before midnight the elapsed time counts from 0.85; after it, the 0.15 from the previous
        // day is added: a 1800 s day at fraction 0.05 gives 0.2 × 1800 = 360 s.
        return fraction < NightOffset ? (fraction + NightOffset) * dayLengthSeconds : -1;
    }

    /// <summary>
    /// Night 0 and negative indices are never Bloodmoons.
    /// </summary>
    public static bool IsBlood(int nightIndex, int interval) => nightIndex > 0 && nightIndex % Interval(interval) == 0;

    public static int NightsUntil(int nightIndex, int interval)
    {
        int period = Interval(interval);
        int remainder = nightIndex % period;
        // Index 0 waits a full period; C# remainders keep the sign, so with period 7 index -1
        // gives 7 - (-1) = 8.
        return remainder == 0 && nightIndex > 0 ? 0 : period - remainder;
    }
}
