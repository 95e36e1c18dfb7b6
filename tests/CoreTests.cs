/*
 * Unit tests for the rules in Warrior.Core, run without the game world: class progression and its
 * save text, the class talent trees and equipment rules, kill experience, blood moon nights,
 * companion bonds, siege state and notices, and tuning bounds. Each test calls the rule types
 * directly and checks returned values, thrown FormatExceptions and exact refusal messages. The
 * level thresholds used here are 100 experience for level 2 and 150 more for level 3. The HUD
 * assertions in the world tests read the same thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warrior.Core;
using Xunit;

namespace Warrior.Tests
{
    public class ProgressionTests
    {
        [Fact]
        public void SaveStringRoundTripsClassExperienceAndTalents()
        {
            var p = new Progression();
            Assert.True(p.SwitchClass("huscarl"));
            p.GrantExperience(250);
            var first = p.Definition.Talents.First(t => t.Prerequisite == null);
            Assert.True(p.Purchase(first.Id));
            // The save text is a format number, the current class, then the class id, its
            // experience and its learned talents joined by colons.
            var text = p.Encode();
            Assert.Equal($"7|huscarl|huscarl:250:{first.Id}", text);
            var back = Progression.Decode(text);
            Assert.Equal("huscarl", back.ClassId);
            // 250 experience is 100 for level 2 plus 150 for level 3, so the decoded level is 3.
            Assert.Equal(3, back.Level);
            Assert.True(back.Has(first.Id));
            // A non-numeric experience field makes Decode throw FormatException rather than load a
            // value.
            Assert.Throws<FormatException>(() => Progression.Decode("7|huscarl|huscarl:abc:"));
        }

        [Fact]
        public void ExperienceGivesLevelsPointsAndStopsAtTheCap()
        {
            var p = new Progression();
            // With no class chosen, a grant is refused and the return is 0.
            Assert.Equal(0, p.GrantExperience(100));
            p.SwitchClass("ranger");
            p.GrantExperience(249);
            // 249 is one short of the 250 that level 3 needs, so this is level 2 with one talent
            // point and 249 − 100 = 149 into the level.
            Assert.Equal(2, p.Level);
            Assert.Equal(1, p.AvailablePoints);
            Assert.Equal(149, p.ExperienceIntoLevel);
            // Adding int.MaxValue to the 249 already held goes past int's range; the grant is
            // still expected to stop at MaxLevel and MaxExperience.
            p.GrantExperience(int.MaxValue);
            Assert.Equal(Progression.MaxLevel, p.Level);
            Assert.Equal(Progression.MaxExperience, p.Experience);
        }

        [Fact]
        public void PurchaseRefusesWithTheReasonAndRespecReturnsPoints()
        {
            var p = new Progression();
            // With no class chosen, the reason given is about the class.
            Assert.Equal("Choose a class first.", p.PurchaseError("u_root"));
            p.SwitchClass("huscarl");
            var root = p.Definition.Talents.First(t => t.Prerequisite == null);
            var child = p.Definition.Talents.First(t => t.Prerequisite == root.Id);
            Assert.Equal("Unknown talent for this class.", p.PurchaseError("nope"));
            // At level 1 there are no points, so even a root talent is refused for its cost.
            Assert.Equal("Requires 1 talent point.", p.PurchaseError(root.Id));
            p.GrantExperience(250);
            // At level 3, with 2 points, the child is still refused until its prerequisite is
            // learned, and the reason names that talent.
            Assert.Equal($"Requires {root.Name}.", p.PurchaseError(child.Id));
            Assert.False(p.Purchase(child.Id));
            Assert.True(p.Purchase(root.Id));
            Assert.Equal("Already learned.", p.PurchaseError(root.Id));
            // Buying the root leaves 1 of the 2 points; Respec clears every purchase and hands
            // both points back.
            Assert.Equal(1, p.AvailablePoints);
            p.Respec();
            Assert.Empty(p.Purchased);
            Assert.Equal(2, p.AvailablePoints);
        }

        [Fact]
        public void DeathCostsHalfTheLevelsExperienceRoundedUpAndKeepsTheLevel()
        {
            var p = new Progression();
            // With no class there is nothing to lose, so the penalty is 0.
            Assert.Equal(0, p.ApplyDeathPenalty());
            p.SwitchClass("monk");
            p.GrantExperience(100 + 51);
            // 151 is level 2 with 51 into the level; half of 51 rounded up is 26, which leaves
            // 125, and the level is kept.
            Assert.Equal(26, p.ApplyDeathPenalty());
            Assert.Equal(2, p.Level);
            Assert.Equal(125, p.Experience);
        }

        [Fact]
        public void GatedClassesNeedUnlockingAndEachClassKeepsItsOwnProgress()
        {
            var p = new Progression();
            // berserker cannot be switched to until UnlockClass succeeds. UnlockClass returns
            // false for huscarl and for a second berserker unlock.
            Assert.False(p.SwitchClass("berserker"));
            Assert.False(p.UnlockClass("huscarl"));
            Assert.True(p.UnlockClass("berserker"));
            Assert.False(p.UnlockClass("berserker"));
            p.SwitchClass("huscarl");
            p.GrantExperience(300);
            Assert.True(p.SwitchClass("berserker"));
            // Each class keeps its own experience, so the newly active berserker starts at 0.
            Assert.Equal(0, p.Experience);
            // Switching to the id warrior is expected to land on huscarl, whose 300 experience was
            // kept while berserker was active.
            p.SwitchClass("warrior");
            Assert.Equal("huscarl", p.ClassId);
            Assert.Equal(300, p.Experience);
        }

        [Fact]
        public void LegacyWarriorSaveLoadsAsHuscarlWithTalentsRefunded()
        {
            // A root of the old warrior tree serves as the learned talent in the format 2 save.
            var legacy = WarriorTree.Talents.First(t => t.Prerequisite == null).Id;
            var p = Progression.Decode($"2|warrior|250|{legacy}");
            Assert.Equal("huscarl", p.ClassId);
            Assert.True(p.WarriorMigrated);
            // The old talent is dropped, not carried over. The refund shows as both level 3 points
            // being free.
            Assert.True(p.TalentsRefunded);
            Assert.Equal(250, p.Experience);
            Assert.Empty(p.Purchased);
            Assert.Equal(2, p.AvailablePoints);
        }
    }

    public class ClassRulesTests
    {
        [Fact]
        public void EveryTreeIsWholeAndTeachesItsClassSpells()
        {
            // Every class is checked for structure: each prerequisite names a talent in the same
            // tree, roots carry a negative branch, and every other talent has a branch index
            // inside Branches.
            foreach (var c in Classes.All)
            {
                foreach (var t in c.Talents)
                {
                    Assert.True(t.Prerequisite == null || c.Find(t.Prerequisite) != null, $"{c.Id}:{t.Id}");
                    Assert.True(t.Prerequisite == null ? t.Branch < 0 : t.Branch >= 0 && t.Branch < c.Branches.Count, $"{c.Id}:{t.Id}");
                }
                // Every class spell except summon commands must exist as a talent with the same id
                // in that class's tree.
                foreach (var spell in ClassMagic.Spells(c.Id).Where(s => !s.SummonCommand))
                {
                    Assert.True(c.Find(spell.Id) != null, $"{c.Id}:{spell.Id}");
                }
            }
        }

        [Fact]
        public void EquipmentFollowsEachClassesWeaponAndArmourRules()
        {
            // Each EquipmentItem is a set of kind flags, and Allows judges one flag set against
            // one class id.
            var shield = new EquipmentItem(shield: true);
            var metal = new EquipmentItem(armour: true, metalArmour: true);
            var bow = new EquipmentItem(weapon: true, twoHanded: true, bow: true);
            var greatsword = new EquipmentItem(weapon: true, twoHanded: true, greatsword: true);
            Assert.False(Equipment.Allows("rogue", shield));
            Assert.False(Equipment.Allows("rogue", greatsword));
            Assert.True(Equipment.Allows("rogue", bow));
            Assert.False(Equipment.Allows("monk", greatsword));
            Assert.True(Equipment.Allows("monk", new EquipmentItem(weapon: true, fist: true)));
            Assert.True(Equipment.Allows("highlander", greatsword));
            Assert.False(Equipment.Allows("breaker", greatsword));
            Assert.False(Equipment.Allows("valkyrie", bow));
            Assert.False(Equipment.Allows("mage", metal));
            Assert.True(Equipment.Allows("huscarl", metal));
            // MaterialOf reads the armour material from a prefab name.
            Assert.Equal(ArmourMaterial.Metal, Equipment.MaterialOf("ArmorIronChest"));
            Assert.Equal(ArmourMaterial.Light, Equipment.MaterialOf("ArmorLeatherChest"));
            Assert.Equal(3, Equipment.MonkHardness(12));
        }

        [Fact]
        public void KillRewardsScaleWithHealthBossAndHit()
        {
            // Zero health gives nothing and 9 health is lifted to 10. 400 gives 40, 10000 stops at
            // 80, the boss flag makes 400 worth 160, and a third argument of 100 raises 40 to 43.
            Assert.Equal(0, KillRewards.Experience(0, false));
            Assert.Equal(10, KillRewards.Experience(9, false));
            Assert.Equal(40, KillRewards.Experience(400, false));
            Assert.Equal(80, KillRewards.Experience(10000, false));
            Assert.Equal(160, KillRewards.Experience(400, true));
            Assert.Equal(43, KillRewards.Experience(400, false, 100));
        }

        [Fact]
        public void BloodMoonFallsOnEveryIntervalthNight()
        {
            // Night 0 is never a blood moon. Night 7 at interval 7 and night 14 at interval 1 are.
            // Interval holds 500 down to 99.
            Assert.True(BloodMoon.IsBlood(7, 7));
            Assert.False(BloodMoon.IsBlood(0, 7));
            Assert.False(BloodMoon.IsBlood(6, 7));
            Assert.True(BloodMoon.IsBlood(14, 1));
            Assert.Equal(99, BloodMoon.Interval(500));
        }

        [Fact]
        public void CompanionBondsRoundTripAndRefuseCorruptText()
        {
            var hunter = new HunterBond();
            // A 30 s mend triggered at 100 is still cooling at 110. After encode and decode, 100 +
            // 30 − 110 = 20 s remain and the fallen flag is kept.
            Assert.True(hunter.Trigger("mend", 100, 30));
            Assert.False(hunter.Trigger("mend", 110, 30));
            hunter.Die(200);
            var h = HunterBond.Decode(hunter.Encode());
            Assert.True(h.Fallen);
            Assert.Equal(20, h.Cooldown("mend", 110));
            // Revive is refused until DeathCooldown has passed since the death at 200.
            Assert.False(h.Revive(200));
            Assert.True(h.Revive(200 + HunterBond.DeathCooldown));
            // Malformed text throws FormatException for both bond types instead of loading
            // defaults.
            Assert.Throws<FormatException>(() => HunterBond.Decode("1|2|0|0|"));
            var dragon = DragonBond.Decode(new DragonBond { HealthFraction = 0.5f }.Encode());
            Assert.Equal(0.5f, dragon.HealthFraction);
            Assert.Throws<FormatException>(() => DragonBond.Decode("garbage"));
        }
    }

    public class SiegeRulesTests
    {
        [Fact]
        public void SiegeMovesThroughItsStagesPausesAndIsWonByTheCommander()
        {
            var s = new SiegeState();
            // A first argument of 9 gives tier 7.
            s.Begin(9, true, "run1");
            Assert.Equal(7, s.Tier);
            // A tick with false pauses the siege. Five ticks of 2 with true bring Resume back to
            // 0, and 15 more reach stage 2.
            s.Tick(1, false);
            Assert.True(s.Paused);
            for (var i = 0; i < 5; i++) s.Tick(2, true);
            Assert.Equal(0f, s.Resume);
            for (var i = 0; i < 15; i++) s.Tick(2, true);
            Assert.Equal(2, s.Stage);
            // A commander death counts only once the commander's slot bit is set in Spawned. It
            // then ends the siege at stage 5.
            Assert.False(s.RecordDeath(SiegeState.CommanderSlot));
            s.Spawned |= 1 << SiegeState.CommanderSlot;
            Assert.True(s.RecordDeath(SiegeState.CommanderSlot));
            Assert.Equal(5, s.Stage);
            Assert.False(s.Active);
            // Coins are 20 plus 15 per tier: 125 at tier 7, and 20 at tier 0, which is the coin
            // stack SiegeTests expects.
            Assert.Equal(20 + 7 * 15, SiegeRules.Coins(7));
        }

        [Fact]
        public void NoticesComeOncePerRunAndStageAfterTwoSeconds()
        {
            var notices = new SiegeNotices();
            var s = new SiegeState();
            s.Begin(0, false, "r");
            // The start notice waits two seconds. Nothing is returned at 0, the defend notice at
            // 2, and nothing at 3 because each notice is given once.
            Assert.Equal("", notices.Observe(s, 0));
            Assert.EndsWith("Defend this outpost.", notices.Observe(s, 2));
            Assert.Equal("", notices.Observe(s, 3));
            // After End(true), the closing notice is withheld in the same way until two seconds
            // have passed, at 6.
            s.End(true);
            notices.Observe(s, 4);
            Assert.Equal("The commander has fallen. The siege is broken.", notices.Observe(s, 6));
        }

        [Fact]
        public void TuningHoldsAProfileValueToItsBounds()
        {
            var path = "Abilities.Berserker/BloodCooldown.Base";
            Assert.Contains(Tuning.Parameters, p => p.Path == path);
            // Tuning is static, so the profile is reset in finally to keep this value out of other
            // tests.
            try
            {
                // 99999 is past the upper bound, so F returns the 3600 bound passed here, and the
                // profile counts as customized.
                Tuning.Apply(new[] { new KeyValuePair<string, object>(path, 99999f) });
                Assert.Equal(3600f, Tuning.F(path, 12f, 0.05f, 3600f));
                Assert.True(Tuning.Customized);
                Assert.NotNull(ConfigurationLayout.For(Tuning.Parameters.First(p => p.Path == path)));
            }
            finally { Tuning.Reset(); }
        }
    }
}
