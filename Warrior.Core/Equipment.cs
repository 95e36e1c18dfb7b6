/*
 * Classifies armour by its name and decides which items each class may equip. MaterialOf scans a
 * name for case-insensitive substrings, checking the light tokens before the metal ones. Allows
 * works only from the flags of an EquipmentItem and does not call MaterialOf, so MetalArmour and
 * the weapon kinds must already be set on the item. MonkHardness turns a level into a number that
 * steps up every five levels.
 */
namespace Warrior.Core;

/// <summary>
/// Every flag defaults to false and is set independently. Allows reads the flags in combination,
/// such as TwoHanded with Pickaxe or Bow.
/// </summary>
public readonly struct EquipmentItem
{
    public bool Weapon { get; }

    public bool TwoHanded { get; }

    public bool Shield { get; }

    public bool PairedAxes { get; }

    public bool SingleAxe { get; }

    public bool Pickaxe { get; }

    public bool Greatsword { get; }

    public bool Fist { get; }

    public bool Armour { get; }

    public bool MetalArmour { get; }

    public bool Bow { get; }

    public bool TwoHandedAxe { get; }

    public EquipmentItem(
        bool weapon = false,
        bool twoHanded = false,
        bool shield = false,
        bool pairedAxes = false,
        bool singleAxe = false,
        bool pickaxe = false,
        bool greatsword = false,
        bool fist = false,
        bool armour = false,
        bool metalArmour = false,
        bool bow = false,
        bool twoHandedAxe = false)
    {
        Weapon = weapon;
        TwoHanded = twoHanded;
        Shield = shield;
        PairedAxes = pairedAxes;
        SingleAxe = singleAxe;
        Pickaxe = pickaxe;
        Greatsword = greatsword;
        Fist = fist;
        Armour = armour;
        MetalArmour = metalArmour;
        Bow = bow;
        TwoHandedAxe = twoHandedAxe;
    }
}

public static class Equipment
{
    private static readonly string[] LightTokens =
    {
        "rag", "leather", "troll", "root", "fenring", "fenrir", "mage", "medium", "eitr", "cloth", "linen",
        "tunic", "hide", "dress", "hat", "lox", "bjorn", "berserker",
        "straw", "harvester", "fishing", "midsummer", "celebration", "pointy", "sweat",
        "yule", "odin", "goblin", "jotun", "dverger", "golem", "charred",
    };

    private static readonly string[] MetalTokens =
    {
        "bronze", "iron", "silver", "wolf", "blackmetal", "copper", "tin", "padded", "carapace",
        "flametal", "gold", "heavy", "drake", "crownofvalheim",
    };

    public static ArmourMaterial MaterialOf(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return ArmourMaterial.Unknown;
        }

        // Light tokens are checked first, so a name holding both "leather" and "iron" is Light. A
        // token matches anywhere in the name, not only as a whole word.
        foreach (var token in LightTokens)
        {
            if (name.IndexOf(token, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ArmourMaterial.Light;
            }
        }

        foreach (var token in MetalTokens)
        {
            if (name.IndexOf(token, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ArmourMaterial.Metal;
            }
        }

        // Reached when the name is not empty but no token matched.
        return ArmourMaterial.Unknown;
    }

    public static bool Allows(string classId, EquipmentItem item)
    {
        // Any class id not listed, including a differently cased one, allows every item. For
        // berserker, highlander and breaker, any item not flagged Weapon passes, while a weapon
        // must be one of the kinds listed for that class.
        return classId switch
        {
            "shieldbearer" or "valkyrie" => !item.Bow,
            "rogue" => !item.Shield
                && !item.MetalArmour
                && (!item.TwoHanded || item.Pickaxe || item.Bow),
            "monk" => !item.Shield
                && !item.MetalArmour
                && (!item.Weapon || item.Fist),
            "berserker" => !item.Shield
                && (!item.Weapon || item.PairedAxes || item.SingleAxe || item.Pickaxe),
            "highlander" => !item.Shield
                && (!item.Weapon || item.Greatsword || item.SingleAxe || item.Pickaxe),
            "breaker" => !item.Shield
                && (!item.Weapon || item.TwoHandedAxe || item.Pickaxe),
            "mage" or "warlock" or "ranger" or "dragonsworn" => !item.MetalArmour,
            _ => true,
        };
    }

    public static int MonkHardness(int level)
    {
        // Uses integer division, with negative levels treated as 0: level 12 gives 1 + 2 = 3, and
        // levels 0 to 4 give 1.
        return 1 + System.Math.Max(0, level) / 5;
    }
}
