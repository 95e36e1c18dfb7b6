using System.Linq;

namespace Warrior.Core;

/// <summary>Pure calculations for a selected loadout's health and stamina pools.</summary>
public static class ClassResources
{
    /// <summary>Sum of maximum-health bonuses from talents the player owns.</summary>
    public static float Health(Progression state)
    {
        // A progression with no definition contributes no bonus at all.
        var definition = state.Definition;
        // Only owned talents count; the defence talents carry zero health and stamina, so they add
        // nothing here.
        return definition is null ? 0 : definition.Talents.Where(t => state.Has(t.Id)).Sum(t => t.MaximumHealth);
    }

    /// <summary>Sum of maximum-stamina bonuses from talents the player owns.</summary>
    public static float Stamina(Progression state)
    {
        var definition = state.Definition;
        return definition is null ? 0 : definition.Talents.Where(t => state.Has(t.Id)).Sum(t => t.MaximumStamina);
    }
}
