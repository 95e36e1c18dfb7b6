/*
 * Builds the tuning catalogue once: scalar parameters first, then Health and Stamina parameters
 * for each class, plus Eitr ones for mage and warlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

public static partial class Tuning
{
    static bool _initialized;
    public static bool Customized { get; private set; }
    /// <summary>
    /// Each read runs Initialize and returns a new array ordered by Path using ordinal comparison.
    /// </summary>
    public static IReadOnlyList<TuningParameter> Parameters { get { Initialize(); return Catalogue.Values.OrderBy(p => p.Path, StringComparer.Ordinal).ToArray(); } }

    public static void Initialize()
    {
        if (_initialized) return;
        // The flag is set before registering, so a nested Initialize call made during registration
        // returns at once instead of recursing.
        _initialized = true;
        RegisterScalars();
        foreach (var c in Classes.All)
        {
            // The counts are discarded; these reads happen only for their side effects during
            // initialization.
            _ = c.Talents.Count; _ = ClassMagic.Spells(c.Id).Count;
            foreach (var resource in new[] { "Health", "Stamina" })
            {
                Define($"Resources.{c.Id}/Base{resource}", 0f, 0f, 10000f, $"Flat class {resource} bonus, added to food and purchased talents.");
                Define($"Resources.{c.Id}/{resource}Multiplier", 1f, 0f, 10f, $"Multiply this class's resource bonuses; native food remains unchanged.");
            }
            if (c.Id is "mage" or "warlock")
            {
                Define($"Resources.{c.Id}/BaseEitr", 0f, 0f, 10000f, "Flat Eitr bonus before purchased talents; native food remains unchanged.");
                Define($"Resources.{c.Id}/EitrMultiplier", 1f, 0f, 10f, "Multiply this class's Eitr bonus, not native food.");
            }
        }
        _ = SiegeWarbands.All.Count;
    }
}
