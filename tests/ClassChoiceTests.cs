/*
 * Tests for choosing a class in a running world: where the Oathstone is placed and when using it
 * opens the class screen, how a client without server settings falls back to a local stone, and
 * the inventory Classes button in menu mode. They also cover taking an oath through the picker,
 * unlock messages and refused armour. Each test drives the WorldTest player and then waits frames
 * so the UI and plugin can react. Screen, Find and Label locate the screen canvas and its children
 * by name. OpenAtStone and TakeOath chain the usual path: use the stone, pick a class row, then
 * click the action button.
 */
using System.Linq;
using BepInEx.Bootstrap;
using Jotunn.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    /// <summary>Choosing a class: the Oathstone, the Classes button, taking an oath, unlocking classes, equipment rules.</summary>
    public class ClassChoiceTests : WorldTest
    {
        /// <summary>
        /// Key of the player's custom data entry that holds the saved progression; tests read the
        /// raw string to check the active oath and unlocks.
        /// </summary>
        private const string SaveKey = "local.warrior.rpg.progression";

        [Fact]
        public void StoneNearTheTempleOpensTheClassScreenOnlyInReach()
        {
            // Sixty frames give the plugin time to place the stone; Single fails the test if there
            // is not exactly one stone or one site.
            Frames(60);
            Oathstone stone = Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).Single();
            float fromTemple = Vector3.Distance(stone.transform.position, Object.FindObjectsByType<OathstoneSite>(FindObjectsSortMode.None).Single().transform.position);
            // The stone must stand between 17 and 21 units from its site.
            Assert.InRange(fromTemple, 17f, 21f);
            Assert.Equal("Oathstone\n[<color=yellow><b>E</b></color>] Commune", stone.GetHoverText());

            // The player has not been moved yet, so this first use is refused; the next line
            // brings the player within 2 units.
            Assert.False(stone.Interact(Player, false, false));
            Player.transform.position = stone.transform.position + new Vector3(0f, 0f, 2f);
            // With the inventory open, use is refused even in reach, and neither a screen nor a
            // message appears.
            InventoryGui.instance.Show();
            Assert.False(stone.Interact(Player, false, false));
            // One frame lets any screen that would open appear before checking that none did.
            Frames(1);
            Assert.Null(Screen());
            Assert.Empty(MessageHud.instance.m_shown);

            InventoryGui.instance.Hide();
            // Once the inventory is hidden, the same use in reach succeeds and opens the picker on
            // the next frame.
            Assert.True(stone.Interact(Player, false, false));
            Frames(1);
            Assert.Equal("Choose your oath", Label(Screen(), "Invitation"));
        }

        [Fact]
        public void ClientWithoutServerSettingsIsToldAndKeepsALocalStoneUntilTheNetworkedOneArrives()
        {
            // Restarts the world as a non-server client connected with id 7, so the plugin loads
            // without settings from a server.
            GameWorld.Stop();
            GameWorld.Start();
            ZNet.instance.m_isServer = false;
            ZNet.instance.Connect(7);
            var plugin = (Plugin)Chainloader.LoadPlugins(typeof(Plugin).Assembly).Single();
            // Without synchronized settings the client reports no class access in a message and on
            // the HUD, and places no stone.
            EngineLoop.Run(310, 0.1f);
            Assert.Contains((MessageHud.MessageType.TopLeft, "No Oathbound class access - see the mod log"), MessageHud.instance.m_shown);
            Assert.Equal("No class access", HudText("Experience"));
            Assert.Empty(Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None));

            // Synchronizing the plugin's own config stands in for settings arriving; afterwards a
            // stone appears with no ZNetView, so it exists only on this client.
            SynchronizationManager.Instance.Synchronize(plugin.Config, plugin.Config);
            EngineLoop.Run(160, 0.1f);
            Oathstone local = Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).Single();
            Assert.Null(local.GetComponent<ZNetView>());

            // A ZDO with the stone prefab's hash at the same spot gives the networked stone;
            // Single then proves the local one was replaced rather than kept beside it.
            ZDOMan.instance.CreateNewZDO(local.transform.position, "WarriorOathstone".GetStableHashCode());
            Frames(3);
            Assert.NotNull(Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).Single().GetComponent<ZNetView>());
        }

        [Fact]
        public void ClassesButtonInMenuModeOpensTheScreenAnywhere()
        {
            // The access mode is changed before the world restarts and the plugin loads, so the
            // plugin reads MenuButton at load.
            Plugin.Config.Bind("Classes", "AccessMode", ClassAccessMode.Oathstone).Value = ClassAccessMode.MenuButton;
            GameWorld.Stop();
            Player player = GameWorld.Start();
            Chainloader.LoadPlugins(typeof(Plugin).Assembly);
            Frames(60);
            // In menu mode no stone is placed and the HUD hint points to the inventory instead.
            Assert.Empty(Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None));
            Assert.Equal("Open inventory > Classes", HudText("Experience"));

            InventoryGui.instance.Show();
            Frames(1);
            // The button is found by its object name; clicking it hides the inventory and opens
            // the picker two frames later.
            Button classes = InventoryGui.instance.GetComponentsInChildren<Button>().Single(b => b.name == "OathboundClasses");
            Assert.True(classes.interactable);
            classes.onClick.Invoke();
            Frames(2);
            Assert.False(InventoryGui.IsVisible());
            Assert.Equal("Choose your oath", Label(Screen(), "Invitation"));

            // The unlock message in menu mode names the inventory button, where stone mode names
            // the Oathstone.
            Give(player, "THSwordKrom");
            Assert.Contains((MessageHud.MessageType.TopLeft, "Highlander unlocked! Choose your new oath in inventory > Classes."), MessageHud.instance.m_shown);

            // After the player dies, the Classes button is shown but no longer interactable.
            player.OnDeath();
            Frames(1);
            InventoryGui.instance.Show();
            Frames(1);
            Assert.False(classes.interactable);
        }

        [Fact]
        public void TakingAnOathSavesItAndShowsItOnTheBar()
        {
            Transform screen = OpenAtStone();
            TakeOath(screen, "Valkyrie");
            Assert.Contains((MessageHud.MessageType.TopLeft, "Valkyrie oath active. Each class keeps its own progress."), MessageHud.instance.m_shown);
            // The saved entry's second field holds the chosen class id in lower case.
            Assert.StartsWith("7|valkyrie|", Player.m_customData[SaveKey]);
            Assert.Equal("Valkyrie · Lv 1", HudText("ClassLevel"));
        }

        [Fact]
        public void PickerShowsLockedOathsEmptySearchesAndBackOnlyWithAClass()
        {
            Transform screen = OpenAtStone();
            // Back is absent until the player has a class to return to; Find returns null for it.
            Assert.Null(Find<Button>(screen, "Back"));
            // A search that matches no class shows the NoClasses text.
            Find<TMP_InputField>(screen, "ClassSearch").text = "no such oath";
            Frames(1);
            Assert.True(Find<TMP_Text>(screen, "NoClasses").gameObject.activeSelf);
            Assert.StartsWith("No matching oaths.", Label(screen, "NoClasses"));

            Find<TMP_InputField>(screen, "ClassSearch").text = "";
            // The search is cleared before switching filters; the filter at index 2 shows a locked
            // oath whose take button is disabled and labelled as locked.
            Find<Button>(screen, "ClassFilter-2").onClick.Invoke();
            Frames(1);
            Assert.Equal("LOCKED OATH", Label(screen, "State"));
            Assert.Equal("Equip a pair of dual-wielded axes to unlock.", Label(screen, "UnlockText"));
            Button locked = Find<Button>(screen, "TakeOath");
            Assert.False(locked.interactable);
            Assert.Equal("Oath locked", locked.GetComponentInChildren<TMP_Text>().text);

            // The filter at index 0 lists Ranger; after taking it, ChangeOath reopens the picker,
            // which now has Back.
            Find<Button>(screen, "ClassFilter-0").onClick.Invoke();
            TakeOath(screen, "Ranger");
            Find<Button>(Screen(), "ChangeOath").onClick.Invoke();
            Frames(1);
            Assert.NotNull(Find<Button>(Screen(), "Back"));
        }

        [Fact]
        public void OathListScrollsOneStepPerWheelNotch()
        {
            Transform screen = OpenAtStone();
            var events = new GameObject("EventSystem");
            events.AddComponent<UnityEngine.EventSystems.EventSystem>();
            // One wheel tick is set to 120 so a scroll delta of -120 is exactly one notch.
            events.AddComponent<UnityEngine.EventSystems.BaseInputModule>().scrollDeltaPerTick = 120f;
            ScrollRect list = Find<ScrollRect>(screen, "Classes");
            float top = list.content.anchoredPosition.y;
            list.OnScroll(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { scrollDelta = new Vector2(0f, -120f) });
            // One notch moves the content up by 144 units, compared to three decimal places.
            Assert.Equal(top + 144f, list.content.anchoredPosition.y, 3);
        }

        [Fact]
        public void EquippingAGreatswordOrCarryingADragonTearUnlocksItsClass()
        {
            // Equipping the greatsword unlocks Highlander; the dragon tear only needs to be
            // carried, and its unlock shows after one frame.
            Give(Player, "THSwordKrom");
            Assert.Contains((MessageHud.MessageType.TopLeft, "Highlander unlocked! Choose your new oath at the Oathstone."), MessageHud.instance.m_shown);
            Player.GetInventory().AddItem(ZNetScene.instance.GetPrefab("DragonTear"));
            Frames(1);
            Assert.Contains((MessageHud.MessageType.TopLeft, "Dragonsworn unlocked! Choose your new oath at the Oathstone."), MessageHud.instance.m_shown);
            // Each unlocked class gets its own entry in the save string, starting with its id
            // followed by zero.
            Assert.Contains("highlander:0:", Player.m_customData[SaveKey]);
            Assert.Contains("dragonsworn:0:", Player.m_customData[SaveKey]);
        }

        [Fact]
        public void RefusedArmourIsStoppedWithItsMessageAndComesOffOnceRefused()
        {
            // The iron chest is worn before the oath; taking the Mage oath takes it off by the
            // next frame.
            ItemDrop.ItemData iron = Give(Player, "ArmorIronChest");
            Assert.True(iron.m_equipped);
            TakeOath(OpenAtStone(), "Mage");
            Frames(1);
            Assert.False(iron.m_equipped);

            // Equipping it again is refused, and the refusal message names the class rule.
            Assert.False(Player.EquipItem(iron));
            Assert.False(iron.m_equipped);
            Assert.Contains((MessageHud.MessageType.TopLeft, "Mage wears hide and cloth, not metal armour."), MessageHud.instance.m_shown);
        }

        /// <summary>The class screen's canvas, or null while none is shown.</summary>
        private static Transform Screen() =>
            Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None).SingleOrDefault(c => c.name == "OathboundTree")?.transform;

        /// <summary>
        /// Returns the first child of that type and name, or null, which lets tests assert that an
        /// element is absent.
        /// </summary>
        private static T Find<T>(Transform root, string name) where T : Component =>
            root.GetComponentsInChildren<T>().FirstOrDefault(c => c.name == name);

        /// <summary>
        /// Relies on Find, so the named text must exist or this throws.
        /// </summary>
        private static string Label(Transform root, string name) => Find<TMP_Text>(root, name).text;

        /// <summary>Walks up to the stone and uses it, as the Use key does.</summary>
        private Transform OpenAtStone()
        {
            // Waits for the stone to be placed, moves the player 2 units from it along z and
            // asserts that use succeeds before returning the screen.
            Frames(60);
            Oathstone stone = Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).Single();
            Player.transform.position = stone.transform.position + new Vector3(0f, 0f, 2f);
            Assert.True(stone.Interact(Player, false, false));
            Frames(1);
            return Screen();
        }

        /// <summary>Picks the class's row in the picker and clicks its action button.</summary>
        private static void TakeOath(Transform screen, string className)
        {
            // The row is matched by its ClassRow- name prefix and its Name label; Single fails if
            // the class is missing or listed twice.
            screen.GetComponentsInChildren<Button>().Single(b => b.name.StartsWith("ClassRow-") && Label(b.transform, "Name") == className).onClick.Invoke();
            Frames(1);
            // The first wait lets the row selection update the action button before it is clicked;
            // the second lets the oath take effect.
            Find<Button>(screen, "TakeOath").onClick.Invoke();
            Frames(2);
        }

        /// <summary>
        /// Adds the prefab to the inventory and equips it without checking the result, so callers
        /// check m_equipped themselves.
        /// </summary>
        private static ItemDrop.ItemData Give(Player player, string prefab)
        {
            ItemDrop.ItemData item = player.GetInventory().AddItem(ZNetScene.instance.GetPrefab(prefab));
            player.EquipItem(item);
            return item;
        }
    }
}
