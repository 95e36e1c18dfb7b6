/*
 * Models the four-rank DEFENSE branch every class gains: it builds the chained talents and their
 * level-dependent help text, supplies per-rank numbers, and runs a stateful damage model.
 * DefenseCombat holds one player's pools and cooldowns; each public method starts with Tick, which
 * resets state on a class or rank change, refills and caps pools, and expires the guard. Event
 * methods fill the guard, ward or timers, and Resolve applies reduction and absorbers to incoming
 * damage, returning what reaches health and what to spend.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>Calculations for the DEFENSE branch shared by every class.</summary>
public static class DefenseTree
{
    public const int NodeCount = 4;

    public static string Id(string classId, int rank) => classId + "_defense_" + rank;

    /// <summary>Highest defense rank the player owns.</summary>
    public static int Rank(Progression state)
    {
        // Returns the highest owned rank without checking that lower ranks are owned; 0 when none
        // is.
        for (int rank = NodeCount; rank > 0; rank--) if (state.Has(Id(state.ClassId, rank))) return rank;
        return 0;
    }

    public static IReadOnlyList<Talent> Append(string classId, IReadOnlyList<Talent> original, int branch)
    {
        var talents = original.ToList();
        // Single throws unless exactly one talent has no prerequisite; that root gates rank 1, and
        // each later rank requires the one before.
        string prerequisite = original.Single(t => t.Prerequisite is null).Id;
        for (int rank = 1; rank <= NodeCount; rank++)
        {
            // Text is generated at the default level, so stored help shows Progression.MaxLevel
            // figures; Description regenerates it for the player's level.
            var text = Describe(classId, rank);
            string id = Id(classId, rank);
            // The branch index is the count of original branches and the tier is the rank; the
            // boolean argument is true only for the last rank.
            talents.Add(new(id, text.Name, text.Help, prerequisite, text.Icon, branch, rank, 0, 0, rank == NodeCount, false, "", 0));
            prerequisite = id;
        }
        return talents.AsReadOnly();
    }

    /// <summary>Damage absorbed per point of Eitr by the Eitr Shield.</summary>
    public static float EitrEfficiency(int rank) => rank == 0 ? 0 : 1 + (rank - 1) * 0.25f;

    /// <summary>Fraction of maximum health banked by a defence node, scaling with class level.</summary>
    public static float PoolFraction(int rank, int level)
    {
        int clampedRank = Math.Clamp(rank, 0, NodeCount);
        int clampedLevel = Math.Clamp(level, 1, Progression.MaxLevel);
        // Rises by 0.5/79 per level from 0.5 at level 1.
        float levelFactor = 0.5f + 0.5f * (clampedLevel - 1) / 79;
        // Rank 4 at level 1 gives 4 × 0.05 × 0.5 = 0.1; rank 2 at level 40 gives 0.1 × (0.5 + 0.5
        // × 39/79) ≈ 0.075.
        return clampedRank * 0.05f * levelFactor;
    }

    /// <summary>
    /// Non-finite or negative maximum health counts as 0; 200 HP at rank 4, level 1 gives 20.
    /// </summary>
    public static float Capacity(Progression state, float maxHealth) =>
        (float.IsNaN(maxHealth) || float.IsInfinity(maxHealth) ? 0 : Math.Max(0, maxHealth)) * PoolFraction(Rank(state), state.Level);

    /// <summary>Fraction of damage diverted to a nearby bonded wolf.</summary>
    public static float WolfShare(int rank) => rank == 0 ? 0 : .15f + rank * .05f;

    /// <summary>Metres within which that companion may take the diverted share.</summary>
    public static float CompanionRange(int rank) => rank == 0 ? 0 : 8 + rank * 4;

    /// <summary>Fraction of damage removed by a defence node's reduction, 5% per rank.</summary>
    public static float Reduction(int rank) => rank * 0.05f;

    public static string Description(Progression state, Talent talent) => Description(state.ClassId, state.Level, talent);

    public static string Description(string classId, int level, Talent talent)
    {
        // Only talents on branch 6 whose id carries this class's defense prefix get regenerated
        // text; everything else keeps its stored description.
        if (talent.Branch != 6 || !talent.Id.StartsWith(classId + "_defense_", StringComparison.Ordinal)) return talent.Description;
        return Describe(classId, talent.Tier, level).Help;
    }

    private static (string Name, string Help, string Icon) Describe(string id, int rank, int level = Progression.MaxLevel)
    {
        // Expects rank 1 to 4: rank 1 has no numeral, ranks 2 and 3 get " II" and " III", and the
        // top rank's name drops its numeral too.
        string roman = rank == 1 ? "" : " " + (new[] { "", "", "II", "III", "IV" })[rank];
        string name, help, icon;
        float reduction = Reduction(rank) * 100;
        // Up to two decimals, e.g. rank 2 at level 1 shows "5% max HP".
        string bankedHealth = $"{PoolFraction(rank, level) * 100:0.##}% max HP";
        switch (id)
        {
            // Efficiency runs 1, 1.25, 1.5 and 1.75 for ranks 1 to 4.
            case "mage": name = "Eitr Shield"; icon = "Eitr"; help = $"Damage spends Eitr before health, after armour: 1 Eitr absorbs {EitrEfficiency(rank):0.##} damage. Excess reaches health. Spells use the same reserve."; break;
            case "warlock": name = "Self-Ward"; icon = "StaffShield"; help = "Ward: " + bankedHealth + ", scaling with class level. Reforms after 12s without damage; starts empty. Excess hurts. Blood costs bypass it."; break;
            // Share runs 20% to 35% and range 12 m to 24 m across ranks 1 to 4.
            case "hunter": name = "Shared Burden"; icon = "TrophyWolf"; help = $"Your living bonded wolf within {CompanionRange(rank):0}m takes {WolfShare(rank) * 100:0}% of damage after your armour. The share bypasses wolf armour and can kill it. No wolf means full damage."; break;
            case "huscarl": name = "Weapon Guard"; icon = "SwordIron"; help = $"Weapon blocks bank half the damage stopped, up to {bankedHealth}, for 6s. Cap scales with class level. Blocking also takes {reduction:0}% less damage."; break;
            case "shieldbearer": name = "Living Bulwark"; icon = "ShieldBanded"; help = $"Block wards you and 2 allies within 8m for {bankedHealth} each, 6s, every 8s. Scales with your level. Shield: {reduction:0}% less damage, doubled blocking."; break;
            case "valkyrie": name = "Sky Mantle"; icon = "CapeFeather"; help = $"After 1s airborne, gain {bankedHealth} guard until 4s after landing. Every 10s; scales with class level. Air/fall damage reduced {reduction:0}%."; break;
            case "ranger": name = "Evasive Stride"; icon = "CapeDeerHide"; help = $"Walk 6m to guard the next hit for {bankedHealth}, scaling with class level. One charge. Dodging also reduces damage {reduction:0}% for 4s."; break;
            case "rogue": name = "Fade Away"; icon = "KnifeFlint"; help = $"Dodge guards the next hit for {bankedHealth} within 2s, every 8s. Scales with class level. Dodging also reduces damage {reduction * 2:0}% for 2s."; break;
            case "monk": name = "Flow Guard"; icon = "FistFenrirClaw"; help = $"Fist/claw hits guard the next hit for {bankedHealth} within 3s, every 4s. Scales with class level. Requires fists/claws; spends no stamina."; break;
            case "berserker": name = "Blood Hide"; icon = "AxeEarly"; help = $"Paired-axe hits bank 20% of damage, up to {bankedHealth}, for 5s. Cap scales with class level. At half health, take {reduction * 2:0}% less damage."; break;
            case "highlander": name = "Iron Commitment"; icon = "THSwordKrom"; help = $"Stand still 1.5s with a greatsword: guard one hit during your next swing for {bankedHealth}, scaling with class level. Attacks take {reduction * 2:0}% less damage."; break;
            case "breaker": name = "Anvil Guard"; icon = "Battleaxe"; help = $"Wielding a battleaxe:\nAlways take {reduction:0}% less damage ({reduction * 2:0}% while you are staggered).\nDamaging hits leaving foes staggered grant or refresh {rank + 2}s stagger immunity."; break;
            case "dragonsworn": name = "Brood Shelter"; icon = "TrophyDragonQueen"; help = $"Whelp within {CompanionRange(rank):0}m: {reduction:0}% less damage. Spend 25% altitude to absorb {bankedHealth}, every 3s. Absorption scales with class level."; break;
            // Every catalogue class id needs a case here, since Append calls this while each class
            // is constructed.
            default: throw new ArgumentException("Defense branch missing for " + id);
        }
        return (name + (rank == NodeCount ? "" : roman), help, icon);
    }
}

/// <summary>
/// Per-hit snapshot that Resolve reads; defaults describe a full-health player with a ready weapon,
/// not blocking, airborne or attacking, and no companion nearby.
/// </summary>
public readonly struct DefenseContext
{
    public readonly bool Blocking, Shield, Airborne, Attacking, Staggering, WeaponReady, CompanionNear;
    public readonly float HealthFraction, Eitr, Stamina, Altitude;

    public DefenseContext(
        float healthFraction = 1, float eitr = 0, float stamina = 0,
        bool blocking = false, bool shield = false, bool airborne = false,
        bool attacking = false, bool staggering = false, bool weaponReady = true,
        bool companionNear = false, float altitude = 0)
    {
        HealthFraction = healthFraction; Eitr = eitr; Stamina = stamina; Altitude = altitude;
        Blocking = blocking; Shield = shield; Airborne = airborne; Attacking = attacking;
        Staggering = staggering; WeaponReady = weaponReady; CompanionNear = companionNear;
    }
}

/// <summary>
/// Damage is what still reaches health; EitrSpent and AltitudeSpent are amounts used up, and Shared
/// is the part redirected to the wolf.
/// </summary>
public readonly struct DefenseResult
{
    public readonly float Damage, EitrSpent, StaminaSpent, Shared, AltitudeSpent;

    public DefenseResult(float damage, float eitr = 0, float stamina = 0, float shared = 0, float altitude = 0)
    {
        Damage = damage; EitrSpent = eitr; StaminaSpent = stamina; Shared = shared; AltitudeSpent = altitude;
    }
}

/// <summary>Render-free defence-node resource and damage-order model.</summary>
public sealed class DefenseCombat
{
    /// <summary>
    /// Left untouched by Clear, so a class change keeps it; SetMaximumHealth rescales the pools
    /// when it changes.
    /// </summary>
    private float _maxHealth;
    private string _class = "";
    private int _rank;
    /// <summary>
    /// _ward is the warlock pool; _guard serves the other guard-based classes and expires at
    /// _guardUntil, where PositiveInfinity means it lasts until a hit uses it; _travel counts
    /// ranger metres.
    /// </summary>
    private float _ward, _wardReadyAt, _dodgeUntil, _guard, _guardUntil, _travel;
    /// <summary>
    /// Times before which each ability cannot trigger again; _anchorUntil ends breaker stagger
    /// immunity.
    /// </summary>
    private float _nextCover, _nextAfterimage, _nextWings, _nextStrike, _nextIntercept, _anchorUntil;
    private bool _airborne, _wingCharged, _swinging;
    private float _airSince = -1, _steadySince = -1;

    public DefenseCombat(float maxHealth = 0) => SetMaximumHealth(maxHealth);

    public void SetMaximumHealth(float maxHealth)
    {
        float clamped = float.IsNaN(maxHealth) || float.IsInfinity(maxHealth) ? 0 : Math.Max(0, maxHealth);
        if (clamped == _maxHealth) return;
        // Pools scale with the new maximum: going from 200 to 300 HP turns a 20-point guard into
        // 30; from a maximum of 0 the pools are zeroed.
        float fraction = _maxHealth <= 0 ? 0 : clamped / _maxHealth;
        _ward *= fraction; _guard *= fraction; _maxHealth = clamped;
    }

    public float WardRemaining => _ward;
    public float GuardRemaining => _guard;
    public float TravelProgress => _travel;

    public float WardDelay(float now) => _class == "warlock" && _rank > 0 ? Math.Max(0, _wardReadyAt - now) : 0;

    public void Clear()
    {
        _class = ""; _rank = 0; _ward = 0; _wardReadyAt = 0; _dodgeUntil = 0;
        _guard = 0; _guardUntil = 0; _travel = 0; _airSince = -1; _steadySince = -1;
        _nextCover = _nextAfterimage = _nextWings = _nextStrike = _nextIntercept = _anchorUntil = 0;
        _airborne = _wingCharged = _swinging = false;
    }

    public void Tick(Progression state, float now)
    {
        int rank = DefenseTree.Rank(state);
        if (_class != state.ClassId || _rank != rank)
        {
            // Only a warlock keeping a nonzero rank carries the ward over, capped to the new
            // capacity; every other change, including the first call, starts empty.
            bool preservedWarlockWard = _class == "warlock" && state.ClassId == "warlock" && _rank > 0 && rank > 0;
            float preservedWard = preservedWarlockWard ? Math.Min(_ward, DefenseTree.Capacity(state, _maxHealth)) : 0;
            // The refill timer is set 12 s ahead after any change, so a fresh warlock ward starts
            // empty.
            Clear(); _ward = preservedWard; _wardReadyAt = now + 12;
            _class = state.ClassId; _rank = rank;
        }
        // Once the timer has passed, the ward is topped up to capacity on every call, not only
        // once.
        if (_class == "warlock" && _rank > 0 && now >= _wardReadyAt) _ward = DefenseTree.Capacity(state, _maxHealth);
        _guard = Math.Min(_guard, DefenseTree.Capacity(state, _maxHealth));
        _ward = Math.Min(_ward, DefenseTree.Capacity(state, _maxHealth));
        if (now >= _guardUntil) _guard = 0;
    }

    public void Dodge(Progression state, float now)
    {
        Tick(state, now);
        // Opens the window in which Resolve reduces damage: 4 s for ranger, 2 s for rogue, and
        // none for others since the end equals now.
        _dodgeUntil = now + (state.ClassId == "ranger" ? 4 : state.ClassId == "rogue" ? 2 : 0);
        if (_class == "rogue" && _rank > 0 && now >= _nextAfterimage)
        {
            // Full capacity for 2 s, at most once every 8 s.
            _guard = DefenseTree.Capacity(state, _maxHealth); _guardUntil = now + 2; _nextAfterimage = now + 8;
        }
    }

    /// <summary>
    /// Returns the ally ward fraction for a shieldbearer's shield block off cooldown, otherwise 0;
    /// the huscarl effect goes into this object's guard instead.
    /// </summary>
    public float Block(Progression state, float now, float stopped, bool weaponReady, bool shield)
    {
        Tick(state, now);
        if (_rank == 0 || stopped <= 0 || float.IsNaN(stopped) || float.IsInfinity(stopped)) return 0;
        if (_class == "huscarl" && weaponReady)
        {
            // Stopped 30 with guard 5 and capacity 20 gives min(20, 20) = 20; each block restarts
            // the 6 s expiry.
            _guard = Math.Min(DefenseTree.Capacity(state, _maxHealth), _guard + stopped * .5f);
            _guardUntil = now + 6;
        }
        if (_class == "shieldbearer" && shield && now >= _nextCover)
        {
            _nextCover = now + 8;
            // A fraction of maximum health, not an amount; starts the 8 s cooldown.
            return DefenseTree.PoolFraction(_rank, state.Level);
        }
        return 0;
    }

    public void Travel(Progression state, float now, float metres)
    {
        Tick(state, now);
        // Steps above 2 m are ignored, and no progress accrues while a guard is held, so counting
        // resumes only after a hit uses it.
        if (_class != "ranger" || _rank == 0 || _guard > 0 || metres <= 0 || metres > 2 || float.IsNaN(metres)) return;
        _travel += metres;
        if (_travel >= 6)
        {
            _travel = 0; _guard = DefenseTree.Capacity(state, _maxHealth); _guardUntil = float.PositiveInfinity;
        }
    }

    public void Air(Progression state, float now, bool airborne)
    {
        Tick(state, now);
        if (_class != "valkyrie" || _rank == 0) return;
        // Take-off is detected against the previous call's state, so this must be called on each
        // update; one charge per flight.
        if (airborne && !_airborne) { _airSince = now; _wingCharged = false; }
        if (airborne && !_wingCharged && _airSince >= 0 && now - _airSince >= 1 && now >= _nextWings)
        {
            _guard = DefenseTree.Capacity(state, _maxHealth); _guardUntil = float.PositiveInfinity; _nextWings = now + 10; _wingCharged = true;
        }
        // On landing a held mantle gets 4 s before Tick expires it.
        if (!airborne && _airborne && _guard > 0) _guardUntil = now + 4;
        _airborne = airborne;
    }

    public void Posture(Progression state, float now, bool still, bool attacking, bool weaponReady)
    {
        Tick(state, now);
        if (_class != "highlander" || _rank == 0) return;
        // The guard covers only the swing that follows it and ends with that swing.
        if (_swinging && !attacking) _guard = 0;
        _swinging = attacking;
        // Moving while not attacking, or lacking a ready weapon, drops the guard and restarts the
        // stillness timer.
        if (!weaponReady || (!attacking && !still)) { _guard = 0; _steadySince = -1; return; }
        if (attacking) { _steadySince = -1; return; }
        if (_steadySince < 0) _steadySince = now;
        // After 1.5 s still the guard refills to capacity on every call: standing still from 10 s
        // charges it at 11.5 s.
        if (now - _steadySince >= 1.5f) { _guard = DefenseTree.Capacity(state, _maxHealth); _guardUntil = float.PositiveInfinity; }
    }

    public void Strike(Progression state, float now, float healthLost, bool enemyStaggered, bool weaponReady)
    {
        Tick(state, now);
        // All three classes share one cooldown timestamp; rank 0 or an unready weapon gains
        // nothing.
        if (_rank == 0 || !weaponReady || healthLost <= 0 || float.IsNaN(healthLost) || float.IsInfinity(healthLost) || now < _nextStrike) return;
        if (_class == "monk") { _guard = DefenseTree.Capacity(state, _maxHealth); _guardUntil = now + 3; _nextStrike = now + 4; }
        // Banks 20% of health removed, capped: a 40 HP hit adds 8, each hit restarting the 5 s
        // expiry.
        if (_class == "berserker") { _guard = Math.Min(DefenseTree.Capacity(state, _maxHealth), _guard + healthLost * .2f); _guardUntil = now + 5; _nextStrike = now + .5f; }
        // Immunity lasts rank + 2 seconds, e.g. 6 s at rank 4, and starts only when the hit leaves
        // the enemy staggered.
        if (_class == "breaker" && enemyStaggered) { _anchorUntil = now + _rank + 2; _nextStrike = now + .5f; }
    }

    public bool PreventStagger(Progression state, float now, bool weaponReady)
    {
        Tick(state, now);
        return _class == "breaker" && _rank > 0 && weaponReady && now < _anchorUntil;
    }

    public string Status(Progression state, float now)
    {
        Tick(state, now);
        if (_rank == 0) return "";
        switch (_class)
        {
            case "huscarl": return $"Weapon guard: {_guard:0}";
            case "shieldbearer": return now < _nextCover ? $"Shelter: {_nextCover - now:0.0}s" : "Shelter: block to ward allies";
            case "valkyrie": return $"Sky mantle: {_guard:0}";
            case "ranger": return _guard > 0 ? $"Trail cover: {_guard:0}" : $"Trail cover: {_travel:0.0}/6m";
            case "rogue": return _guard > 0 ? $"Afterimage: {_guard:0}" : now < _nextAfterimage ? $"Afterimage: {_nextAfterimage - now:0.0}s" : "Afterimage: ready on dodge";
            case "monk": return _guard > 0 ? $"Flow guard: {_guard:0}" : now < _nextStrike ? $"Flow guard: {_nextStrike - now:0.0}s" : "Flow guard: land a fist/claw hit";
            case "berserker": return $"Blood hide: {_guard:0}";
            case "highlander": return $"Iron poise: {_guard:0}";
            case "breaker": return now < _anchorUntil ? $"Unshakable: {_anchorUntil - now:0.0}s" : "Unshakable: break an enemy";
            case "dragonsworn": return now < _nextIntercept ? $"Wing intercept: {_nextIntercept - now:0.0}s" : "Wing intercept: spends 25% altitude";
            default: return "";
        }
    }

    public DefenseResult Resolve(Progression state, float now, float damage, DefenseContext context)
    {
        Tick(state, now);
        if (damage <= 0 || float.IsNaN(damage) || float.IsInfinity(damage) || _rank == 0) return new(damage);
        float reduction = DefenseTree.Reduction(_rank);
        switch (state.ClassId)
        {
            case "mage":
                // Rank 3 (efficiency 1.5) with 10 Eitr against 30 damage absorbs 15 and reports 10
                // Eitr spent.
                float eitrAbsorbed = Math.Min(damage, Math.Max(0, context.Eitr) * DefenseTree.EitrEfficiency(_rank));
                return new(damage - eitrAbsorbed, eitrAbsorbed / DefenseTree.EitrEfficiency(_rank));
            case "warlock":
                float wardAbsorbed = Math.Min(damage, _ward);
                // Any hit restarts the 12 s refill timer, even with the ward empty.
                _ward -= wardAbsorbed; _wardReadyAt = now + 12;
                return new(damage - wardAbsorbed);
            case "hunter":
                float shared = context.CompanionNear ? damage * DefenseTree.WolfShare(_rank) : 0;
                // Mage, warlock and hunter return here, skipping reduction, guard and intercept.
                return new(damage - shared, shared: shared);
            case "monk": reduction = 0; break;
            case "huscarl": reduction = context.Blocking && context.WeaponReady ? reduction : 0; break;
            // A rank 3 shieldbearer blocking with a shield gets 0.15 × 2 = 0.3, so 100 damage
            // becomes 70.
            case "shieldbearer": reduction = context.Shield ? reduction * (context.Blocking ? 2 : 1) : 0; break;
            case "valkyrie": reduction = context.Airborne ? reduction : 0; break;
            case "ranger": reduction = now < _dodgeUntil ? reduction : 0; break;
            case "rogue": reduction = now < _dodgeUntil ? reduction * 2 : 0; break;
            case "berserker": reduction = context.WeaponReady && context.HealthFraction <= .5f ? reduction * 2 : 0; break;
            case "highlander": reduction = context.WeaponReady && context.Attacking ? reduction * 2 : 0; break;
            case "breaker": reduction = context.WeaponReady ? reduction * (context.Staggering ? 2 : 1) : 0; break;
            case "dragonsworn": reduction = context.CompanionNear ? reduction : 0; break;
            default: reduction = 0; break;
        }

        float remaining = damage * (1 - reduction);
        // Whether the guard may absorb: huscarl, berserker and monk need a ready weapon,
        // highlander also needs to be attacking, all others always qualify.
        bool weaponBlock = state.ClassId == "huscarl" ? context.WeaponReady : state.ClassId == "highlander" ? context.WeaponReady && context.Attacking : state.ClassId == "berserker" || state.ClassId == "monk" ? context.WeaponReady : true;
        if (weaponBlock && _guard > 0)
        {
            float absorbed = Math.Min(remaining, _guard); remaining -= absorbed; _guard -= absorbed;
            // For these classes the guard covers a single hit, so any leftover is discarded.
            if (state.ClassId == "rogue" || state.ClassId == "ranger" || state.ClassId == "highlander" || state.ClassId == "monk") _guard = 0;
        }
        if (state.ClassId == "highlander") _steadySince = -1;

        float altitudeSpent = 0;
        if (state.ClassId == "dragonsworn" && context.CompanionNear && context.Altitude >= .25f && now >= _nextIntercept)
        {
            // Subtracts a full capacity, floored at 0: 100 damage at rank 4 reduced 20% to 80,
            // with capacity 20, leaves 60.
            remaining = Math.Max(0, remaining - DefenseTree.Capacity(state, _maxHealth));
            altitudeSpent = .25f; _nextIntercept = now + 3;
        }
        return new(remaining, altitude: altitudeSpent);
    }
}
