/*
 * World tests for sieges at player outposts and for blood moon nights. Portal builds a player-made
 * portal by hand. StartSiege lets that portal settle, moves net time past its first wait, and
 * starts the server's random event. Siege reads the siege state saved as JSON on the portal's ZDO.
 * Seconds advances the engine in one-second steps so timed stages and strikes can be reached, and
 * message checks go through MessageHud's shown list.
 */
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using Warrior.Core;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    public class SiegeTests : WorldTest
    {
        /// <summary>
        /// A portal beside the player as building leaves it: networked, with its piece, portal and health. A creator
        /// of 0 makes it part of the world rather than built by a player.
        /// </summary>
        private static GameObject Portal(long creator = 1L)
        {
            // Named after the wooden portal prefab. The components give it a persistent ZDO, a
            // creator, a portal and health.
            var go = new GameObject("portal_wood");
            go.transform.position = Player.m_localPlayer.transform.position + new Vector3(8f, 0f, 0f);
            go.AddComponent<ZNetView>().m_persistent = true;
            go.AddComponent<Piece>().SetCreator(creator);
            go.AddComponent<TeleportWorld>();
            go.AddComponent<WearNTear>();
            return go;
        }

        /// <summary>The siege saved on the anchor's ZDO, or null when none was ever saved.</summary>
        private static SiegeState Siege(GameObject anchor) =>
            JsonUtility.FromJson<SiegeState>(anchor.GetComponent<ZNetView>().GetZDO().GetString("oathbound.siege.state", ""));

        /// <summary>A portal that has stood for the 600 s a portal waits before its first siege, then the server's random event.</summary>
        private static GameObject StartSiege()
        {
            GameObject portal = Portal();
            // Frames run first so the portal is in place before net time jumps 700 s, past the 600
            // s wait.
            Frames(250);
            ZNet.instance.SetNetTime(ZNet.instance.GetTimeSeconds() + 700);
            // The random event is expected to start a siege at the outpost instead of a vanilla
            // event.
            RandEventSystem.instance.StartRandomEvent();
            return portal;
        }

        /// <summary>
        /// Each step runs one second of game time.
        /// </summary>
        private static void Seconds(int count) => EngineLoop.Run(count, 1f);

        private static bool Shown(string text) => MessageHud.instance.m_shown.Any(m => m.Text == text);

        [Fact]
        public void PlayerBuiltPortalBecomesAnOutpostAndAStrayRaiderIsTakenAway()
        {
            GameObject portal = Portal(), wild = Portal(0L);
            var stray = Object.Instantiate(ZNetScene.instance.GetPrefab("Greydwarf"), portal.transform.position + new Vector3(0f, 0f, 20f), Quaternion.identity);
            // The stray is tagged with the portal's ZDO id as its siege anchor while no siege is
            // running.
            stray.GetComponent<ZNetView>().GetZDO().Set("oathbound.siege.anchor", portal.GetComponent<ZNetView>().GetZDO().m_uid);
            Frames(200);
            Assert.NotNull(portal.GetComponent<SiegeOutpost>());
            // A creator of 0 marks the wild portal as part of the world, so it gets no
            // SiegeOutpost. The stray check after this relies on Unity's == null being true for a
            // destroyed object.
            Assert.Null(wild.GetComponent<SiegeOutpost>());
            // Tagged as a raider of a siege that is not running, it is despawned.
            Assert.True(stray == null);
        }

        [Fact]
        public void RandomEventOnTheServerStartsASiegeAtTheOccupiedOutpost()
        {
            GameObject portal = StartSiege();
            SiegeState siege = Siege(portal);
            // Stage 1, a run id, tier 0 and no vanilla event active show that the siege took the
            // random event's place.
            Assert.Equal(1, siege.Stage);
            Assert.NotEqual("", siege.Run);
            Assert.Equal(0, siege.Band.Tier);
            Assert.Null(RandEventSystem.instance.GetActiveEvent());
        }

        [Fact]
        public void SecondsBringTheFirstAssaultWithRaidersAndItsNotice()
        {
            GameObject portal = StartSiege();
            SiegeWarband band = Siege(portal).Band;
            // 45 seconds bring stage 2, with between 3 and 7 raiders.
            Seconds(45);
            Assert.Equal(2, Siege(portal).Stage);
            var raiders = Object.FindObjectsByType<SiegeRaider>(FindObjectsSortMode.None);
            Assert.InRange(raiders.Length, 3, 7);
            Assert.True(Shown(band.Name + ": the first assault begins"));
            Assert.Equal("Rain", EnvMan.instance.GetCurrentEnvironment().m_name);
            Assert.Equal("CombatEventL2", RandEventSystem.instance.GetMusicOverride());
            Assert.Contains(Minimap.instance.m_pins, p => p.m_name == band.Name + " — Defend outpost");
            // There is one Icon3 pin per raider, in addition to the outpost's defend pin.
            Assert.Equal(raiders.Length, Minimap.instance.m_pins.Count(p => p.m_type == Minimap.PinType.Icon3));
        }

        [Fact]
        public void KillingTheCommanderBreaksTheSiegeAndDropsItsLoot()
        {
            GameObject portal = StartSiege();
            SiegeWarband band = Siege(portal).Band;
            // With 10000 health, the player survives the 210 seconds until the commander is
            // called.
            Player.m_baseHP = 10000f;
            Player.UpdateFood(0f, true);
            Player.SetHealth(10000f);
            Seconds(210);
            Assert.True(Shown("Defeat " + band.CommanderName + " to break the siege"));
            // The commander carries the band's commander name with three stars, and exactly one
            // such character exists.
            Character commander = Character.GetAllCharacters().Single(c => c.m_name == band.CommanderName + " ★★★");
            var hit = new HitData();
            hit.m_damage.m_slash = 100000f;
            hit.SetAttacker(Player);
            commander.Damage(hit);
            // The loot is a tier 0 reward: 20 coins, matching SiegeRules.Coins(0), and one amber.
            Frames(150);
            Assert.Equal(5, Siege(portal).Stage);
            Assert.True(Shown("The commander has fallen. The siege is broken."));
            var drops = Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None);
            Assert.Equal(20, drops.Single(d => d.name.StartsWith("Coins")).m_itemData.m_stack);
            Assert.Equal(1, drops.Single(d => d.name.StartsWith("Amber")).m_itemData.m_stack);
        }

        [Fact]
        public void CommanderStrikesTakeAShareOfWhatIsLeftOfTheOutpost()
        {
            GameObject portal = StartSiege();
            Player.m_baseHP = 10000f;
            Player.UpdateFood(0f, true);
            Player.SetHealth(10000f);
            // Runs at most 600 seconds and stops once two strikes are recorded. Ten more seconds
            // then pass without a third strike.
            for (var i = 0; i < 600 && Siege(portal).Strikes < 2; i++) Seconds(1);
            Seconds(10);
            // A tier 0 strike takes 4% of the health left: 100 × 0.96 × 0.96.
            Assert.Equal(2, Siege(portal).Strikes);
            Assert.Equal(92.16f, portal.GetComponent<ZNetView>().GetZDO().GetFloat(ZDOVars.s_health, 100f), 2);
        }

        [Fact]
        public void BloodMoonNightAnnouncesSharpensEnemiesRefusesBedsAndRaidsTheOutpost()
        {
            GameObject portal = Portal();
            Frames(250);
            // Net time is set in whole day lengths: 7.5 is before the blood moon, 7.86 is during
            // it and 8.5 is after it.
            long day = EnvMan.instance.m_dayLengthSec;
            var enemy = Object.Instantiate(ZNetScene.instance.GetPrefab("Greydwarf"), Player.transform.position + new Vector3(40f, 0f, 0f), Quaternion.identity).GetComponent<MonsterAI>();
            // An alerted Greydwarf 40 units away cannot see the player until the blood moon is up.
            enemy.SetAlerted(true);

            ZNet.instance.SetNetTime(7.5 * day);
            Frames(5);
            Assert.True(Shown("The sky hangs red. A blood moon rises tonight."));
            Assert.False(enemy.CanSeeTarget(Player));

            ZNet.instance.SetNetTime(7.86 * day);
            Frames(5);
            Assert.True(Shown("The blood moon is up. Everything can find you, and something is coming."));
            Assert.True(enemy.CanSeeTarget(Player));
            // While the blood moon is up, noise range, level-up chance and environment change,
            // beds refuse sleep, and the outpost's siege runs with a blood band.
            Assert.Equal(8f, Player.GetNoiseRange(), 3);
            Assert.Equal(25f, SpawnSystem.GetLevelUpChance(Player.transform.position, 10f), 3);
            Assert.StartsWith("Oathbound_BloodMoon", EnvMan.instance.GetCurrentEnvironment().m_name);
            Assert.False(new GameObject("bed").AddComponent<Bed>().Interact(Player, false, false));
            Assert.True(Shown("You cannot sleep while the blood moon is still rising."));
            Assert.True(Siege(portal).Active);
            Assert.True(Siege(portal).Band.Blood);

            ZNet.instance.SetNetTime(8.5 * day);
            Frames(5);
            Assert.True(Shown("The blood moon sets."));
            Assert.False(enemy.CanSeeTarget(Player));
        }

        [Fact]
        public void BloodMoonWaitsBeforeCallingAgainWhenItsRaidDoesNotStart()
        {
            // A lone workbench is an outpost, but with fewer than six pieces around it no siege starts there.
            var bench = new GameObject("piece_workbench");
            bench.transform.position = Player.transform.position + new Vector3(8f, 0f, 0f);
            bench.AddComponent<ZNetView>().m_persistent = true;
            bench.AddComponent<Piece>().SetCreator(1L);
            bench.AddComponent<CraftingStation>();
            Frames(250);
            // Console output is captured so the log lines can be counted, and the original writer
            // is restored in finally.
            var log = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(log);
            try
            {
                ZNet.instance.SetNetTime(7.86 * EnvMan.instance.m_dayLengthSec);
                // Sixty seconds of blood moon pass with no siege able to start.
                Seconds(60);
            }
            finally { System.Console.SetOut(console); }
            // One call, a check five seconds on, then 25 seconds before the next: two calls a minute, not twelve.
            Assert.InRange(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "blood moon called a siege").Count, 1, 2);
        }

        [Fact]
        public void WithSiegesAndBloodMoonOffTheGameKeepsItsEventsAndNights()
        {
            // The settings apply from the next world start on.
            Plugin.Config.Bind("Sieges", "Enabled", true).Value = false;
            Plugin.Config.Bind("BloodMoon", "Enabled", true).Value = false;
            GameWorld.Start();
            Chainloader.LoadPlugins(typeof(Plugin).Assembly);
            GameObject portal = StartSiege();
            // With sieges off, nothing is saved on the portal and the vanilla random event runs.
            Assert.Null(Siege(portal));
            Assert.NotNull(RandEventSystem.instance.GetActiveEvent());
            ZNet.instance.SetNetTime(7.86 * EnvMan.instance.m_dayLengthSec);
            Frames(5);
            // No blood moon notice is shown on a night that the earlier test treats as a blood
            // moon.
            Assert.DoesNotContain(MessageHud.instance.m_shown, m => m.Text.Contains("blood moon"));
        }
    }
}
