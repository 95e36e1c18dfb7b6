/*
 * Registers three rebindable actions with Jotunn's InputManager and adds matching rows to the
 * game's Keyboard & Mouse settings page. ConfigureKeybinds has to run first, because the other
 * methods read _keybinds and the name stored in each Registered. TickKeybinds reads the action
 * path the game currently binds to each button and copies a changed single key back into the
 * config entry. It maps paths to KeyCodes through a table that BuildNativeKeyPaths builds by
 * reflecting over ZInput.KeyCodeToPath. AddKeybindRows clones an existing settings row for each
 * action, relabels it, wires it to the game's bind dialog, and reflows the two-column grid so the
 * extra rows fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Valheim.SettingsGui;
using Warrior.Core;
using UnityEngine;
using TMPro;

namespace Warrior.Mod;

public sealed partial class Plugin
{
    private void ConfigureKeybinds()
    {
        _keybinds = new[]
        {
            new Keybind { Button = SpellSelectorButton,
                Label = "Oathbound: spell selector",
                Entry = _spellSelectKey },
            new Keybind { Button = CastButton,
                Label = "Oathbound: class ability", Entry = _spellCastKey },
            new Keybind { Button = CompanionButton,
                Label = "Oathbound: call companion", Entry = _hunterKey }
        };
        foreach (var bind in _keybinds)
        {
            var button = new ButtonConfig
            {
                Name = bind.Button,
                ShortcutConfig = bind.Entry,
                HintToken = bind.Label,
                ActiveInGUI = bind.Button == SpellSelectorButton,
                ActiveInCustomGUI = true
            };
            InputManager.Instance.AddButton(Id, button);
            // Registered keeps the button name that later ZInput lookups and the settings rows
            // use.
            bind.Registered = button.Name;
        }
        Logger.LogInfo("Oathbound registered " +
            _keybinds.Length + " rebindable actions through Jotunn's " +
            "InputManager.");
    }

    private void TickKeybinds()
    {
        if (ZInput.instance == null) return;
        foreach (var bind in _keybinds ?? Array.Empty<Keybind>())
        {
            string path = ZInput.instance.GetButtonDef(bind.Registered)
                ?.GetActionPath(true) ?? "";
            // Only plain keys sync back. A path missing from the table, or one that maps to None,
            // leaves the entry alone, and a changed key replaces the whole shortcut without
            // modifiers.
            if (TryKeyOfPath(path, out var key) && key != KeyCode.None &&
                key != bind.Entry.Value.MainKey)
                bind.Entry.Value = new KeyboardShortcut(key);
        }
    }

    /// <summary>
    /// Falls back to the button name itself when no keybind matches or its Registered name is
    /// empty.
    /// </summary>
    internal string ActionName(
        string button) =>
        _keybinds?.FirstOrDefault(b => b.Button == button)
            ?.Registered is { Length: > 0 } name ? name : button;

    internal string BindName(
        string button)
    {
        var bind = _keybinds?.FirstOrDefault(b => b.Button == button);
        if (bind == null) return "";
        // A shortcut with modifiers is shown as the config entry's text. Otherwise the game's
        // bound-key string is used, falling back to the entry's text when that string is empty or
        // ZInput is missing.
        if (bind.Entry.Value.Modifiers.Any())
            return bind.Entry.Value.ToString();
        var key = ZInput.instance?.GetBoundKeyString(
            bind.Registered, true) ?? "";
        return key.Length > 0 ? key : bind.Entry.Value.ToString();
    }

    private void AddKeybindRows(
        KeyboardMouseSettings settings)
    {
        if (SettingsKeyRows == null || SettingsOpenBind == null ||
            _keybinds == null) return;
        var rows = SettingsKeyRows.GetValue(settings) as List<KeySetting>;
        if (rows == null || rows.Count == 0) return;
        // Rows added by an earlier call carry RowPrefix in their name, so they are removed and
        // destroyed first and repeated calls do not stack duplicates.
        foreach (var stale in rows
            .Where(row => row.m_keyTransform != null &&
                row.m_keyTransform.name!.StartsWith(
                    RowPrefix, StringComparison.Ordinal))
            .ToArray())
        {
            rows.Remove(stale);
            UnityEngine.Object.Destroy(stale.m_keyTransform.gameObject);
        }
        var template = rows.FirstOrDefault(row =>
            row.m_keyTransform != null);
        if (template == null) return;
        var parent = template.m_keyTransform.parent;
        if (parent == null || parent.GetComponent<
            UnityEngine.UI.GridLayoutGroup>() is not
            UnityEngine.UI.GridLayoutGroup grid)
            return;
        // Only active rows in the same grid count toward sizing, leaving out CamZoom rows and any
        // row marked to ignore layout, and they are kept in display order.
        var visual = rows
            .Where(row => row.m_keyTransform != null &&
                row.m_keyTransform.parent == parent &&
                row.m_keyTransform.gameObject.activeSelf &&
                !row.m_keyTransform.name!.StartsWith(
                    "CamZoom", StringComparison.Ordinal) &&
                !row.m_keyTransform.GetComponents<Component>()
                    .OfType<UnityEngine.UI.ILayoutIgnorer>()
                    .Any(ignorer => ignorer.ignoreLayout))
            .OrderBy(row => row.m_keyTransform.GetSiblingIndex())
            .ToList();
        if (visual.Count == 0) return;
        var pattern = visual[0];
        // The existing and new rows share two columns; 17 visible rows plus 3 actions need ceil(20
        // / 2) = 10 grid rows.
        int rowsNeeded = Mathf.CeilToInt((visual.Count + _keybinds.Length) /
            2f);
        // The height left after the cells is spread over the gaps between rows: a 500 high panel
        // with 10 cells of 40 leaves 100 over 9 gaps, about 11.1. The result is capped at the
        // current spacing and floored at zero, so rows only get tighter.
        float vertical = rowsNeeded > 1
            ? (((RectTransform)parent).rect.height -
                grid.cellSize.y * rowsNeeded) / (rowsNeeded - 1)
            : grid.spacing.y;
        grid.constraint = UnityEngine.UI.GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 2;
        grid.spacing = new Vector2(grid.spacing.x,
            Mathf.Max(0f, Mathf.Min(grid.spacing.y, vertical)));
        var buttons = new Dictionary<string, RectTransform>();
        foreach (var bind in _keybinds)
        {
            var row = UnityEngine.Object.Instantiate(
                pattern.m_keyTransform.gameObject, parent);
            row.name = RowPrefix + bind.Button;
            row.SetActive(true);
            var rect = (RectTransform)row.transform;
            rect.localScale = pattern.m_keyTransform.localScale;
            // The new setting names the registered action, copies the pattern's blocked buttons,
            // and goes into the page's own row list next to the game's rows.
            var setting = new KeySetting
            {
                m_keyName = bind.Registered,
                m_keyTransform = rect,
                m_blockedButtons = pattern.m_blockedButtons
            };
            rows.Add(setting);
            buttons.Add(bind.Button, rect);
            var button = row.GetComponentInChildren<
                UnityEngine.UI.Button>();
            var original = pattern.m_keyTransform
                .GetComponentInChildren<UnityEngine.UI.Button>();
            if (button != null)
            {
                // The clone takes the pattern's interactable state, and its copied click handlers
                // are replaced so a click opens the bind dialog for this row's setting.
                button.interactable = original == null ||
                    original.interactable;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                    OpenBindKey(settings, setting));
            }
            LabelRow(row, button, bind);
        }
        // The selector and companion rows go together at the sibling index of visual row
        // rowsNeeded - 2, which is row 8 for 10 grid rows, or at the end when there are too few
        // rows; the cast row goes last.
        int after = Math.Max(0, rowsNeeded - 2);
        int index = after < visual.Count
            ? visual[after].m_keyTransform.GetSiblingIndex()
            : parent.childCount;
        buttons[SpellSelectorButton].SetSiblingIndex(index);
        buttons[CompanionButton].SetSiblingIndex(index + 1);
        buttons[CastButton].SetAsLastSibling();
        SettingsRefreshBindings?.Invoke(settings, null);
        Logger.LogInfo("Oathbound added " + _keybinds.Length +
            " Jotunn-backed rows to the Keyboard & Mouse controls list.");
    }

    private void OpenBindKey(
        KeyboardMouseSettings settings,
        KeySetting setting)
    {
        try
        {
            SettingsOpenBind?.Invoke(
                settings, new object[] { setting });
        }
        catch (Exception ex)
        {
            Logger.LogError(
                "Oathbound keybind dialog failed to open: " + ex);
        }
    }

    private void LabelRow(
        GameObject row,
        UnityEngine.UI.Button keyButton,
        Keybind bind)
    {
        TMP_Text label = null;
        foreach (var text in row.GetComponentsInChildren<TMP_Text>(true))
        {
            // Text inside the key button is skipped. Among the rest, a text directly under the row
            // wins over a deeper one, and otherwise the first one found is kept.
            if (keyButton != null &&
                text.transform.IsChildOf(keyButton.transform)) continue;
            if (label == null || text.transform.parent == row.transform &&
                label.transform.parent != row.transform)
                label = text;
        }
        if (label == null)
        {
            Logger.LogError("Oathbound keybind row " + bind.Button +
                " has no label to write.");
            return;
        }
        label.text = bind.Label;
        // SetAllDirty makes TextMeshPro rebuild the mesh for the changed text.
        label.SetAllDirty();
    }

    private static Dictionary<string, KeyCode> BuildNativeKeyPaths()
    {
        var result = new Dictionary<string, KeyCode>(
            StringComparer.OrdinalIgnoreCase);
        var conversion = AccessTools.Method(typeof(ZInput),
            "KeyCodeToPath", new[] { typeof(KeyCode), typeof(bool) });
        // A missing conversion method throws here instead of leaving the key table empty.
        if (conversion == null)
            throw new MissingMethodException(typeof(ZInput).FullName,
                "KeyCodeToPath");
        foreach (KeyCode value in Enum.GetValues(typeof(KeyCode)))
        {
            // KeyCode.None and values of 330 and above are skipped, as are paths ending in /None.
            // Only keyboard and mouse paths are kept, in a case-insensitive table.
            if (value == KeyCode.None || (int)value >= 330) continue;
            string path = (string)conversion.Invoke(null,
                new object[] { value, false });
            if (path.EndsWith("/None", StringComparison.OrdinalIgnoreCase))
                continue;
            if (path.StartsWith("<Keyboard>/",
                    StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith("<Mouse>/",
                    StringComparison.OrdinalIgnoreCase))
                result[path] = value;
        }
        return result;
    }

    private static bool TryKeyOfPath(
        string path,
        out KeyCode key) =>
        NativeKeysByPath.Value.TryGetValue(path, out key);
}
