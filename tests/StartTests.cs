/*
 * Boots the world and checks that the plug-in turns on, patches Character.ApplyDamage, places an
 * Oathstone and shows the HUD lines for a player with no oath, then checks that destroying its
 * object undoes this.
 */
using System.Linq;
using HarmonyLib;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    public class StartTests : WorldTest
    {
        [Fact]
        public void PluginStartsPatchesRaisesTheStoneShowsNoOathAndUnpatchesOnDestroy()
        {
            Frames(60);
            Assert.True(Plugin.enabled);
            Assert.Contains(Harmony.GetAllPatchedMethods(), m => m.DeclaringType == typeof(Character) && m.Name == "ApplyDamage");
            Assert.Contains(UnityEngine.Object.FindObjectsByType<Oathstone>(UnityEngine.FindObjectsSortMode.None), s => s != null);
            Assert.Equal("No oath", HudText("ClassLevel"));
            Assert.Equal("Visit an Oathstone", HudText("Experience"));

            // One frame after its object is destroyed, no Harmony patch owned by Plugin.Id may
            // remain and the HUD progress element must be gone.
            UnityEngine.Object.Destroy(Plugin.gameObject);
            Frames(1);
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains(Plugin.Id));
            Assert.Null(Hud.instance.transform.Find("hudroot/OathboundProgress"));
        }
    }
}
