// Stand-in for the game's input layer (ZInput): named buttons bound to a key, read from the engine's Input, and
// the input-path name of each key ("<Keyboard>/a", "<Mouse>/leftButton").
using System.Collections.Generic;
using UnityEngine;

public class ZInput
{
    public static ZInput instance;

    public class ButtonDef
    {
        public string Name;
        public KeyCode Key;

        /// <summary>The path of the button's keyboard/mouse binding, or of its gamepad binding (it has none).</summary>
        public string GetActionPath(bool keyboardMouse) => KeyCodeToPath(Key, !keyboardMouse);
    }

    private readonly Dictionary<string, ButtonDef> m_buttons = new Dictionary<string, ButtonDef>();

    public ZInput() => instance = this;

    /// <summary>Adds the button, or binds an existing one to the new key.</summary>
    public void AddButton(string name, KeyCode key) => m_buttons[name] = new ButtonDef { Name = name, Key = key };

    public ButtonDef GetButtonDef(string name) => m_buttons.TryGetValue(name, out ButtonDef def) ? def : null;

    /// <summary>The bound key's name; for an unknown button "" or the button's own name.</summary>
    public string GetBoundKeyString(string name, bool emptyIfUnknown)
    {
        ButtonDef def = GetButtonDef(name);
        if (def == null) return emptyIfUnknown ? "" : name;
        return def.Key.ToString();
    }

    public static bool GetButton(string name) => Key(name, out KeyCode key) && Input.GetKey(key);
    public static bool GetButtonDown(string name) => Key(name, out KeyCode key) && Input.GetKeyDown(key);

    private static bool Key(string name, out KeyCode key)
    {
        ButtonDef def = instance?.GetButtonDef(name);
        key = def?.Key ?? KeyCode.None;
        return def != null && key != KeyCode.None;
    }

    /// <summary>
    /// The input path of a key: "<Keyboard>/" and the key's name with a small first letter, the mouse buttons
    /// as "<Mouse>/leftButton" …, joystick buttons as "<Gamepad>/buttonN"; a key with no path on that device ends
    /// in "/None".
    /// </summary>
    public static string KeyCodeToPath(KeyCode keyCode, bool gamepad)
    {
        if (keyCode >= KeyCode.JoystickButton0 && keyCode <= KeyCode.JoystickButton19)
            return gamepad ? "<Gamepad>/button" + (keyCode - KeyCode.JoystickButton0) : "<Keyboard>/None";
        if (gamepad) return "<Gamepad>/None";
        switch (keyCode)
        {
            case KeyCode.None: return "<Keyboard>/None";
            case KeyCode.Mouse0: return "<Mouse>/leftButton";
            case KeyCode.Mouse1: return "<Mouse>/rightButton";
            case KeyCode.Mouse2: return "<Mouse>/middleButton";
            case KeyCode.Mouse3: return "<Mouse>/forwardButton";
            case KeyCode.Mouse4: return "<Mouse>/backButton";
            case KeyCode.Mouse5:
            case KeyCode.Mouse6: return "<Mouse>/None";
        }
        string name = keyCode.ToString();
        return "<Keyboard>/" + char.ToLowerInvariant(name[0]) + name.Substring(1);
    }
}
