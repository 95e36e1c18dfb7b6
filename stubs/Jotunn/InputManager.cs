// Stand-in for the loader's helper library (Jotunn.Configs, Jotunn.Managers): buttons a plug-in adds to the game's
// input, bound to the main key of a config shortcut.
using System;
using BepInEx.Configuration;

namespace Jotunn.Configs
{
    public sealed class ButtonConfig
    {
        /// <summary>The button name the game's input knows it by.</summary>
        public string Name;
        /// <summary>The config entry holding the key; its main key is bound, and bound again when it changes.</summary>
        public ConfigEntry<KeyboardShortcut> ShortcutConfig;
        public string HintToken;
        public bool ActiveInGUI;
        public bool ActiveInCustomGUI;
    }
}

namespace Jotunn.Managers
{
    using Jotunn.Configs;

    public sealed class InputManager
    {
        public static readonly InputManager Instance = new InputManager();

        /// <summary>
        /// Makes the button known to ZInput under its name, bound to the shortcut's main key, so
        /// ZInput.GetButton/GetButtonDown(name) answer for it. Needs the world's ZInput to exist.
        /// </summary>
        public void AddButton(string modGuid, ButtonConfig buttonConfig)
        {
            if (string.IsNullOrEmpty(buttonConfig?.Name) || buttonConfig.ShortcutConfig == null)
                throw new ArgumentException("A button needs a name and a shortcut config.", nameof(buttonConfig));
            if (ZInput.instance == null)
                throw new InvalidOperationException("ZInput is not running; button " + buttonConfig.Name + " of " + modGuid + " cannot be added.");
            string name = buttonConfig.Name;
            var entry = buttonConfig.ShortcutConfig;
            ZInput.instance.AddButton(name, entry.Value.MainKey);
            entry.SettingChanged += (sender, args) => ZInput.instance?.AddButton(name, entry.Value.MainKey);
        }
    }
}
