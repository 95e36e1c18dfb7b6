/*
 * Holds one talent tree node's fixed data: its id, display text, the id of the talent it requires,
 * its column (Branch), tier, lane placement and flat health and stamina amounts, all set once by
 * the constructor.
 */
namespace Warrior.Core;

/// <summary>
/// One node of a talent tree. A talent is a capstone by default when it sits on tier 4.
/// </summary>
public sealed class Talent
{
    public string Id { get; }
    public string Name { get; }
    public string Description { get; }
    public string Prerequisite { get; }
    public string Icon { get; }
    public int Branch { get; }
    public int Tier { get; }
    public string Lane { get; }
    public int LaneIndex { get; }
    public bool Capstone { get; }
    public bool Fork { get; }
    public float MaximumHealth { get; }
    public float MaximumStamina { get; }

    public Talent(string id, string name, string description, string prerequisite, string icon, int branch, int tier,
        float maximumHealth = 0f, float maximumStamina = 0f, bool? capstone = null, bool fork = false,
        string lane = "", int laneIndex = 0)
    {
        Id = id;
        Name = name;
        Description = description;
        Prerequisite = prerequisite;
        Icon = icon;
        Branch = branch;
        Tier = tier;
        MaximumHealth = maximumHealth;
        MaximumStamina = maximumStamina;
        // A null capstone falls back to the tier test, so tier 4 gives true and tier 3 gives
        // false; an explicit value wins either way, so capstone: false on tier 4 gives false.
        Capstone = capstone ?? tier == 4;
        Fork = fork;
        Lane = lane;
        LaneIndex = laneIndex;
    }
}
