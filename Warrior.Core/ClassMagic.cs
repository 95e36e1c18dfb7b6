/*
 * Turns a Progression and a ClassSpell into the numbers a cast needs: Eitr, stamina and health
 * costs, cooldown, cast lock, damage, shot counts, reach, duration and gear checks. Each method
 * starts from the spell's own fields. It then applies talents checked through s.Has, tuning
 * objects or WarlockTree bonuses, matched by spell id or class id strings. No method here stores
 * state, so calls may come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core;

/// <summary>Tunable class-spell arithmetic; hosts own projectile movement and harmless cast visuals.</summary>
public static class ClassMagic
{
    /// <summary>
    /// Level 11 gives 1 + 0.01 × 10 = 1.1. Warlock summons scale by this same step through
    /// LevelPower.
    /// </summary>
    public const float LevelDamageStep = .01f;
    /// <summary>
    /// Used only for mage spells in LevelDamage(s, spell), where level 11 gives 1 + 0.04 × 10 =
    /// 1.4.
    /// </summary>
    public const float MageLevelDamageStep = .04f;
    /// <summary>
    /// Ordinal keys are case-sensitive. Static initializers run in textual order, so this must stay
    /// above Everything, which reads it.
    /// </summary>
    static readonly Dictionary<string, IReadOnlyList<ClassSpell>> ByClass = new(StringComparer.Ordinal)
    {
        ["huscarl"] = VikingTrees.HuscarlSpells, ["shieldbearer"] = VikingTrees.ShieldbearerSpells, ["valkyrie"] = VikingTrees.ValkyrieSpells,
        ["ranger"] = RangerTree.Spells, ["mage"] = MageTree.Spells, ["warlock"] = WarlockTree.Spells,
        ["rogue"] = MartialTrees.RogueSpells, ["monk"] = MartialTrees.MonkSpells, ["berserker"] = MartialTrees.BerserkerSpells, ["highlander"] = MartialTrees.HighlanderSpells, ["breaker"] = MartialTrees.BreakerSpells
    };
    /// <summary>
    /// Find returns the first match in this array, so an id repeated across classes resolves to
    /// whichever list is enumerated first.
    /// </summary>
    static readonly ClassSpell[] Everything = ByClass.Values.SelectMany(v => v).ToArray();
    /// <summary>
    /// An unknown class id gives an empty list, not null.
    /// </summary>
    public static IReadOnlyList<ClassSpell> Spells(string id) => ByClass.TryGetValue(id, out var v) ? v : Array.Empty<ClassSpell>();
    public static ClassSpell? Find(string id) => Everything.FirstOrDefault(s => s.Id == id);
    /// <summary>True when a class has only one spell.</summary>
    public static bool Single(string id) => Spells(id).Count == 1;
    public static float Eitr(Progression s) => MageTree.Eitr(s) + WarlockTree.Eitr(s);
    /// <summary>
    /// The factors multiply; WarlockTree's factor is 1 for any other active class, which leaves the
    /// mage factor unchanged.
    /// </summary>
    public static float Regen(Progression s) => MageTree.RegenMultiplier(s) * WarlockTree.RegenMultiplier(s);

    /// <summary>
    /// The cost is a fraction of current health, capped at health − 1 and floored at 0: 50 health
    /// at 0.10 costs 5, while at 1 health the cap makes it 0.
    /// </summary>
    public static float Offering(ClassSpell spell, float health) => Math.Max(0, Math.Min(health - 1, health * spell.HealthFraction));
    /// <summary>
    /// Checks run in order. A summon command locks for 0 seconds even when it is a warlock spell,
    /// and Vanish's 0.6 applies only outside warlock and mage.
    /// </summary>
    public static float CastLock(ClassSpell spell) => spell.SummonCommand ? 0 : spell.ClassId == "warlock" ? 3 : spell.ClassId == "mage" ? 1.2f : spell.Kind == SpellKind.Vanish ? .6f : .8f;
    public static float StaminaCost(Progression s, ClassSpell spell) => spell.Id == "v_spear" ? VikingCombat.ValkTuning(s).SpearStamina : spell.Stamina;
    public static float EitrCost(Progression s, ClassSpell spell)
    {
        // Talent overrides replace the base cost first, then the EitrCost bonus scales the result,
        // so even the flat 10 and 12 shrink. A 25-Eitr raise with w_gua_cheap and a 0.10 discount
        // costs (25 − 6) × 0.9 = 17.1.
        if (spell.ClassId == "warlock")
            return ((spell.Id == "w_siphon" && s.Has("w_sip_cheap") ? 10 : spell.Id == "w_wither" && s.Has("w_wit_cheap") ? 12 : spell.Id == "w_pact" && s.Has("w_pac_cheap") ? spell.Eitr - 8 : (spell.Kind == SpellKind.Guardian || spell.Kind == SpellKind.Archer) && s.Has("w_gua_cheap") ? spell.Eitr - 6 : spell.Eitr) * (1 - WarlockTree.Value(s, Bonus.EitrCost)));
        if (spell.ClassId != "mage") return spell.Eitr;
        // Checked before the tuning multiplier, so this cost stays a flat 4.
        if (spell.Id == "m_ember" && s.Has("m_fr_cantrip")) return 4;
        return spell.Eitr * new MageTuning(s).CostMultiplier;
    }

    /// <summary>Blood-cost of one cast, with the specialisations that change it. <paramref name="halved"/> is Crimson
    /// Pact with a second living witness, <paramref name="waived"/> is being sheltered by one's own blood.</summary>
    public static float Offering(Progression s, ClassSpell spell, float health, bool waived = false, bool halved = false)
    {
        // Non-warlock spells, and spells without a health fraction, use the plain formula and
        // ignore waived and halved.
        if (spell.ClassId != "warlock" || spell.HealthFraction <= 0) return Offering(spell, health);
        if (waived) return 0;
        // The tuned fraction replaces the spell's own: 0.10 at 80 health costs 8, or 4 when
        // halved.
        var fraction = new WarlockTuning(s).BloodFraction * (halved ? .5f : 1);
        return Math.Max(0, Math.Min(health - 1, health * fraction));
    }

    public static float Cooldown(Progression s, ClassSpell spell)
    {
        // Talents replace the cooldown with fixed seconds that no multiplier scales. The first
        // matching condition wins.
        if (spell.ClassId == "warlock") return spell.Kind is SpellKind.Guardian or SpellKind.Archer && s.Has("w_gua_quick") ? 22 : spell.Id == "w_siphon" && s.Has("w_sip_quick") ? 5 : spell.Id == "w_pact" && s.Has("w_pac_quick") ? 22 : spell.Id == "w_wither" && s.Has("w_wit_quick") ? 10 : spell.Cooldown;
        if (spell.ClassId == "mage") return spell.Cooldown * new MageTuning(s).CooldownMultiplier;
        // v_spear and bk_sunder always read their tuning; the other spells take a fixed value only
        // when the matching talent is owned.
        return spell.Id == "v_spear" ? VikingCombat.ValkTuning(s).SpearCooldown : spell.Id == "q_vanish" && s.Has("q_van_swift") ? 35 : spell.Id == "n_clear" && s.Has("n_clear_swift") ? 22 : spell.Id == "b_whirl" && s.Has("b_whirl_swift") ? 11 : spell.Id == "hl_headsman" && s.Has("hl_hds_quick") ? 13 : spell.Id == "bk_sunder" ? MartialCombat.BreakTune(s).SunderCooldown : spell.Id == "r_pierce" && s.Has("r_shot_nock") ? 9 : spell.Cooldown;
    }

    /// <summary>
    /// Level 1 or below gives exactly 1.
    /// </summary>
    public static float LevelPower(Progression s) => 1 + LevelDamageStep * Math.Max(0, s.Level - 1);
    public static float LevelDamage(Progression s) => LevelPower(s);
    public static float LevelDamage(Progression s, ClassSpell spell) => 1 + (spell.ClassId == "mage" ? MageLevelDamageStep : LevelDamageStep) * Math.Max(0, s.Level - 1);
    public static float DamageBonus(Progression s, ClassSpell spell)
    {
        // The bonuses add up before Damage applies them once: w_siphon with both w_hunger and
        // w_sip_deep gets 0.5.
        return (spell.Id == "v_spear" && s.Has("v_flight_keen") ? .2f : 0) + (spell.Id == "v_spear" && s.Has("v_ret_aim") ? .2f : 0) + (spell.Id == "b_whirl" && s.Has("b_whirl_edge") ? .3f : 0) + (spell.Id == "hl_headsman" && s.Has("hl_hds_edge") ? .4f : 0) + (spell.Id == "bk_sunder" && s.Has("bk_trm_deep") ? .3f : 0)
            + (spell.Id == "r_pierce" && s.Has("r_shot_draw") ? .25f : 0)
            + (spell.Id == "m_ember" && s.Has("m_em_heavy") ? .3f : 0) + (spell.Id == "m_frost" && s.Has("m_fr_keen") ? .3f : 0) + (spell.Id == "m_storm" && s.Has("m_st_keen") ? .3f : 0) + (spell.Id == "m_barrage" && s.Has("m_ba_heavy") ? .3f : 0) + (spell.Id == "m_nova" && s.Has("m_no_heavy") ? .4f : 0) + (spell.Id == "m_chain" && s.Has("m_ch_keen") ? .3f : 0)
            + (spell.Id == "w_siphon" && s.Has("w_hunger") ? .1f : 0) + (spell.Id == "w_siphon" && s.Has("w_sip_deep") ? .4f : 0);
    }
    public static float Damage(Progression s, ClassSpell spell) => Damage(s, spell, spell.Damage);
    /// <summary>
    /// Level scaling applies only when Damages is set. A base of 18 with a 0.5 bonus at level 11
    /// gives 18 × 1.5 × 1.1 = 29.7, or 18 × 1.5 × 1.4 for a mage spell.
    /// </summary>
    public static float Damage(Progression s, ClassSpell spell, float baseDamage) => baseDamage * (1 + DamageBonus(s, spell)) * (spell.Damages ? LevelDamage(s, spell) : 1);
    public static int Volleys(Progression s, ClassSpell spell, bool doubled)
    {
        var count = spell.Kind == SpellKind.Volley ? spell.Count : 1;
        // Mage frost and barrage counts come from tuning whatever their kind, and doubling still
        // applies afterwards: 3 shards in 2 flights, doubled, gives 12.
        if (spell.ClassId == "mage") { var t = new MageTuning(s); if (spell.Id == "m_frost") count = t.FrostShards * t.FrostFlights; else if (spell.Id == "m_barrage") count = t.BarrageCount; }
        return doubled ? count * 2 : count;
    }
    public static int Count(Progression s, ClassSpell spell) => spell.Count + (spell.Id == "r_pierce" && s.Has("r_shot_line") ? 1 : 0);
    public static int Arrows(Progression s, ClassSpell spell) => spell.Id == "r_pierce" && s.Has("r_shot_split") ? 2 : 1;
    /// <summary>
    /// b_whirl reaches 3.5 metres, or 4.5 with b_whirl_wide; any spell not listed reaches 8.
    /// </summary>
    public static float Reach(Progression s, ClassSpell spell) => spell.Id == "b_whirl" ? 3.5f + (s.Has("b_whirl_wide") ? 1 : 0) : spell.Id == "hl_headsman" ? 4 : spell.Id == "bk_sunder" ? MartialCombat.BreakTune(s).SunderReach : 8;
    public static float Duration(Progression s, ClassSpell spell) => spell.Id == "q_vanish" ? 6 + (s.Has("q_van_deep") ? 3 : 0) : spell.Id == "n_clear" ? 8 + (s.Has("n_clear_long") ? 3 : 0) : 8;
    public static int Openings(Progression s) => s.Has("q_van_twin") ? 2 : 1;
    public static bool NeedsProjectile(ClassSpell spell) => spell.Kind is SpellKind.Bolt or SpellKind.Volley or SpellKind.Chain or SpellKind.Nova or SpellKind.Pierce;
    /// <summary>
    /// Summon commands and these four kinds play no cast animation.
    /// </summary>
    public static bool Animated(ClassSpell spell) => spell.Kind is not SpellKind.Warcry and not SpellKind.Guard and not SpellKind.Vanish and not SpellKind.Focus && !spell.SummonCommand;
    /// <summary>
    /// Returns the message for the one requirement the spell's kind has, or null when none applies.
    /// twoHandedAxe defaults to false, so a caller that omits it always blocks Sunder.
    /// </summary>
    public static string? EquipmentError(ClassSpell spell, bool shield, bool pairedAxes, bool fists, bool greatsword, bool twoHandedAxe = false) => spell.Kind == SpellKind.Guard && !shield ? "Stand Fast needs a shield in hand." : spell.Kind == SpellKind.Whirl && !pairedAxes ? "Whirlwind needs paired axes in hand." : spell.Kind == SpellKind.Behead && !greatsword ? "The Headsman's Swing needs a two-handed sword in hand." : spell.Kind == SpellKind.Sunder && !twoHandedAxe ? "Sunder needs a two-handed axe in hand." : spell.Kind == SpellKind.Focus && !fists ? "Clear Mind needs empty hands or a claw." : null;
}
