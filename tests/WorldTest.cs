using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using TMPro;
using UnityEngine;
using Warrior.Mod;
using Xunit;

// The world is static (one plug-in, one ZNet): no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Warrior.Tests
{
    /// <summary>Boots the stand-in world and loads the plug-in through the loader, as the example does.</summary>
    public abstract class WorldTest : IDisposable
    {
        protected readonly Player Player;
        protected readonly Plugin Plugin;

        protected WorldTest()
        {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "warrior-tests", Guid.NewGuid().ToString("N"));
            Player = GameWorld.Start();
            Plugin = (Plugin)Chainloader.LoadPlugins(typeof(Plugin).Assembly).Single();
            EngineLoop.Run(3);
        }

        public void Dispose() => GameWorld.Stop();

        protected static void Frames(int count) => EngineLoop.Run(count);

        protected static string HudText(string name) =>
            Hud.instance.transform.Find("hudroot/OathboundProgress/" + name).GetComponent<TMP_Text>().text;
    }
}
