/*
 * Holds the whelp's saved state and turns it to and from one pipe-separated line of text. Die and
 * Revive move it between alive and fallen: Die stamps the time it may return, and Revive succeeds
 * only once that time has passed. Trigger and Cooldown share one map of per-effect expiry times.
 * Every time is a long the caller supplies, so all calls must use the same clock.
 */
using System.Globalization;
using System.Linq;

namespace Warrior.Core;

/// <summary>
/// The whelp's saved state: its health fraction, whether it has fallen and when it may be called back, and the
/// cooldowns of its triggered effects.
/// </summary>
public sealed class DragonBond
{
    public const int DeathCooldown = 180;

    /// <summary>
    /// 300 seconds, the five minutes Broodmother's Refusal states.
    /// </summary>
    public const int RefusalCooldown = 300;

    /// <summary>
    /// Maps an effect key to the absolute time it may fire again.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, long> _cooldowns = new System.Collections.Generic.Dictionary<string, long>();

    public float HealthFraction { get; set; } = 1f;

    public bool Fallen { get; private set; }

    public long ReadyAt { get; private set; }

    public long Remaining(long now)
    {
        return System.Math.Max(0, ReadyAt - now);
    }

    public void Die(long now, int seconds)
    {
        // A repeat Die while fallen is ignored, so the first return time stands.
        if (Fallen)
        {
            return;
        }

        Fallen = true;
        HealthFraction = 0f;
        // Max(1, ...) stops a wait of zero or less from allowing an instant revive: now 1000 and
        // seconds 0 give ReadyAt 1001.
        ReadyAt = now + System.Math.Max(1, seconds);
    }

    public bool Revive(long now)
    {
        if (!Fallen || Remaining(now) > 0)
        {
            return false;
        }

        Fallen = false;
        HealthFraction = 1f;
        return true;
    }

    public bool Trigger(string key, long now, int cooldown)
    {
        // Trigger("x", 100, 300) stores 400; a call at 399 fails, and one at 400 fires and stores
        // 700.
        if (_cooldowns.TryGetValue(key, out var ready) && now < ready)
        {
            return false;
        }

        _cooldowns[key] = now + cooldown;
        return true;
    }

    public long Cooldown(string key, long now)
    {
        return _cooldowns.TryGetValue(key, out var ready) ? System.Math.Max(0, ready - now) : 0;
    }

    public string Encode()
    {
        // Version 1, health written with "R" so it parses back unchanged, the fallen flag, the
        // ready time, then key:time pairs sorted by key so equal state gives equal text.
        return "1"
            + "|" + HealthFraction.ToString("R", CultureInfo.InvariantCulture)
            + "|" + (Fallen ? "1" : "0")
            + "|" + ReadyAt
            + "|" + string.Join(",", _cooldowns.OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value));
    }

    public static DragonBond Decode(string text)
    {
        var fields = text.Split('|');
        // Any bad field throws rather than returning a partial bond; health must be finite and
        // within 0 to 1.
        if (fields.Length != 5
            || fields[0] != "1"
            || !float.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var fraction)
            || float.IsNaN(fraction)
            || float.IsInfinity(fraction) || fraction < 0f || fraction > 1f
            || (fields[2] != "0" && fields[2] != "1")
            || !long.TryParse(fields[3], out var readyAt)
            || readyAt < 0)
        {
            throw new System.FormatException("Invalid Dragonsworn companion data.");
        }

        var bond = new DragonBond { HealthFraction = fraction, Fallen = fields[2] == "1", ReadyAt = readyAt };
        // An empty last field yields no entries, so a bond with no cooldowns decodes.
        foreach (var entry in fields[4].Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            var pair = entry.Split(':');
            if (pair.Length != 2 || pair[0].Length == 0
                || !long.TryParse(pair[1], out var ready) || ready < 0
                || bond._cooldowns.ContainsKey(pair[0]))
            {
                throw new System.FormatException("Invalid companion cooldown.");
            }

            bond._cooldowns.Add(pair[0], ready);
        }

        return bond;
    }
}
