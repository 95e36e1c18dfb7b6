/*
 * Exercises the class abilities end to end through player input. Each test buys a class and
 * talents with Learn, which reaches the plugin's private progression state and saving method by
 * reflection. It then presses the cast key H through Cast, or picks a spell with the selector key
 * B and a number through Choose, and waits with Frames. Results are read back from health,
 * stamina, eitr, status-effect modifiers, HUD and message text, new projectiles, summoned
 * skeletons and glow objects. The last test feeds the visuals RPC packets as another client would
 * and rebuilds the network to check that the handler still answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;
using Warrior.Mod;
using Xunit;
using Object = UnityEngine.Object;

namespace Warrior.Tests
{
    /// <summary>The cast key, the spell selector, each class's ability, its refusals and the visuals sent to everyone.</summary>
    public class AbilityTests : WorldTest
    {
        public AbilityTests()
        {
            // Open ground, clear of the temple stones that would stand in the line of a cast.
            Player.transform.position = new Vector3(40f, GameWorld.GroundHeight, 40f);
            Frames(2);
        }

        [Fact]
        public void WarcryStaggersAndWeakensTheEnemiesWithinEightMetres()
        {
            // Learn also buys every prerequisite of u_warcry, so a test names only the talents it
            // casts.
            Learn("huscarl", "u_warcry");
            // One enemy stands 4 m away, inside the eight-metre reach, and one 12 m away, outside
            // it; the far one is the unweakened baseline for the damage ratio below.
            Character near = Spawn("Greydwarf", new Vector3(0f, 0f, 4f)), far = Spawn("Greydwarf", new Vector3(12f, 0f, 0f));
            float stamina = Player.GetStamina();
            Cast(2);
            Assert.True(near.IsStaggering());
            Assert.False(far.IsStaggering());
            // The warcry costs 30 stamina, compared to one decimal place.
            Assert.Equal(stamina - 30f, Player.GetStamina(), 1);
            // After the cast the ClassSpell HUD line ends with a line break and a countdown such
            // as 44.9s.
            Assert.Matches(@"\n\d+\.\ds$", HudText("ClassSpell"));
            // The same 5-slash blow from the weakened enemy does 80% of the far enemy's damage: 5
            // against 4 gives 0.8.
            Assert.Equal(0.8f, Blow(near) / Blow(far), 2);
        }

        [Fact]
        public void StandFastTakesLessDamageBehindAShield()
        {
            Learn("shieldbearer", "s_fast");
            Equip("ShieldBanded");
            Character enemy = Spawn("Greydwarf", new Vector3(0f, 0f, 5f));
            // The unshielded-ability baseline is measured before the cast, with the shield already
            // in hand, so the ratio isolates Stand Fast.
            float plain = Blow(enemy);
            Cast(2);
            Assert.Equal(0.7f, Blow(enemy) / plain, 2);
        }

        [Fact]
        public void CallTheSpearHurlsASpearWithNoneInHand()
        {
            Learn("valkyrie", "v_spear");
            // No weapon is equipped, so a hit proves the spear comes from the ability; 60 frames
            // leave it time to fly 5 m.
            Character enemy = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 5f));
            Cast(60);
            Assert.True(enemy.GetHealth() < enemy.GetMaxHealth());
        }

        [Fact]
        public void PiercingShotPassesThroughTheEnemiesInItsLine()
        {
            Learn("ranger", "r_pierce");
            // The second enemy stands directly behind the first along the cast line, so it is hit
            // only if the shot passes through.
            Character first = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 4f)), second = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 8f));
            Cast(60);
            Assert.True(first.GetHealth() < first.GetMaxHealth());
            Assert.True(second.GetHealth() < second.GetMaxHealth());
        }

        [Fact]
        public void MageBoltsVolleysAndBurstsFireTheirMissiles()
        {
            Learn("mage", "m_ember", "m_frost", "m_storm", "m_barrage");
            // Ember Bolt one, Frost Volley three shards, Stormburst five bolts, Cinder Barrage three fireballs.
            foreach ((KeyCode key, int missiles) in new[] { (KeyCode.Alpha1, 1), (KeyCode.Alpha2, 3), (KeyCode.Alpha3, 5), (KeyCode.Alpha4, 3) })
            {
                Choose(key);
                Player.AddEitr(100f);
                // The snapshot excludes missiles still alive from the previous spell's cast, so
                // each spell's count starts at zero.
                var before = Projectiles().ToHashSet();
                var fired = new HashSet<Projectile>();
                Cast(0);
                // New projectiles are gathered every frame for 80 frames, so missiles that hit or
                // expire before the end are still counted.
                for (int i = 0; i < 80; i++)
                {
                    Frames(1);
                    fired.UnionWith(Projectiles().Where(p => !before.Contains(p)));
                }
                Assert.Equal(missiles, fired.Count);
            }
        }

        [Fact]
        public void FrostNovaAndChainLightningStrikeTheEnemiesAround()
        {
            Learn("mage", "m_nova", "m_chain");
            // The enemy stands 3 m to the side, not ahead, so only an area strike around the
            // caster reaches it.
            Character beside = Spawn("Greydwarf_Elite", new Vector3(3f, 0f, 0f));
            Choose(KeyCode.Alpha1);
            Player.AddEitr(100f);
            float eitr = Player.GetEitr();
            Cast(30);
            Assert.True(beside.GetHealth() < beside.GetMaxHealth());
            // The nova must spend more than 10 eitr out of the 100 just added.
            Assert.True(Player.GetEitr() < eitr - 10f);
            // The second target is 3 m to the side and 2 m beyond the first, so it is hit only if
            // the lightning chains on from the enemy ahead.
            Character ahead = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 6f)), next = Spawn("Greydwarf_Elite", new Vector3(3f, 0f, 8f));
            Frames(60);
            Choose(KeyCode.Alpha2);
            Player.AddEitr(100f);
            Cast(60);
            Assert.True(ahead.GetHealth() < ahead.GetMaxHealth());
            Assert.True(next.GetHealth() < next.GetMaxHealth());
        }

        [Fact]
        public void BloodWardAndCrimsonPactWardTheCasterAndAllies()
        {
            Learn("warlock", "w_ward", "w_pact");
            // The ally is a second Player; Blood Ward must leave it unwarded and Crimson Pact must
            // ward it.
            Player ally = (Player)Spawn("Player", new Vector3(3f, 0f, 0f));
            Player.AddEitr(100f);
            float health = Player.GetHealth();
            Cast(30);
            Assert.True(Warded(Player));
            Assert.False(Warded(ally));
            // Blood Ward is paid partly in the caster's health.
            Assert.True(Player.GetHealth() < health);
            Frames(150);
            Choose(KeyCode.Alpha2);
            Player.AddEitr(100f);
            Cast(30);
            Assert.True(Warded(ally));
        }

        [Fact]
        public void RaisedSummonsStandComeWhenCalledAndAreUnsummoned()
        {
            // Learned in the selector's order: Raise Guardian, Raise Archer, Unsummon, Teleport Summons to Me.
            Learn("warlock", "w_guardian", "w_archer");
            Player.AddEitr(100f);
            Cast(30);
            Assert.Single(Summons());
            Frames(150);
            Choose(KeyCode.Alpha2);
            Player.AddEitr(100f);
            Cast(30);
            Assert.Equal(2, Summons().Length);
            // The summons are moved 30 m away, so being back within 5 m after the next cast proves
            // they were called.
            foreach (Character summon in Summons()) summon.transform.position += new Vector3(30f, 0f, 0f);
            Frames(150);
            Choose(KeyCode.Alpha4);
            Cast(2);
            Assert.All(Summons(), s => Assert.True(Vector3.Distance(s.transform.position, Player.transform.position) < 5f));
            Choose(KeyCode.Alpha3);
            Cast(2);
            Assert.Empty(Summons());
        }

        [Fact]
        public void SiphonDrainsAndWitherCursesTheEnemyAimedAt()
        {
            Learn("warlock", "w_siphon", "w_wither");
            Character enemy = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 5f));
            // Health is dropped to 10 so the siphon's healing shows as health above 10.
            Player.SetHealth(10f);
            Player.AddEitr(100f);
            Cast(30);
            Assert.True(enemy.GetHealth() < enemy.GetMaxHealth());
            Assert.True(Player.GetHealth() > 10f);
            Frames(150);
            Choose(KeyCode.Alpha2);
            Player.AddEitr(100f);
            Cast(30);
            // The curse is stored on the enemy's network object as an expiry tick; any positive
            // value means it was set.
            Assert.True(enemy.GetComponent<ZNetView>().GetZDO().GetLong("oathbound.witherexpires") > 0L);
        }

        [Fact]
        public void VanishQuietsTheRogue()
        {
            Learn("rogue", "q_vanish");
            // Noise() runs the same base of 10 through the status-effect manager before and after
            // the cast; Vanish must cut it to a quarter.
            float noise = Noise();
            Cast(2);
            Assert.Equal(0.25f, Noise() / noise, 2);
        }

        [Fact]
        public void ClearMindFreesBareFistsOfStamina()
        {
            Learn("monk", "n_clear");
            // With no weapon equipped the attack is bare-fisted; Clear Mind must bring its stamina
            // cost from above zero down to zero.
            Assert.True(AttackCost() > 0f);
            Cast(2);
            Assert.Equal(0f, AttackCost());
        }

        [Fact]
        public void WhirlwindStrikesTheEnemiesAllAround()
        {
            Learn("berserker", "b_whirl");
            Equip("AxeDualBronze");
            // The enemies stand 2 m ahead and 2 m behind, so only a strike all around reaches
            // both.
            Character front = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 2f)), back = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, -2f));
            Cast(30);
            Assert.True(front.GetHealth() < front.GetMaxHealth());
            Assert.True(back.GetHealth() < back.GetMaxHealth());
        }

        [Fact]
        public void HeadsmansSwingStrikesTheEnemyInFront()
        {
            Learn("highlander", "hl_headsman");
            Equip("THSwordKrom");
            Character front = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 2.5f)), back = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, -2.5f));
            Cast(30);
            Assert.True(front.GetHealth() < front.GetMaxHealth());
            // The enemy behind must keep exactly full health, so the swing covers only the front.
            Assert.Equal(back.GetMaxHealth(), back.GetHealth());
        }

        [Fact]
        public void SunderStrikesAndStaggersTheEnemiesNear()
        {
            Learn("breaker", "bk_sunder");
            Equip("Battleaxe");
            Character enemy = Spawn("Greydwarf_Elite", new Vector3(0f, 0f, 3f));
            Cast(30);
            Assert.True(enemy.GetHealth() < enemy.GetMaxHealth());
            Assert.True(enemy.IsStaggering());
            Assert.True(Shown("The ground gives."));
        }

        [Fact]
        public void SpellSelectorSavesTheChosenSpell()
        {
            Learn("mage", "m_ember", "m_frost");
            // Holding B opens the wheel, which starts on the first learned spell.
            Input.Press(KeyCode.B);
            Frames(2);
            Assert.Equal("Ember Bolt", Wheel().Find("Selected").GetComponent<TMP_Text>().text);
            Input.Press(KeyCode.Alpha2);
            Frames(2);
            Input.Release(KeyCode.Alpha2);
            // Choosing saves the spell id in the player's custom data, not only on the wheel.
            Assert.Equal("m_frost", Player.m_customData["oathbound.mage.spell"]);
            Assert.Equal("Frost Volley", Wheel().Find("Selected").GetComponent<TMP_Text>().text);
            // Clicking a spell's button is a second way to choose and saves the same way.
            Wheel().Find("Spell-m_ember").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("m_ember", Player.m_customData["oathbound.mage.spell"]);
            // The wheel is fetched while it is open, so the check after release needs no new
            // search.
            Transform wheel = Wheel();
            Input.Release(KeyCode.B);
            Frames(2);
            Assert.False(wheel.gameObject.activeInHierarchy);
        }

        [Fact]
        public void RefusedCastsSayWhyAndCostNothing()
        {
            Learn("shieldbearer");
            // With no capstone learned, the cast is refused with a message.
            Cast(2);
            Assert.True(Shown("Learn a spell capstone at the Oathstone first."));
            Learn("shieldbearer", "s_fast");
            float stamina = Player.GetStamina();
            Cast(2);
            Assert.True(Shown("Stand Fast needs a shield in hand."));
            // The refused cast leaves stamina untouched.
            Assert.Equal(stamina, Player.GetStamina());
            Equip("ShieldBanded");
            Cast(2);
            // Stamina is read after the first successful cast, so the comparison measures only the
            // second cast, which the 45-second cooldown refuses.
            stamina = Player.GetStamina();
            Cast(2);
            Assert.True(Shown("Stand Fast is ready again in 45s."));
            Assert.Equal(stamina, Player.GetStamina());
        }

        [Fact]
        public void AbilityVisualsPlayForEveryoneAlsoAfterAWorldChange()
        {
            Learn("huscarl", "u_warcry");
            Cast(0);
            Assert.NotEmpty(Glows());
            Player other = (Player)Spawn("Player", new Vector3(6f, 0f, 0f));
            int glows = Glows().Length;
            // A packet naming the local player as caster adds no glow, because the local cast
            // already showed it.
            SendWarcry(Player.GetZDOID());
            Assert.Equal(glows, Glows().Length);
            // The same packet from the other player adds exactly one glow.
            SendWarcry(other.GetZDOID());
            Assert.Equal(glows + 1, Glows().Length);

            // Leave the world and join another: a new network, a new routed RPC, the player spawned again.
            Vector3 spot = Player.transform.position;
            GameObject main = ZNet.instance.gameObject;
            // Destroying the network component and adding a new one on the same object stands for
            // leaving the world and joining another; the players are then instantiated again at
            // the same spot.
            Object.Destroy(ZNet.instance);
            Frames(1);
            main.AddComponent<ZNet>();
            Frames(1);
            Player.m_localPlayer = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), spot, Quaternion.identity).GetComponent<Player>();
            other = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), spot + new Vector3(6f, 0f, 0f), Quaternion.identity).GetComponent<Player>();
            Frames(3);
            glows = Glows().Length;
            // A sender is charged 40 visuals in 5 seconds; the rest are dropped.
            for (int i = 0; i < 45; i++) SendWarcry(other.GetZDOID());
            // Of the 45 packets from one sender, 40 add a glow.
            Assert.Equal(glows + 40, Glows().Length);
        }

        /// <summary>Chooses the class and buys each talent with every prerequisite before it, as the tree does, then saves.</summary>
        private void Learn(string classId, params string[] talents)
        {
            // The progression state is a private field of the plugin, read by reflection.
            var state = (Progression)typeof(Plugin).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);
            state.UnlockClass(classId);
            // If the player already has this class nothing is switched; otherwise the switch must
            // succeed.
            Assert.True(state.ClassId == classId || state.SwitchClass(classId));
            // Maximum experience is granted, so no purchase below is refused for lack of
            // experience.
            state.GrantExperience(Progression.MaxExperience);
            foreach (string talent in talents)
            {
                var chain = new Stack<string>();
                // Walks up the prerequisite links, pushing each id. For C needing B needing A, the
                // pushes are C, B, A, and enumerating the stack yields A, B, C, roots first.
                for (Talent t = state.Definition.Find(talent); t != null; t = t.Prerequisite == null ? null : state.Definition.Find(t.Prerequisite))
                    chain.Push(t.Id);
                // Talents already owned, such as a prerequisite shared with an earlier talent, are
                // skipped; a failed purchase reports its id.
                foreach (string id in chain) Assert.True(state.Has(id) || state.Purchase(id), id);
            }
            // Persist is private and is invoked by reflection; the two frames that follow give the
            // saved state time to take effect.
            typeof(Plugin).GetMethod("Persist", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Plugin, null);
            Frames(2);
        }

        /// <summary>
        /// The item is created in the inventory first, since EquipItem takes the inventory's item.
        /// </summary>
        private void Equip(string item) =>
            Assert.True(Player.EquipItem(Player.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(item))));

        /// <summary>A creature standing still on the ground at an offset from the player.</summary>
        private Character Spawn(string prefab, Vector3 offset)
        {
            Vector3 at = Player.transform.position + offset;
            // The offset's height is replaced by the ground height at that spot, so offsets give
            // only the horizontal place.
            ZoneSystem.instance.GetGroundHeight(at, out at.y);
            Character character = Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), at, Quaternion.identity).GetComponent<Character>();
            // The AI is turned off, so the creature neither moves nor attacks during the test.
            if (character.GetBaseAI() is { } ai) ai.enabled = false;
            return character;
        }

        private static void Cast(int frames)
        {
            // The cast key is held for one frame and released; the caller chooses how many frames
            // the ability gets afterwards.
            Input.Press(KeyCode.H);
            Frames(1);
            Input.Release(KeyCode.H);
            Frames(frames);
        }

        /// <summary>Holds the selector key, picks a spell by its number and lets go.</summary>
        private static void Choose(KeyCode number)
        {
            Input.Press(KeyCode.B);
            Frames(1);
            // The number key is pressed only after B has been held for a frame, so the wheel is
            // open when the choice arrives.
            Input.Press(number);
            Frames(1);
            Input.Release(number);
            Input.Release(KeyCode.B);
            // Ten frames give the choice time to settle before the next cast.
            Frames(10);
        }

        /// <summary>Health the player loses to a 5-slash blow of the attacker.</summary>
        private float Blow(Character attacker)
        {
            float before = Player.GetHealth();
            var hit = new HitData();
            hit.m_damage.m_slash = 5f;
            hit.SetAttacker(attacker);
            // The blow is applied directly with the attacker set, so modifiers on either side
            // change the health lost.
            Player.Damage(hit);
            return before - Player.GetHealth();
        }

        private float Noise()
        {
            float noise = 10f;
            // The status-effect manager scales the noise value in place.
            Player.GetSEMan().ModifyNoise(10f, ref noise);
            return noise;
        }

        private float AttackCost()
        {
            float use = 10f;
            // The attack's stamina use is scaled in place.
            Player.GetSEMan().ModifyAttackStaminaUsage(10f, ref use);
            return use;
        }

        private static bool Warded(Player player) => player.GetSEMan().GetStatusEffects().Any(s => s is BloodWard);

        /// <summary>
        /// Destroyed characters are skipped, and summons are recognised only by their name prefix.
        /// </summary>
        private static Character[] Summons() =>
            Character.GetAllCharacters().Where(c => c && c.name.StartsWith("SkeletonSummon", StringComparison.Ordinal)).ToArray();

        private static Projectile[] Projectiles() => Object.FindObjectsByType<Projectile>(FindObjectsSortMode.None);

        private static GameObject[] Glows() =>
            Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Select(t => t.gameObject).Where(g => g.name == "OathboundAbilityGlow").ToArray();

        /// <summary>
        /// Exactly one canvas with this name must exist, or Single throws.
        /// </summary>
        private static Transform Wheel() =>
            Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None).Single(c => c.name == "OathboundSpells").transform.Find("SpellWheel");

        private static bool Shown(string text) => MessageHud.instance.m_shown.Any(m => m.Text == text);

        /// <summary>A warcry visual as another player's client sends it to everyone.</summary>
        private static void SendWarcry(ZDOID caster)
        {
            Type kind = typeof(Plugin).GetNestedType("VfxKind", BindingFlags.NonPublic);
            // The fields are written in the order the visuals handler reads them: kind, position,
            // direction, caster, a target of ZDOID.None, an empty string and 0.
            var package = new ZPackage();
            package.Write((int)Enum.Parse(kind, "Warcry"));
            package.Write(Player.m_localPlayer.transform.position);
            package.Write(Vector3.forward);
            package.Write(caster);
            package.Write(ZDOID.None);
            package.Write("");
            package.Write(0f);
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, "Oathbound_AbilityVfx_1", package);
        }
    }
}
