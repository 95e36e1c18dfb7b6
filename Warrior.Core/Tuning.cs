/*
 * Registers the scalar tuning entries through one method, RegisterScalars, which does nothing but
 * make one Define call per key, in the order written, with no branches, loops or state of its own.
 * Each call passes a slash-separated key, a default of float, int or bool type, a lower bound, an
 * upper bound and a description string. Keys under the Abilities groups end in a dot suffix: Base
 * for the untalented value, Enabled for on/off switches, or a talent ID naming a learned variant.
 * The other groups use plain keys with one value each, for class rules, casting, companions,
 * defence, effects, interface, progression, resources, scaling, sieges, spell upgrades and talent
 * effects. Entries are listed in ordinal, case-sensitive key order.
 */
namespace Warrior.Core;

/// <summary>
/// The tuning catalogue: every constant the game applies, registered under a
/// key with its default value, the minimum and maximum beside it, and a short
/// description. Ability keys hold a Base value and the variants a learned
/// talent ID selects.
/// </summary>
public static partial class Tuning
{
    /// <summary>
    /// Private and parameterless, so only code inside the partial Tuning class can reach it. Every
    /// call registers the same fixed set of keys in the same order, since nothing here depends on
    /// input. New keys should go at their ordinal position so the sorted layout stays easy to scan.
    /// For example, "Burns.Enabled" follows "BurnSeconds.Base" because an uppercase S sorts before
    /// a lowercase s.
    /// </summary>
    private static void RegisterScalars()
    {
        // The Berserker ability keys start here. Cooldowns under Abilities take the range 0.05 to
        // 3600 seconds, so a cooldown can be tuned down to a twentieth of a second but not to
        // zero. Here Base is 12 and the b_life_quick variant on the next line is 8, four seconds
        // shorter.
        Define("Abilities.Berserker/BloodCooldown.Base", 12f, 0.05f, 3600f, "Abilities Berserker: Blood Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/BloodCooldown.b_life_quick", 8f, 0.05f, 3600f, "Abilities Berserker: Blood Cooldown b_life_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // Enabled keys pass a bool default with bounds 0 and 1, the numeric form of false and
        // true. Every Enabled key in this method defaults to true, and none has a talent variant
        // or a Base entry beside it.
        Define("Abilities.Berserker/BloodDoubles.Enabled", true, 0f, 1f, "Abilities Berserker: Blood Doubles Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // BloodHeal uses the broad 0 to 10000 range shared by heals, stamina amounts, caps and
        // pushes. The b_life_deep variant (8) is more than twice Base (3).
        Define("Abilities.Berserker/BloodHeal.Base", 3f, 0f, 10000f, "Abilities Berserker: Blood Heal Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/BloodHeal.b_life_deep", 8f, 0f, 10000f, "Abilities Berserker: Blood Heal b_life_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // BloodThreshold holds 0.5 and 0.7, both fractional, but its range is the broad 0 to 10000
        // rather than 0 to 1. Nothing in the bounds keeps it below 1.
        Define("Abilities.Berserker/BloodThreshold.Base", 0.5f, 0f, 10000f, "Abilities Berserker: Blood Threshold Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/BloodThreshold.b_life_tide", 0.7f, 0f, 10000f, "Abilities Berserker: Blood Threshold b_life_tide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // CounterAnswers is a switch with no numeric partner. The cooldown and stamina entries
        // that follow are separate keys, each with its own Base and its own variant.
        Define("Abilities.Berserker/CounterAnswers.Enabled", true, 0f, 1f, "Abilities Berserker: Counter Answers Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Base 10 against the b_cnt_quick variant's 7. On the stamina entries below, b_cnt_deep
        // doubles Base exactly, 8 to 16.
        Define("Abilities.Berserker/CounterCooldown.Base", 10f, 0.05f, 3600f, "Abilities Berserker: Counter Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/CounterCooldown.b_cnt_quick", 7f, 0.05f, 3600f, "Abilities Berserker: Counter Cooldown b_cnt_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/CounterStamina.Base", 8f, 0f, 10000f, "Abilities Berserker: Counter Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/CounterStamina.b_cnt_deep", 16f, 0f, 10000f, "Abilities Berserker: Counter Stamina b_cnt_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // DeathFree and DeathHealth have no Base entry, only the b_thick_death variant, and that
        // one talent ID selects both keys (4 and 10). The same ID also names
        // TalentEffects.b_thick_death/Cooldown, registered further down at 45 seconds.
        Define("Abilities.Berserker/DeathFree.b_thick_death", 4f, 0f, 10000f, "Abilities Berserker: Death Free b_thick_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/DeathHealth.b_thick_death", 10f, 0f, 10000f, "Abilities Berserker: Death Health b_thick_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Bonus keys take the range 0 to 10, narrower than the 0 to 10000 used for amounts. Base
        // 1.35 rises to 1.55 under b_fren_deep, a step of 0.2.
        Define("Abilities.Berserker/FrenzyBonus.Base", 1.35f, 0f, 10f, "Abilities Berserker: Frenzy Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/FrenzyBonus.b_fren_deep", 1.55f, 0f, 10f, "Abilities Berserker: Frenzy Bonus b_fren_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/FrenzyCarries.Enabled", true, 0f, 1f, "Abilities Berserker: Frenzy Carries Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Window keys share the cooldown range of 0.05 to 3600 seconds. Here the b_fren_hold
        // variant (12) is longer than Base (8) by half of Base.
        Define("Abilities.Berserker/FrenzyWindow.Base", 8f, 0.05f, 3600f, "Abilities Berserker: Frenzy Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/FrenzyWindow.b_fren_hold", 12f, 0.05f, 3600f, "Abilities Berserker: Frenzy Window b_fren_hold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // RendCap (12, and 18 under b_rend_deep) is paired with RendCooldown (8 and 6) and
        // RendTicks (3 and 5). The Rogue Vein keys and Ranger Barbed keys further down repeat
        // exactly these six numbers.
        Define("Abilities.Berserker/RendCap.Base", 12f, 0f, 10000f, "Abilities Berserker: Rend Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RendCap.b_rend_deep", 18f, 0f, 10000f, "Abilities Berserker: Rend Cap b_rend_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RendCooldown.Base", 8f, 0.05f, 3600f, "Abilities Berserker: Rend Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RendCooldown.b_rend_quick", 6f, 0.05f, 3600f, "Abilities Berserker: Rend Cooldown b_rend_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RendHunts.Enabled", true, 0f, 1f, "Abilities Berserker: Rend Hunts Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Tick counts are passed as int literals rather than floats, with a 1 to 32 range, so a
        // count can never be tuned below one. Base 3 rises to 5 under b_rend_long.
        Define("Abilities.Berserker/RendTicks.Base", 3, 1f, 32f, "Abilities Berserker: Rend Ticks Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RendTicks.b_rend_long", 5, 1f, 32f, "Abilities Berserker: Rend Ticks b_rend_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RushCooldown.Base", 8f, 0.05f, 3600f, "Abilities Berserker: Rush Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RushCooldown.b_rush_quick", 6f, 0.05f, 3600f, "Abilities Berserker: Rush Cooldown b_rush_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // RushPush's variant is exactly 1.5 times Base, 20 to 30. PalmPush and ConcussivePush use
        // the same 20 and 30, and HarryPush, GalePush and NovaPush keep the same 1.5 ratio (15 to
        // 22.5, 18 to 27).
        Define("Abilities.Berserker/RushPush.Base", 20f, 0f, 10000f, "Abilities Berserker: Rush Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RushPush.b_rush_force", 30f, 0f, 10000f, "Abilities Berserker: Rush Push b_rush_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Berserker/RushWave.Enabled", true, 0f, 1f, "Abilities Berserker: Rush Wave Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Breaker ability keys start here. AnvilResistance is the first key with two variants:
        // bk_imv_deep gives 0.09, and bk_stw_hard gives 0.05, the same as Base. All three sit in a
        // 0 to 1 range.
        Define("Abilities.Breaker/AnvilResistance.Base", 0.05f, 0f, 1f, "Abilities Breaker: Anvil Resistance Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/AnvilResistance.bk_imv_deep", 0.09f, 0f, 1f, "Abilities Breaker: Anvil Resistance bk_imv_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/AnvilResistance.bk_stw_hard", 0.05f, 0f, 1f, "Abilities Breaker: Anvil Resistance bk_stw_hard. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // AnvilStagger has only the bk_anvil variant (0.1) and no Base entry. Its 0 to 1 range
        // matches AnvilResistance above.
        Define("Abilities.Breaker/AnvilStagger.bk_anvil", 0.1f, 0f, 1f, "Abilities Breaker: Anvil Stagger bk_anvil. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/AnvilUnmoved.Enabled", true, 0f, 1f, "Abilities Breaker: Anvil Unmoved Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // BiteBonus and BiteCooldown hold Base values only, with no talent variants, so no talent
        // ID in this method changes them.
        Define("Abilities.Breaker/BiteBonus.Base", 1.2f, 0f, 10f, "Abilities Breaker: Bite Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/BiteCooldown.Base", 6f, 0.05f, 3600f, "Abilities Breaker: Bite Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/Bites.Enabled", true, 0f, 1f, "Abilities Breaker: Bites Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // CrashCooldown, 10 seconds, is Base-only. Crash does not appear as a separate Enabled
        // switch; WreckCrashes further down is the nearest related flag.
        Define("Abilities.Breaker/CrashCooldown.Base", 10f, 0.05f, 3600f, "Abilities Breaker: Crash Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // CrowdDiscount has only the bk_ftg_wind variant, 0.15 within 0 to 1. A related plain key,
        // Breaker/CrowdMinimumEnemies, is registered later as the int 3.
        Define("Abilities.Breaker/CrowdDiscount.bk_ftg_wind", 0.15f, 0f, 1f, "Abilities Breaker: Crowd Discount bk_ftg_wind. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Like the Berserker pair, DeathFree and DeathHealth here exist only as variants of one
        // talent ID, bk_thk_death, at 4 and 10. TalentEffects.bk_thk_death/Cooldown gives the same
        // ID a 45-second entry later on.
        Define("Abilities.Breaker/DeathFree.bk_thk_death", 4f, 0f, 10000f, "Abilities Breaker: Death Free bk_thk_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/DeathHealth.bk_thk_death", 10f, 0f, 10000f, "Abilities Breaker: Death Health bk_thk_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Endure keys form one family. bk_stw_quick cuts the cooldown from 8 to 5, while
        // bk_stw_deep selects both EndureHealth (4 to 10) and EndureStamina (6 to 14). The bk_stw
        // prefix also names the bk_stw_hard variant of AnvilResistance.
        Define("Abilities.Breaker/EndureCooldown.Base", 8f, 0.05f, 3600f, "Abilities Breaker: Endure Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/EndureCooldown.bk_stw_quick", 5f, 0.05f, 3600f, "Abilities Breaker: Endure Cooldown bk_stw_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/EndureHealth.Base", 4f, 0f, 10000f, "Abilities Breaker: Endure Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/EndureHealth.bk_stw_deep", 10f, 0f, 10000f, "Abilities Breaker: Endure Health bk_stw_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/EndureStamina.Base", 6f, 0f, 10000f, "Abilities Breaker: Endure Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/EndureStamina.bk_stw_deep", 14f, 0f, 10000f, "Abilities Breaker: Endure Stamina bk_stw_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Fracture keys are mostly int counts in the 1 to 32 range. FractureCap's Base is 4
        // and bk_frc_high raises it to 6. FractureHold and FractureStagger further on are floats
        // in the broad range instead.
        Define("Abilities.Breaker/FractureCap.Base", 4, 1f, 32f, "Abilities Breaker: Fracture Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureCap.bk_frc_high", 6, 1f, 32f, "Abilities Breaker: Fracture Cap bk_frc_high. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureCracks.Enabled", true, 0f, 1f, "Abilities Breaker: Fracture Cracks Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FractureFirst, FracturePush, FractureQuake and FractureSpread all default to small whole
        // numbers (1 or 2). FractureFirst alone has a variant, bk_frc_first at 2.
        Define("Abilities.Breaker/FractureFirst.Base", 1, 1f, 32f, "Abilities Breaker: Fracture First Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureFirst.bk_frc_first", 2, 1f, 32f, "Abilities Breaker: Fracture First bk_frc_first. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FractureHold is a float (8, and 14 under bk_frc_hold) in the 0 to 10000 range, even
        // though its neighbours are int counts.
        Define("Abilities.Breaker/FractureHold.Base", 8f, 0f, 10000f, "Abilities Breaker: Fracture Hold Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureHold.bk_frc_hold", 14f, 0f, 10000f, "Abilities Breaker: Fracture Hold bk_frc_hold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FracturePush.Base", 2, 1f, 32f, "Abilities Breaker: Fracture Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureQuake.Base", 1, 1f, 32f, "Abilities Breaker: Fracture Quake Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureQuakes.Enabled", true, 0f, 1f, "Abilities Breaker: Fracture Quakes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureSpread.Base", 1, 1f, 32f, "Abilities Breaker: Fracture Spread Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FractureStagger holds small fractions (0.04, and 0.06 under bk_frc_deep) inside the 0 to
        // 10000 range, unlike AnvilStagger, which is bounded at 1.
        Define("Abilities.Breaker/FractureStagger.Base", 0.04f, 0f, 10000f, "Abilities Breaker: Fracture Stagger Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureStagger.bk_frc_deep", 0.06f, 0f, 10000f, "Abilities Breaker: Fracture Stagger bk_frc_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FractureSunder goes from 3 to 5 under bk_trm_deep. That ID also names
        // SpellUpgrades.bk_trm_deep/DamageBonus (0.3) later, so learning it touches two separate
        // keys. bk_trm_quick and bk_trm_wide select the Sunder cooldown and reach below.
        Define("Abilities.Breaker/FractureSunder.Base", 3, 1f, 32f, "Abilities Breaker: Fracture Sunder Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureSunder.bk_trm_deep", 5, 1f, 32f, "Abilities Breaker: Fracture Sunder bk_trm_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/FractureWide.Enabled", true, 0f, 1f, "Abilities Breaker: Fracture Wide Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // Reach and range keys take 0.1 to 100 metres, so a reach cannot be zero. QuakeReach rises
        // from 4 to 6 under bk_aft_reach.
        Define("Abilities.Breaker/QuakeReach.Base", 4f, 0.1f, 100f, "Abilities Breaker: Quake Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Breaker/QuakeReach.bk_aft_reach", 6f, 0.1f, 100f, "Abilities Breaker: Quake Reach bk_aft_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        // The Shatter family mixes a Base-only cooldown (8), heal (5) and stamina (8) with a
        // variant-only ShatterKeep. Only ShatterPer carries both a Base and a variant.
        Define("Abilities.Breaker/ShatterCooldown.Base", 8f, 0.05f, 3600f, "Abilities Breaker: Shatter Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/ShatterHeal.Base", 5f, 0f, 10000f, "Abilities Breaker: Shatter Heal Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ShatterKeep exists only as the int 2 under bk_run_keep, with no Base. bk_run_deep, the
        // sibling ID, selects ShatterPer below.
        Define("Abilities.Breaker/ShatterKeep.bk_run_keep", 2, 1f, 32f, "Abilities Breaker: Shatter Keep bk_run_keep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/ShatterPays.Enabled", true, 0f, 1f, "Abilities Breaker: Shatter Pays Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ShatterPer goes from 0.1 to 0.15, a rise of half of Base, under the broad 0 to 10000
        // range.
        Define("Abilities.Breaker/ShatterPer.Base", 0.1f, 0f, 10000f, "Abilities Breaker: Shatter Per Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/ShatterPer.bk_run_deep", 0.15f, 0f, 10000f, "Abilities Breaker: Shatter Per bk_run_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/ShatterStamina.Base", 8f, 0f, 10000f, "Abilities Breaker: Shatter Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // SunderCooldown's Base of 45 seconds is among the longest ability cooldowns here;
        // bk_trm_quick cuts it to 32.
        Define("Abilities.Breaker/SunderCooldown.Base", 45f, 0.05f, 3600f, "Abilities Breaker: Sunder Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/SunderCooldown.bk_trm_quick", 32f, 0.05f, 3600f, "Abilities Breaker: Sunder Cooldown bk_trm_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/SunderPush.Base", 30f, 0f, 10000f, "Abilities Breaker: Sunder Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // SunderReach doubles QuakeReach at Base (8 against 4), and bk_trm_wide takes it to 12.
        Define("Abilities.Breaker/SunderReach.Base", 8f, 0.1f, 100f, "Abilities Breaker: Sunder Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Breaker/SunderReach.bk_trm_wide", 12f, 0.1f, 100f, "Abilities Breaker: Sunder Reach bk_trm_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Breaker/SunderRouts.Enabled", true, 0f, 1f, "Abilities Breaker: Sunder Routs Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Wreck keys are mostly switches: four Enabled flags beside a Base-only cap (12),
        // cooldown (8) and share.
        Define("Abilities.Breaker/WreckCap.Base", 12f, 0f, 10000f, "Abilities Breaker: Wreck Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/WreckCooldown.Base", 8f, 0.05f, 3600f, "Abilities Breaker: Wreck Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Breaker/WreckCrashes.Enabled", true, 0f, 1f, "Abilities Breaker: Wreck Crashes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/WreckDenies.Enabled", true, 0f, 1f, "Abilities Breaker: Wreck Denies Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Breaker/WreckPushes.Enabled", true, 0f, 1f, "Abilities Breaker: Wreck Pushes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // WreckShare, 0.3 within 0 to 1, is a fraction, so it stands for 30 percent.
        Define("Abilities.Breaker/WreckShare.Base", 0.3f, 0f, 1f, "Abilities Breaker: Wreck Share Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: MartialCombat.cs");
        Define("Abilities.Breaker/WreckWide.Enabled", true, 0f, 1f, "Abilities Breaker: Wreck Wide Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Dragon ability keys start here. BreathAngle is the only key with a 0 to 180 range,
        // matching a half-turn in degrees. Base 45 widens to 70 under dg_spread_wide.
        Define("Abilities.Dragon/BreathAngle.Base", 45f, 0f, 180f, "Abilities Dragon: Breath Angle Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/BreathAngle.dg_spread_wide", 70f, 0f, 180f, "Abilities Dragon: Breath Angle dg_spread_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // BreathRange goes from 6 to 9 metres under dg_spread_reach, a rise of half of Base, the
        // same ratio as the push variants.
        Define("Abilities.Dragon/BreathRange.Base", 6f, 0.1f, 100f, "Abilities Dragon: Breath Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/BreathRange.dg_spread_reach", 9f, 0.1f, 100f, "Abilities Dragon: Breath Range dg_spread_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/BreathRimes.Enabled", true, 0f, 1f, "Abilities Dragon: Breath Rimes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // BreathShare, 0.35 and 0.55 under dg_spread_share, is a 0 to 1 fraction. The three
        // dg_spread IDs each select a different Breath key.
        Define("Abilities.Dragon/BreathShare.Base", 0.35f, 0f, 1f, "Abilities Dragon: Breath Share Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: DragonTree.cs");
        Define("Abilities.Dragon/BreathShare.dg_spread_share", 0.55f, 0f, 1f, "Abilities Dragon: Breath Share dg_spread_share. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: DragonTree.cs");
        // CeilingCalm and CeilingFall are switches; CeilingShot below is the only numeric Ceiling
        // key.
        Define("Abilities.Dragon/CeilingCalm.Enabled", true, 0f, 1f, "Abilities Dragon: Ceiling Calm Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/CeilingFall.Enabled", true, 0f, 1f, "Abilities Dragon: Ceiling Fall Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // CeilingShot nearly doubles under dg_over_mark, from 0.08 to 0.15.
        Define("Abilities.Dragon/CeilingShot.Base", 0.08f, 0f, 10000f, "Abilities Dragon: Ceiling Shot Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/CeilingShot.dg_over_mark", 0.15f, 0f, 10000f, "Abilities Dragon: Ceiling Shot dg_over_mark. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // ClimbSeconds has two variants, dg_thermal at 22 and dg_up_fast at 18, both below Base
        // 26. Which one wins when both talents are learned is not decided by anything in this
        // method.
        Define("Abilities.Dragon/ClimbSeconds.Base", 26f, 0.05f, 3600f, "Abilities Dragon: Climb Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/ClimbSeconds.dg_thermal", 22f, 0.05f, 3600f, "Abilities Dragon: Climb Seconds dg_thermal. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/ClimbSeconds.dg_up_fast", 18f, 0.05f, 3600f, "Abilities Dragon: Climb Seconds dg_up_fast. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        // DiveChases, DiveHeals and DiveRoars are three independent switches, each defaulting to
        // true.
        Define("Abilities.Dragon/DiveChases.Enabled", true, 0f, 1f, "Abilities Dragon: Dive Chases Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/DiveHeals.Enabled", true, 0f, 1f, "Abilities Dragon: Dive Heals Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/DiveRoars.Enabled", true, 0f, 1f, "Abilities Dragon: Dive Roars Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // DiveScale has Base 0.5 and two variants, dg_ceiling at 0.6 and dg_up_dive at 1, within 0
        // to 10.
        Define("Abilities.Dragon/DiveScale.Base", 0.5f, 0f, 10f, "Abilities Dragon: Dive Scale Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/DiveScale.dg_ceiling", 0.6f, 0f, 10f, "Abilities Dragon: Dive Scale dg_ceiling. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/DiveScale.dg_up_dive", 1f, 0f, 10f, "Abilities Dragon: Dive Scale dg_up_dive. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // DiveSpend's Base sits at the top of its 0 to 1 range, at 1, so no tuned value can exceed
        // it. dg_up_keep lowers it to 0.75.
        Define("Abilities.Dragon/DiveSpend.Base", 1f, 0f, 1f, "Abilities Dragon: Dive Spend Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/DiveSpend.dg_up_keep", 0.75f, 0f, 1f, "Abilities Dragon: Dive Spend dg_up_keep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // GalePush follows the 1.5 ratio seen in other push keys: 15 times 1.5 gives
        // dg_gale_force's 22.5.
        Define("Abilities.Dragon/GalePush.Base", 15f, 0f, 10000f, "Abilities Dragon: Gale Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/GalePush.dg_gale_force", 22.5f, 0f, 10000f, "Abilities Dragon: Gale Push dg_gale_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // GaleRange goes from 5 to 8 metres under dg_gale_wide.
        Define("Abilities.Dragon/GaleRange.Base", 5f, 0.1f, 100f, "Abilities Dragon: Gale Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/GaleRange.dg_gale_wide", 8f, 0.1f, 100f, "Abilities Dragon: Gale Range dg_gale_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/GaleRimes.Enabled", true, 0f, 1f, "Abilities Dragon: Gale Rimes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/GaleStaggers.Enabled", true, 0f, 1f, "Abilities Dragon: Gale Staggers Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // MarkBonus (1.12) and MarkWindow (6 seconds) are Base-only here. The Hunter group later
        // uses the same key names with its own values.
        Define("Abilities.Dragon/MarkBonus.Base", 1.12f, 0f, 10f, "Abilities Dragon: Mark Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/MarkWindow.Base", 6f, 0.05f, 3600f, "Abilities Dragon: Mark Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/NeverFreezes.Enabled", true, 0f, 1f, "Abilities Dragon: Never Freezes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // PetDamageTaken starts at 1 with two lower variants, dg_plate at 0.9 and dg_iron_cold at
        // 0.8. In ordinal order dg_iron_cold comes first.
        Define("Abilities.Dragon/PetDamageTaken.Base", 1f, 0f, 10f, "Abilities Dragon: Pet Damage Taken Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/PetDamageTaken.dg_iron_cold", 0.8f, 0f, 10f, "Abilities Dragon: Pet Damage Taken dg_iron_cold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/PetDamageTaken.dg_plate", 0.9f, 0f, 10f, "Abilities Dragon: Pet Damage Taken dg_plate. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // PetRegenSeconds is allowed up to 86400, the number of seconds in a day, instead of the
        // usual 3600. Base 3600 is one hour, dg_rest 1200 is 20 minutes and dg_nest_rest 480 is 8
        // minutes.
        Define("Abilities.Dragon/PetRegenSeconds.Base", 3600f, 0.05f, 86400f, "Abilities Dragon: Pet Regen Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/PetRegenSeconds.dg_nest_rest", 480f, 0.05f, 86400f, "Abilities Dragon: Pet Regen Seconds dg_nest_rest. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/PetRegenSeconds.dg_rest", 1200f, 0.05f, 86400f, "Abilities Dragon: Pet Regen Seconds dg_rest. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        // Refuses is a switch. The matching time value is the plain key
        // Companions.Dragonsworn/RefusalCooldown, registered later at 300 seconds.
        Define("Abilities.Dragon/Refuses.Enabled", true, 0f, 1f, "Abilities Dragon: Refuses Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // ReviveSeconds exists only as dg_nest_call. It is passed as the int 90 with range 1 to
        // 86400, unlike the other int keys under Abilities, which use 1 to 32.
        Define("Abilities.Dragon/ReviveSeconds.dg_nest_call", 90, 1f, 86400f, "Abilities Dragon: Revive Seconds dg_nest_call. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        // RimeAmp goes from 1.1 to 1.18 under dg_rime_deep. The four dg_rime IDs each select one
        // Rime key: deep, quick, long and slow.
        Define("Abilities.Dragon/RimeAmp.Base", 1.1f, 0f, 10f, "Abilities Dragon: Rime Amp Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeAmp.dg_rime_deep", 1.18f, 0f, 10f, "Abilities Dragon: Rime Amp dg_rime_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // RimeCooldown drops from 8 to 5 and RimeSeconds on the following lines rises from 8 to
        // 12. The two start equal at Base.
        Define("Abilities.Dragon/RimeCooldown.Base", 8f, 0.05f, 3600f, "Abilities Dragon: Rime Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeCooldown.dg_rime_quick", 5f, 0.05f, 3600f, "Abilities Dragon: Rime Cooldown dg_rime_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeSeconds.Base", 8f, 0.05f, 3600f, "Abilities Dragon: Rime Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeSeconds.dg_rime_long", 12f, 0.05f, 3600f, "Abilities Dragon: Rime Seconds dg_rime_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeShatters.Enabled", true, 0f, 1f, "Abilities Dragon: Rime Shatters Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // RimeSlow holds 0.2 and 0.35 within 0 to 1.
        Define("Abilities.Dragon/RimeSlow.Base", 0.2f, 0f, 1f, "Abilities Dragon: Rime Slow Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/RimeSlow.dg_rime_slow", 0.35f, 0f, 1f, "Abilities Dragon: Rime Slow dg_rime_slow. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // StoopFloor's Base is 1, the top of its 0 to 1 range; dg_up_half halves it to 0.5.
        Define("Abilities.Dragon/StoopFloor.Base", 1f, 0f, 1f, "Abilities Dragon: Stoop Floor Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/StoopFloor.dg_up_half", 0.5f, 0f, 1f, "Abilities Dragon: Stoop Floor dg_up_half. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // StoopRange goes from 20 to 26 metres under dg_glide.
        Define("Abilities.Dragon/StoopRange.Base", 20f, 0.1f, 100f, "Abilities Dragon: Stoop Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/StoopRange.dg_glide", 26f, 0.1f, 100f, "Abilities Dragon: Stoop Range dg_glide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        // StrikeRange's dg_tithe_far variant of 70 uses most of the 100-metre ceiling; Base is 40.
        Define("Abilities.Dragon/StrikeRange.Base", 40f, 0.1f, 100f, "Abilities Dragon: Strike Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/StrikeRange.dg_tithe_far", 70f, 0.1f, 100f, "Abilities Dragon: Strike Range dg_tithe_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        // The Tithe keys share the dg_tithe prefix. dg_tithe_quick cuts the cooldown from 12 to 8,
        // and dg_tithe_deep doubles both TitheHealth (3 to 6) and TitheStamina (5 to 10).
        Define("Abilities.Dragon/TitheCooldown.Base", 12f, 0.05f, 3600f, "Abilities Dragon: Tithe Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/TitheCooldown.dg_tithe_quick", 8f, 0.05f, 3600f, "Abilities Dragon: Tithe Cooldown dg_tithe_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/TitheHealth.Base", 3f, 0f, 10000f, "Abilities Dragon: Tithe Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/TitheHealth.dg_tithe_deep", 6f, 0f, 10000f, "Abilities Dragon: Tithe Health dg_tithe_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/TitheStamina.Base", 5f, 0f, 10000f, "Abilities Dragon: Tithe Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        Define("Abilities.Dragon/TitheStamina.dg_tithe_deep", 10f, 0f, 10000f, "Abilities Dragon: Tithe Stamina dg_tithe_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // WarmClimbs and WarmWards are switches around the numeric Warm keys.
        Define("Abilities.Dragon/WarmClimbs.Enabled", true, 0f, 1f, "Abilities Dragon: Warm Climbs Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // WarmCooldown drops from 35 to 22 seconds under dg_hearth_quick.
        Define("Abilities.Dragon/WarmCooldown.Base", 35f, 0.05f, 3600f, "Abilities Dragon: Warm Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        Define("Abilities.Dragon/WarmCooldown.dg_hearth_quick", 22f, 0.05f, 3600f, "Abilities Dragon: Warm Cooldown dg_hearth_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: DragonTree.cs");
        // WarmFraction exists here only as dg_hearth_full at 1, the top of its 0 to 1 range. A
        // separate plain key, Companions.Dragonsworn/WarmFraction, is registered later at 0.6.
        Define("Abilities.Dragon/WarmFraction.dg_hearth_full", 1f, 0f, 1f, "Abilities Dragon: Warm Fraction dg_hearth_full. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: DragonTree.cs");
        // WarmRange doubles under dg_hearth_far, 10 to 20 metres.
        Define("Abilities.Dragon/WarmRange.Base", 10f, 0.1f, 100f, "Abilities Dragon: Warm Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/WarmRange.dg_hearth_far", 20f, 0.1f, 100f, "Abilities Dragon: Warm Range dg_hearth_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: DragonTree.cs");
        Define("Abilities.Dragon/WarmWards.Enabled", true, 0f, 1f, "Abilities Dragon: Warm Wards Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: DragonTree.cs");
        // The Highlander ability keys start here. BreakBonus goes from 1.35 to 1.55 under
        // hl_brk_deep, the same two numbers as the Berserker FrenzyBonus.
        Define("Abilities.Highlander/BreakBonus.Base", 1.35f, 0f, 10f, "Abilities Highlander: Break Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/BreakBonus.hl_brk_deep", 1.55f, 0f, 10f, "Abilities Highlander: Break Bonus hl_brk_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // BreakCooldown drops from 6 to 4 under hl_brk_quick, and BreakStamina on the following
        // lines rises from 8 to 14 under hl_brk_stam.
        Define("Abilities.Highlander/BreakCooldown.Base", 6f, 0.05f, 3600f, "Abilities Highlander: Break Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/BreakCooldown.hl_brk_quick", 4f, 0.05f, 3600f, "Abilities Highlander: Break Cooldown hl_brk_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/BreakHolds.Enabled", true, 0f, 1f, "Abilities Highlander: Break Holds Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/BreakStamina.Base", 8f, 0f, 10000f, "Abilities Highlander: Break Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/BreakStamina.hl_brk_stam", 14f, 0f, 10000f, "Abilities Highlander: Break Stamina hl_brk_stam. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // DeathFree and DeathHealth repeat the variant-only pattern of the other two death
        // talents, under hl_rit_death at 4 and 10. TalentEffects.hl_rit_death/Cooldown registers
        // 45 seconds for it later.
        Define("Abilities.Highlander/DeathFree.hl_rit_death", 4f, 0f, 10000f, "Abilities Highlander: Death Free hl_rit_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/DeathHealth.hl_rit_death", 10f, 0f, 10000f, "Abilities Highlander: Death Health hl_rit_death. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ExecuteBonus goes from 1.6 to 1.9 under hl_exe_deep, the highest Base bonus in the
        // Highlander block.
        Define("Abilities.Highlander/ExecuteBonus.Base", 1.6f, 0f, 10f, "Abilities Highlander: Execute Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ExecuteBonus.hl_exe_deep", 1.9f, 0f, 10f, "Abilities Highlander: Execute Bonus hl_exe_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ExecuteCooldown drops from 6 to 4 under hl_exe_quick.
        Define("Abilities.Highlander/ExecuteCooldown.Base", 6f, 0.05f, 3600f, "Abilities Highlander: Execute Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ExecuteCooldown.hl_exe_quick", 4f, 0.05f, 3600f, "Abilities Highlander: Execute Cooldown hl_exe_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ExecuteFree.Enabled", true, 0f, 1f, "Abilities Highlander: Execute Free Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ExecuteThreshold holds 0.3 and 0.4 in the broad 0 to 10000 range. A plain key,
        // Highlander/FreeExecuteHealthThreshold, is registered later at 0.15 with a 0 to 1 range.
        Define("Abilities.Highlander/ExecuteThreshold.Base", 0.3f, 0f, 10000f, "Abilities Highlander: Execute Threshold Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ExecuteThreshold.hl_exe_low", 0.4f, 0f, 10000f, "Abilities Highlander: Execute Threshold hl_exe_low. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FinishLine, 0.1, is Base-only.
        Define("Abilities.Highlander/FinishLine.Base", 0.1f, 0f, 10000f, "Abilities Highlander: Finish Line Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Harvest keys have no talent variants at all: a cap of 20, a cooldown of 10, a heal
        // of 10, a reach of 6, a share of 0.4, a stamina of 15, and three switches.
        Define("Abilities.Highlander/HarvestCap.Base", 20f, 0f, 10000f, "Abilities Highlander: Harvest Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestCooldown.Base", 10f, 0.05f, 3600f, "Abilities Highlander: Harvest Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestFears.Enabled", true, 0f, 1f, "Abilities Highlander: Harvest Fears Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestHeal.Base", 10f, 0f, 10000f, "Abilities Highlander: Harvest Heal Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestPays.Enabled", true, 0f, 1f, "Abilities Highlander: Harvest Pays Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestReach.Base", 6f, 0.1f, 100f, "Abilities Highlander: Harvest Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestReaps.Enabled", true, 0f, 1f, "Abilities Highlander: Harvest Reaps Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // HarvestShare, 0.4 within 0 to 1, is a fraction, so it stands for 40 percent.
        Define("Abilities.Highlander/HarvestShare.Base", 0.4f, 0f, 1f, "Abilities Highlander: Harvest Share Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HarvestStamina.Base", 15f, 0f, 10000f, "Abilities Highlander: Harvest Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // HeftBonus goes from 1.4 to 1.65 under hl_hft_deep.
        Define("Abilities.Highlander/HeftBonus.Base", 1.4f, 0f, 10f, "Abilities Highlander: Heft Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HeftBonus.hl_hft_deep", 1.65f, 0f, 10f, "Abilities Highlander: Heft Bonus hl_hft_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HeftBreaks.Enabled", true, 0f, 1f, "Abilities Highlander: Heft Breaks Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // HeftMark exists only as the hl_hft_mark variant, 0.1.
        Define("Abilities.Highlander/HeftMark.hl_hft_mark", 0.1f, 0f, 10000f, "Abilities Highlander: Heft Mark hl_hft_mark. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // HeftWindow shrinks under its variant, from 2 seconds to 1.5 under hl_hft_quick.
        Define("Abilities.Highlander/HeftWindow.Base", 2f, 0.05f, 3600f, "Abilities Highlander: Heft Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/HeftWindow.hl_hft_quick", 1.5f, 0.05f, 3600f, "Abilities Highlander: Heft Window hl_hft_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // MortalBonus goes from 1.1 to 1.18 under hl_mor_deep, the same pair of numbers as the
        // Dragon RimeAmp.
        Define("Abilities.Highlander/MortalBonus.Base", 1.1f, 0f, 10f, "Abilities Highlander: Mortal Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/MortalBonus.hl_mor_deep", 1.18f, 0f, 10f, "Abilities Highlander: Mortal Bonus hl_mor_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Mortal family has one variant per key: hl_mor_quick cuts the cooldown from 8 to 5,
        // and hl_mor_long on MortalDuration stretches 10 to 16.
        Define("Abilities.Highlander/MortalCooldown.Base", 8f, 0.05f, 3600f, "Abilities Highlander: Mortal Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/MortalCooldown.hl_mor_quick", 5f, 0.05f, 3600f, "Abilities Highlander: Mortal Cooldown hl_mor_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/MortalDuration.Base", 10f, 0.05f, 3600f, "Abilities Highlander: Mortal Duration Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/MortalDuration.hl_mor_long", 16f, 0.05f, 3600f, "Abilities Highlander: Mortal Duration hl_mor_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // MortalLine triples under hl_mor_low, 0.05 to 0.15.
        Define("Abilities.Highlander/MortalLine.Base", 0.05f, 0f, 10000f, "Abilities Highlander: Mortal Line Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/MortalLine.hl_mor_low", 0.15f, 0f, 10000f, "Abilities Highlander: Mortal Line hl_mor_low. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ReachBonus (1, and 1.12 under hl_rch_far) uses the 0.1 to 100 distance range, as does
        // ReachDistance (2.5), which has no variant.
        Define("Abilities.Highlander/ReachBonus.Base", 1f, 0.1f, 100f, "Abilities Highlander: Reach Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ReachBonus.hl_rch_far", 1.12f, 0.1f, 100f, "Abilities Highlander: Reach Bonus hl_rch_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ReachDistance.Base", 2.5f, 0.1f, 100f, "Abilities Highlander: Reach Distance Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        // ResolveArmour doubles under hl_unf_deep, 3 to 6. The hl_unf IDs each select one Resolve
        // key: deep, edge and quick.
        Define("Abilities.Highlander/ResolveArmour.Base", 3f, 0f, 10000f, "Abilities Highlander: Resolve Armour Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ResolveArmour.hl_unf_deep", 6f, 0f, 10000f, "Abilities Highlander: Resolve Armour hl_unf_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ResolveDamage goes from 1 to 1.1 under hl_unf_edge.
        Define("Abilities.Highlander/ResolveDamage.Base", 1f, 0f, 10000f, "Abilities Highlander: Resolve Damage Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ResolveDamage.hl_unf_edge", 1.1f, 0f, 10000f, "Abilities Highlander: Resolve Damage hl_unf_edge. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ResolveDelay drops from 4 to 2.5 seconds under hl_unf_quick.
        Define("Abilities.Highlander/ResolveDelay.Base", 4f, 0.05f, 3600f, "Abilities Highlander: Resolve Delay Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ResolveDelay.hl_unf_quick", 2.5f, 0.05f, 3600f, "Abilities Highlander: Resolve Delay hl_unf_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // ResolveStagger (0.1, bounded 0 to 1) is Base-only; ResolveUnmoved and ResolveUnpushed
        // are separate switches.
        Define("Abilities.Highlander/ResolveStagger.Base", 0.1f, 0f, 1f, "Abilities Highlander: Resolve Stagger Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ResolveUnmoved.Enabled", true, 0f, 1f, "Abilities Highlander: Resolve Unmoved Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Highlander/ResolveUnpushed.Enabled", true, 0f, 1f, "Abilities Highlander: Resolve Unpushed Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // RoomDiscount exists only as hl_rch_room at 0.2 within 0 to 1. hl_rch_far, its sibling,
        // selects ReachBonus above.
        Define("Abilities.Highlander/RoomDiscount.hl_rch_room", 0.2f, 0f, 1f, "Abilities Highlander: Room Discount hl_rch_room. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // TollCooldown, 12 seconds, is Base-only. The plain key Highlander/TollWindow is
        // registered later at 6.
        Define("Abilities.Highlander/TollCooldown.Base", 12f, 0.05f, 3600f, "Abilities Highlander: Toll Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // The Hunter ability keys start here. BiteRange doubles under h_share_far, 30 to 60
        // metres, both within the 100-metre ceiling.
        Define("Abilities.Hunter/BiteRange.Base", 30f, 0.1f, 100f, "Abilities Hunter: Bite Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        Define("Abilities.Hunter/BiteRange.h_share_far", 60f, 0.1f, 100f, "Abilities Hunter: Bite Range h_share_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        // CommandBite goes from 1 to 1.5 under h_leash_bite.
        Define("Abilities.Hunter/CommandBite.Base", 1f, 0f, 10f, "Abilities Hunter: Command Bite Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandBite.h_leash_bite", 1.5f, 0f, 10f, "Abilities Hunter: Command Bite h_leash_bite. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandChases.Enabled", true, 0f, 1f, "Abilities Hunter: Command Chases Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // CommandCooldown has two variants, h_leash_eager at 12 and h_leash_short at 16, both
        // below Base 20. Nothing in this method decides between them if both are learned.
        Define("Abilities.Hunter/CommandCooldown.Base", 20f, 0.05f, 3600f, "Abilities Hunter: Command Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandCooldown.h_leash_eager", 12f, 0.05f, 3600f, "Abilities Hunter: Command Cooldown h_leash_eager. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandCooldown.h_leash_short", 16f, 0.05f, 3600f, "Abilities Hunter: Command Cooldown h_leash_short. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandHeals.Enabled", true, 0f, 1f, "Abilities Hunter: Command Heals Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandHowls.Enabled", true, 0f, 1f, "Abilities Hunter: Command Howls Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // CommandRange goes from 20 to 30 metres under h_leash_long.
        Define("Abilities.Hunter/CommandRange.Base", 20f, 0.1f, 100f, "Abilities Hunter: Command Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandRange.h_leash_long", 30f, 0.1f, 100f, "Abilities Hunter: Command Range h_leash_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        Define("Abilities.Hunter/CommandWounds.Enabled", true, 0f, 1f, "Abilities Hunter: Command Wounds Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // HarryCooldown drops from 8 to 6, and HarryPush on the following lines rises from 15 to
        // 22.5, the 1.5 ratio shared with GalePush.
        Define("Abilities.Hunter/HarryCooldown.Base", 8f, 0.05f, 3600f, "Abilities Hunter: Harry Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/HarryCooldown.h_run_quick", 6f, 0.05f, 3600f, "Abilities Hunter: Harry Cooldown h_run_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/HarryPush.Base", 15f, 0f, 10000f, "Abilities Hunter: Harry Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/HarryPush.h_run_force", 22.5f, 0f, 10000f, "Abilities Hunter: Harry Push h_run_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/HarrySlows.Enabled", true, 0f, 1f, "Abilities Hunter: Harry Slows Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // KindredCooldown drops from 15 to 10 and KindredHeal on the following lines goes from 2
        // to 5, each under its own h_kin ID.
        Define("Abilities.Hunter/KindredCooldown.Base", 15f, 0.05f, 3600f, "Abilities Hunter: Kindred Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/KindredCooldown.h_kin_quick", 10f, 0.05f, 3600f, "Abilities Hunter: Kindred Cooldown h_kin_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/KindredHeal.Base", 2f, 0f, 10000f, "Abilities Hunter: Kindred Heal Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/KindredHeal.h_kin_deep", 5f, 0f, 10000f, "Abilities Hunter: Kindred Heal h_kin_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // LooseOnShot, like the other switches, defaults to true with no variants.
        Define("Abilities.Hunter/LooseOnShot.Enabled", true, 0f, 1f, "Abilities Hunter: Loose On Shot Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // MarkBonus goes from 1.15 to 1.2 under h_coord_deep and MarkWindow from 6 to 10 under
        // h_coord_hold. These are the Hunter-prefixed keys, separate from the Dragon keys with the
        // same names.
        Define("Abilities.Hunter/MarkBonus.Base", 1.15f, 0f, 10f, "Abilities Hunter: Mark Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/MarkBonus.h_coord_deep", 1.2f, 0f, 10f, "Abilities Hunter: Mark Bonus h_coord_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/MarkStaggers.Enabled", true, 0f, 1f, "Abilities Hunter: Mark Staggers Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/MarkWindow.Base", 6f, 0.05f, 3600f, "Abilities Hunter: Mark Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/MarkWindow.h_coord_hold", 10f, 0.05f, 3600f, "Abilities Hunter: Mark Window h_coord_hold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        // MendCooldown drops from 30 to 20 under h_mend_quick.
        Define("Abilities.Hunter/MendCooldown.Base", 30f, 0.05f, 3600f, "Abilities Hunter: Mend Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/MendCooldown.h_mend_quick", 20f, 0.05f, 3600f, "Abilities Hunter: Mend Cooldown h_mend_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        // MendFraction exists here only as h_mend_full at 1. The plain key
        // Companions.Hunter/MendFraction, at 0.75, is registered later.
        Define("Abilities.Hunter/MendFraction.h_mend_full", 1f, 0f, 1f, "Abilities Hunter: Mend Fraction h_mend_full. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: HunterTree.cs");
        // MendRange doubles under h_mend_far, 10 to 20 metres.
        Define("Abilities.Hunter/MendRange.Base", 10f, 0.1f, 100f, "Abilities Hunter: Mend Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        Define("Abilities.Hunter/MendRange.h_mend_far", 20f, 0.1f, 100f, "Abilities Hunter: Mend Range h_mend_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: HunterTree.cs");
        Define("Abilities.Hunter/MendWards.Enabled", true, 0f, 1f, "Abilities Hunter: Mend Wards Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // Hunter PetDamageTaken has a single variant, h_ken_calm at 0.9, against Base 1.
        Define("Abilities.Hunter/PetDamageTaken.Base", 1f, 0f, 10f, "Abilities Hunter: Pet Damage Taken Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/PetDamageTaken.h_ken_calm", 0.9f, 0f, 10f, "Abilities Hunter: Pet Damage Taken h_ken_calm. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/Rallies.Enabled", true, 0f, 1f, "Abilities Hunter: Rallies Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // Hunter RendCap (6, and 12 under h_blood_deep) starts at half the Berserker RendCap of
        // 12. The cooldown and tick entries that follow match the Berserker ones (8 and 6, 3 and
        // 5).
        Define("Abilities.Hunter/RendCap.Base", 6f, 0f, 10000f, "Abilities Hunter: Rend Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendCap.h_blood_deep", 12f, 0f, 10000f, "Abilities Hunter: Rend Cap h_blood_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendCooldown.Base", 8f, 0.05f, 3600f, "Abilities Hunter: Rend Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendCooldown.h_blood_quick", 6f, 0.05f, 3600f, "Abilities Hunter: Rend Cooldown h_blood_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendHunts.Enabled", true, 0f, 1f, "Abilities Hunter: Rend Hunts Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendTicks.Base", 3, 1f, 32f, "Abilities Hunter: Rend Ticks Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/RendTicks.h_blood_long", 5, 1f, 32f, "Abilities Hunter: Rend Ticks h_blood_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // SecondWind is a switch.
        Define("Abilities.Hunter/SecondWind.Enabled", true, 0f, 1f, "Abilities Hunter: Second Wind Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        // VigorCooldown drops from 10 to 7 under h_share_quick, and VigorStamina on the following
        // lines doubles, 4 to 8, under h_share_deep.
        Define("Abilities.Hunter/VigorCooldown.Base", 10f, 0.05f, 3600f, "Abilities Hunter: Vigor Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/VigorCooldown.h_share_quick", 7f, 0.05f, 3600f, "Abilities Hunter: Vigor Cooldown h_share_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: HunterTree.cs");
        Define("Abilities.Hunter/VigorStamina.Base", 4f, 0f, 10000f, "Abilities Hunter: Vigor Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: HunterTree.cs");
        Define("Abilities.Hunter/VigorStamina.h_share_deep", 8f, 0f, 10000f, "Abilities Hunter: Vigor Stamina h_share_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: HunterTree.cs");
        // The Huscarl ability keys start here. Most Huscarl variants are smaller than their Base,
        // for example AdvanceStamina 5 against u_flank_measured 2. CleaveCap and CleaveTargets are
        // the exceptions.
        Define("Abilities.Huscarl/AdvanceStamina.Base", 5f, 0f, 10000f, "Abilities Huscarl: Advance Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/AdvanceStamina.u_flank_measured", 2f, 0f, 10000f, "Abilities Huscarl: Advance Stamina u_flank_measured. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // AdvanceWindow's variant u_pursuit_patient is 2, against Base 5.
        Define("Abilities.Huscarl/AdvanceWindow.Base", 5f, 0.05f, 3600f, "Abilities Huscarl: Advance Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/AdvanceWindow.u_pursuit_patient", 2f, 0.05f, 3600f, "Abilities Huscarl: Advance Window u_pursuit_patient. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // BreakerBonus (0.2, and 0.05 under u_breach_commit) is a bonus key, so its range is 0 to
        // 10.
        Define("Abilities.Huscarl/BreakerBonus.Base", 0.2f, 0f, 10f, "Abilities Huscarl: Breaker Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/BreakerBonus.u_breach_commit", 0.05f, 0f, 10f, "Abilities Huscarl: Breaker Bonus u_breach_commit. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/BreakerStamina.Base", 6f, 0f, 10000f, "Abilities Huscarl: Breaker Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/BreakerStamina.u_breach_follow", 2f, 0f, 10000f, "Abilities Huscarl: Breaker Stamina u_breach_follow. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        // CleaveCap is one of the few Huscarl keys whose variant exceeds Base, 15 to 18 under
        // u_sweep_heavy.
        Define("Abilities.Huscarl/CleaveCap.Base", 15f, 0f, 10000f, "Abilities Huscarl: Cleave Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CleaveCap.u_sweep_heavy", 18f, 0f, 10000f, "Abilities Huscarl: Cleave Cap u_sweep_heavy. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // CleaveReach's u_sweep_wider variant, 0.5, is much smaller than Base 3 and sits close to
        // the 0.1 floor of the distance range.
        Define("Abilities.Huscarl/CleaveReach.Base", 3f, 0.1f, 100f, "Abilities Huscarl: Cleave Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CleaveReach.u_sweep_wider", 0.5f, 0.1f, 100f, "Abilities Huscarl: Cleave Reach u_sweep_wider. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        // CleaveTargets is an int count, 1 to 2 under u_sweep_reap. The u_sweep IDs each select
        // one Cleave key: heavy, wider, reap and held.
        Define("Abilities.Huscarl/CleaveTargets.Base", 1, 1f, 32f, "Abilities Huscarl: Cleave Targets Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CleaveTargets.u_sweep_reap", 2, 1f, 32f, "Abilities Huscarl: Cleave Targets u_sweep_reap. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CleaveWindow.Base", 8f, 0.05f, 3600f, "Abilities Huscarl: Cleave Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CleaveWindow.u_sweep_held", 3f, 0.05f, 3600f, "Abilities Huscarl: Cleave Window u_sweep_held. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // ComposureHealth (8 and 2) and ComposureStamina (20 and 5) take variants from different
        // IDs, u_yield_steady and u_camp_gather.
        Define("Abilities.Huscarl/ComposureHealth.Base", 8f, 0f, 10000f, "Abilities Huscarl: Composure Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/ComposureHealth.u_yield_steady", 2f, 0f, 10000f, "Abilities Huscarl: Composure Health u_yield_steady. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/ComposureStamina.Base", 20f, 0f, 10000f, "Abilities Huscarl: Composure Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/ComposureStamina.u_camp_gather", 5f, 0f, 10000f, "Abilities Huscarl: Composure Stamina u_camp_gather. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // Huscarl CounterBonus is 0.25, with u_reply_keen at 0.05. These are different keys from
        // the Rogue CounterBonus (1.25 and 1.4) because the group prefix differs.
        Define("Abilities.Huscarl/CounterBonus.Base", 0.25f, 0f, 10f, "Abilities Huscarl: Counter Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CounterBonus.u_reply_keen", 0.05f, 0f, 10f, "Abilities Huscarl: Counter Bonus u_reply_keen. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // CounterStagger and CounterStamina exist only as variants, u_ctrl_heavy at 0.15 and
        // u_reply_breath at 2.
        Define("Abilities.Huscarl/CounterStagger.u_ctrl_heavy", 0.15f, 0f, 10000f, "Abilities Huscarl: Counter Stagger u_ctrl_heavy. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CounterStamina.u_reply_breath", 2f, 0f, 10000f, "Abilities Huscarl: Counter Stamina u_reply_breath. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // CounterWindow's u_reply_patient is 2, against Base 5.
        Define("Abilities.Huscarl/CounterWindow.Base", 5f, 0.05f, 3600f, "Abilities Huscarl: Counter Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/CounterWindow.u_reply_patient", 2f, 0.05f, 3600f, "Abilities Huscarl: Counter Window u_reply_patient. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // MasteryCooldown goes from 12 to 10 under u_arms_transition. MasteryStamina has only the
        // u_arms_grip variant (3), and MasteryWindow's u_arms_memory is 2, against Base 8.
        Define("Abilities.Huscarl/MasteryCooldown.Base", 12f, 0.05f, 3600f, "Abilities Huscarl: Mastery Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/MasteryCooldown.u_arms_transition", 10f, 0.05f, 3600f, "Abilities Huscarl: Mastery Cooldown u_arms_transition. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/MasteryStamina.u_arms_grip", 3f, 0f, 10000f, "Abilities Huscarl: Mastery Stamina u_arms_grip. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/MasteryWindow.Base", 8f, 0.05f, 3600f, "Abilities Huscarl: Mastery Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Huscarl/MasteryWindow.u_arms_memory", 2f, 0.05f, 3600f, "Abilities Huscarl: Mastery Window u_arms_memory. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // The Mage ability keys start here. Arcs is a switch; the numeric arc values live under
        // the plain Mage/ keys later.
        Define("Abilities.Mage/Arcs.Enabled", true, 0f, 1f, "Abilities Mage: Arcs Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // BarrageBlast (2, and 3 under m_ba_wide) uses the 0.1 to 100 distance range.
        Define("Abilities.Mage/BarrageBlast.Base", 2f, 0.1f, 100f, "Abilities Mage: Barrage Blast Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BarrageBlast.m_ba_wide", 3f, 0.1f, 100f, "Abilities Mage: Barrage Blast m_ba_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BarrageBurnsGround.Enabled", true, 0f, 1f, "Abilities Mage: Barrage Burns Ground Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // BarrageCount has two int variants above Base 3, m_ba_more at 5 and m_ba_rain at 8.
        Define("Abilities.Mage/BarrageCount.Base", 3, 1f, 32f, "Abilities Mage: Barrage Count Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BarrageCount.m_ba_more", 5, 1f, 32f, "Abilities Mage: Barrage Count m_ba_more. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BarrageCount.m_ba_rain", 8, 1f, 32f, "Abilities Mage: Barrage Count m_ba_rain. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // BarrageDelay's Base of 0.18 seconds, and m_ba_fast's 0.09, sit close to the 0.05 floor
        // of the time range; halving m_ba_fast again would fall below that floor.
        Define("Abilities.Mage/BarrageDelay.Base", 0.18f, 0.05f, 3600f, "Abilities Mage: Barrage Delay Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        Define("Abilities.Mage/BarrageDelay.m_ba_fast", 0.09f, 0.05f, 3600f, "Abilities Mage: Barrage Delay m_ba_fast. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        // BurnBonus exists only as m_ba_hot at 0.1, and the same ID doubles BurnDamage below, 3 to
        // 6. Learning m_ba_hot therefore selects values in two keys.
        Define("Abilities.Mage/BurnBonus.m_ba_hot", 0.1f, 0f, 10f, "Abilities Mage: Burn Bonus m_ba_hot. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BurnDamage.Base", 3f, 0f, 10000f, "Abilities Mage: Burn Damage Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/BurnDamage.m_ba_hot", 6f, 0f, 10000f, "Abilities Mage: Burn Damage m_ba_hot. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // BurnSeconds goes from 6 to 10 under m_ba_long.
        Define("Abilities.Mage/BurnSeconds.Base", 6f, 0.05f, 3600f, "Abilities Mage: Burn Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        Define("Abilities.Mage/BurnSeconds.m_ba_long", 10f, 0.05f, 3600f, "Abilities Mage: Burn Seconds m_ba_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        Define("Abilities.Mage/Burns.Enabled", true, 0f, 1f, "Abilities Mage: Burns Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/ChainHolds.Enabled", true, 0f, 1f, "Abilities Mage: Chain Holds Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // ChainJumps has two int variants above Base 2, m_ch_more at 4 and m_ch_storm at 6.
        Define("Abilities.Mage/ChainJumps.Base", 2, 1f, 32f, "Abilities Mage: Chain Jumps Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/ChainJumps.m_ch_more", 4, 1f, 32f, "Abilities Mage: Chain Jumps m_ch_more. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/ChainJumps.m_ch_storm", 6, 1f, 32f, "Abilities Mage: Chain Jumps m_ch_storm. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // ChainRange goes from 6 to 10 metres under m_ch_far. The plain key Mage/ArcRange also
        // defaults to 6.
        Define("Abilities.Mage/ChainRange.Base", 6f, 0.1f, 100f, "Abilities Mage: Chain Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MageTree.cs");
        Define("Abilities.Mage/ChainRange.m_ch_far", 10f, 0.1f, 100f, "Abilities Mage: Chain Range m_ch_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MageTree.cs");
        // ChargedBonus, ChillBonus, NearBonus and SurgeBonus exist only as talent variants
        // (m_ch_spark 0.2, m_no_numb 0.1, m_ch_near 0.15, m_em_surge 0.4), each in the 0 to 10
        // bonus range.
        Define("Abilities.Mage/ChargedBonus.m_ch_spark", 0.2f, 0f, 10f, "Abilities Mage: Charged Bonus m_ch_spark. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/Charges.Enabled", true, 0f, 1f, "Abilities Mage: Charges Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/ChillBonus.m_no_numb", 0.1f, 0f, 10f, "Abilities Mage: Chill Bonus m_no_numb. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/Chills.Enabled", true, 0f, 1f, "Abilities Mage: Chills Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // CooldownMultiplier (1, and 0.8 under m_st_quick) uses the time range 0.05 to 3600, which
        // keeps it above zero.
        Define("Abilities.Mage/CooldownMultiplier.Base", 1f, 0.05f, 3600f, "Abilities Mage: Cooldown Multiplier Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        Define("Abilities.Mage/CooldownMultiplier.m_st_quick", 0.8f, 0.05f, 3600f, "Abilities Mage: Cooldown Multiplier m_st_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MageTree.cs");
        // CostMultiplier, 1, is Base-only.
        Define("Abilities.Mage/CostMultiplier.Base", 1f, 0f, 10f, "Abilities Mage: Cost Multiplier Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/DoubleCasts.Enabled", true, 0f, 1f, "Abilities Mage: Double Casts Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // EmberBlast goes from 2 to 3.5 under m_em_wide.
        Define("Abilities.Mage/EmberBlast.Base", 2f, 0.1f, 100f, "Abilities Mage: Ember Blast Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/EmberBlast.m_em_wide", 3.5f, 0.1f, 100f, "Abilities Mage: Ember Blast m_em_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // EmberBolts has two int variants, m_em_twin at 2 and m_em_storm at 4. Ordinal order lists
        // m_em_storm first even though its value is larger.
        Define("Abilities.Mage/EmberBolts.Base", 1, 1f, 32f, "Abilities Mage: Ember Bolts Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/EmberBolts.m_em_storm", 4, 1f, 32f, "Abilities Mage: Ember Bolts m_em_storm. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/EmberBolts.m_em_twin", 2, 1f, 32f, "Abilities Mage: Ember Bolts m_em_twin. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // FrailPenalty starts at 1 and rises to 1.05 under m_st_frail.
        Define("Abilities.Mage/FrailPenalty.Base", 1f, 0f, 10f, "Abilities Mage: Frail Penalty Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/FrailPenalty.m_st_frail", 1.05f, 0f, 10f, "Abilities Mage: Frail Penalty m_st_frail. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/Freezes.Enabled", true, 0f, 1f, "Abilities Mage: Freezes Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // FrostBounces exists only as variants, m_fr_rico at 1 and m_fr_split at 2, so no Base
        // count is registered for it.
        Define("Abilities.Mage/FrostBounces.m_fr_rico", 1, 1f, 32f, "Abilities Mage: Frost Bounces m_fr_rico. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/FrostBounces.m_fr_split", 2, 1f, 32f, "Abilities Mage: Frost Bounces m_fr_split. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // FrostFlights (1 to 2 under m_fr_hail) and FrostShards (3 to 5 under m_fr_more) are int
        // counts.
        Define("Abilities.Mage/FrostFlights.Base", 1, 1f, 32f, "Abilities Mage: Frost Flights Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/FrostFlights.m_fr_hail", 2, 1f, 32f, "Abilities Mage: Frost Flights m_fr_hail. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/FrostShards.Base", 3, 1f, 32f, "Abilities Mage: Frost Shards Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/FrostShards.m_fr_more", 5, 1f, 32f, "Abilities Mage: Frost Shards m_fr_more. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/NearBonus.m_ch_near", 0.15f, 0f, 10f, "Abilities Mage: Near Bonus m_ch_near. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // NovaPulses triples under m_no_three, 1 to 3.
        Define("Abilities.Mage/NovaPulses.Base", 1, 1f, 32f, "Abilities Mage: Nova Pulses Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/NovaPulses.m_no_three", 3, 1f, 32f, "Abilities Mage: Nova Pulses m_no_three. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // NovaPush follows the 1.5 ratio of the other push keys, 18 to 27.
        Define("Abilities.Mage/NovaPush.Base", 18f, 0f, 10000f, "Abilities Mage: Nova Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/NovaPush.m_no_push", 27f, 0f, 10000f, "Abilities Mage: Nova Push m_no_push. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // NovaRadius goes from 5 to 8 metres under m_no_wide.
        Define("Abilities.Mage/NovaRadius.Base", 5f, 0.1f, 100f, "Abilities Mage: Nova Radius Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MageTree.cs");
        Define("Abilities.Mage/NovaRadius.m_no_wide", 8f, 0.1f, 100f, "Abilities Mage: Nova Radius m_no_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MageTree.cs");
        // Overcharges, Pyres and Shatters are switches; their numeric values are the plain Mage/
        // keys registered later.
        Define("Abilities.Mage/Overcharges.Enabled", true, 0f, 1f, "Abilities Mage: Overcharges Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/Pyres.Enabled", true, 0f, 1f, "Abilities Mage: Pyres Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/Shatters.Enabled", true, 0f, 1f, "Abilities Mage: Shatters Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // StormBolts has two int variants, m_st_head at 12 and m_st_more at 8, against Base 5.
        // Ordinal order puts the larger one first.
        Define("Abilities.Mage/StormBolts.Base", 5, 1f, 32f, "Abilities Mage: Storm Bolts Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/StormBolts.m_st_head", 12, 1f, 32f, "Abilities Mage: Storm Bolts m_st_head. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/StormBolts.m_st_more", 8, 1f, 32f, "Abilities Mage: Storm Bolts m_st_more. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // StormSpread doubles under m_st_wide, 4 to 8. The m_st IDs also select CooldownMultiplier
        // and FrailPenalty above.
        Define("Abilities.Mage/StormSpread.Base", 4f, 0f, 10000f, "Abilities Mage: Storm Spread Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/StormSpread.m_st_wide", 8f, 0f, 10000f, "Abilities Mage: Storm Spread m_st_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        Define("Abilities.Mage/SurgeBonus.m_em_surge", 0.4f, 0f, 10f, "Abilities Mage: Surge Bonus m_em_surge. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MageTree.cs");
        // The Monk ability keys start here. BreathCooldown drops from 10 to 7 under n_ret_quick.
        Define("Abilities.Monk/BreathCooldown.Base", 10f, 0.05f, 3600f, "Abilities Monk: Breath Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/BreathCooldown.n_ret_quick", 7f, 0.05f, 3600f, "Abilities Monk: Breath Cooldown n_ret_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // BreathFree exists only as n_ret_tireless at 4. BreathStamina on the following lines goes
        // from 10 to 18 under n_ret_deep.
        Define("Abilities.Monk/BreathFree.n_ret_tireless", 4f, 0f, 10000f, "Abilities Monk: Breath Free n_ret_tireless. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/BreathStamina.Base", 10f, 0f, 10000f, "Abilities Monk: Breath Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/BreathStamina.n_ret_deep", 18f, 0f, 10000f, "Abilities Monk: Breath Stamina n_ret_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // PalmCooldown (8 and 6) and PalmPush (20 and 30) mirror the Berserker Rush keys value for
        // value.
        Define("Abilities.Monk/PalmCooldown.Base", 8f, 0.05f, 3600f, "Abilities Monk: Palm Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/PalmCooldown.n_palm_quick", 6f, 0.05f, 3600f, "Abilities Monk: Palm Cooldown n_palm_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/PalmPush.Base", 20f, 0f, 10000f, "Abilities Monk: Palm Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/PalmPush.n_palm_force", 30f, 0f, 10000f, "Abilities Monk: Palm Push n_palm_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/PalmWave.Enabled", true, 0f, 1f, "Abilities Monk: Palm Wave Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ParryCooldown drops from 10 to 7 under n_parry_quick, and ParryStamina on the following
        // lines doubles, 6 to 12, under n_parry_deep.
        Define("Abilities.Monk/ParryCooldown.Base", 10f, 0.05f, 3600f, "Abilities Monk: Parry Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/ParryCooldown.n_parry_quick", 7f, 0.05f, 3600f, "Abilities Monk: Parry Cooldown n_parry_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/ParryStamina.Base", 6f, 0f, 10000f, "Abilities Monk: Parry Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/ParryStamina.n_parry_deep", 12f, 0f, 10000f, "Abilities Monk: Parry Stamina n_parry_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/ParryTurn.Enabled", true, 0f, 1f, "Abilities Monk: Parry Turn Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // SweepCap goes from 8 to 14 under n_sweep_hard.
        Define("Abilities.Monk/SweepCap.Base", 8f, 0f, 10000f, "Abilities Monk: Sweep Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/SweepCap.n_sweep_hard", 14f, 0f, 10000f, "Abilities Monk: Sweep Cap n_sweep_hard. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // SweepCooldown drops from 8 to 6 and SweepReach on the following lines goes from 3 to 5
        // metres.
        Define("Abilities.Monk/SweepCooldown.Base", 8f, 0.05f, 3600f, "Abilities Monk: Sweep Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/SweepCooldown.n_sweep_quick", 6f, 0.05f, 3600f, "Abilities Monk: Sweep Cooldown n_sweep_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/SweepReach.Base", 3f, 0.1f, 100f, "Abilities Monk: Sweep Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        Define("Abilities.Monk/SweepReach.n_sweep_reach", 5f, 0.1f, 100f, "Abilities Monk: Sweep Reach n_sweep_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: MartialCombat.cs");
        // SweepTargets is an int count, 1 to 3 under n_sweep_circle.
        Define("Abilities.Monk/SweepTargets.Base", 1, 1f, 32f, "Abilities Monk: Sweep Targets Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/SweepTargets.n_sweep_circle", 3, 1f, 32f, "Abilities Monk: Sweep Targets n_sweep_circle. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ThirdBonus goes from 1.5 to 1.75 under n_bell_deep.
        Define("Abilities.Monk/ThirdBonus.Base", 1.5f, 0f, 10f, "Abilities Monk: Third Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/ThirdBonus.n_bell_deep", 1.75f, 0f, 10f, "Abilities Monk: Third Bonus n_bell_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/ThirdCarries.Enabled", true, 0f, 1f, "Abilities Monk: Third Carries Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Monk/ThirdUnblockable.Enabled", true, 0f, 1f, "Abilities Monk: Third Unblockable Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // ThirdWindow's n_bell_quick variant, 12, is larger than Base 8.
        Define("Abilities.Monk/ThirdWindow.Base", 8f, 0.05f, 3600f, "Abilities Monk: Third Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Monk/ThirdWindow.n_bell_quick", 12f, 0.05f, 3600f, "Abilities Monk: Third Window n_bell_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // Unmovable is a switch. The plain key Monk/UnmovableUnhurtSeconds holds its time value
        // later.
        Define("Abilities.Monk/Unmovable.Enabled", true, 0f, 1f, "Abilities Monk: Unmovable Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Ranger ability keys start here. BarbedCap, BarbedCooldown and BarbedTicks repeat the
        // Berserker Rend numbers (12 and 18, 8 and 6, 3 and 5).
        Define("Abilities.Ranger/BarbedCap.Base", 12f, 0f, 10000f, "Abilities Ranger: Barbed Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedCap.r_barb_deep", 18f, 0f, 10000f, "Abilities Ranger: Barbed Cap r_barb_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedCooldown.Base", 8f, 0.05f, 3600f, "Abilities Ranger: Barbed Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedCooldown.r_barb_quick", 6f, 0.05f, 3600f, "Abilities Ranger: Barbed Cooldown r_barb_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedHunts.Enabled", true, 0f, 1f, "Abilities Ranger: Barbed Hunts Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedTicks.Base", 3, 1f, 32f, "Abilities Ranger: Barbed Ticks Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/BarbedTicks.r_barb_long", 5, 1f, 32f, "Abilities Ranger: Barbed Ticks r_barb_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        // ConcussiveCooldown (8 and 6) and ConcussivePush (20 and 30) again match the Berserker
        // Rush pair.
        Define("Abilities.Ranger/ConcussiveCooldown.Base", 8f, 0.05f, 3600f, "Abilities Ranger: Concussive Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/ConcussiveCooldown.r_conc_quick", 6f, 0.05f, 3600f, "Abilities Ranger: Concussive Cooldown r_conc_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/ConcussivePush.Base", 20f, 0f, 10000f, "Abilities Ranger: Concussive Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/ConcussivePush.r_conc_force", 30f, 0f, 10000f, "Abilities Ranger: Concussive Push r_conc_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/ConcussiveWave.Enabled", true, 0f, 1f, "Abilities Ranger: Concussive Wave Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        // DeadeyeBonus goes from 1.35 to 1.55 and DeadeyeWindow on the following lines from 8 to
        // 12. The plain key Ranger/DeadeyeHitCount is registered later as the int 3.
        Define("Abilities.Ranger/DeadeyeBonus.Base", 1.35f, 0f, 10f, "Abilities Ranger: Deadeye Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/DeadeyeBonus.r_dead_deep", 1.55f, 0f, 10f, "Abilities Ranger: Deadeye Bonus r_dead_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/DeadeyeWindow.Base", 8f, 0.05f, 3600f, "Abilities Ranger: Deadeye Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/DeadeyeWindow.r_dead_hold", 12f, 0.05f, 3600f, "Abilities Ranger: Deadeye Window r_dead_hold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        // EvasiveBonus goes from 1 to 1.25 under r_eva_ready.
        Define("Abilities.Ranger/EvasiveBonus.Base", 1f, 0f, 10f, "Abilities Ranger: Evasive Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/EvasiveBonus.r_eva_ready", 1.25f, 0f, 10f, "Abilities Ranger: Evasive Bonus r_eva_ready. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        // EvasiveCooldown drops from 10 to 7, and EvasiveStamina on the following lines doubles,
        // 12 to 24.
        Define("Abilities.Ranger/EvasiveCooldown.Base", 10f, 0.05f, 3600f, "Abilities Ranger: Evasive Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/EvasiveCooldown.r_eva_quick", 7f, 0.05f, 3600f, "Abilities Ranger: Evasive Cooldown r_eva_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/EvasiveStamina.Base", 12f, 0f, 10000f, "Abilities Ranger: Evasive Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/EvasiveStamina.r_eva_deep", 24f, 0f, 10000f, "Abilities Ranger: Evasive Stamina r_eva_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        // Ranger FallAbsorb (20 and 30) and FallCooldown (30 and 20) carry the same numbers as the
        // Rogue Fall keys further down.
        Define("Abilities.Ranger/FallAbsorb.Base", 20f, 0f, 10000f, "Abilities Ranger: Fall Absorb Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/FallAbsorb.r_tread_light", 30f, 0f, 10000f, "Abilities Ranger: Fall Absorb r_tread_light. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: RangerCombat.cs");
        Define("Abilities.Ranger/FallCooldown.Base", 30f, 0.05f, 3600f, "Abilities Ranger: Fall Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        Define("Abilities.Ranger/FallCooldown.r_tread_quick", 20f, 0.05f, 3600f, "Abilities Ranger: Fall Cooldown r_tread_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: RangerCombat.cs");
        // The Rogue ability keys start here. AmbushBonus goes from 1.35 to 1.5 under q_amb_edge.
        Define("Abilities.Rogue/AmbushBonus.Base", 1.35f, 0f, 10f, "Abilities Rogue: Ambush Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/AmbushBonus.q_amb_edge", 1.5f, 0f, 10f, "Abilities Rogue: Ambush Bonus q_amb_edge. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // AmbushCooldown drops from 10 to 7 under q_amb_quick.
        Define("Abilities.Rogue/AmbushCooldown.Base", 10f, 0.05f, 3600f, "Abilities Rogue: Ambush Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/AmbushCooldown.q_amb_quick", 7f, 0.05f, 3600f, "Abilities Rogue: Ambush Cooldown q_amb_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // Rogue CounterBonus (1.25 and 1.4) is distinct from the Huscarl key of the same name
        // because the group prefix differs.
        Define("Abilities.Rogue/CounterBonus.Base", 1.25f, 0f, 10f, "Abilities Rogue: Counter Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/CounterBonus.q_rip_edge", 1.4f, 0f, 10f, "Abilities Rogue: Counter Bonus q_rip_edge. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/CounterCooldown.Base", 10f, 0.05f, 3600f, "Abilities Rogue: Counter Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/CounterCooldown.q_rip_swift", 7f, 0.05f, 3600f, "Abilities Rogue: Counter Cooldown q_rip_swift. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // CounterHits is an int count, 1 to 2 under q_rip_twin. The q_rip IDs also select
        // CounterBonus and CounterCooldown above.
        Define("Abilities.Rogue/CounterHits.Base", 1, 1f, 32f, "Abilities Rogue: Counter Hits Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/CounterHits.q_rip_twin", 2, 1f, 32f, "Abilities Rogue: Counter Hits q_rip_twin. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // FallAbsorb goes from 20 to 30 under q_free_light, and FallCooldown from 30 to 20 under
        // q_free_quick.
        Define("Abilities.Rogue/FallAbsorb.Base", 20f, 0f, 10000f, "Abilities Rogue: Fall Absorb Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/FallAbsorb.q_free_light", 30f, 0f, 10000f, "Abilities Rogue: Fall Absorb q_free_light. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/FallCooldown.Base", 30f, 0.05f, 3600f, "Abilities Rogue: Fall Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/FallCooldown.q_free_quick", 20f, 0.05f, 3600f, "Abilities Rogue: Fall Cooldown q_free_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // FallStamina exists only as q_free_roll at 15.
        Define("Abilities.Rogue/FallStamina.q_free_roll", 15f, 0f, 10000f, "Abilities Rogue: Fall Stamina q_free_roll. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/SurviveBreaks.Enabled", true, 0f, 1f, "Abilities Rogue: Survive Breaks Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // SurviveCooldown's Base of 45 seconds matches the Breaker SunderCooldown; q_surv_swift
        // cuts it to 30.
        Define("Abilities.Rogue/SurviveCooldown.Base", 45f, 0.05f, 3600f, "Abilities Rogue: Survive Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/SurviveCooldown.q_surv_swift", 30f, 0.05f, 3600f, "Abilities Rogue: Survive Cooldown q_surv_swift. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        // SurviveHealth doubles under q_surv_deep, 4 to 8, and SurviveStamina on the following
        // lines goes from 12 to 20 under q_surv_wind.
        Define("Abilities.Rogue/SurviveHealth.Base", 4f, 0f, 10000f, "Abilities Rogue: Survive Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/SurviveHealth.q_surv_deep", 8f, 0f, 10000f, "Abilities Rogue: Survive Health q_surv_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/SurviveStamina.Base", 12f, 0f, 10000f, "Abilities Rogue: Survive Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/SurviveStamina.q_surv_wind", 20f, 0f, 10000f, "Abilities Rogue: Survive Stamina q_surv_wind. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Vein keys repeat the Rend and Barbed triple (cap 12 and 18, cooldown 8 and 6, ticks
        // 3 and 5) under q_blood IDs.
        Define("Abilities.Rogue/VeinCap.Base", 12f, 0f, 10000f, "Abilities Rogue: Vein Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/VeinCap.q_blood_deep", 18f, 0f, 10000f, "Abilities Rogue: Vein Cap q_blood_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/VeinCooldown.Base", 8f, 0.05f, 3600f, "Abilities Rogue: Vein Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/VeinCooldown.q_blood_quick", 6f, 0.05f, 3600f, "Abilities Rogue: Vein Cooldown q_blood_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: MartialCombat.cs");
        Define("Abilities.Rogue/VeinTicks.Base", 3, 1f, 32f, "Abilities Rogue: Vein Ticks Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        Define("Abilities.Rogue/VeinTicks.q_blood_long", 5, 1f, 32f, "Abilities Rogue: Vein Ticks q_blood_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: MartialCombat.cs");
        // The Shieldbearer ability keys start here. BashBonus exists only as s_bash_keen at 0.15.
        Define("Abilities.Shieldbearer/BashBonus.s_bash_keen", 0.15f, 0f, 10f, "Abilities Shieldbearer: Bash Bonus s_bash_keen. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // BashPush goes from 20 to 28, a ratio of 1.4 rather than the 1.5 of the non-Viking push
        // keys; WallPush below uses the same 20 and 28.
        Define("Abilities.Shieldbearer/BashPush.Base", 20f, 0f, 10000f, "Abilities Shieldbearer: Bash Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/BashPush.s_bash_force", 28f, 0f, 10000f, "Abilities Shieldbearer: Bash Push s_bash_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // BashWindow's s_bash_hold is 2, against Base 5; as in the Huscarl block, most
        // Shieldbearer variants are smaller than Base.
        Define("Abilities.Shieldbearer/BashWindow.Base", 5f, 0.05f, 3600f, "Abilities Shieldbearer: Bash Window Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/BashWindow.s_bash_hold", 2f, 0.05f, 3600f, "Abilities Shieldbearer: Bash Window s_bash_hold. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // CoverAllies is an int count, Base 3 with s_cov_more at 1. RallyAllies below has the same
        // pair of numbers.
        Define("Abilities.Shieldbearer/CoverAllies.Base", 3, 1f, 32f, "Abilities Shieldbearer: Cover Allies Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverAllies.s_cov_more", 1, 1f, 32f, "Abilities Shieldbearer: Cover Allies s_cov_more. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // The Cover family has one variant per key: cooldown 25 and 20, duration 6 and 2, range 6
        // and 2, ward 15 and 5.
        Define("Abilities.Shieldbearer/CoverCooldown.Base", 25f, 0.05f, 3600f, "Abilities Shieldbearer: Cover Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverCooldown.s_cov_quick", 20f, 0.05f, 3600f, "Abilities Shieldbearer: Cover Cooldown s_cov_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverDuration.Base", 6f, 0.05f, 3600f, "Abilities Shieldbearer: Cover Duration Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverDuration.s_cov_long", 2f, 0.05f, 3600f, "Abilities Shieldbearer: Cover Duration s_cov_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverRange.Base", 6f, 0.1f, 100f, "Abilities Shieldbearer: Cover Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverRange.s_cov_reach", 2f, 0.1f, 100f, "Abilities Shieldbearer: Cover Range s_cov_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverWard.Base", 15f, 0f, 10000f, "Abilities Shieldbearer: Cover Ward Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/CoverWard.s_cov_thick", 5f, 0f, 10000f, "Abilities Shieldbearer: Cover Ward s_cov_thick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // RallyAllies (3 and 1), RallyHeal (4 and 2) and RallyRange (6 and 2) follow the Cover
        // pattern. RallyStamina exists only as s_rally_rise at 10.
        Define("Abilities.Shieldbearer/RallyAllies.Base", 3, 1f, 32f, "Abilities Shieldbearer: Rally Allies Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyAllies.s_rally_banner", 1, 1f, 32f, "Abilities Shieldbearer: Rally Allies s_rally_banner. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyHeal.Base", 4f, 0f, 10000f, "Abilities Shieldbearer: Rally Heal Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyHeal.s_rally_deep", 2f, 0f, 10000f, "Abilities Shieldbearer: Rally Heal s_rally_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyRange.Base", 6f, 0.1f, 100f, "Abilities Shieldbearer: Rally Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyRange.s_rally_reach", 2f, 0.1f, 100f, "Abilities Shieldbearer: Rally Range s_rally_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RallyStamina.s_rally_rise", 10f, 0f, 10000f, "Abilities Shieldbearer: Rally Stamina s_rally_rise. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // RebukeCap goes from 12 to 18 under s_reb_cap, one of the few Shieldbearer variants above
        // Base.
        Define("Abilities.Shieldbearer/RebukeCap.Base", 12f, 0f, 10000f, "Abilities Shieldbearer: Rebuke Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RebukeCap.s_reb_cap", 18f, 0f, 10000f, "Abilities Shieldbearer: Rebuke Cap s_reb_cap. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // RebukeCooldown drops from 8 to 6 under s_reb_time.
        Define("Abilities.Shieldbearer/RebukeCooldown.Base", 8f, 0.05f, 3600f, "Abilities Shieldbearer: Rebuke Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RebukeCooldown.s_reb_time", 6f, 0.05f, 3600f, "Abilities Shieldbearer: Rebuke Cooldown s_reb_time. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // RebukeFraction, 0.25 within 0 to 1, stands for 25 percent; s_reb_sharp's variant is 0.1.
        Define("Abilities.Shieldbearer/RebukeFraction.Base", 0.25f, 0f, 1f, "Abilities Shieldbearer: Rebuke Fraction Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/RebukeFraction.s_reb_sharp", 0.1f, 0f, 1f, "Abilities Shieldbearer: Rebuke Fraction s_reb_sharp. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: VikingCombat.cs");
        // The Stand keys each take one s_stand variant: health 8 and 4, immunity 4 and 2 seconds,
        // stamina 20 and 10. TalentEffects.s_stand/Cooldown adds a 60-second entry later.
        Define("Abilities.Shieldbearer/StandHealth.Base", 8f, 0f, 10000f, "Abilities Shieldbearer: Stand Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/StandHealth.s_stand_deep", 4f, 0f, 10000f, "Abilities Shieldbearer: Stand Health s_stand_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/StandImmunity.Base", 4f, 0.05f, 3600f, "Abilities Shieldbearer: Stand Immunity Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/StandImmunity.s_stand_long", 2f, 0.05f, 3600f, "Abilities Shieldbearer: Stand Immunity s_stand_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/StandStamina.Base", 20f, 0f, 10000f, "Abilities Shieldbearer: Stand Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/StandStamina.s_stand_wind", 10f, 0f, 10000f, "Abilities Shieldbearer: Stand Stamina s_stand_wind. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // WallPush (20 and 28), WallRadius (4 and 1) and WallStamina (8 and 3) close the
        // Shieldbearer block.
        Define("Abilities.Shieldbearer/WallPush.Base", 20f, 0f, 10000f, "Abilities Shieldbearer: Wall Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/WallPush.s_wall_heavy", 28f, 0f, 10000f, "Abilities Shieldbearer: Wall Push s_wall_heavy. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/WallRadius.Base", 4f, 0.1f, 100f, "Abilities Shieldbearer: Wall Radius Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/WallRadius.s_wall_wide", 1f, 0.1f, 100f, "Abilities Shieldbearer: Wall Radius s_wall_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/WallStamina.Base", 8f, 0f, 10000f, "Abilities Shieldbearer: Wall Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Shieldbearer/WallStamina.s_wall_breath", 3f, 0f, 10000f, "Abilities Shieldbearer: Wall Stamina s_wall_breath. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // The Valkyrie ability keys start here. DescentCooldown drops from 12 to 9 under
        // v_clap_quick.
        Define("Abilities.Valkyrie/DescentCooldown.Base", 12f, 0.05f, 3600f, "Abilities Valkyrie: Descent Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentCooldown.v_clap_quick", 9f, 0.05f, 3600f, "Abilities Valkyrie: Descent Cooldown v_clap_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        // DescentDamage has two variants from different ID families, v_clap_heavy at 4 and
        // v_up_force at 2, against Base 8.
        Define("Abilities.Valkyrie/DescentDamage.Base", 8f, 0f, 10000f, "Abilities Valkyrie: Descent Damage Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentDamage.v_clap_heavy", 4f, 0f, 10000f, "Abilities Valkyrie: Descent Damage v_clap_heavy. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentDamage.v_up_force", 2f, 0f, 10000f, "Abilities Valkyrie: Descent Damage v_up_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // DescentReach (3 and 1) and DescentTargets (3 and 2) each take one variant;
        // DescentTargets is an int count.
        Define("Abilities.Valkyrie/DescentReach.Base", 3f, 0.1f, 100f, "Abilities Valkyrie: Descent Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentReach.v_clap_wide", 1f, 0.1f, 100f, "Abilities Valkyrie: Descent Reach v_clap_wide. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentTargets.Base", 3, 1f, 32f, "Abilities Valkyrie: Descent Targets Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/DescentTargets.v_call_reach", 2, 1f, 32f, "Abilities Valkyrie: Descent Targets v_call_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        // MercyAllies is an int count, Base 1 with v_reach_hands at 3. MercyAlly, the next key, is
        // a float amount, 6 and 2.
        Define("Abilities.Valkyrie/MercyAllies.Base", 1, 1f, 32f, "Abilities Valkyrie: Mercy Allies Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyAllies.v_reach_hands", 3, 1f, 32f, "Abilities Valkyrie: Mercy Allies v_reach_hands. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyAlly.Base", 6f, 0f, 10000f, "Abilities Valkyrie: Mercy Ally Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyAlly.v_reach_deep", 2f, 0f, 10000f, "Abilities Valkyrie: Mercy Ally v_reach_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        // MercyCooldown drops from 15 to 12 and MercyReach goes from 8 to 2 metres under
        // v_reach_far.
        Define("Abilities.Valkyrie/MercyCooldown.Base", 15f, 0.05f, 3600f, "Abilities Valkyrie: Mercy Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyCooldown.v_reach_swift", 12f, 0.05f, 3600f, "Abilities Valkyrie: Mercy Cooldown v_reach_swift. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyReach.Base", 8f, 0.1f, 100f, "Abilities Valkyrie: Mercy Reach Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyReach.v_reach_far", 2f, 0.1f, 100f, "Abilities Valkyrie: Mercy Reach v_reach_far. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: VikingCombat.cs");
        // MercySelf goes from 4 to 2 under v_chos_deep. MercyStamina exists only as v_chos_fallen
        // at 10.
        Define("Abilities.Valkyrie/MercySelf.Base", 4f, 0f, 10000f, "Abilities Valkyrie: Mercy Self Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercySelf.v_chos_deep", 2f, 0f, 10000f, "Abilities Valkyrie: Mercy Self v_chos_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/MercyStamina.v_chos_fallen", 10f, 0f, 10000f, "Abilities Valkyrie: Mercy Stamina v_chos_fallen. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // SkystrikeBonus has two variants, v_dive_keen and v_thunder_keen, both at 0.05, against
        // Base 0.25.
        Define("Abilities.Valkyrie/SkystrikeBonus.Base", 0.25f, 0f, 10f, "Abilities Valkyrie: Skystrike Bonus Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SkystrikeBonus.v_dive_keen", 0.05f, 0f, 10f, "Abilities Valkyrie: Skystrike Bonus v_dive_keen. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SkystrikeBonus.v_thunder_keen", 0.05f, 0f, 10f, "Abilities Valkyrie: Skystrike Bonus v_thunder_keen. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // SkystrikeCooldown drops from 10 to 8 and SkystrikePush halves, 12 to 6, under
        // v_thunder_force.
        Define("Abilities.Valkyrie/SkystrikeCooldown.Base", 10f, 0.05f, 3600f, "Abilities Valkyrie: Skystrike Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SkystrikeCooldown.v_dive_swift", 8f, 0.05f, 3600f, "Abilities Valkyrie: Skystrike Cooldown v_dive_swift. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SkystrikePush.Base", 12f, 0f, 10000f, "Abilities Valkyrie: Skystrike Push Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SkystrikePush.v_thunder_force", 6f, 0f, 10000f, "Abilities Valkyrie: Skystrike Push v_thunder_force. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // SpearCooldown drops from 12 to 9 and SpearCount on the following lines goes from 1 to 3
        // under v_flight_rain.
        Define("Abilities.Valkyrie/SpearCooldown.Base", 12f, 0.05f, 3600f, "Abilities Valkyrie: Spear Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearCooldown.v_flight_swift", 9f, 0.05f, 3600f, "Abilities Valkyrie: Spear Cooldown v_flight_swift. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearCount.Base", 1, 1f, 32f, "Abilities Valkyrie: Spear Count Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearCount.v_flight_rain", 3, 1f, 32f, "Abilities Valkyrie: Spear Count v_flight_rain. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // v_flight_steady selects both SpearSpeed (30 to 40) and SpearTtl (4 to 6), so one talent
        // ID changes two keys. SpearStamina between them goes from 25 to 5 under v_ret_grip.
        Define("Abilities.Valkyrie/SpearSpeed.Base", 30f, 0f, 10000f, "Abilities Valkyrie: Spear Speed Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearSpeed.v_flight_steady", 40f, 0f, 10000f, "Abilities Valkyrie: Spear Speed v_flight_steady. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearStamina.Base", 25f, 0f, 10000f, "Abilities Valkyrie: Spear Stamina Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearStamina.v_ret_grip", 5f, 0f, 10000f, "Abilities Valkyrie: Spear Stamina v_ret_grip. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearTtl.Base", 4f, 0f, 10000f, "Abilities Valkyrie: Spear Ttl Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/SpearTtl.v_flight_steady", 6f, 0f, 10000f, "Abilities Valkyrie: Spear Ttl v_flight_steady. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // WindwardAbsorb goes from 20 to 5 under v_sky_light and WindwardCooldown from 30 to 20
        // under v_sky_quick.
        Define("Abilities.Valkyrie/WindwardAbsorb.Base", 20f, 0f, 10000f, "Abilities Valkyrie: Windward Absorb Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/WindwardAbsorb.v_sky_light", 5f, 0f, 10000f, "Abilities Valkyrie: Windward Absorb v_sky_light. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/WindwardCooldown.Base", 30f, 0.05f, 3600f, "Abilities Valkyrie: Windward Cooldown Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/WindwardCooldown.v_sky_quick", 20f, 0.05f, 3600f, "Abilities Valkyrie: Windward Cooldown v_sky_quick. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/WindwardWhole.Enabled", true, 0f, 1f, "Abilities Valkyrie: Windward Whole Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // WingstepCharges' v_storm_gale variant is 1, the same as Base 1.
        Define("Abilities.Valkyrie/WingstepCharges.Base", 1, 1f, 32f, "Abilities Valkyrie: Wingstep Charges Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        Define("Abilities.Valkyrie/WingstepCharges.v_storm_gale", 1, 1f, 32f, "Abilities Valkyrie: Wingstep Charges v_storm_gale. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: VikingCombat.cs");
        // The Warlock ability keys start here. ArcherHealth goes from 55 to 80 under w_arc_health.
        Define("Abilities.Warlock/ArcherHealth.Base", 55f, 0f, 10000f, "Abilities Warlock: Archer Health Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/ArcherHealth.w_arc_health", 80f, 0f, 10000f, "Abilities Warlock: Archer Health w_arc_health. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // BloodFraction is 0.1 (10 percent) at Base and 0.07 under w_ward_vein.
        Define("Abilities.Warlock/BloodFraction.Base", 0.1f, 0f, 1f, "Abilities Warlock: Blood Fraction Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: WarlockTree.cs");
        Define("Abilities.Warlock/BloodFraction.w_ward_vein", 0.07f, 0f, 1f, "Abilities Warlock: Blood Fraction w_ward_vein. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Fraction: 0.1 means 10%. Source: WarlockTree.cs");
        Define("Abilities.Warlock/BloodstoneWaives.Enabled", true, 0f, 1f, "Abilities Warlock: Bloodstone Waives Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // w_wit_deep selects both CurseBossStrength (0.9 to 0.83) and CurseStrength (0.8 to 0.65),
        // both bounded 0 to 1. The plain keys Warlock/CurseBossReductionCap and CurseReductionCap,
        // registered later, have a 0.95 ceiling.
        Define("Abilities.Warlock/CurseBossStrength.Base", 0.9f, 0f, 1f, "Abilities Warlock: Curse Boss Strength Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseBossStrength.w_wit_deep", 0.83f, 0f, 1f, "Abilities Warlock: Curse Boss Strength w_wit_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // CurseRange goes from 20 to 30 metres under w_wit_reach and CurseSeconds from 8 to 14
        // under w_wit_long.
        Define("Abilities.Warlock/CurseRange.Base", 20f, 0.1f, 100f, "Abilities Warlock: Curse Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseRange.w_wit_reach", 30f, 0.1f, 100f, "Abilities Warlock: Curse Range w_wit_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseRepays.Enabled", true, 0f, 1f, "Abilities Warlock: Curse Repays Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseSeconds.Base", 8f, 0.05f, 3600f, "Abilities Warlock: Curse Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseSeconds.w_wit_long", 14f, 0.05f, 3600f, "Abilities Warlock: Curse Seconds w_wit_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseSpreads.Enabled", true, 0f, 1f, "Abilities Warlock: Curse Spreads Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseStrength.Base", 0.8f, 0f, 1f, "Abilities Warlock: Curse Strength Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseStrength.w_wit_deep", 0.65f, 0f, 1f, "Abilities Warlock: Curse Strength w_wit_deep. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // CurseVulnerability goes from 1 to 1.15 under w_wit_rot.
        Define("Abilities.Warlock/CurseVulnerability.Base", 1f, 0f, 10000f, "Abilities Warlock: Curse Vulnerability Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/CurseVulnerability.w_wit_rot", 1.15f, 0f, 10000f, "Abilities Warlock: Curse Vulnerability w_wit_rot. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/EndlessRites.Enabled", true, 0f, 1f, "Abilities Warlock: Endless Rites Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // PactHalves, PactHeals and PactUnbroken are switches around the numeric Pact keys.
        Define("Abilities.Warlock/PactHalves.Enabled", true, 0f, 1f, "Abilities Warlock: Pact Halves Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/PactHeals.Enabled", true, 0f, 1f, "Abilities Warlock: Pact Heals Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // PactRange doubles under w_pac_reach, 6 to 12. PactReturn on the following line exists
        // only as w_pac_back at 5.
        Define("Abilities.Warlock/PactRange.Base", 6f, 0.1f, 100f, "Abilities Warlock: Pact Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/PactRange.w_pac_reach", 12f, 0.1f, 100f, "Abilities Warlock: Pact Range w_pac_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/PactReturn.w_pac_back", 5f, 0f, 10000f, "Abilities Warlock: Pact Return w_pac_back. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/PactUnbroken.Enabled", true, 0f, 1f, "Abilities Warlock: Pact Unbroken Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // SiphonCap doubles under w_sip_heal, 4 to 8, and SiphonRange goes from 20 to 30 under
        // w_sip_reach.
        Define("Abilities.Warlock/SiphonCap.Base", 4f, 0f, 10000f, "Abilities Warlock: Siphon Cap Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonCap.w_sip_heal", 8f, 0f, 10000f, "Abilities Warlock: Siphon Cap w_sip_heal. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonDrains.Enabled", true, 0f, 1f, "Abilities Warlock: Siphon Drains Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonRange.Base", 20f, 0.1f, 100f, "Abilities Warlock: Siphon Range Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonRange.w_sip_reach", 30f, 0.1f, 100f, "Abilities Warlock: Siphon Range w_sip_reach. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Distance is in metres. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonThirsts.Enabled", true, 0f, 1f, "Abilities Warlock: Siphon Thirsts Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SiphonWounds.Enabled", true, 0f, 1f, "Abilities Warlock: Siphon Wounds Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // SummonGuard goes from 1 to 0.8 under w_gua_iron. SummonRegen on the following lines has
        // no Base, only w_gua_knit at 2 and w_gua_long at 4.
        Define("Abilities.Warlock/SummonGuard.Base", 1f, 0f, 10000f, "Abilities Warlock: Summon Guard Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SummonGuard.w_gua_iron", 0.8f, 0f, 10000f, "Abilities Warlock: Summon Guard w_gua_iron. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SummonRegen.w_gua_knit", 2f, 0f, 10000f, "Abilities Warlock: Summon Regen w_gua_knit. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SummonRegen.w_gua_long", 4f, 0f, 10000f, "Abilities Warlock: Summon Regen w_gua_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // SummonSlots is an int count with Base 2, w_gua_slots at 3 and w_gua_four at 4; ordinal
        // order lists w_gua_four first.
        Define("Abilities.Warlock/SummonSlots.Base", 2, 1f, 32f, "Abilities Warlock: Summon Slots Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SummonSlots.w_gua_four", 4, 1f, 32f, "Abilities Warlock: Summon Slots w_gua_four. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/SummonSlots.w_gua_slots", 3, 1f, 32f, "Abilities Warlock: Summon Slots w_gua_slots. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/TwinRaising.Enabled", true, 0f, 1f, "Abilities Warlock: Twin Raising Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        Define("Abilities.Warlock/WardMends.Enabled", true, 0f, 1f, "Abilities Warlock: Ward Mends Enabled. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Source: WarlockTree.cs");
        // WardSeconds goes from 20 to 30 under w_ward_long. This is the last Abilities entry.
        Define("Abilities.Warlock/WardSeconds.Base", 20f, 0.05f, 3600f, "Abilities Warlock: Ward Seconds Base. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: WarlockTree.cs");
        Define("Abilities.Warlock/WardSeconds.w_ward_long", 30f, 0.05f, 3600f, "Abilities Warlock: Ward Seconds w_ward_long. Base is the normal value; a talent ID selects its learned variant. Additive variants add to Base. Time is in seconds. Source: WarlockTree.cs");
        // Plain keys start here, grouped by class or system, with one value per key and no Base,
        // Enabled or talent suffix. Their ranges follow the kind of value: 0 to 1 for thresholds
        // and fractions, 0 to 10 for multipliers, 0 to 3600 for times.
        Define("Berserker/CrimsonHealingMultiplier", 2f, 0f, 10f, "Berserker: Crimson Healing Multiplier. Source: MartialCombat.cs");
        Define("Berserker/CrimsonHealthThreshold", 0.25f, 0f, 1f, "Berserker: Crimson Health Threshold. Source: MartialCombat.cs");
        Define("Berserker/SkirmishHealthThreshold", 0.5f, 0f, 1f, "Berserker: Skirmish Health Threshold. Source: MartialCombat.cs");
        Define("Berserker/SkirmishStamina", 10f, 0f, 10000f, "Berserker: Skirmish Stamina. Source: MartialCombat.cs");
        // BloodMoon/SleepLockSeconds (90) allows a minimum of 0 seconds, unlike the 0.05 floor of
        // ability cooldowns.
        Define("BloodMoon/SleepLockSeconds", 90f, 0f, 3600f, "Blood Moon: Sleep Lock Seconds. Time is in seconds. Source: BloodMoon.cs");
        // Breaker/CrowdMinimumEnemies is an int with range 1 to 32, so it can never be tuned to
        // zero.
        Define("Breaker/CrowdMinimumEnemies", 3, 1f, 32f, "Breaker: Crowd Minimum Enemies. Source: MartialCombat.cs");
        Define("Breaker/DenySeconds", 6f, 0f, 3600f, "Breaker: Deny Seconds. Time is in seconds. Source: MartialCombat.cs");
        // The Casting keys use 0 to 60 for the recovery times, a tighter ceiling than the 3600 of
        // DefaultDuration.
        Define("Casting/DefaultDuration", 8f, 0f, 3600f, "Casting: Default Duration. Time is in seconds. Source: WarlockTree.cs");
        Define("Casting/DefaultReach", 8f, 0.1f, 100f, "Casting: Default Reach. Distance is in metres. Source: WarlockTree.cs");
        Define("Casting/MageRecovery", 1.2f, 0f, 60f, "Casting: Mage Recovery. Source: WarlockTree.cs");
        Define("Casting/MartialRecovery", 0.8f, 0f, 60f, "Casting: Martial Recovery. Source: WarlockTree.cs");
        // MaximumReleasesPerCast defaults to 64, which is also its upper bound, so it can be tuned
        // down but not up.
        Define("Casting/MaximumReleasesPerCast", 64, 1f, 64f, "Casting: Maximum Releases Per Cast. Source: WarlockTree.cs");
        Define("Casting/VanishRecovery", 0.6f, 0f, 60f, "Casting: Vanish Recovery. Source: WarlockTree.cs");
        Define("Casting/WarlockRecovery", 3f, 0f, 60f, "Casting: Warlock Recovery. Source: WarlockTree.cs");
        // The Dragonsworn companion keys start here. BaseHealth has a floor of 1, so it cannot be
        // tuned to zero, while BaseDamage may be 0.
        Define("Companions.Dragonsworn/BaseDamage", 12f, 0f, 10000f, "Companions Dragonsworn: Base Damage. Source: DragonTree.cs");
        Define("Companions.Dragonsworn/BaseHealth", 100f, 1f, 10000f, "Companions Dragonsworn: Base Health. Source: DragonTree.cs");
        Define("Companions.Dragonsworn/DamagePerLevel", 1f, 0f, 1000f, "Companions Dragonsworn: Damage Per Level. Source: DragonTree.cs");
        // DeathCooldown (180, three minutes) and RefusalCooldown (300, five minutes) are int
        // literals with range 1 to 86400, up to a full day of seconds.
        Define("Companions.Dragonsworn/DeathCooldown", 180, 1f, 86400f, "Companions Dragonsworn: Death Cooldown. Time is in seconds. Source: DragonTree.cs");
        Define("Companions.Dragonsworn/HealthPerLevel", 3f, 0f, 1000f, "Companions Dragonsworn: Health Per Level. Source: DragonTree.cs");
        // ModelScale, 0.25, is bounded from 0.1 to 1.
        Define("Companions.Dragonsworn/ModelScale", 0.25f, 0.1f, 1f, "Companions Dragonsworn: Model Scale. Source: DragonTree.cs");
        Define("Companions.Dragonsworn/RefusalCooldown", 300, 1f, 86400f, "Companions Dragonsworn: Refusal Cooldown. Time is in seconds. Source: DragonTree.cs");
        // This WarmFraction, 0.6, is a plain key separate from the Dragon ability key
        // WarmFraction.dg_hearth_full (1).
        Define("Companions.Dragonsworn/WarmFraction", 0.6f, 0f, 1f, "Companions Dragonsworn: Warm Fraction. Fraction: 0.1 means 10%. Source: DragonTree.cs");
        // AutomaticRecallDistance, 40, has a floor of 5 metres instead of the usual 0.1.
        Define("Companions.Hunter/AutomaticRecallDistance", 40f, 5f, 100f, "Companions Hunter: Automatic Recall Distance. Source: HunterCompanion.cs");
        Define("Companions.Hunter/BaseDamage", 10f, 0f, 10000f, "Companions Hunter: Base Damage. Source: HunterTree.cs");
        Define("Companions.Hunter/BaseHealth", 80f, 1f, 10000f, "Companions Hunter: Base Health. Source: HunterTree.cs");
        // CommandUnlockLevel is an int, 6, bounded from 1 to 80.
        Define("Companions.Hunter/CommandUnlockLevel", 6, 1f, 80f, "Companions Hunter: Command Unlock Level. Source: HunterTree.cs");
        Define("Companions.Hunter/DamagePerLevel", 1f, 0f, 1000f, "Companions Hunter: Damage Per Level. Source: HunterTree.cs");
        // The Hunter companion's DeathCooldown (120) and RallyCooldown (300) are ints with the
        // same 1 to 86400 range as the Dragonsworn ones.
        Define("Companions.Hunter/DeathCooldown", 120, 1f, 86400f, "Companions Hunter: Death Cooldown. Time is in seconds. Source: HunterTree.cs");
        Define("Companions.Hunter/HealthPerLevel", 4f, 0f, 1000f, "Companions Hunter: Health Per Level. Source: HunterTree.cs");
        // Companions.Hunter/MendFraction (0.75) is separate from the ability key
        // MendFraction.h_mend_full (1).
        Define("Companions.Hunter/MendFraction", 0.75f, 0f, 1f, "Companions Hunter: Mend Fraction. Fraction: 0.1 means 10%. Source: HunterTree.cs");
        Define("Companions.Hunter/RallyCooldown", 300, 1f, 86400f, "Companions Hunter: Rally Cooldown. Time is in seconds. Source: HunterTree.cs");
        // The per-class Defense keys start here. DamageStored, 0.2, is bounded 0 to 1, as is the
        // Huscarl BlockedDamageStored (0.5) below.
        Define("Defense.Berserker/DamageStored", 0.2f, 0f, 1f, "Defense Berserker: Damage Stored. Source: DefenseTree.cs");
        Define("Defense.Berserker/GuardSeconds", 5f, 0.05f, 3600f, "Defense Berserker: Guard Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Berserker/LowHealthThreshold", 0.5f, 0f, 1f, "Defense Berserker: Low Health Threshold. Source: DefenseTree.cs");
        // AnchorBaseSeconds (2) and AnchorSecondsPerRank (1) form a base value and a per-rank
        // value, each bounded 0 to 60.
        Define("Defense.Breaker/AnchorBaseSeconds", 2f, 0f, 60f, "Defense Breaker: Anchor Base Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Breaker/AnchorSecondsPerRank", 1f, 0f, 60f, "Defense Breaker: Anchor Seconds Per Rank. Time is in seconds. Source: DefenseTree.cs");
        // InterceptAltitudeCost, 0.25, is bounded 0 to 1; InterceptCooldown uses the 0.05 floor.
        Define("Defense.Dragonsworn/InterceptAltitudeCost", 0.25f, 0f, 1f, "Defense Dragonsworn: Intercept Altitude Cost. Source: DefenseTree.cs");
        Define("Defense.Dragonsworn/InterceptCooldown", 3f, 0.05f, 3600f, "Defense Dragonsworn: Intercept Cooldown. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Highlander/StandingChargeSeconds", 1.5f, 0.05f, 60f, "Defense Highlander: Standing Charge Seconds. Time is in seconds. Source: DefenseTree.cs");
        // SharedDamageBase (0.15, range 0 to 1) and SharedDamagePerRank (0.05) are a base and
        // per-rank pair; the per-rank key has a tighter ceiling of 0.25.
        Define("Defense.Hunter/SharedDamageBase", 0.15f, 0f, 1f, "Defense Hunter: Shared Damage Base. Fraction: 0.1 means 10%. Source: DefenseTree.cs");
        Define("Defense.Hunter/SharedDamagePerRank", 0.05f, 0f, 0.25f, "Defense Hunter: Shared Damage Per Rank. Fraction: 0.1 means 10%. Source: DefenseTree.cs");
        Define("Defense.Huscarl/BlockedDamageStored", 0.5f, 0f, 1f, "Defense Huscarl: Blocked Damage Stored. Source: DefenseTree.cs");
        Define("Defense.Huscarl/GuardSeconds", 6f, 0.05f, 3600f, "Defense Huscarl: Guard Seconds. Time is in seconds. Source: DefenseTree.cs");
        // EitrEfficiencyBase (1) and EitrEfficiencyPerRank (0.25) both allow up to 100.
        Define("Defense.Mage/EitrEfficiencyBase", 1f, 0f, 100f, "Defense Mage: Eitr Efficiency Base. Source: DefenseTree.cs");
        Define("Defense.Mage/EitrEfficiencyPerRank", 0.25f, 0f, 100f, "Defense Mage: Eitr Efficiency Per Rank. Source: DefenseTree.cs");
        // Monk GuardCooldown (4, up to 3600) and GuardSeconds (3, up to 60) have different
        // ceilings.
        Define("Defense.Monk/GuardCooldown", 4f, 0.05f, 3600f, "Defense Monk: Guard Cooldown. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Monk/GuardSeconds", 3f, 0.05f, 60f, "Defense Monk: Guard Seconds. Time is in seconds. Source: DefenseTree.cs");
        // Ranger DodgeProtectionSeconds (4) allows 0, and TravelMetres (6) uses the distance
        // range.
        Define("Defense.Ranger/DodgeProtectionSeconds", 4f, 0f, 60f, "Defense Ranger: Dodge Protection Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Ranger/TravelMetres", 6f, 0.1f, 100f, "Defense Ranger: Travel Metres. Distance is in metres. Source: DefenseTree.cs");
        // Rogue AfterimageCooldown (8) and AfterimageSeconds (2) keep the 0.05 floor. Rogue
        // DodgeProtectionSeconds is 2, half the Ranger value.
        Define("Defense.Rogue/AfterimageCooldown", 8f, 0.05f, 3600f, "Defense Rogue: Afterimage Cooldown. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Rogue/AfterimageSeconds", 2f, 0.05f, 60f, "Defense Rogue: Afterimage Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Rogue/DodgeProtectionSeconds", 2f, 0f, 60f, "Defense Rogue: Dodge Protection Seconds. Time is in seconds. Source: DefenseTree.cs");
        // ShelterAllies is an int with range 0 to 32, so unlike the ability counts it can be tuned
        // to zero.
        Define("Defense.Shieldbearer/ShelterAllies", 2, 0f, 32f, "Defense Shieldbearer: Shelter Allies. Source: DefenseTalents.cs");
        Define("Defense.Shieldbearer/ShelterCooldown", 8f, 0.05f, 3600f, "Defense Shieldbearer: Shelter Cooldown. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Shieldbearer/ShelterRange", 8f, 0.1f, 100f, "Defense Shieldbearer: Shelter Range. Distance is in metres. Source: DefenseTalents.cs");
        Define("Defense.Shieldbearer/ShelterSeconds", 6f, 0.1f, 3600f, "Defense Shieldbearer: Shelter Seconds. Time is in seconds. Source: DefenseTalents.cs");
        // The Valkyrie defence keys use a 0.05 floor for AirborneChargeSeconds and MantleCooldown,
        // but 0 for LandingRetentionSeconds.
        Define("Defense.Valkyrie/AirborneChargeSeconds", 1f, 0.05f, 60f, "Defense Valkyrie: Airborne Charge Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Valkyrie/LandingRetentionSeconds", 4f, 0f, 60f, "Defense Valkyrie: Landing Retention Seconds. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Valkyrie/MantleCooldown", 10f, 0.05f, 3600f, "Defense Valkyrie: Mantle Cooldown. Time is in seconds. Source: DefenseTree.cs");
        Define("Defense.Warlock/RechargeSeconds", 12f, 0.05f, 3600f, "Defense Warlock: Recharge Seconds. Time is in seconds. Source: DefenseTree.cs");
        // The shared Defense keys start here. CompanionRangeBase (8) and CompanionRangePerRank (4)
        // have ceilings of 100 and 25.
        Define("Defense/CompanionRangeBase", 8f, 0f, 100f, "Defense: Companion Range Base. Distance is in metres. Source: DefenseTree.cs");
        Define("Defense/CompanionRangePerRank", 4f, 0f, 25f, "Defense: Companion Range Per Rank. Distance is in metres. Source: DefenseTree.cs");
        // DamageReductionPerRank, 0.05, has a ceiling of 0.125, the tightest upper bound in this
        // method.
        Define("Defense/DamageReductionPerRank", 0.05f, 0f, 0.125f, "Defense: Damage Reduction Per Rank. Source: DefenseTree.cs");
        // LevelOnePoolMultiplier (0.5, range 0 to 1) and PoolFractionPerRank (0.05, ceiling 0.25)
        // are separate keys.
        Define("Defense/LevelOnePoolMultiplier", 0.5f, 0f, 1f, "Defense: Level One Pool Multiplier. Source: DefenseTree.cs");
        Define("Defense/PoolFractionPerRank", 0.05f, 0f, 0.25f, "Defense: Pool Fraction Per Rank. Fraction: 0.1 means 10%. Source: DefenseTree.cs");
        // StrikeCooldown, 0.5, keeps the 0.05 floor, with a ceiling of 60.
        Define("Defense/StrikeCooldown", 0.5f, 0.05f, 60f, "Defense: Strike Cooldown. Time is in seconds. Source: DefenseTree.cs");
        // AbilityLightIntensity (1, range 0 to 2) may reach zero; AbilitySizeMultiplier (1, range
        // 0.1 to 2) may not.
        Define("Effects/AbilityLightIntensity", 1f, 0f, 2f, "Effects: Ability Light Intensity. Source: AbilityVfx.cs");
        Define("Effects/AbilitySizeMultiplier", 1f, 0.1f, 2f, "Effects: Ability Size Multiplier. Source: AbilityVfx.cs");
        // FreeExecuteHealthThreshold, 0.15, is half of the Highlander ExecuteThreshold Base of
        // 0.3.
        Define("Highlander/FreeExecuteHealthThreshold", 0.15f, 0f, 1f, "Highlander: Free Execute Health Threshold. Source: MartialCombat.cs");
        // SplittingMarkSeconds (8) and TollWindow (6) both allow 0 to 3600.
        Define("Highlander/SplittingMarkSeconds", 8f, 0f, 3600f, "Highlander: Splitting Mark Seconds. Time is in seconds. Source: MartialCombat.cs");
        Define("Highlander/TollWindow", 6f, 0f, 3600f, "Highlander: Toll Window. Time is in seconds. Source: MartialCombat.cs");
        // TreeMaximumZoom (1.5, range 0.1 to 3) and TreeMinimumZoom (0.24, range 0.1 to 1) are
        // separate keys.
        Define("Interface/TreeMaximumZoom", 1.5f, 0.1f, 3f, "Interface: Tree Maximum Zoom. Source: TreeNavigation.cs");
        Define("Interface/TreeMinimumZoom", 0.24f, 0.1f, 1f, "Interface: Tree Minimum Zoom. Source: TreeNavigation.cs");
        // TreeZoomStep, 1.15, has a floor of 1.01, so it always stays above 1.
        Define("Interface/TreeZoomStep", 1.15f, 1.01f, 2f, "Interface: Tree Zoom Step. Source: TreeNavigation.cs");
        // ArcDamageFraction, 0.5, is bounded 0 to 10, so it can exceed 1.
        Define("Mage/ArcDamageFraction", 0.5f, 0f, 10f, "Mage: Arc Damage Fraction. Fraction: 0.1 means 10%. Source: MageCasting.cs");
        Define("Mage/ArcRange", 6f, 0.1f, 100f, "Mage: Arc Range. Distance is in metres. Source: MageCasting.cs");
        // ChargeSeconds, ChillAfterFreezeSeconds, ChillSeconds and FreezeSeconds all use a 0.1 to
        // 60 range.
        Define("Mage/ChargeSeconds", 4f, 0.1f, 60f, "Mage: Charge Seconds. Time is in seconds. Source: MageCasting.cs");
        Define("Mage/ChillAfterFreezeSeconds", 4f, 0.1f, 60f, "Mage: Chill After Freeze Seconds. Time is in seconds. Source: MageCasting.cs");
        // ChillHitsToFreeze is the int 3, bounded 1 to 32.
        Define("Mage/ChillHitsToFreeze", 3, 1f, 32f, "Mage: Chill Hits To Freeze. Source: MageCasting.cs");
        Define("Mage/ChillSeconds", 6f, 0.1f, 60f, "Mage: Chill Seconds. Time is in seconds. Source: MageCasting.cs");
        Define("Mage/CloseThunderRange", 8f, 0.1f, 100f, "Mage: Close Thunder Range. Distance is in metres. Source: MageCasting.cs");
        // DoubleCastInterval is the int 4, with a ceiling of 100 rather than 32.
        Define("Mage/DoubleCastInterval", 4, 1f, 100f, "Mage: Double Cast Interval. Source: MageCasting.cs");
        Define("Mage/FreezeSeconds", 2f, 0.1f, 60f, "Mage: Freeze Seconds. Time is in seconds. Source: MageCasting.cs");
        // FrozenBossSpeedMultiplier, 0.75, is bounded 0 to 1.
        Define("Mage/FrozenBossSpeedMultiplier", 0.75f, 0f, 1f, "Mage: Frozen Boss Speed Multiplier. Source: MageCasting.cs");
        // MaximumFirePatches is the int 24, bounded 1 to 64.
        Define("Mage/MaximumFirePatches", 24, 1f, 64f, "Mage: Maximum Fire Patches. Source: MageCasting.cs");
        // OverchargeHealthPerEitr, 3, has a floor of 0.01, so it cannot be tuned to zero.
        Define("Mage/OverchargeHealthPerEitr", 3f, 0.01f, 100f, "Mage: Overcharge Health Per Eitr. Source: MageCasting.cs");
        // PyreDamage (40) and PyreRadius (5 metres) pair an amount with a distance.
        Define("Mage/PyreDamage", 40f, 0f, 10000f, "Mage: Pyre Damage. Source: MageCasting.cs");
        Define("Mage/PyreRadius", 5f, 0.1f, 100f, "Mage: Pyre Radius. Distance is in metres. Source: MageCasting.cs");
        // ShatterDamageMultiplier, 1.6, is bounded 0 to 10.
        Define("Mage/ShatterDamageMultiplier", 1.6f, 0f, 10f, "Mage: Shatter Damage Multiplier. Source: MageCasting.cs");
        // EmergencyHealthThreshold, 0.3, is bounded 0 to 1.
        Define("Martial/EmergencyHealthThreshold", 0.3f, 0f, 1f, "Martial: Emergency Health Threshold. Source: MartialCombat.cs");
        // LowHealthDamageCap (6) and LowHealthDamagePerMissingHealth (10) both use the broad 0 to
        // 10000 range.
        Define("Martial/LowHealthDamageCap", 6f, 0f, 10000f, "Martial: Low Health Damage Cap. Source: MartialCombat.cs");
        Define("Martial/LowHealthDamagePerMissingHealth", 10f, 0f, 10000f, "Martial: Low Health Damage Per Missing Health. Source: MartialCombat.cs");
        Define("Martial/ReactionWindow", 5f, 0f, 3600f, "Martial: Reaction Window. Time is in seconds. Source: MartialCombat.cs");
        // CalmHealing, 6, is an amount in the broad range.
        Define("Monk/CalmHealing", 6f, 0f, 10000f, "Monk: Calm Healing. Source: MartialCombat.cs");
        // GatheringBaseToolTier (1, range 0 to 20) and GatheringLevelsPerToolTier (5, range 1 to
        // 80) are ints; the second cannot be zero.
        Define("Monk/GatheringBaseToolTier", 1, 0f, 20f, "Monk: Gathering Base Tool Tier. Source: Equipment.cs");
        Define("Monk/GatheringLevelsPerToolTier", 5, 1f, 80f, "Monk: Gathering Levels Per Tool Tier. Source: Equipment.cs");
        // ParryWindow (5) and UnmovableUnhurtSeconds (5) both allow 0 to 3600.
        Define("Monk/ParryWindow", 5f, 0f, 3600f, "Monk: Parry Window. Time is in seconds. Source: MartialCombat.cs");
        Define("Monk/UnmovableUnhurtSeconds", 5f, 0f, 3600f, "Monk: Unmovable Unhurt Seconds. Time is in seconds. Source: MartialCombat.cs");
        // AttackDamagePerExperience, 30, has a floor of 1 rather than 0, so it can never be zero.
        Define("Progression/AttackDamagePerExperience", 30f, 1f, 10000f, "Progression: Attack Damage Per Experience. Source: KillRewards.cs");
        // AttackExperienceCap is the int 5, and AttackExperienceFractionCap is 0.15 (15 percent).
        Define("Progression/AttackExperienceCap", 5, 0f, 10000f, "Progression: Attack Experience Cap. Source: KillRewards.cs");
        Define("Progression/AttackExperienceFractionCap", 0.15f, 0f, 1f, "Progression: Attack Experience Fraction Cap. Fraction: 0.1 means 10%. Source: KillRewards.cs");
        // BossExperienceMultiplier is the int 4 with a floor of 1.
        Define("Progression/BossExperienceMultiplier", 4, 1f, 100f, "Progression: Boss Experience Multiplier. Source: KillRewards.cs");
        // DeathLossFraction, 0.5, stands for 50 percent within 0 to 1.
        Define("Progression/DeathLossFraction", 0.5f, 0f, 1f, "Progression: Death Loss Fraction. Fraction: 0.1 means 10%. Source: Progression.cs");
        Define("Progression/HealthExperienceFactor", 2f, 0f, 100f, "Progression: Health Experience Factor. Source: KillRewards.cs");
        // MaximumKillExperience (80) and MinimumKillExperience (10) are int literals in the 0 to
        // 10000 range.
        Define("Progression/MaximumKillExperience", 80, 0f, 10000f, "Progression: Maximum Kill Experience. Source: KillRewards.cs");
        Define("Progression/MinimumKillExperience", 10, 0f, 10000f, "Progression: Minimum Kill Experience. Source: KillRewards.cs");
        // BreakAwayHealthThreshold (0.3, range 0 to 1) and BreakAwayPush (8) start the plain
        // Ranger keys.
        Define("Ranger/BreakAwayHealthThreshold", 0.3f, 0f, 1f, "Ranger: Break Away Health Threshold. Distance is in metres. Source: RangerCombat.cs");
        Define("Ranger/BreakAwayPush", 8f, 0f, 10000f, "Ranger: Break Away Push. Distance is in metres. Source: RangerCombat.cs");
        // DeadeyeHitCount is the int 3, bounded 1 to 32.
        Define("Ranger/DeadeyeHitCount", 3, 1f, 32f, "Ranger: Deadeye Hit Count. Distance is in metres. Source: RangerCombat.cs");
        // DistantShotBonus (0.25) and DistantShotFullRange (40 metres) are separate keys with
        // bonus and distance ranges.
        Define("Ranger/DistantShotBonus", 0.25f, 0f, 10f, "Ranger: Distant Shot Bonus. Distance is in metres. Source: RangerCombat.cs");
        Define("Ranger/DistantShotFullRange", 40f, 0.1f, 100f, "Ranger: Distant Shot Full Range. Distance is in metres. Source: RangerCombat.cs");
        // EnduranceDrainMultiplier (0.6) and EnduranceStaminaThreshold (0.5) are both bounded 0 to
        // 1.
        Define("Ranger/EnduranceDrainMultiplier", 0.6f, 0f, 1f, "Ranger: Endurance Drain Multiplier. Distance is in metres. Source: RangerCombat.cs");
        Define("Ranger/EnduranceStaminaThreshold", 0.5f, 0f, 1f, "Ranger: Endurance Stamina Threshold. Distance is in metres. Source: RangerCombat.cs");
        // EvasiveWindow and SnapshotWindow both default to 5 seconds and allow 0 to 3600.
        Define("Ranger/EvasiveWindow", 5f, 0f, 3600f, "Ranger: Evasive Window. Time is in seconds. Source: RangerCombat.cs");
        Define("Ranger/SnapshotWindow", 5f, 0f, 3600f, "Ranger: Snapshot Window. Time is in seconds. Source: RangerCombat.cs");
        // BaseEitr defaults to 0, the bottom of its range, for both mage and warlock. The
        // lowercase class segment sorts after "Ranger" in ordinal order.
        Define("Resources.mage/BaseEitr", 0f, 0f, 10000f, "Resources mage: Base Eitr. Source: MageTree.cs");
        // EitrMultiplier defaults to 1 with a range of 0 to 10, the same for mage and warlock.
        Define("Resources.mage/EitrMultiplier", 1f, 0f, 10f, "Resources mage: Eitr Multiplier. Source: MageTree.cs");
        Define("Resources.warlock/BaseEitr", 0f, 0f, 10000f, "Resources warlock: Base Eitr. Source: WarlockTree.cs");
        Define("Resources.warlock/EitrMultiplier", 1f, 0f, 10f, "Resources warlock: Eitr Multiplier. Source: WarlockTree.cs");
        // ConcealNoiseMultiplier (0.5) and CorneredHealthThreshold (0.3) are both bounded 0 to 1.
        Define("Rogue/ConcealNoiseMultiplier", 0.5f, 0f, 1f, "Rogue: Conceal Noise Multiplier. Source: MartialCombat.cs");
        Define("Rogue/CorneredHealthThreshold", 0.3f, 0f, 1f, "Rogue: Cornered Health Threshold. Source: MartialTalents.cs");
        // CounterWindow, FreeRollWindow and SlipSeconds default to 5 seconds, MarkedSeconds to 8
        // and ShroudSeconds to 4, all within 0 to 3600.
        Define("Rogue/CounterWindow", 5f, 0f, 3600f, "Rogue: Counter Window. Time is in seconds. Source: MartialCombat.cs");
        // FinishHealthThreshold, 0.25, is bounded 0 to 1.
        Define("Rogue/FinishHealthThreshold", 0.25f, 0f, 1f, "Rogue: Finish Health Threshold. Source: MartialCombat.cs");
        Define("Rogue/FreeRollWindow", 5f, 0f, 3600f, "Rogue: Free Roll Window. Time is in seconds. Source: MartialCombat.cs");
        Define("Rogue/MarkedSeconds", 8f, 0f, 3600f, "Rogue: Marked Seconds. Time is in seconds. Source: MartialCombat.cs");
        Define("Rogue/ShroudSeconds", 4f, 0f, 3600f, "Rogue: Shroud Seconds. Time is in seconds. Source: MartialCombat.cs");
        // ShroudStealthMultiplier (0.6), SlipStealthMultiplier (0.7) and VanishStealthMultiplier
        // (0.5) are stealth multipliers bounded 0 to 1.
        Define("Rogue/ShroudStealthMultiplier", 0.6f, 0f, 1f, "Rogue: Shroud Stealth Multiplier. Source: MartialCombat.cs");
        Define("Rogue/SlipSeconds", 5f, 0f, 3600f, "Rogue: Slip Seconds. Time is in seconds. Source: MartialCombat.cs");
        Define("Rogue/SlipStealthMultiplier", 0.7f, 0f, 1f, "Rogue: Slip Stealth Multiplier. Source: MartialCombat.cs");
        // VanishNoiseMultiplier, 0.25, is half of ConcealNoiseMultiplier.
        Define("Rogue/VanishNoiseMultiplier", 0.25f, 0f, 1f, "Rogue: Vanish Noise Multiplier. Source: MartialCombat.cs");
        Define("Rogue/VanishStealthMultiplier", 0.5f, 0f, 1f, "Rogue: Vanish Stealth Multiplier. Source: MartialCombat.cs");
        // AbilityDamagePerLevel (0.01) and SpellPowerPerLevel (0.04) are per-level values bounded
        // 0 to 1; spell power's is four times ability damage's.
        Define("Scaling/AbilityDamagePerLevel", 0.01f, 0f, 1f, "Scaling: Ability Damage Per Level. Source: WarlockTree.cs");
        Define("Scaling/SpellPowerPerLevel", 0.04f, 0f, 1f, "Scaling: Spell Power Per Level. Source: WarlockTree.cs");
        // CommanderBaseLevel (4, range 1 to 20) and CommanderLevelsPerTier (1, range 0 to 5) are
        // ints.
        Define("Sieges/CommanderBaseLevel", 4, 1f, 20f, "Sieges: Commander Base Level. Source: Siege.cs");
        // CommanderHealthBase and CommanderHealthPerTier are both 180. The base has a floor of 1,
        // while the per-tier value may be 0.
        Define("Sieges/CommanderHealthBase", 180f, 1f, 100000f, "Sieges: Commander Health Base. Source: Siege.cs");
        Define("Sieges/CommanderHealthPerTier", 180f, 0f, 100000f, "Sieges: Commander Health Per Tier. Source: Siege.cs");
        Define("Sieges/CommanderLevelsPerTier", 1, 0f, 5f, "Sieges: Commander Levels Per Tier. Source: Siege.cs");
        // FirstRaidDelay is 1200 seconds (20 minutes), PortalFirstRaidDelay 600 (10 minutes) and
        // RaidRestSeconds 1800 (30 minutes), each allowing up to 86400.
        Define("Sieges/FirstRaidDelay", 1200f, 0f, 86400f, "Sieges: First Raid Delay. Time is in seconds. Source: Siege.cs");
        // FirstWaveSeconds (75) and SecondWaveSeconds (90) both have a floor of 1 second.
        Define("Sieges/FirstWaveSeconds", 75f, 1f, 3600f, "Sieges: First Wave Seconds. Time is in seconds. Source: Siege.cs");
        // The Meadows values are small fractions: a 0.04 storm fraction, a 0.01 damage cap and a
        // 0.35 damage multiplier.
        Define("Sieges/MeadowsStormStructureFraction", 0.04f, 0f, 1f, "Sieges: Meadows Storm Structure Fraction. Fraction: 0.1 means 10%. Source: Siege.cs");
        Define("Sieges/MeadowsStructureDamageFractionCap", 0.01f, 0f, 1f, "Sieges: Meadows Structure Damage Fraction Cap. Fraction: 0.1 means 10%. Source: Siege.cs");
        Define("Sieges/MeadowsStructureDamageMultiplier", 0.35f, 0f, 10f, "Sieges: Meadows Structure Damage Multiplier. Source: Siege.cs");
        Define("Sieges/PortalFirstRaidDelay", 600f, 0f, 86400f, "Sieges: Portal First Raid Delay. Time is in seconds. Source: Siege.cs");
        Define("Sieges/RaidRestSeconds", 1800f, 0f, 86400f, "Sieges: Raid Rest Seconds. Time is in seconds. Source: Siege.cs");
        // ResumeGraceSeconds, 10, has a ceiling of 300.
        Define("Sieges/ResumeGraceSeconds", 10f, 0f, 300f, "Sieges: Resume Grace Seconds. Time is in seconds. Source: Siege.cs");
        // RewardCoinsBase (20) and RewardCoinsPerTier (15) are ints.
        Define("Sieges/RewardCoinsBase", 20, 0f, 10000f, "Sieges: Reward Coins Base. Source: Siege.cs");
        Define("Sieges/RewardCoinsPerTier", 15, 0f, 10000f, "Sieges: Reward Coins Per Tier. Source: Siege.cs");
        Define("Sieges/SecondWaveSeconds", 90f, 1f, 3600f, "Sieges: Second Wave Seconds. Time is in seconds. Source: Siege.cs");
        // StormPlayerDamageBase (5) and StormPlayerDamagePerTier (7) form a base and per-tier
        // pair.
        Define("Sieges/StormPlayerDamageBase", 5f, 0f, 10000f, "Sieges: Storm Player Damage Base. Source: Siege.cs");
        Define("Sieges/StormPlayerDamagePerTier", 7f, 0f, 10000f, "Sieges: Storm Player Damage Per Tier. Source: Siege.cs");
        // StormStallSeconds (90) and StormStrikeInterval (60) both have a floor of 1.
        Define("Sieges/StormStallSeconds", 90f, 1f, 3600f, "Sieges: Storm Stall Seconds. Time is in seconds. Source: Siege.cs");
        Define("Sieges/StormStrikeInterval", 60f, 1f, 3600f, "Sieges: Storm Strike Interval. Source: Siege.cs");
        // StormStructureFractionBase (0.025), StormStructureFractionCap (0.28) and
        // StormStructureFractionPerTier (0.035) are all bounded 0 to 1; the cap is more than
        // eleven times the base.
        Define("Sieges/StormStructureFractionBase", 0.025f, 0f, 1f, "Sieges: Storm Structure Fraction Base. Fraction: 0.1 means 10%. Source: Siege.cs");
        Define("Sieges/StormStructureFractionCap", 0.28f, 0f, 1f, "Sieges: Storm Structure Fraction Cap. Fraction: 0.1 means 10%. Source: Siege.cs");
        Define("Sieges/StormStructureFractionPerTier", 0.035f, 0f, 1f, "Sieges: Storm Structure Fraction Per Tier. Fraction: 0.1 means 10%. Source: Siege.cs");
        // WarningSeconds, 30, has a floor of 1.
        Define("Sieges/WarningSeconds", 30f, 1f, 3600f, "Sieges: Warning Seconds. Time is in seconds. Source: Siege.cs");
        // SpellUpgrades keys put the talent ID in the group segment, in the form
        // "SpellUpgrades.<ID>/Field", instead of a dot suffix after the field. Their cooldowns
        // allow a minimum of 0, not 0.05.
        Define("SpellUpgrades.b_whirl_edge/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades b_whirl_edge: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.b_whirl_swift/Cooldown", 11f, 0f, 3600f, "Spell Upgrades b_whirl_swift: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.b_whirl_wide/Reach", 1f, 0f, 10000f, "Spell Upgrades b_whirl_wide: Reach. Distance is in metres. Source: WarlockTree.cs");
        // bk_trm_deep also selects FractureSunder.bk_trm_deep (5), so one talent ID appears in
        // both an Abilities key and this upgrade.
        Define("SpellUpgrades.bk_trm_deep/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades bk_trm_deep: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.hl_hds_edge/DamageBonus", 0.4f, 0f, 10f, "Spell Upgrades hl_hds_edge: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.hl_hds_quick/Cooldown", 13f, 0f, 3600f, "Spell Upgrades hl_hds_quick: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_ba_heavy/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades m_ba_heavy: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_ch_keen/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades m_ch_keen: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_em_heavy/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades m_em_heavy: Damage Bonus. Source: WarlockTree.cs");
        // EitrCost and EitrDiscount upgrades use the broad 0 to 10000 range: m_fr_cantrip 4,
        // w_gua_cheap 6, w_pac_cheap 8, w_sip_cheap 10, w_wit_cheap 12.
        Define("SpellUpgrades.m_fr_cantrip/EitrCost", 4f, 0f, 10000f, "Spell Upgrades m_fr_cantrip: Eitr Cost. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_fr_keen/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades m_fr_keen: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_no_heavy/DamageBonus", 0.4f, 0f, 10f, "Spell Upgrades m_no_heavy: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.m_st_keen/DamageBonus", 0.3f, 0f, 10f, "Spell Upgrades m_st_keen: Damage Bonus. Source: WarlockTree.cs");
        // Duration upgrades n_clear_long and q_van_deep both add 3 seconds against the Spells
        // durations of 8 and 6 registered below.
        Define("SpellUpgrades.n_clear_long/Duration", 3f, 0f, 10000f, "Spell Upgrades n_clear_long: Duration. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.n_clear_swift/Cooldown", 22f, 0f, 3600f, "Spell Upgrades n_clear_swift: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.q_van_deep/Duration", 3f, 0f, 10000f, "Spell Upgrades q_van_deep: Duration. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.q_van_swift/Cooldown", 35f, 0f, 3600f, "Spell Upgrades q_van_swift: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        // Openings, Count and Arrows upgrades are int literals with a floor of 0.
        Define("SpellUpgrades.q_van_twin/Openings", 2, 0f, 32f, "Spell Upgrades q_van_twin: Openings. Source: WarlockTree.cs");
        Define("SpellUpgrades.r_shot_draw/DamageBonus", 0.25f, 0f, 10f, "Spell Upgrades r_shot_draw: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.r_shot_line/Count", 1, 0f, 32f, "Spell Upgrades r_shot_line: Count. Source: WarlockTree.cs");
        Define("SpellUpgrades.r_shot_nock/Cooldown", 9f, 0f, 3600f, "Spell Upgrades r_shot_nock: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.r_shot_split/Arrows", 2, 0f, 32f, "Spell Upgrades r_shot_split: Arrows. Source: WarlockTree.cs");
        // DamageBonus upgrades range from 0.1 (w_hunger) to 0.4 (hl_hds_edge, m_no_heavy,
        // w_sip_deep), all within 0 to 10.
        Define("SpellUpgrades.v_flight_keen/DamageBonus", 0.2f, 0f, 10f, "Spell Upgrades v_flight_keen: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.v_ret_aim/DamageBonus", 0.2f, 0f, 10f, "Spell Upgrades v_ret_aim: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_gua_cheap/EitrDiscount", 6f, 0f, 10000f, "Spell Upgrades w_gua_cheap: Eitr Discount. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_gua_quick/Cooldown", 22f, 0f, 3600f, "Spell Upgrades w_gua_quick: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_hunger/DamageBonus", 0.1f, 0f, 10f, "Spell Upgrades w_hunger: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_pac_cheap/EitrDiscount", 8f, 0f, 10000f, "Spell Upgrades w_pac_cheap: Eitr Discount. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_pac_quick/Cooldown", 22f, 0f, 3600f, "Spell Upgrades w_pac_quick: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_sip_cheap/EitrCost", 10f, 0f, 10000f, "Spell Upgrades w_sip_cheap: Eitr Cost. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_sip_deep/DamageBonus", 0.4f, 0f, 10f, "Spell Upgrades w_sip_deep: Damage Bonus. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_sip_quick/Cooldown", 5f, 0f, 3600f, "Spell Upgrades w_sip_quick: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_wit_cheap/EitrCost", 12f, 0f, 10000f, "Spell Upgrades w_wit_cheap: Eitr Cost. Source: WarlockTree.cs");
        Define("SpellUpgrades.w_wit_quick/Cooldown", 10f, 0f, 3600f, "Spell Upgrades w_wit_quick: Cooldown. Time is in seconds. Source: WarlockTree.cs");
        // Spells keys use the same ID-in-group form as SpellUpgrades. Reach keys use the distance
        // range, while Duration keys allow 0 to 3600.
        Define("Spells.b_whirl/Reach", 3.5f, 0.1f, 100f, "Spells b_whirl: Reach. Distance is in metres. Source: WarlockTree.cs");
        Define("Spells.hl_headsman/Reach", 4f, 0.1f, 100f, "Spells hl_headsman: Reach. Distance is in metres. Source: WarlockTree.cs");
        Define("Spells.n_clear/Duration", 8f, 0f, 3600f, "Spells n_clear: Duration. Time is in seconds. Source: WarlockTree.cs");
        Define("Spells.q_vanish/Duration", 6f, 0f, 3600f, "Spells q_vanish: Duration. Time is in seconds. Source: WarlockTree.cs");
        // Every TalentEffects key is a Cooldown in seconds, with range 0 to 3600, named by talent
        // ID in the group segment.
        Define("TalentEffects.b_cleave/Cooldown", 8f, 0f, 3600f, "Talent Effects b_cleave: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.b_gore_feast/Cooldown", 15f, 0f, 3600f, "Talent Effects b_gore_feast: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.b_skir_wind/Cooldown", 10f, 0f, 3600f, "Talent Effects b_skir_wind: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        // The three death talents, b_thick_death, bk_thk_death and hl_rit_death, all have
        // 45-second cooldowns here, matching their variant-only DeathFree and DeathHealth entries.
        Define("TalentEffects.b_thick_death/Cooldown", 45f, 0f, 3600f, "Talent Effects b_thick_death: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.bk_qry_take/Cooldown", 10f, 0f, 3600f, "Talent Effects bk_qry_take: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.bk_thk_death/Cooldown", 45f, 0f, 3600f, "Talent Effects bk_thk_death: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.hl_crv_feast/Cooldown", 15f, 0f, 3600f, "Talent Effects hl_crv_feast: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.hl_rit_death/Cooldown", 45f, 0f, 3600f, "Talent Effects hl_rit_death: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.n_calm/Cooldown", 45f, 0f, 3600f, "Talent Effects n_calm: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.n_cur_redirect/Cooldown", 10f, 0f, 3600f, "Talent Effects n_cur_redirect: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.n_root_topple/Cooldown", 8f, 0f, 3600f, "Talent Effects n_root_topple: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.n_wind_crash/Cooldown", 12f, 0f, 3600f, "Talent Effects n_wind_crash: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.q_cut_finish/Cooldown", 8f, 0f, 3600f, "Talent Effects q_cut_finish: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.q_drop_strike/Cooldown", 10f, 0f, 3600f, "Talent Effects q_drop_strike: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.q_foot_push/Cooldown", 12f, 0f, 3600f, "Talent Effects q_foot_push: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.q_prowl_unseen/Cooldown", 20f, 0f, 3600f, "Talent Effects q_prowl_unseen: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.q_slip/Cooldown", 10f, 0f, 3600f, "Talent Effects q_slip: Cooldown. Time is in seconds. Source: MartialCombat.cs");
        Define("TalentEffects.r_fletch_pin/Cooldown", 10f, 0f, 3600f, "Talent Effects r_fletch_pin: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.r_path_snap/Cooldown", 12f, 0f, 3600f, "Talent Effects r_path_snap: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.r_ricochet/Cooldown", 10f, 0f, 3600f, "Talent Effects r_ricochet: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.r_trap_crip/Cooldown", 12f, 0f, 3600f, "Talent Effects r_trap_crip: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.r_tread_drop/Cooldown", 10f, 0f, 3600f, "Talent Effects r_tread_drop: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.r_wood_calm/Cooldown", 45f, 0f, 3600f, "Talent Effects r_wood_calm: Cooldown. Time is in seconds. Source: RangerCombat.cs");
        Define("TalentEffects.s_bash/Cooldown", 10f, 0f, 3600f, "Talent Effects s_bash: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.s_bash_blood/Cooldown", 15f, 0f, 3600f, "Talent Effects s_bash_blood: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.s_bash_stun/Cooldown", 15f, 0f, 3600f, "Talent Effects s_bash_stun: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.s_reb_deflect/Cooldown", 10f, 0f, 3600f, "Talent Effects s_reb_deflect: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        // s_stand (60) and u_secondwind (60) have the longest talent effect cooldowns.
        Define("TalentEffects.s_stand/Cooldown", 60f, 0f, 3600f, "Talent Effects s_stand: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.s_wall_tireless/Cooldown", 20f, 0f, 3600f, "Talent Effects s_wall_tireless: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_advance/Cooldown", 10f, 0f, 3600f, "Talent Effects u_advance: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_arms_three/Cooldown", 20f, 0f, 3600f, "Talent Effects u_arms_three: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_breaker/Cooldown", 10f, 0f, 3600f, "Talent Effects u_breaker: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_camp_respite/Cooldown", 20f, 0f, 3600f, "Talent Effects u_camp_respite: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_cleave/Cooldown", 12f, 0f, 3600f, "Talent Effects u_cleave: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_counter/Cooldown", 10f, 0f, 3600f, "Talent Effects u_counter: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_ctrl_turn/Cooldown", 15f, 0f, 3600f, "Talent Effects u_ctrl_turn: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_fin_sure/Cooldown", 10f, 0f, 3600f, "Talent Effects u_fin_sure: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_fin_work/Cooldown", 15f, 0f, 3600f, "Talent Effects u_fin_work: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_flank_out/Cooldown", 15f, 0f, 3600f, "Talent Effects u_flank_out: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_next_pass/Cooldown", 15f, 0f, 3600f, "Talent Effects u_next_pass: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_next_victory/Cooldown", 10f, 0f, 3600f, "Talent Effects u_next_victory: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_pursuit_run/Cooldown", 15f, 0f, 3600f, "Talent Effects u_pursuit_run: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_reply_blood/Cooldown", 15f, 0f, 3600f, "Talent Effects u_reply_blood: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_secondwind/Cooldown", 60f, 0f, 3600f, "Talent Effects u_secondwind: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.u_trust_measure/Cooldown", 15f, 0f, 3600f, "Talent Effects u_trust_measure: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.v_thunder_blood/Cooldown", 15f, 0f, 3600f, "Talent Effects v_thunder_blood: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        Define("TalentEffects.v_up_crash/Cooldown", 15f, 0f, 3600f, "Talent Effects v_up_crash: Cooldown. Time is in seconds. Source: VikingCombat.cs");
        // The plain Warlock keys start here. ContagionRange, 8, uses the distance range.
        Define("Warlock/ContagionRange", 8f, 0.1f, 100f, "Warlock: Contagion Range. Distance is in metres. Source: WarlockCasting.cs");
        // CurseBossReductionCap (0.3) and CurseReductionCap (0.6) have a ceiling of 0.95, so
        // neither can reach 1.
        Define("Warlock/CurseBossReductionCap", 0.3f, 0f, 0.95f, "Warlock: Curse Boss Reduction Cap. Source: WarlockTree.cs");
        // CurseKillEitr (10) and CurseKillHealth (5) are amounts in the broad range.
        Define("Warlock/CurseKillEitr", 10f, 0f, 10000f, "Warlock: Curse Kill Eitr. Source: WarlockCasting.cs");
        Define("Warlock/CurseKillHealth", 5f, 0f, 10000f, "Warlock: Curse Kill Health. Source: WarlockCasting.cs");
        Define("Warlock/CurseReductionCap", 0.6f, 0f, 0.95f, "Warlock: Curse Reduction Cap. Source: WarlockTree.cs");
        // LegionDamagePerSummon, 0.05, is bounded 0 to 1.
        Define("Warlock/LegionDamagePerSummon", 0.05f, 0f, 1f, "Warlock: Legion Damage Per Summon. Source: WarlockCasting.cs");
        // PactBloodPriceMultiplier (0.5, range 0 to 1) and PactBonusAbsorption (15) are separate
        // keys.
        Define("Warlock/PactBloodPriceMultiplier", 0.5f, 0f, 1f, "Warlock: Pact Blood Price Multiplier. Source: WarlockTree.cs");
        Define("Warlock/PactBonusAbsorption", 15f, 0f, 10000f, "Warlock: Pact Bonus Absorption. Source: WarlockTree.cs");
        // The Siphon keys pair an eitr return of 6, a healing fraction of 0.25, a skill damage
        // bonus of 0.25 and a wound cap of 12.
        Define("Warlock/SiphonEitrReturn", 6f, 0f, 10000f, "Warlock: Siphon Eitr Return. Source: WarlockCasting.cs");
        Define("Warlock/SiphonHealingFraction", 0.25f, 0f, 1f, "Warlock: Siphon Healing Fraction. Fraction: 0.1 means 10%. Source: WarlockTree.cs");
        Define("Warlock/SiphonSkillDamageBonus", 0.25f, 0f, 10f, "Warlock: Siphon Skill Damage Bonus. Source: WarlockCasting.cs");
        Define("Warlock/SiphonWoundCap", 12f, 0f, 10000f, "Warlock: Siphon Wound Cap. Source: WarlockCasting.cs");
        // SummonBaseDamageMultiplier (0.2) and SummonSkillDamageBonus (0.25) are bounded 0 to 10.
        Define("Warlock/SummonBaseDamageMultiplier", 0.2f, 0f, 10f, "Warlock: Summon Base Damage Multiplier. Source: WarlockTree.cs");
        Define("Warlock/SummonSkillDamageBonus", 0.25f, 0f, 10f, "Warlock: Summon Skill Damage Bonus. Source: WarlockTree.cs");
        // ThirstHealingMultiplier, 2, and ThirstHealthThreshold, 0.5, mirror the Berserker Crimson
        // pair's multiplier of 2 but with a higher threshold.
        Define("Warlock/ThirstHealingMultiplier", 2f, 0f, 10f, "Warlock: Thirst Healing Multiplier. Source: WarlockCasting.cs");
        Define("Warlock/ThirstHealthThreshold", 0.5f, 0f, 1f, "Warlock: Thirst Health Threshold. Source: WarlockCasting.cs");
        // WardAbsorptionPerSkill (0.1, ceiling 100) and WardBaseAbsorption (35) are separate keys.
        Define("Warlock/WardAbsorptionPerSkill", 0.1f, 0f, 100f, "Warlock: Ward Absorption Per Skill. Source: WarlockTree.cs");
        Define("Warlock/WardBaseAbsorption", 35f, 0f, 10000f, "Warlock: Ward Base Absorption. Source: WarlockTree.cs");
        // WardMendingHealth, 15, is the last key registered.
        Define("Warlock/WardMendingHealth", 15f, 0f, 10000f, "Warlock: Ward Mending Health. Source: WarlockCasting.cs");
    }
}
