/*
 * Tests of the plugin's settings as the game applies them: the cfg file read at a restart and held
 * to ranges, the server's values reaching a client at synchronization, and key rows added to the
 * game's keyboard settings. Restart stops and starts the world and loads the plugin again. The cfg
 * edits and config values set before it are therefore read by a fresh plugin.
 */
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Jotunn.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Valheim.SettingsGui;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    public class SettingsTests : WorldTest
    {
        /// <summary>
        /// The plugin's cfg file. The client test moves ConfigPath so that this resolves to a
        /// separate client file.
        /// </summary>
        private static string CfgFile => Path.Combine(Paths.ConfigPath, "local.warrior.rpg.cfg");

        /// <summary>The next start of the world, as a server or as a client connected to one; frames not run yet.</summary>
        private static Plugin Restart(bool server)
        {
            GameWorld.Stop();
            GameWorld.Start();
            ZNet.instance.m_isServer = server;
            // A client connects to peer 1 as its server before the plugin loads.
            if (!server) ZNet.instance.Connect(1L);
            // Single requires the assembly to yield exactly one plugin.
            return (Plugin)Chainloader.LoadPlugins(typeof(Plugin).Assembly).Single();
        }

        [Fact]
        public void ValuesEditedInTheCfgFileAreReadAtTheNextStartAndHeldToTheirRange()
        {
            string text = File.ReadAllText(CfgFile);
            Assert.Contains("AccessMode = Oathstone", text);
            File.WriteAllText(CfgFile, text.Replace("AccessMode = Oathstone", "AccessMode = MenuButton")
                .Replace("ExperienceMultiplier = 1", "ExperienceMultiplier = 25"));
            Plugin plugin = Restart(true);
            Frames(5);
            // 25 is written to the file but is held to 10, the multiplier's upper bound.
            Assert.Equal(10f, plugin.Config.Bind("Progression", "ExperienceMultiplier", 1f).Value);
            // With MenuButton access, the experience line points to the inventory.
            Assert.Equal("Open inventory > Classes", HudText("Experience"));
        }

        [Fact]
        public void ClientTakesTheServersAccessModeAndSiegesAtTheInitialSynchronizationAndNoneBefore()
        {
            ConfigFile server = Plugin.Config;
            server.Bind("Classes", "AccessMode", ClassAccessMode.Oathstone).Value = ClassAccessMode.MenuButton;
            // ConfigPath moves to a client subfolder, so the client reads its own cfg file and not
            // the server's.
            Paths.ConfigPath = Path.Combine(Paths.ConfigPath, "client");
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(CfgFile, "[Sieges]\nEnabled = false\n"); // the client's own value; the server's is on
            Plugin client = Restart(false);
            // Without a server value during its first 31 seconds, the client reports that it has
            // no class access.
            EngineLoop.Run(31, 1f);
            Assert.Contains(MessageHud.instance.m_shown, m => m.Text == "No Oathbound class access - see the mod log");

            // After synchronization, the client follows the server's MenuButton access and the
            // server's sieges setting.
            SynchronizationManager.Instance.Synchronize(server, client.Config);
            Frames(3);
            Assert.Equal("Open inventory > Classes", HudText("Experience"));
            // With the server's sieges on, a vanilla random raid is refused.
            RandomEvent raid = RandEventSystem.instance.m_events.First(e => e.m_random);
            RandEventSystem.instance.SetRandomEvent(raid, Vector3.zero);
            Assert.Null(RandEventSystem.instance.GetActiveEvent());
        }

        [Fact]
        public void KeyboardSettingsGetTheThreeRowsAndARebindLandsInTheCfgEntry()
        {
            var settings = new GameObject("KeyboardMouseSettings").AddComponent<KeyboardMouseSettings>();
            settings.Initialize();
            var labels = settings.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text).ToList();
            Assert.Contains("Oathbound: spell selector", labels);
            Assert.Contains("Oathbound: class ability", labels);
            Assert.Contains("Oathbound: call companion", labels);

            Transform row = settings.transform.Find("Keys/OathboundKey_OathboundSpellSelector");
            // Clicking the row's button starts a rebind. The next key press, G, is written to the
            // cfg file.
            row.GetComponentInChildren<Button>().onClick.Invoke();
            Input.Press(KeyCode.G);
            Frames(2);
            Assert.Contains("SpellSelector = G", File.ReadAllText(CfgFile));
        }
    }
}
