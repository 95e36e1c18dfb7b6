/*
 * Tests that class talents change game numbers only while their class is active, plus some
 * class-specific effects: the Valkyrie air step, raised health and Eitr, Monk fists as tools, the
 * Berserker heal and the Huscarl weapon guard. Progression is read from Plugin's private _state
 * field by reflection. Learn unlocks a gated class, switches to it, grants the maximum experience
 * and buys talents, and Buy purchases missing prerequisites first. Probe reads a single number
 * from the player or its status effect manager so a talent's effect can be compared before and
 * after it is learned.
 */
using System.Reflection;
using UnityEngine;
using Warrior.Core;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    public class ClassPassiveTests : WorldTest
    {
        /// <summary>
        /// Each row gives the class, comma-separated items to equip first, the talent, which number
        /// to probe and the expected value once the talent is learned.
        /// </summary>
        [Theory]
        [InlineData("huscarl", "SwordIron", "u_armour", "armour", 2f)]
        [InlineData("shieldbearer", "ShieldWood", "s_root", "block", 9.5f)]
        [InlineData("valkyrie", "", "v_root", "jump", 9.5f)]
        [InlineData("ranger", "", "r_wan_run", "run", 9.7f)]
        [InlineData("mage", "", "m_stride", "run", 9.5f)]
        [InlineData("warlock", "", "w_stride", "run", 9.5f)]
        [InlineData("rogue", "", "q_foot_stride", "run", 9.2f)]
        [InlineData("monk", "", "n_body", "armour", 3f)]
        [InlineData("hunter", "", "h_stride", "run", 9.5f)]
        [InlineData("berserker", "AxeIron", "b_roam", "run", 9.5f)]
        [InlineData("highlander", "THSwordKrom,ArmorIronChest", "hl_bear", "burden", -0.018f)]
        [InlineData("breaker", "Battleaxe", "bk_roam", "run", 9.5f)]
        [InlineData("dragonsworn", "", "dg_chase_run", "run", 9.2f)]
        public void TalentChangesTheGameNumberForItsClassOnly(string classId, string items, string talent, string probe, float expected)
        {
            // Items are equipped before the plain reading; for the Berserker the axe is marked as
            // a paired axe.
            foreach (var item in items.Split(',', System.StringSplitOptions.RemoveEmptyEntries)) Equip(item, classId == "berserker");
            // Reading taken before learning; the Shieldbearer's block cost of 10, for example,
            // becomes 9.5 with s_root.
            float plain = Probe(probe);
            Learn(classId, talent);
            Assert.Equal(expected, Probe(probe), 3);
            // Switching to another class (Mage when testing Ranger) must bring the number back to
            // the plain reading, which shows the effect belongs to its class only.
            State.SwitchClass(classId == "ranger" ? "mage" : "ranger");
            Assert.Equal(plain, Probe(probe), 3);
        }

        [Fact]
        public void ValkyrieStepsOffTheAirWithoutPayingAgain()
        {
            var body = Player.GetComponent<Rigidbody>();
            // Runs twice, first without and then with v_wings learned, so both cases use the same
            // jump sequence.
            for (int learned = 0; learned < 2; learned++)
            {
                if (learned == 1) Learn("valkyrie", "v_wings");
                // Jumps, waits 10 frames in the air, then presses Space again; only with v_wings
                // does the second press lift vertical speed by more than 1, and neither run spends
                // stamina on it.
                Press(KeyCode.Space);
                Frames(10);
                float stamina = Player.GetStamina(), rising = body.linearVelocity.y;
                Press(KeyCode.Space);
                Assert.Equal(learned == 1, body.linearVelocity.y > rising + 1f);
                Assert.Equal(stamina, Player.GetStamina());
                // Sixty frames let the player land before the next round.
                Frames(60);
            }
        }

        [Fact]
        public void TalentsRaiseTheBarsAndMagesGetEitrWithoutFood()
        {
            // Arcane Vitality (+5 health) sits behind Tempest Well (+10 Eitr), beyond Attunement (+20 Eitr).
            Learn("mage", "m_recovery");
            Frames(2);
            // Mage with m_recovery has 30 health and 30 Eitr.
            Assert.Equal((30f, 30f), (Player.GetMaxHealth(), Player.GetMaxEitr()));
            Learn("warlock", "w_pactroot");
            Frames(2);
            // As Warlock with w_pactroot, health is 25 and Eitr is 20, so the Mage's health talent
            // no longer counts.
            Assert.Equal((25f, 20f), (Player.GetMaxHealth(), Player.GetMaxEitr()));
            State.SwitchClass("ranger");
            Frames(2);
            // As Ranger, Eitr drops to 0 and health stays at 25.
            Assert.Equal((25f, 0f), (Player.GetMaxHealth(), Player.GetMaxEitr()));
        }

        [Fact]
        public void MonkFistsChopAndMineUpToTheirTierOnly()
        {
            // Three targets stand one unit ahead: a tree and a rock needing tier 17, and a rock
            // needing tier 18.
            var tree = InFront().AddComponent<TreeBase>();
            var rock = InFront().AddComponent<MineRock>();
            var hard = InFront().AddComponent<MineRock>();
            (tree.m_minToolTier, rock.m_minToolTier, hard.m_minToolTier) = (17, 17, 18);
            // Before the Monk is learned, a punch leaves both the tree and the rock at full
            // health.
            Press(KeyCode.Mouse0);
            Frames(30);
            Assert.Equal((100f, 100f), (tree.m_health, rock.m_health));
            // At level 80 a Monk's fists work as a tool of tier 1 + 80/5 = 17.
            Learn("monk");
            Press(KeyCode.Mouse0);
            // After learning, a punch damages the tree and the rock but not the tier 18 rock.
            Assert.True(tree.m_health < 100f && rock.m_health < 100f);
            Assert.Equal(100f, hard.m_health);
        }

        [Fact]
        public void BerserkerAxeHitBelowHalfHealthHeals()
        {
            // The axe is made a pair, and the Greydwarf is raised to level 20 with its AI off so
            // it stands still as the target.
            Learn("berserker", "b_blood");
            Equip("AxeIron", true);
            var enemy = Object.Instantiate(ZNetScene.instance.GetPrefab("Greydwarf"), Player.transform.position + Player.transform.forward, Quaternion.identity);
            enemy.GetComponent<Character>().SetLevel(20);
            enemy.GetComponent<BaseAI>().enabled = false;
            // At 8 health the player is below half health; the hit heals by 3, to 11.
            Player.SetHealth(8f);
            Press(KeyCode.Mouse0);
            Assert.Equal(11f, Player.GetHealth());
        }

        [Fact]
        public void HuscarlWeaponBlockBanksAGuardThatTakesTheNextHit()
        {
            // Holding the secondary button for two frames raises a weapon block with the sword.
            Learn("huscarl", "huscarl_defense_4");
            Equip("SwordIron");
            Input.Press(KeyCode.Mouse1);
            Frames(2);
            // The sword parries all 10 and banks half of it, up to 20% of 25 health.
            Strike(10f);
            Input.Release(KeyCode.Mouse1);
            Frames(2);
            // The banked guard shows on the HUD as 5.
            Assert.Equal("Weapon guard: 5", HudText("DefenseStatus"));
            Strike(8f);
            // The next 8-point hit uses the 5 guard, so the player takes 3: health goes from 25 to
            // 22.
            Assert.Equal(22f, Player.GetHealth());
            State.SwitchClass("ranger");
            Strike(8f);
            // As Ranger the guard no longer applies, and the full 8 lands: 22 to 14.
            Assert.Equal(14f, Player.GetHealth());
        }

        /// <summary>
        /// Reads Plugin's private progression field by reflection on each access.
        /// </summary>
        private Progression State =>
            (Progression)typeof(Plugin).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);

        /// <summary>Takes the class (unlocking a gated one), reaches the top level and buys the talents along their prerequisites.</summary>
        private void Learn(string classId, params string[] talents)
        {
            var definition = Classes.Find(classId);
            // Only a class with a non-empty unlock requirement is unlocked first.
            if (definition.UnlockRequirement != "") State.UnlockClass(classId);
            Assert.True(State.SwitchClass(classId));
            // Maximum experience gives enough points to buy any listed talent.
            State.GrantExperience(Progression.MaxExperience);
            foreach (var talent in talents) Buy(definition, talent);
        }

        private void Buy(ClassDefinition definition, string talent)
        {
            // Recurses down the prerequisite chain, so the deepest missing talent is bought first;
            // the assertion reports PurchaseError when a purchase fails.
            var prerequisite = definition.Find(talent).Prerequisite;
            if (prerequisite != null && !State.Has(prerequisite)) Buy(definition, prerequisite);
            Assert.True(State.Purchase(talent), State.PurchaseError(talent));
        }

        private float Probe(string probe)
        {
            var seman = Player.GetSEMan();
            // Stamina costs are passed through the modifiers from a base of 10, so a 5% cut reads
            // as 9.5.
            float value = 10f;
            // Armour and burden are read directly and skip the modifier path.
            if (probe == "armour") return Player.GetBodyArmor();
            if (probe == "burden") return Player.GetEquipmentMovementModifier();
            if (probe == "block") seman.ModifyBlockStaminaUsage(10f, ref value, true);
            else if (probe == "jump") seman.ModifyJumpStaminaUsage(10f, ref value);
            else seman.ModifyRunStaminaDrain(10f, ref value);
            return value;
        }

        /// <summary>Equips an item of the world; it holds no paired axes, so an axe is made a pair on request.</summary>
        private void Equip(string prefab, bool paired = false)
        {
            var item = Player.GetInventory().AddItem(ZNetScene.instance.GetPrefab(prefab));
            // Setting the animation state to DualAxes makes the single axe count as a pair;
            // EquipItem must succeed.
            if (paired) item.m_shared.m_animationState = ItemDrop.ItemData.AnimationState.DualAxes;
            Assert.True(Player.EquipItem(item));
        }

        /// <summary>
        /// Releases after one frame and leaves any further waiting to the caller.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.Press(key);
            Frames(1);
            Input.Release(key);
        }

        private GameObject InFront()
        {
            // A bare object with a Collider, one unit in front of the player, for the caller to
            // add a component to.
            var target = new GameObject("Target");
            target.transform.position = Player.transform.position + Player.transform.forward;
            target.AddComponent<Collider>();
            return target;
        }

        private void Strike(float slash)
        {
            // A Greydwarf 30 units to the right is set as attacker so the hit comes from an enemy,
            // while staying out of reach of the player's block.
            var enemy = Object.Instantiate(ZNetScene.instance.GetPrefab("Greydwarf"), Player.transform.position + Vector3.right * 30f, Quaternion.identity);
            var hit = new HitData();
            hit.m_damage.m_slash = slash;
            hit.SetAttacker(enemy.GetComponent<Character>());
            Player.Damage(hit);
        }
    }
}
