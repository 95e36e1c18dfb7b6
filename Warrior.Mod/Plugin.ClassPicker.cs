/*
 * Runs the local player's per-frame class combat upkeep and builds the class ("oath") picker
 * inside _treePanel. The combat upkeep covers bleed damage over time, dodge reactions, class-based
 * maximum health, stamina and eitr, and the death penalty with its later notice. CreateClassPicker
 * builds the static widgets and a fixed pool of rows once. FilterClasses then narrows
 * _classCatalogue into _classMatches, PaintClassRows maps the pooled rows onto whichever matches
 * sit under the scroll offset, and PreviewClass rebuilds the detail card and action button.
 * _classPreview holds the id being previewed and _state the active class and its progress. A death
 * penalty is written into player.m_customData under DeathNoticeKey by ApplyPlayerDeath and shown
 * and removed later by ShowDeathNotice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection.Emit;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod {
    public sealed partial class Plugin : BaseUnityPlugin {
        private void TickBleeds(Player player) {
            // Drops rend-death stamps whose 5-second window (set below) has passed.
            foreach (var zdoid in _rendDeaths.Where(p => Time.unscaledTime > p.Value).Select(p => p.Key).ToArray()) _rendDeaths.Remove(zdoid);
            // Iterates a snapshot so entries can be removed from _bleeds inside the loop.
            foreach (var pair in _bleeds.ToArray()) { var bleed = pair.Value;
                // This and the fire check run before the removal test below, so a target that has
                // just died is seen once here before its entry is dropped.
                if (bleed.Talent == "b_rend" && bleed.ClassId == _state.ClassId && bleed.Target != null && bleed.Target.GetHealth() <= 0f) _rendDeaths[pair.Key] = Time.unscaledTime + 5f;
                if (bleed.Fire && bleed.ClassId == _state.ClassId && bleed.Target != null && bleed.Target.GetHealth() <= 0f) { var magic = new MageTuning(_state); if (magic.Pyres) MagePyre(player, bleed.Target, magic); }
                // A bleed ends once the class changes, its talent is gone, or the target is
                // missing, dead or no longer hostile.
                if (bleed.ClassId != _state.ClassId || !_state.Has(bleed.Talent) || bleed.Target == null || bleed.Target.GetHealth() <= 0f || !EnemyHit(player, bleed.Target)) { _bleeds.Remove(pair.Key); continue; }
                if (Time.unscaledTime < bleed.NextTick) continue;
                // Remaining is decremented before the hit, and the entry is removed at zero, yet
                // that last hit still lands. A bleed with Remaining 3 therefore deals three hits,
                // 2 seconds apart.
                bleed.NextTick = Time.unscaledTime + 2f; if (--bleed.Remaining == 0) _bleeds.Remove(pair.Key);
                DealBonusHit(player, bleed.Target, bleed.TickDamage, true, fire: bleed.Fire); } }
        /// <summary>
        /// Applies one unblockable, undodgeable ranged hit from the player toward the enemy. It
        /// does nothing for a dead or non-hostile target or for damage of zero or less.
        /// </summary>
        private void DealBonusHit(Player player, Character enemy, float damage, bool bleed, bool piercing = false,
                                  bool fire = false, bool lightning = false, bool frost = false) {
            if (enemy == null || enemy.GetHealth() <= 0f || !EnemyHit(player, enemy) || damage <= 0f) return;
            var hit = new HitData { m_point = enemy.GetCenterPoint(), m_dir = (enemy.transform.position - player.transform.position).normalized,
                                    m_ranged = true, m_blockable = false, m_dodgeable = false };
            // Only one damage type is set, chosen in the order fire, frost, lightning, bleed
            // (generic damage), pierce, then blunt. A call with both fire and bleed set therefore
            // deals only fire damage.
            if (fire) hit.m_damage.m_fire = damage;
            else if (frost) hit.m_damage.m_frost = damage;
            else if (lightning) hit.m_damage.m_lightning = damage;
            else if (bleed) hit.m_damage.m_damage = damage;
            else if (piercing) hit.m_damage.m_pierce = damage; else hit.m_damage.m_blunt = damage;
            // Setting the attacker credits the hit to the player.
            hit.SetAttacker(player); enemy.Damage(hit); }
        /// <summary>
        /// Ids unknown to Classes get an empty progress record instead of a lookup in _state.
        /// </summary>
        private Warrior.Core.ClassProgress PickerProgress(ClassDefinition c) => Classes.Find(c.Id) != null ? _state.GetClassProgress(c.Id) : new ClassProgress();
        /// <summary>
        /// Ids unknown to Classes always count as locked.
        /// </summary>
        private bool PickerUnlocked(ClassDefinition c) => Classes.Find(c.Id) != null && _state.IsUnlocked(c.Id);
        /// <summary>
        /// Destroy takes effect only at the end of the frame, so each child is deactivated first to
        /// keep it from overlapping the widgets rebuilt in the same frame.
        /// </summary>
        private static void ClearPickerChildren(Transform parent) { foreach (Transform child in parent) { var child_go = child.gameObject; child_go.SetActive(false); UnityEngine.Object.Destroy(child_go); } }
        /// <summary>
        /// FilterClasses runs last because it needs the list content, empty and count labels,
        /// detail card and action area created here.
        /// </summary>
        private void CreateClassPicker() {
            Text(_treePanel, "Invitation", "Choose your oath", 32f, 76f, 976f, 38f, 27f, _headingSkin, Amber, TextAlignmentOptions.Left);
            Text(_treePanel, "Description", "Every oath keeps its own progress. Only your active class earns EXP.",
                32f, 116f, 976f, 26f, 18f, _bodySkin, Pale, TextAlignmentOptions.Left);
            // Old filter buttons are forgotten so that rebuilding the picker does not recolour
            // stale ones.
            CreateClassSearch(); _classFilters.Clear();
            string[] filterNames = { "All", "Available", "Locked" };
            // Copying i into filter gives each button its own index, with 0 All, 1 Available and 2
            // Locked, matching the test in FilterClasses.
            for (int i = 0; i < filterNames.Length; i++) { int filter = i; _classFilters.Add(Button(_treePanel, "ClassFilter-" + i, filterNames[i], 32 + i * 122, 197f, 114f, 32f, true, () => { _classFilter = filter; FilterClasses(); })); }
            _classScroll = PickerScroll(_treePanel, "Classes", 32f, 242f, 350f, ClassListHeight, 144f); _classContent = _classScroll.content;
            // The pool covers the viewport plus two spare rows for partly visible rows at either
            // edge. A 400-high list with 72-high rows gives ceil(5.56) = 6, plus 2, for 8 rows,
            // however many classes exist.
            _classRows.Clear(); for (int i = 0; i < Mathf.CeilToInt(ClassListHeight / ClassRowHeight) + 2; i++) {
                // The click reads whatever definition the row currently shows. Hidden rows have a
                // null Definition, so clicking them does nothing.
                var row = new ClassRow(); var button = Button(_classContent, "ClassRow-" + i, "", 0, 0, 350f, 64f, true, () => { if (row.Definition != null) PreviewClass(row.Definition); });
                // The default label is removed because each row draws its own name and status
                // text.
                UnityEngine.Object.Destroy(button.transform.Find("Label").gameObject); row.Rect = (RectTransform)button.transform; row.Background = button.GetComponent<Image>();
                // The accent bar is enabled only on the previewed row, in PaintClassRows.
                row.Accent = Skin(Rect(row.Rect, "Selection", 0f, 7f, 3f, 50f), _barSkin, Amber);
                row.Icon = Skin(Rect(row.Rect, "Icon", 12f, 11f, 42f, 42f), null, Color.white); row.Icon.preserveAspect = true;
                row.Name = Text(row.Rect, "Name", "", 66f, 6f, 270f, 29f, 22f, _bodySkin, Amber, TextAlignmentOptions.Left); row.Name.textWrappingMode = TextWrappingModes.NoWrap; row.Name.overflowMode = TextOverflowModes.Ellipsis;
                row.Status = Text(row.Rect, "Status", "", 66f, 35f, 270f, 22f, 16f, _detailSkin, Pale, TextAlignmentOptions.Left); row.Status.textWrappingMode = TextWrappingModes.NoWrap; row.Status.overflowMode = TextOverflowModes.Ellipsis; _classRows.Add(row); }
            // Scrolling reassigns the pooled rows to new matches.
            _classScroll.onValueChanged.AddListener(_ => PaintClassRows());
            _classEmpty = Text(_treePanel, "NoClasses", "No matching oaths.\nTry a different search or filter.", 48f, 648f, 320f, 85f,
                20f, _bodySkin, Pale, TextAlignmentOptions.Center);
            _classCount = Text(_treePanel, "ClassCount", "", 32f, 678f, 350f, 24f, 15f, _detailSkin, Pale, TextAlignmentOptions.Left);
            _classDetails = Rect(_treePanel, "ClassDetails", 430f, 160f, 578f, 446f); Skin(_classDetails, _cardSkin, new Color(0f, 0, 0, .38f));
            _classAction = Rect(_treePanel, "ClassAction", 430f, 617f, 578f, 55f);
            // Back is offered only when a class definition exists to return to.
            Button(_treePanel, "Close", "Close", 822f, 699f, 186f, 32f, true, CloseTree); if (_state.Definition != null) Button(_treePanel, "Back", "Back to tree", 592f, 699f, 214f, 32f, true, () => _choosingClass = false);
            FilterClasses();
        }
        /// <summary>
        /// Assembles a TMP_InputField by hand, with a masked text area, a text component and a
        /// placeholder, and filters the list on each change.
        /// </summary>
        private void CreateClassSearch() {
            var root = Rect(_treePanel, "ClassSearch", 32f, 156f, 350f, 30f); var bg = Skin(root, _cardSkin, new Color(0, 0, 0, .7f)); bg.raycastTarget = true;
            var field = root.gameObject.AddComponent<TMP_InputField>(); var area = Rect(root, "TextArea", 10f, 2f, 330f, 26f); area.gameObject.AddComponent<RectMask2D>();
            var text = Text(area, "Text", "", 0f, 0f, 330f, 26f, 18f, _bodySkin, Pale, TextAlignmentOptions.Left); text.textWrappingMode = TextWrappingModes.NoWrap;
            var ph = Text(area, "Placeholder", "Search oaths…", 0f, 0f, 330f, 26f,
                18f, _bodySkin, new Color(.68f, .64f, .57f), TextAlignmentOptions.Left);
            field.textViewport = area; field.textComponent = text; field.placeholder = ph; field.targetGraphic = bg; field.lineType = TMP_InputField.LineType.SingleLine; field.characterLimit = 100;
            field.richText = false; field.caretColor = Amber; field.customCaretColor = true; field.selectionColor = new Color(.75f, .5f, .2f, .35f);
            // SetTextWithoutNotify restores the saved query without triggering FilterClasses while
            // the list widgets are still unbuilt.
            field.SetTextWithoutNotify(_classQuery); field.onValueChanged.AddListener(query => { _classQuery = query; FilterClasses(); }); }
        /// <summary>
        /// Builds a masked viewport with a vertical, clamped NotchScrollRect and a separate
        /// scrollbar 8 units to its right. The content starts at the viewport's size, so callers
        /// resize it to fit their items. The returned scroll starts at the top, since a normalized
        /// position of 1 is the top.
        /// </summary>
        private UnityEngine.UI.ScrollRect PickerScroll(Transform parent, string name, float x, float y, float width, float height, float sensitivity) {
            var viewport = Rect(parent, name, x, y, width, height); viewport.gameObject.AddComponent<RectMask2D>(); Skin(viewport, _cardSkin, new Color(0, 0, 0, .25f)).raycastTarget = true;
            var content = Rect(viewport, "Content", 0f, 0f, width, height); var scroll = viewport.gameObject.AddComponent<NotchScrollRect>();
            scroll.content = content; scroll.viewport = viewport; scroll.horizontal = false; scroll.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped; scroll.scrollSensitivity = sensitivity; scroll.decelerationRate = .08f;
            var barRoot = Rect(parent, name + "Scrollbar", x + width + 8f, y, 18f, height); Skin(barRoot, _cardSkin, new Color(.08f, .07f, .05f, .9f)).raycastTarget = true;
            // The handle stretches over the sliding area, and the Scrollbar sets its size and
            // position from that area.
            var area = Rect(barRoot, "SlidingArea", 3f, 3f, 12f, height - 6f); var handle = Rect(area, "Handle", 0f, 0f, 0f, 0f); handle.anchorMin = Vector2.zero; handle.anchorMax = Vector2.one; handle.offsetMin = handle.offsetMax = Vector2.zero;
            var handleImage = Skin(handle, _barSkin, Amber); handleImage.raycastTarget = true; var bar = barRoot.gameObject.AddComponent<Scrollbar>();
            // Turning navigation off keeps keyboard or controller navigation from selecting the
            // scrollbar.
            bar.handleRect = handle; bar.targetGraphic = handleImage; bar.direction = Scrollbar.Direction.BottomToTop; bar.navigation = new Navigation { mode = Navigation.Mode.None };
            barRoot.gameObject.AddComponent<OathScrollbarThumb>();
            scroll.verticalScrollbar = bar; scroll.verticalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.Permanent; scroll.verticalNormalizedPosition = 1f; return scroll; }
        /// <summary>
        /// Filter 0 keeps every class, while 1 keeps classes whose PickerUnlocked equals true and 2
        /// keeps those where it is false. The query is trimmed and matched case-insensitively as a
        /// substring of the name or description. An empty query matches everything, so " axe "
        /// searches for "axe".
        /// </summary>
        private void FilterClasses() {
            string query = _classQuery.Trim(); _classMatches = _classCatalogue.Where(c => (_classFilter == 0 || PickerUnlocked(c) == (_classFilter == 1)) && (query.Length == 0 || c.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || c.Description.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            // Content height is the match count times the row height, but never less than the
            // viewport. Twelve matches at 72 give 864. Movement is stopped and the list jumps to
            // the top, so a new filter always starts from the first match.
            if (_classContent == null) return; _classContent.sizeDelta = new Vector2(350f, Mathf.Max(ClassListHeight, _classMatches.Count * ClassRowHeight)); _classScroll.StopMovement(); _classScroll.verticalNormalizedPosition = 1f;
            _classEmpty.gameObject.SetActive(_classMatches.Count == 0);
            _classCount.text = _classMatches.Count + " of " + _classCatalogue.Count + " oaths";
            // The active filter button gets amber text on a white tint, and the others get pale
            // text on grey.
            for (int i = 0; i < _classFilters.Count; i++) { _classFilters[i].GetComponentInChildren<TMP_Text>().color = i == _classFilter ? Amber : Pale; _classFilters[i].GetComponent<Image>().color = i == _classFilter ? Color.white : new Color(.65f,.65f,.65f); }
            // The preview stays on the current class while it still matches, otherwise falls to
            // the active class, then to the first match. With no matches the preview id is cleared
            // and a placeholder is shown.
            var selected = _classMatches.FirstOrDefault(c => c.Id == _classPreview) ?? _classMatches.FirstOrDefault(c => c.Id == _state.ClassId) ?? _classMatches.FirstOrDefault(); if (selected != null) PreviewClass(selected); else { _classPreview = ""; ClearPickerChildren(_classDetails); ClearPickerChildren(_classAction); Text(_classDetails, "Empty", "No matching oath", 24f, 28f, 510f, 40f, 25f, _headingSkin, Pale, TextAlignmentOptions.Center); }
            // PreviewClass already repaints, so this call matters for the no-match case.
            PaintClassRows(); }
        private void PaintClassRows() {
            // The first visible index comes from the scroll offset. For example, an offset of 200
            // with rows 72 apart gives index 2, and row i then shows match first + i.
            if (_classContent == null) return; int first = Mathf.Max(0, Mathf.FloorToInt(_classContent.anchoredPosition.y / ClassRowHeight));
            // Rows beyond the last match are hidden and their Definition cleared.
            for (int i = 0; i < _classRows.Count; i++) { var row = _classRows[i]; int index = first + i; row.Rect.gameObject.SetActive(index < _classMatches.Count); if (index >= _classMatches.Count) { row.Definition = null; continue; }
                // Each row is placed at its absolute index inside the scrolling content, so it
                // lines up with the spot the scroll offset exposes.
                var def = _classMatches[index]; bool unlocked = PickerUnlocked(def), active = def.Id == _state.ClassId, selected = def.Id == _classPreview; row.Definition = def; row.Rect.anchoredPosition = new Vector2(0, -index * ClassRowHeight);
                row.Name.text = def.Name; row.Name.color = unlocked ? Amber : Pale; row.Status.text = !unlocked ? "Locked" : active ? "Level " + PickerProgress(def).Level + "  ·  Active oath" : "Level " + PickerProgress(def).Level;
                row.Background.color = selected ? new Color(1f, 0.82f, 0.55f) : new Color(.62f,.60f,.55f,.85f); row.Accent.enabled = selected; row.Icon.sprite = PickerClassIcon(def);
                row.Icon.color = unlocked ? Color.white : new Color(.5f, .5f, .5f); row.Icon.enabled = row.Icon.sprite != null; }
        }
        /// <summary>
        /// The icon comes from the ObjectDB item prefab named by c.Icon. It is null when ObjectDB
        /// or the prefab is absent, and callers then disable the image.
        /// </summary>
        private static Sprite PickerClassIcon(ClassDefinition c) => ObjectDB.instance?.GetItemPrefab(c.Icon)?.GetComponent<ItemDrop>()?.m_itemData.GetIcon();
        private static Sprite PickerIcon(Warrior.Core.Talent talent) => talent == null ? null : ObjectDB.instance?.GetItemPrefab(talent.Icon)?.GetComponent<ItemDrop>()?.m_itemData.GetIcon();
        /// <summary>
        /// Rebuilds the detail card and action button from scratch on every call. _classPreview is
        /// set first so the repaint at the end highlights this class.
        /// </summary>
        private void PreviewClass(ClassDefinition definition) {
            _classPreview = definition.Id; ClearPickerChildren(_classDetails); ClearPickerChildren(_classAction);
            var icon = Skin(Rect(_classDetails, "Emblem", 24f, 18f, 64f, 64f), null, Color.white); icon.sprite = PickerClassIcon(definition); icon.preserveAspect = true; icon.enabled = icon.sprite != null;
            var name = Text(_classDetails, "Name", definition.Name, 108f, 20f, 440f, 43f, 33f, _headingSkin, Amber, TextAlignmentOptions.Left); name.enableAutoSizing = true; name.fontSizeMin = 18; name.fontSizeMax = 33; name.textWrappingMode = TextWrappingModes.NoWrap;
            bool unlocked = PickerUnlocked(definition); bool active = definition.Id == _state.ClassId; var progress = PickerProgress(definition); Text(_classDetails, "State", !unlocked ? "LOCKED OATH" : active ? "YOUR ACTIVE OATH" : "AVAILABLE OATH",
                110f, 65f, 430f, 22f, 15f, _detailSkin, Pale, TextAlignmentOptions.Left);
            var scroll = PickerScroll(_classDetails, "Preview", 24f, 100f, 502f, 322f, 110f); var content = scroll.content; float y = 0f;
            // Stacks a heading and a body down the content using the running y. The heading takes
            // 31 and the body its measured height at width 502, at least 1.25 times the font size,
            // plus a 10 gap. A one-line body at size 20 therefore adds at least 25 + 10.
            void line(string heading, string body, float size, Color bodyColor) { var h = Text(content, heading, heading, 0, y, 502f, 30, 25f, _headingSkin, Amber); h.rectTransform.sizeDelta = new Vector2(502, 26); y += 31f; var t = Text(content, heading + "Text", body, 0, y, 502f, 220f, size, _bodySkin, bodyColor); t.ForceMeshUpdate(); var height = Mathf.Max(size * 1.25f, t.GetPreferredValues(body, 502f, 0f).y); t.rectTransform.sizeDelta = new Vector2(502, height); y += height + 10f; }
            line("Description", definition.Description, 21f, Pale);
            if (!unlocked) line("Unlock", definition.UnlockRequirement.Length > 0 ? definition.UnlockRequirement : "This oath has not been unlocked.", 19f, Amber);
            else { line("Progress", "Level " + progress.Level + "  ·  " + progress.Purchased.Count + " / " + definition.Talents.Count + " talents learned", 18f, Amber); float ratio = progress.Level == 80 ? 1f : (float)progress.ExperienceIntoLevel / progress.ExperienceForNextLevel; Skin(Rect(content, "XPTrack", 0, y, 498f, 7f), null, new Color(0f, 0f, 0f, .7f)); Skin(Rect(content, "XPFill", 0, y, 498f * ratio, 7f), _barSkin, Amber); y += 15f;
                line("Experience", progress.Level == 80 ? "Maximum level" : progress.ExperienceIntoLevel + " / " + progress.ExperienceForNextLevel + " EXP to level " + (progress.Level + 1), 16f, Pale); }
            if (definition.Branches.Count > 0) { line("BranchesHeading", "PATHS", 16f, Amber); line("Branches", string.Join("  ·  ", definition.Branches), 16f, Pale); }
            // Each capstone gets a 26-high icon and name row, the name growing if it wraps,
            // followed by an effect text that DefenseTree.Description builds from the class id and
            // current level.
            var capstones = definition.Talents.Where(t => t.Capstone).ToArray(); if (capstones.Length > 0) line("CapstonesHeading", "CAPSTONES", 16f, Amber); foreach (var talent in capstones) {
                var capstoneIcon = Skin(Rect(content, "Icon-" + talent.Id, 0, y, 26, 26), null, Color.white); capstoneIcon.sprite = PickerIcon(talent); capstoneIcon.preserveAspect = true; capstoneIcon.enabled = capstoneIcon.sprite != null;
                var capstoneName = Text(content, "Capstone-" + talent.Id, talent.Name, 42, y, 456f, 26, 19f, _bodySkin, Amber, TextAlignmentOptions.Left);
                capstoneName.ForceMeshUpdate(); float height = Mathf.Max(26f, capstoneName.GetPreferredValues(talent.Name, 456f, 0f).y); capstoneName.rectTransform.sizeDelta = new Vector2(456f, height);
                y += height + 5f;
                line("Effect-" + talent.Id, Warrior.Core.DefenseTree.Description(definition.Id, progress.Level, talent), 17f, Pale);
            }
            // The content is at least the 322 viewport height and scrolls to the top. The button
            // is interactable only for unlocked classes, and for the active class its label offers
            // a return to the tree.
            content.sizeDelta = new Vector2(502f, Mathf.Max(322f, y)); scroll.verticalNormalizedPosition = 1f; Button(_classAction, "TakeOath", active ? "Return to talent tree" : unlocked ? "Take this oath"
                : "Oath locked", 0f, 0f, 578f, 46f, unlocked, () => TakeOath(definition));
            PaintClassRows(); }
        /// <summary>
        /// The class bonuses are 0 while progress is disabled. They serve only to detect a change
        /// since the last call, so the reflective calls below run only when health, stamina or eitr
        /// bonuses differ.
        /// </summary>
        private void TickClassResources(Player player) {
            float health = CanProgress ? Warrior.Core.ClassResources.Health(_state) : 0f;
            float stamina = CanProgress ? Warrior.Core.ClassResources.Stamina(_state) : 0f;
            float eitr = CanProgress ? Warrior.Core.ClassMagic.Eitr(_state) : 0f;
            if (health == _lastClassHealth && stamina == _lastClassStamina && eitr == _spellLastEitr) return;
            _lastClassHealth = health; _lastClassStamina = stamina; _spellLastEitr = eitr;
            // The array holds boxed floats, not ints, because the casts below unbox them as float.
            // The invoked method fills the array through its parameters, and those totals become
            // the new maximums.
            var totals = new object[] { 0f, 0f, 0f }; FoodTotals.Invoke(player, totals);
            player.SetMaxHealth((float)totals[0], true); player.SetMaxStamina((float)totals[1], true);
            SetEitrMaximum.Invoke(player, new object[] { (float)totals[2], true });
        }
        /// <summary>
        /// Resets every per-class timed effect, bleed, weaken and spell state. It runs on class
        /// switch, on death, and on each combat tick while progress is disabled.
        /// </summary>
        private void CancelClassBuffs() {
            ResetDefenseVfxState();
            _defense.Clear();
            _combat.CancelBuffs();
            _vikings.CancelBuffs();
            _ranger.CancelBuffs();
            _martial.CancelBuffs();
            ClearMageState();
            ClearWarlockState();
            _bleeds.Clear();
            _weakened.Clear();
            _respiteUntil = 0d;
            _weightlessUntil = 0d;
            CancelSpell();
        }
        /// <summary>
        /// Returns false, changing nothing, unless the picker is open, progress is allowed, the
        /// player is within class access range and the target is unlocked and not already active.
        /// Stowing happens before the state switch, and buffs and equipment are reset only after it
        /// succeeds.
        /// </summary>
        private bool SwitchClass(string id) {
            if (!_open || !CanProgress || !ClassAccessInRange(Player.m_localPlayer, 0f)) return false;
            if (!_state.IsUnlocked(id) || _state.ClassId == id) return false;
            StowHunter();
            StowDragon();
            if (!_state.SwitchClass(id)) return false;
            CancelClassBuffs();
            EnforceClassEquipment(Player.m_localPlayer);
            // Clears the pending experience notice, respec confirmation, class-choosing flag,
            // navigation and tree stamp so nothing from the previous class carries over.
            _pendingExperienceNotice = 0; _confirmRespec = _choosingClass = false; _navigation = null; _treeStamp = "";
            Persist();
            Notify(_state.ClassName + " oath active. Each class keeps its own progress.");
            return true;
        }
        private void TickCombat(Player local) {
            // While progress is disabled, buffs are cancelled every frame and dodge tracking
            // reset.
            if (!CanProgress) { CancelClassBuffs(); _wasDodging = false; return; }
            TickDefense(local);
            // Berserker and highlander martial buffs last only while the matching weapon is held.
            if (_state.ClassId == "berserker" && !WieldsPairedAxes(local)) _martial.CancelBuffs();
            if (_state.ClassId == "highlander" && !WieldsGreatsword(local)) _martial.CancelBuffs();
            if (local.IsOnGround()) _combat.Land();
            TickBleeds(local);
            // Comparing with _wasDodging makes the dodge handlers fire once, on the frame a dodge
            // starts, not on every frame of it.
            bool dodging = local.InDodge(); TickVikings(local, dodging && !_wasDodging);
            // Martial stamina is regained on dodge only when the class weapon rule holds: paired
            // axes for berserker, a greatsword for highlander and a two-handed axe for breaker.
            // Other classes always pass.
            if (dodging && !_wasDodging) { _defense.Dodge(_state, Time.unscaledTime); ObserveDefenseReady(local); _combat.OnDodge(_state, Time.unscaledTime); _ranger.OnDodge(_state, Time.unscaledTime); if (_state.ClassId != "berserker" || WieldsPairedAxes(local))
                if (_state.ClassId != "highlander" || WieldsGreatsword(local)) if (_state.ClassId != "breaker" || WieldsTwoHandedAxe(local)) { float regained = _martial.OnDodge(_state, Time.unscaledTime, local.GetHealthPercentage()); if (regained > 0f) local.AddStamina(regained); } }
            _wasDodging = dodging; }
        /// <summary>
        /// True only when the second character exists, is not a player, is not tamed and BaseAI
        /// reports it hostile to the first. It gates every bonus hit and bleed.
        /// </summary>
        private static bool EnemyHit(Character player, Character attacker) => attacker != null && !attacker.IsPlayer() && !attacker.IsTamed() && BaseAI.IsEnemy(player, attacker);
        /// <summary>
        /// Runs only for the local, owned, still-alive player once the network is ready. The
        /// _penalizedDeaths marker is added before the penalty, so a repeat call for the same
        /// player does nothing.
        /// </summary>
        private void ApplyPlayerDeath(Player player) {
            if (!enabled || player != Player.m_localPlayer || player.IsDead() || !NetworkReady || !player.GetComponent<ZNetView>().IsOwner()
                || _penalizedDeaths.TryGetValue(player, out _)) return;
            // Without loaded state or an active class there is no progress to penalize.
            EnsurePlayer(player); if (_loadError != null || _state.Definition == null) return;
            _penalizedDeaths.Add(player, new DeathMarker()); int lost = _state.ApplyDeathPenalty(); _pendingExperienceNotice = 0; CancelClassBuffs(); CloseTree(); Persist();
            // The notice is stored as "ClassName:lost" in invariant culture, for example
            // "Berserker:250", and is only written when experience was actually lost.
            if (lost > 0) player.m_customData[DeathNoticeKey] = _state.ClassName + ":" + lost.ToString(CultureInfo.InvariantCulture);
            Logger.LogInfo(string.Format("{0} death penalty: -{1} EXP; level {2} retained; total {3}",
                _state.ClassName, lost, _state.Level, _state.Experience));
        }
        /// <summary>
        /// Waits until the player is alive, out of cutscenes and teleports and the message HUD
        /// exists. The notice stays stored until then.
        /// </summary>
        private void ShowDeathNotice(Player player) {
            if (player.IsDead() || player.GetHealth() <= 0f || player.InCutscene() || player.IsTeleporting() || MessageHud.instance == null) return;
            if (!player.m_customData.TryGetValue(DeathNoticeKey, out string notice)) return;
            // A name is read only from exactly two parts, and "Huscarl" is used otherwise. The
            // amount always comes from the last part.
            string[] parts = notice.Split(':'); string who = parts.Length == 2 ? parts[0] : "Huscarl";
            if (who == "Warrior") who = "Huscarl";
            // NumberStyles.None accepts digits only, so "Berserker:250" shows "Death: -250
            // Berserker EXP…" while a sign or spaces show nothing.
            if (int.TryParse(parts[parts.Length - 1], NumberStyles.None, CultureInfo.InvariantCulture, out int lost) && lost > 0)
                Notify(string.Format("Death: -{0} {1} EXP. Level and talents retained.", lost, who));
            // The key is removed whether or not parsing succeeded, so each notice is handled at
            // most once.
            player.m_customData.Remove(DeathNoticeKey); }
        /// <summary>
        /// Counts a target as staggered when it is staggering now or when a defense stagger was
        /// stamped on it during this same frame.
        /// </summary>
        private static bool DefenseStaggered(Character target) => target.IsStaggering() || DefenseStaggers.TryGetValue(target, out DefenseStaggerStamp stamp) && stamp.Frame == Time.frameCount;
    }
}
