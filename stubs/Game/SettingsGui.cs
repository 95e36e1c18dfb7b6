// Stand-in for the game's keyboard & mouse settings screen (Valheim.SettingsGui): one row per input action, each
// with a label and a key button; clicking the button waits for the next key pressed and binds the action to it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Valheim.SettingsGui
{
    /// <summary>One row of the controls list: the action it binds and the row object.</summary>
    public class KeySetting
    {
        public string m_keyName;
        public RectTransform m_keyTransform;
        public List<string> m_blockedButtons = new List<string>();
    }

    public class KeyboardMouseSettings : MonoBehaviour
    {
        // The game's own actions listed on the screen.
        private static readonly string[] NativeActions = { "Forward", "Backward", "Left", "Right", "Jump", "Crouch", "Use", "Inventory" };

        public List<KeySetting> m_keys = new List<KeySetting>();
        // The row whose key button was clicked and now waits for a key.
        private KeySetting m_binding;

        /// <summary>Builds the rows on the first call (under a "Keys" grid panel), then shows each row's bound key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            if (m_keys.Count == 0) BuildRows();
            UpdateBindings();
        }

        private void BuildRows()
        {
            var panel = new GameObject("Keys", typeof(RectTransform), typeof(GridLayoutGroup));
            var area = (RectTransform)panel.transform;
            area.SetParent(transform, false);
            area.sizeDelta = new Vector2(620f, 500f);
            var grid = panel.GetComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(300f, 40f);
            grid.spacing = new Vector2(20f, 20f);
            foreach (string action in NativeActions)
            {
                var row = new GameObject(action, typeof(RectTransform));
                row.transform.SetParent(area, false);
                var label = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
                label.transform.SetParent(row.transform, false);
                label.GetComponent<TMP_Text>().text = action;
                var key = new GameObject("Key", typeof(RectTransform), typeof(Button));
                key.transform.SetParent(row.transform, false);
                new GameObject("KeyText", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(key.transform, false);
                var setting = new KeySetting { m_keyName = action, m_keyTransform = (RectTransform)row.transform };
                key.GetComponent<Button>().onClick.AddListener(() => OpenBindDialog(setting));
                m_keys.Add(setting);
            }
        }

        /// <summary>Waits for the next key pressed (Escape cancels) to bind the row's action to.</summary>
        private void OpenBindDialog(KeySetting keySetting)
        {
            m_binding = keySetting;
        }

        /// <summary>Writes each row's bound key into the text of its key button.</summary>
        private void UpdateBindings()
        {
            foreach (KeySetting setting in m_keys)
            {
                var text = setting.m_keyTransform != null
                    ? setting.m_keyTransform.GetComponentInChildren<Button>(true)?.GetComponentInChildren<TMP_Text>(true)
                    : null;
                if (text != null) text.text = ZInput.instance?.GetBoundKeyString(setting.m_keyName, true) ?? "";
            }
        }

        private void Update()
        {
            if (m_binding == null) return;
            foreach (KeyCode key in Enum.GetValues<KeyCode>())
            {
                if (key == KeyCode.None || !Input.GetKeyDown(key)) continue;
                if (key != KeyCode.Escape) ZInput.instance?.AddButton(m_binding.m_keyName, key);
                m_binding = null;
                UpdateBindings();
                return;
            }
        }
    }
}
