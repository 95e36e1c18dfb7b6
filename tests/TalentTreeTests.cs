/*
 * Drives the Oathstone talent tree end to end. Each test respawns the local player with a given
 * progression save, moves it beside the stone and interacts. It then reads and clicks the tree's
 * UI by transform path. The save string ends with the comma-separated learned talent ids, so
 * buying and refunding are checked against it, together with the points label and max health.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Warrior.Core;
using Warrior.Mod;
using Xunit;

namespace Warrior.Tests
{
    public class TalentTreeTests : WorldTest
    {
        /// <summary>
        /// Key under which the player's m_customData holds the progression save.
        /// </summary>
        private const string SaveKey = "local.warrior.rpg.progression";

        [Fact]
        public void OathstoneOpensTheActiveClassTreeWithItsNodesLinksAndPoints()
        {
            OpenTree("7|huscarl|huscarl:450:u_root");
            Transform panel = Panel(), content = panel.Find("TreeView/TreeContent");
            Assert.Equal("Huscarl · Level 4", Label("Title"));
            Assert.Equal("2 talent points available", Label("Points"));
            // Every huscarl talent needs a node named by its id, and learned nodes carry a Learned
            // child.
            Assert.All(Classes.Find("huscarl").Talents, t => Assert.NotNull(content.Find(t.Id)));
            Assert.NotNull(content.Find("Link-u_breath"));
            Assert.NotNull(content.Find("u_root/Learned"));
            Assert.Null(content.Find("u_breath/Learned"));
            Assert.True(Node("u_root").anchoredPosition.y > Node("u_breath").anchoredPosition.y);
            Frames(5);
            // Five more frames must not rebuild the panel: the same transform is found again.
            Assert.Same(panel, Panel());
            Click("ChangeOath");
            Assert.Equal("Choose your oath", Label("Invitation"));
        }

        [Fact]
        public void ClickingANodeBuysSavesAndGrowsTheBarOrTheTooltipSaysWhyNot()
        {
            Player hero = OpenTree("7|huscarl|huscarl:450:");
            // u_mend is clicked before its prerequisite is learned, so the purchase fails: the
            // tooltip gives the reason, and points and health stay at 3 and 25.
            Hover("u_mend");
            Click("TreeView/TreeContent/u_mend");
            Assert.Equal("Requires Second Breath.", Label("TalentTooltip/Status"));
            Assert.Equal("Campaign Veteran", Label("TalentTooltip/Title"));
            Assert.Equal("3 talent points available", Label("Points"));
            Assert.Equal(25f, hero.GetMaxHealth());
            // Bought in prerequisite order, all three succeed and use up all 3 points, and the
            // save lists them in the order bought.
            foreach (string id in new[] { "u_root", "u_breath", "u_mend" }) Click("TreeView/TreeContent/" + id);
            Assert.Equal("7|huscarl|huscarl:450:u_root,u_breath,u_mend", hero.m_customData[SaveKey]);
            Assert.Equal("0 talent points available", Label("Points"));
            Assert.Equal(30f, hero.GetMaxHealth());
            Assert.Equal("Learned", Label("TalentTooltip/Status"));
            // Leaving the node removes the tooltip after a frame.
            Panel().Find("TreeView/TreeContent/u_mend").GetComponent<TalentHover>().OnPointerExit(new PointerEventData(null));
            Frames(1);
            Assert.Null(Panel().Find("TalentTooltip"));
            Hover("u_guard");
            // With no points left, u_guard reports the missing point.
            Assert.Equal("Requires 1 talent point.", Label("TalentTooltip/Status"));
        }

        [Fact]
        public void RespecAsksOnceThenRefundsEveryTalentAndSaves()
        {
            Player hero = OpenTree("7|huscarl|huscarl:450:u_root,u_breath,u_mend");
            Assert.Equal(30f, hero.GetMaxHealth());
            // The first click only arms a confirmation, so the save is still unchanged.
            Click("Respec");
            Assert.Equal("Confirm respec", Label("Respec/Label"));
            Assert.Equal("Refund all 3 talents?", Label("RespecHint"));
            Assert.Equal("7|huscarl|huscarl:450:u_root,u_breath,u_mend", hero.m_customData[SaveKey]);
            // The second click refunds all three talents: the list empties, 3 points return and
            // max health drops back to 25.
            Click("Respec");
            Assert.Equal("7|huscarl|huscarl:450:", hero.m_customData[SaveKey]);
            Assert.Equal("3 talent points available", Label("Points"));
            Assert.Equal("Respec", Label("Respec/Label"));
            Assert.Equal(25f, hero.GetMaxHealth());
        }

        [Fact]
        public void TreeViewDragsAndZoomsWithinItsBounds()
        {
            OpenTree("7|huscarl|huscarl:450:");
            var navigation = Panel().Find("TreeView").GetComponent<TreeNavigation>();
            RectTransform content = navigation.Content;
            Hover("u_root");
            // A scroll of 30 sets the zoom to 1.5, and one frame later the tooltip opened above is
            // gone.
            navigation.OnScroll(new PointerEventData(null) { scrollDelta = new Vector2(0f, 30f) });
            Assert.Equal(1.5f, navigation.Zoom);
            Assert.Equal(Vector3.one * 1.5f, content.localScale);
            Frames(1);
            Assert.Null(Panel().Find("TalentTooltip"));
            // The oversized horizontal drag is clamped: 2500 × 1.5 = 3750, minus the 976 view
            // leaves 2774, half is 1387, plus 90 gives 1477. The -200 vertical move stays in
            // bounds.
            var drag = new PointerEventData(null) { delta = new Vector2(30000f, -200f) };
            navigation.OnBeginDrag(drag);
            navigation.OnDrag(drag);
            navigation.OnEndDrag(drag);
            // Half the overflow of the 2500-wide web at 1.5 in the 976-wide view, plus the 90 margin.
            Assert.Equal(new Vector2(1477f, -200f), content.anchoredPosition);
            // Scrolling back down clamps the zoom at Minimum and moves the content back to zero.
            navigation.OnScroll(new PointerEventData(null) { scrollDelta = new Vector2(0f, -30f) });
            Assert.Equal(TreeNavigation.Minimum, navigation.Zoom);
            Assert.Equal(Vector2.zero, content.anchoredPosition);
        }

        [Fact]
        public void CloseEscapeOrLeavingShutsTheTreeAndGivesInputBackAfterAMoment()
        {
            Player hero = OpenTree("7|huscarl|huscarl:450:");
            Vector3 at = hero.transform.position;
            // W is held while the tree is open; five frames later the hero has not moved and the
            // cursor is unlocked.
            Input.Press(KeyCode.W);
            Frames(5);
            Assert.Equal(at, hero.transform.position);
            Assert.Equal(CursorLockMode.None, ZCursor.LockState);
            GameObject canvas = Panel().parent.gameObject;
            Click("Close");
            Assert.False(canvas.activeSelf);
            Assert.False(hero.TakeInput());
            // Input stays blocked briefly after closing. After 15 frames it returns, the cursor
            // locks, and the still-held W moves the hero.
            Frames(15);
            Assert.True(hero.TakeInput());
            Assert.Equal(CursorLockMode.Locked, ZCursor.LockState);
            Assert.NotEqual(at, hero.transform.position);
            Input.Release(KeyCode.W);

            Assert.True(Stone().Interact(hero, false, false));
            Frames(1);
            Assert.True(canvas.activeSelf);
            Input.Press(KeyCode.Escape);
            Frames(1);
            Input.Release(KeyCode.Escape);
            Assert.False(canvas.activeSelf);

            Assert.True(Stone().Interact(hero, false, false));
            Frames(1);
            // Moving 30 units away from the stone closes the tree on the next frame.
            hero.transform.position += new Vector3(0f, 0f, 30f);
            Frames(1);
            Assert.False(canvas.activeSelf);
        }

        /// <summary>
        /// The game spawns the loaded character with its saved custom data; it walks up to the
        /// oathstone and uses it.
        /// </summary>
        private static Player OpenTree(string save)
        {
            Vector3 at = Player.m_localPlayer.transform.position;
            // The old player is destroyed and a fresh Player prefab is spawned at its position,
            // with the save set before any frame runs.
            Object.Destroy(Player.m_localPlayer.gameObject);
            var hero = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), at, Quaternion.identity).GetComponent<Player>();
            hero.m_customData[SaveKey] = save;
            Player.m_localPlayer = hero;
            Frames(2);
            Oathstone stone = Stone();
            // Two units from the stone is close enough for Interact to return true, which is
            // asserted.
            hero.transform.position = stone.transform.position + new Vector3(0f, 0f, 2f);
            Assert.True(stone.Interact(hero, false, false));
            Frames(1);
            return hero;
        }

        private static Oathstone Stone() =>
            Object.FindObjectsByType<Oathstone>(FindObjectsSortMode.None).First(s => s != null);

        private static Transform Panel() =>
            Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None).Single(c => c != null && c.name == "OathboundTree")
                .transform.Find("OathboundTalents");

        private static RectTransform Node(string id) => (RectTransform)Panel().Find("TreeView/TreeContent/" + id);

        private static string Label(string path) => Panel().Find(path).GetComponent<TMP_Text>().text;

        private static void Click(string path)
        {
            // onClick is invoked directly, then one frame lets the UI refresh.
            Panel().Find(path).GetComponent<Button>().onClick.Invoke();
            Frames(1);
        }

        private static void Hover(string id) =>
            Node(id).GetComponent<TalentHover>().OnPointerEnter(new PointerEventData(null) { position = new Vector2(960f, 540f) });
    }
}
