/*
 * World tests for class experience in a running game: kills by the local player, kill reports from
 * peers, rewards sent by a server, and the death penalty. Each test also checks the progression
 * string kept in the player's custom data under SaveKey. Each test waits 60 frames for the world
 * and swears an oath at an Oathstone through the plugin's private SwitchClass. It then reads the
 * outcome from shown messages, HUD text and the saved string. The helpers spawn creatures beside
 * the local player, kill them with sword hits, send reports over peer RPCs, and build saved
 * profiles through a second player object.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    /// <summary>Class experience from kills, the death penalty, and progression saved and loaded with the character.</summary>
    public class ProgressTests : WorldTest
    {
        /// <summary>
        /// Custom data key for the progression string. A migrated save also leaves the old text
        /// under this key plus .before-huscarl.
        /// </summary>
        private const string SaveKey = "local.warrior.rpg.progression";

        [Fact]
        public void KillGivesExperienceLevelsUpAndSaves()
        {
            Frames(60);
            Assert.True(SwearOath("huscarl"));
            Kill(Spawn("Greydwarf"));
            Frames(50);
            // A Greydwarf is worth 10, which is 10 of the 100 that level 1 needs. The HUD fill is
            // expected to be 30 wide.
            Assert.Contains("+10 Huscarl EXP", Shown());
            Assert.Equal("10 / 100 XP", HudText("Experience"));
            Assert.Equal(30f, Hud.instance.transform.Find("hudroot/OathboundProgress/Fill").GetComponent<RectTransform>().sizeDelta.x);
            // The server's multiplier: a Greydwarf's 10 becomes 100, which reaches level 2.
            Plugin.Config.Bind("Progression", "ExperienceMultiplier", 1f).Value = 10f;
            Kill(Spawn("Greydwarf"));
            Frames(50);
            // With the multiplier, this kill brings 100 for a total of 110, which is level 2 with
            // 10 of 150. The level-up message is shown in place of the +100 EXP one.
            Assert.Contains("Huscarl level 2\n1 talent point available at the Oathstone", Shown());
            Assert.DoesNotContain("+100 Huscarl EXP", Shown());
            Assert.Equal("Huscarl · Lv 2", HudText("ClassLevel"));
            Assert.Equal("10 / 150 XP", HudText("Experience"));
            // No talents are learned, so the save ends with an empty talent field after the colon.
            Assert.Equal("7|huscarl|huscarl:110:", Player.m_customData[SaveKey]);
        }

        [Fact]
        public void KillsEarnNothingWithoutAClassForATamedVictimOrFromANonOwner()
        {
            Frames(60);
            // This kill comes before any class is sworn and earns nothing, and the tamed wolf
            // killed afterwards earns nothing either.
            Kill(Spawn("Greydwarf"));
            Assert.True(SwearOath("huscarl"));
            Character wolf = Spawn("Wolf");
            wolf.SetTamed(true);
            Kill(wolf);
            // A Greydwarf in a zone peer 77 owns: only its owner's first report over its connection pays.
            ZNetPeer owner = ZNet.instance.Connect(77L), other = ZNet.instance.Connect(78L);
            Character greydwarf = Spawn("Greydwarf");
            greydwarf.GetComponent<ZNetView>().GetZDO().SetOwner(77L);
            ReportDeath(other, greydwarf);
            Frames(50);
            Assert.DoesNotContain(Shown(), m => m.EndsWith(" EXP"));
            ReportDeath(owner, greydwarf);
            // The owner's second report for the same greydwarf is ignored, so one EXP message and
            // 10 experience are the whole result.
            ReportDeath(owner, greydwarf);
            Frames(50);
            Assert.Single(Shown(), m => m.EndsWith(" EXP"));
            Assert.Equal("7|huscarl|huscarl:10:", Player.m_customData[SaveKey]);
        }

        [Fact]
        public void ClientTakesRewardsOnlyFromItsServerAndInRange()
        {
            Frames(60);
            Assert.True(SwearOath("huscarl"));
            // As a client, the player accepts experience only through the reward RPC from peer 1,
            // its server.
            ZNet.instance.m_isServer = false;
            ZNetPeer server = ZNet.instance.Connect(1L), other = ZNet.instance.Connect(2L);
            (ZNetPeer From, int Xp)[] rewards = { (server, 3201), (server, -1), (other, 50), (server, 40) };
            foreach (var (from, xp) in rewards)
            {
                var reward = new ZPackage();
                // Each victim id is 100 plus the amount, so no two rewards name the same victim.
                // The fields are victim, player, amount and a flag.
                reward.Write(new ZDOID(1L, (uint)(100 + xp))); reward.Write(Player.GetZDOID()); reward.Write(xp); reward.Write(true);
                from.m_rpc.Invoke("Warrior_Reward_1", reward);
            }
            Frames(50);
            Assert.Equal(new[] { "+40 Huscarl EXP" }, Shown().Where(m => m.EndsWith(" EXP")));
            Assert.Equal("7|huscarl|huscarl:40:", Player.m_customData[SaveKey]);
        }

        [Fact]
        public void DeathCostsHalfTheLevelsExperienceOnceAndTellsAfterRespawn()
        {
            Frames(60);
            Assert.True(SwearOath("huscarl"));
            Plugin.Config.Bind("Progression", "ExperienceMultiplier", 1f).Value = 3f;
            Kill(Spawn("Troll")); // 42 for its health and 4 for its club, three times over
            Assert.Equal("7|huscarl|huscarl:138:", Player.m_customData[SaveKey]);
            var blow = new HitData();
            blow.m_damage.m_blunt = 1000f;
            Player.Damage(blow);
            Player.OnDeath(); // a second death call costs nothing more
            Frames(10);
            Assert.True(Player.IsDead());
            // The death message is held back until respawn.
            Assert.DoesNotContain(Shown(), m => m.StartsWith("Death:"));
            Player.OnRespawn();
            Frames(2);
            // Of the 38 EXP into level 2, half (rounded up) is lost; the level stays.
            Assert.Contains("Death: -19 Huscarl EXP. Level and talents retained.", Shown());
            Assert.Equal("7|huscarl|huscarl:119:", Player.m_customData[SaveKey]);
            Assert.Equal("Huscarl · Lv 2", HudText("ClassLevel"));
        }

        [Fact]
        public void SavedCharacterLoadsBackWithItsProgress()
        {
            Frames(60);
            Assert.True(SwearOath("huscarl"));
            Kill(Spawn("Greydwarf"));
            var saved = new ZPackage();
            // Save writes the whole character. The new ZPackage built over the saved bytes makes
            // Load read from the start.
            Player.Save(saved);
            Object.Destroy(Player.gameObject);
            Frames(1);
            Player fresh = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), Vector3.zero, Quaternion.identity).GetComponent<Player>();
            // m_localPlayer must point at the new player, because Spawn and Kill go through it.
            Player.m_localPlayer = fresh;
            fresh.Load(new ZPackage(saved.GetArray()));
            Frames(3);
            Assert.Equal("Huscarl · Lv 1", HudText("ClassLevel"));
            Assert.Equal("10 / 100 XP", HudText("Experience"));
            Kill(Spawn("Greydwarf"));
            // The loaded 10 plus a new 10 shows that progress continues from the load.
            Assert.Equal("7|huscarl|huscarl:20:", fresh.m_customData[SaveKey]);
        }

        [Fact]
        public void OldSaveIsMigratedAndACorruptOneIsKept()
        {
            Frames(60);
            Player.Load(SavedWith("2|warrior|250|")); // a Warrior at level 3 of the first save format
            Frames(3);
            // The format 2 warrior save becomes huscarl with its 250 experience kept, and the old
            // text is stored as a backup.
            Assert.Contains(Shown(), m => m.StartsWith("Warrior is now Huscarl."));
            Assert.Equal("7|huscarl|huscarl:250:", Player.m_customData[SaveKey]);
            Assert.Equal("2|warrior|250|", Player.m_customData[SaveKey + ".before-huscarl"]);
            Assert.Equal("Huscarl · Lv 3", HudText("ClassLevel"));

            // The experience field is not a number, so this save cannot be decoded.
            const string corrupt = "7|huscarl|huscarl:lots:";
            Player.Load(SavedWith(corrupt));
            Frames(3);
            Kill(Spawn("Greydwarf"));
            Player.Save(new ZPackage());
            Frames(50);
            // An undecodable save is left as it was through the kill and the save, no experience
            // is granted, and the progress bar stays hidden.
            Assert.Equal(corrupt, Player.m_customData[SaveKey]);
            Assert.DoesNotContain(Shown(), m => m.EndsWith(" EXP"));
            Assert.False(Hud.instance.transform.Find("hudroot/OathboundProgress").gameObject.activeSelf);
        }

        /// <summary>Opens the tree at the oathstone (stepping up to it) and swears the oath, as the picker's button does.</summary>
        private bool SwearOath(string classId)
        {
            Oathstone stone = Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).First(s => s != null);
            Player.transform.position = stone.transform.position + new Vector3(0f, 0f, 1.5f);
            Assert.True(stone.Interact(Player, false, false));
            // SwitchClass is private on the plugin, so it is invoked by reflection; the returned
            // bool tells whether the switch succeeded.
            return (bool)typeof(Plugin).GetMethod("SwitchClass", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Plugin, new object[] { classId });
        }

        /// <summary>
        /// Spawns the prefab two units to the right of the local player.
        /// </summary>
        private static Character Spawn(string prefab) =>
            Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), Player.m_localPlayer.transform.position + Vector3.right * 2f, Quaternion.identity)
                .GetComponent<Character>();

        /// <summary>The local player hits the creature with a sword until it dies.</summary>
        private static void Kill(Character enemy)
        {
            // Hits of 50 slash repeat until death. Setting the attacker credits the kill to the
            // local player.
            while (!enemy.IsDead())
            {
                var hit = new HitData { m_skill = Skills.SkillType.Swords, m_point = enemy.transform.position, m_dir = Vector3.right };
                hit.m_damage.m_slash = 50f;
                hit.SetAttacker(Player.m_localPlayer);
                enemy.Damage(hit);
            }
        }

        /// <summary>A peer reports, over its connection, that the local player killed the enemy with a melee hit.</summary>
        private static void ReportDeath(ZNetPeer peer, Character enemy)
        {
            var report = new ZPackage();
            // Fields are the victim id, the killer id and the victim's max health, followed by two
            // flags.
            report.Write(enemy.GetZDOID()); report.Write(Player.m_localPlayer.GetZDOID()); report.Write(enemy.GetMaxHealth());
            report.Write(false); report.Write(true);
            peer.m_rpc.Invoke("Warrior_Death_1", report);
        }

        /// <summary>A character profile written by another player object (an older game session) with this progression.</summary>
        private static ZPackage SavedWith(string progression)
        {
            // Saving through a second player object leaves the current player's data untouched
            // until Load is called.
            Player other = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), Vector3.zero, Quaternion.identity).GetComponent<Player>();
            other.m_customData[SaveKey] = progression;
            var package = new ZPackage();
            other.Save(package);
            Object.Destroy(other.gameObject);
            // A new package over the bytes makes reading start at the beginning.
            return new ZPackage(package.GetArray());
        }

        /// <summary>
        /// Texts of every message the HUD has shown.
        /// </summary>
        private static string[] Shown() => MessageHud.instance.m_shown.Select(m => m.Text).ToArray();
    }
}
