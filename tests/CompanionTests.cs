/*
 * Tests for class companions: the Hunter's wolf, the Dragonsworn's whelp and the Warlock's
 * summons. They are commanded with H, mended with Ctrl+H, and the Warlock spell is chosen by
 * holding B with a number key. Learn unlocks and switches class, buys talents by granting 50
 * experience until a point is free, then calls Plugin's private Persist. Companions are found by
 * their component or by a summoner ZDOID on their ZDO. Ownership and bond state are checked
 * through ZDO keys and the player's custom data. Results are read from the last HUD message, the
 * spell text and the width of HUD bars.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Warrior.Core;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    /// <summary>The Hunter's wolf, the Dragonsworn's whelp and the Warlock's summons, driven with the companion and cast keys.</summary>
    public class CompanionTests : WorldTest
    {
        [Fact]
        public void HunterWolfComesAndBitesTheEnemyItIsSetUpon()
        {
            // After five frames the wolf exists; its ZDO names the player as owner and carries the
            // same token as the player's ZDO.
            Learn("hunter", "h_vigor");
            Frames(5);
            Character wolf = Character.GetAllCharacters().Single(c => c.GetComponent<HunterCompanion>() != null);
            ZDO zdo = wolf.GetComponent<ZNetView>().GetZDO();
            Assert.Equal(Player.GetZDOID(), zdo.GetZDOID("oathbound.hunter.owner"));
            Assert.Equal(PlayerZdo.GetString("oathbound.hunter.token"), zdo.GetString("oathbound.hunter.token"));
            Assert.True(wolf.IsTamed());
            // The spell text shows the wolf at full health.
            Assert.Contains($"Wolf · {wolf.GetMaxHealth():0}/{wolf.GetMaxHealth():0} HP", HudText("ClassSpell"));

            Character foe = Spawn("Greydwarf_Elite", -5f);
            // Stamina is spent first so the gain from commanding can be measured below the
            // maximum.
            Player.UseStamina(20f);
            float stamina = Player.GetStamina(), health = foe.GetHealth();
            // H sets the wolf on the enemy the player faces: the enemy is hurt, the wolf is within
            // 2 units of it, the player gains 4 stamina and the bond save records a command.
            Tap(KeyCode.H);
            Assert.True(foe.GetHealth() < health);
            Assert.True(Vector3.Distance(wolf.transform.position, foe.transform.position) < 2f);
            Assert.Equal(stamina + 4f, Player.GetStamina(), 3);
            Assert.Contains("command:", Player.m_customData["oathbound.hunter.bond"]);
        }

        [Fact]
        public void WoundedWolfIsMendedAndAFallenOneRefusedUntilItsCooldownEnds()
        {
            Learn("hunter", "h_mend");
            Frames(5);
            Character wolf = Character.GetAllCharacters().Single(c => c.GetComponent<HunterCompanion>() != null);
            // Halves the wolf's health; Ctrl held while tapping H mends it back to full.
            Hit(wolf, wolf.GetMaxHealth() * 0.5f);
            Input.Press(KeyCode.LeftControl);
            Frames(1);
            Tap(KeyCode.H);
            Input.Release(KeyCode.LeftControl);
            Assert.Equal(wolf.GetMaxHealth(), wolf.GetHealth(), 3);

            // Damage of twice its maximum kills the wolf, and the message gives a 2 minute wait.
            Hit(wolf, wolf.GetMaxHealth() * 2f);
            Frames(2);
            Assert.Equal("Your wolf has fallen. Call it again in 2 minutes.", LastMessage());
            // Calling during the wait is refused; only the start of the remaining time is checked.
            Tap(KeyCode.H);
            Assert.StartsWith("Your wolf can return in 1", LastMessage());
            Assert.StartsWith("1|0|1|", Player.m_customData["oathbound.hunter.bond"]);
        }

        [Fact]
        public void DragonswornWhelpComesClimbsAndStoopsOnAnAimedEnemy()
        {
            Learn("dragonsworn", "dg_kin_bond");
            Frames(5);
            Character whelp = Character.GetAllCharacters().Single(c => c.GetComponent<DragonWhelp>() != null);
            Assert.Equal(Player.GetZDOID(), whelp.GetComponent<ZNetView>().GetZDO().GetZDOID("oathbound.dragon.owner"));

            // Thirty one-second steps let the whelp climb; both bars then read their full width of
            // 180.
            EngineLoop.Run(30, 1f);
            Assert.StartsWith("H · Stoop on target · Ready\nH · Call whelp · Whelp · ", HudText("ClassSpell"));
            Assert.Equal(180f, Bar("WhelpHeight"));
            Assert.Equal(180f, Bar("WhelpHealth"));
            Character foe = Spawn("Greydwarf_Elite", -5f);
            Player.UseStamina(20f);
            float stamina = Player.GetStamina(), health = foe.GetHealth();
            // A stoop hits the aimed enemy, gives 5 stamina and drops the height bar to 0, so a
            // second H is refused with the height message.
            Tap(KeyCode.H);
            Assert.True(foe.GetHealth() < health);
            Assert.Equal(stamina + 5f, Player.GetStamina(), 3);
            Assert.Equal(0f, Bar("WhelpHeight"));
            Tap(KeyCode.H);
            Assert.Equal("Stoop: 0% of 100% height", LastMessage());
        }

        [Fact]
        public void FallenWhelpIsRefusedUntilItsCooldownEnds()
        {
            Learn("dragonsworn");
            Frames(5);
            Character whelp = Character.GetAllCharacters().Single(c => c.GetComponent<DragonWhelp>() != null);
            // Killing the whelp starts a 180 second wait; calling is refused and the spell text
            // marks it as fallen.
            Hit(whelp, whelp.GetMaxHealth() * 2f);
            Frames(2);
            Assert.Equal("Your whelp has fallen. Call it again in 180 seconds.", LastMessage());
            Tap(KeyCode.H);
            Assert.StartsWith("Your whelp can return in 1", LastMessage());
            Assert.StartsWith("H · Stoop on target · no whelp\nH · Call whelp · Fallen · ", HudText("ClassSpell"));
        }

        [Fact]
        public void WarlockRaisesAGuardianKeepsItInStepAndUnsummonsIt()
        {
            Learn("warlock", "w_guardian");
            // Twenty one-second steps pass before H raises the guardian, and 30 frames let it
            // appear.
            EngineLoop.Run(20, 1f);
            Tap(KeyCode.H);
            Frames(30);
            Character guardian = Character.GetAllCharacters().Single(IsSummon);
            ZDO zdo = guardian.GetComponent<ZNetView>().GetZDO();
            Assert.Equal("sword", zdo.GetString("oathbound.summonrole"));
            Assert.True(guardian.IsTamed());
            // The guardian's maximum health equals WarlockTree.SummonHealth for base 80 under the
            // current talents.
            Assert.Equal(WarlockTree.SummonHealth(State, 80f), guardian.GetMaxHealth(), 3);

            // After a health talent is bought, three one-second steps are enough for the live
            // summon's maximum health to follow the new value.
            Buy(State, "w_gua_health");
            EngineLoop.Run(3, 1f);
            Assert.Equal(WarlockTree.SummonHealth(State, 80f), guardian.GetMaxHealth(), 3);

            // Selecting spell 2 and pressing H unsummons the guardian; Unity's bool conversion is
            // false for a destroyed object.
            Choose(KeyCode.Alpha2);
            Tap(KeyCode.H);
            Assert.False(guardian);
        }

        [Fact]
        public void SummonsDropNoLootGoWhenLeftBehindAndUnsummonRefusesWithNone()
        {
            Learn("warlock", "w_guardian");
            EngineLoop.Run(20, 1f);
            Tap(KeyCode.H);
            Frames(30);
            Character fallen = Character.GetAllCharacters().Single(IsSummon);
            // A killed summon is removed and leaves no bone fragment drops.
            Hit(fallen, 1000f);
            Frames(2);
            Assert.False(fallen);
            Assert.DoesNotContain(Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None), i => i.name.StartsWith("BoneFragments"));

            // Thirty-five one-second steps pass before the next summon is raised.
            EngineLoop.Run(35, 1f);
            Tap(KeyCode.H);
            Frames(30);
            Character left = Character.GetAllCharacters().Single(IsSummon);
            // A summon left 150 units behind is gone after three one-second steps.
            Player.transform.position += new Vector3(150f, 0f, 0f);
            EngineLoop.Run(3, 1f);
            Assert.False(left);

            // With no summons left, unsummon is refused with a message.
            Choose(KeyCode.Alpha2);
            Tap(KeyCode.H);
            Assert.Equal("You have no Warlock summons.", LastMessage());
        }

        private Progression State => (Progression)typeof(Plugin).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);

        private ZDO PlayerZdo => Player.GetComponent<ZNetView>().GetZDO();

        /// <summary>Takes the class (unlocking a gated one) and buys the talents along their prerequisites, earning each point.</summary>
        private void Learn(string classId, params string[] talents)
        {
            Progression state = State;
            // Unlocks every class given, gated or not, and does not check the result of
            // SwitchClass.
            state.UnlockClass(classId);
            state.SwitchClass(classId);
            foreach (string id in talents) Buy(state, id);
            // Persist is called after the purchases through reflection on Plugin's private method.
            typeof(Plugin).GetMethod("Persist", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Plugin, null);
        }

        private static void Buy(Progression state, string id)
        {
            string before = state.Definition.Find(id).Prerequisite;
            if (before != null && !state.Has(before)) Buy(state, before);
            while (state.AvailablePoints < 1) state.GrantExperience(50);
            Assert.True(state.Purchase(id), id);
        }

        /// <summary>An enemy beside the player (clear of the temple stones), with the player looking at it.</summary>
        private Character Spawn(string prefab, float x)
        {
            // The enemy is placed x units along the world x axis, and the player is turned to face
            // its centre so aimed commands pick it.
            Character foe = Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), Player.transform.position + new Vector3(x, 0f, 0f),
                Quaternion.identity).GetComponent<Character>();
            Player.SetLookDir(foe.GetCenterPoint() - Player.GetCenterPoint());
            return foe;
        }

        private static void Hit(Character target, float damage)
        {
            // Blunt damage with no attacker set.
            var hit = new HitData();
            hit.m_damage.m_blunt = damage;
            target.Damage(hit);
        }

        /// <summary>
        /// A character counts as a summon when its ZDO holds a summoner id.
        /// </summary>
        private static bool IsSummon(Character c) => !c.GetComponent<ZNetView>().GetZDO().GetZDOID("oathbound.summoner").IsNone();

        /// <summary>
        /// The trailing frame lets the release register before the next step.
        /// </summary>
        private static void Tap(KeyCode key)
        {
            Input.Press(key);
            Frames(1);
            Input.Release(key);
            Frames(1);
        }

        /// <summary>Holds the spell selector key and picks a spell with its number key.</summary>
        private static void Choose(KeyCode number)
        {
            // Holds B, taps the number, releases B and waits 10 frames for the choice to apply.
            Input.Press(KeyCode.B);
            Frames(1);
            Tap(number);
            Input.Release(KeyCode.B);
            Frames(10);
        }

        /// <summary>
        /// Text of the most recent HUD message; throws if none has been shown.
        /// </summary>
        private static string LastMessage() => MessageHud.instance.m_shown.Last().Text;

        /// <summary>
        /// A bar's value is the width of its HUD rect under hudroot/OathboundProgress.
        /// </summary>
        private static float Bar(string name) =>
            ((RectTransform)Hud.instance.transform.Find("hudroot/OathboundProgress/" + name)).sizeDelta.x;
    }
}
