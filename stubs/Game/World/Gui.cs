// Stand-in for the game's screens and HUD (Hud, InventoryGui, Minimap, MessageHud, EnemyHud, Chat, Menu,
// StoreGui, TextInput, Console). Nothing is drawn: each builds on Awake the child objects the plug-in looks
// up by path, keeps its state (open or not, pins, shown messages, enemy names) and answers for it.
// MessageHud writes each message to the console.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Builds UI children: a RectTransform per path part, made when missing.</summary>
internal static class GuiParts
{
    internal static RectTransform Path(Transform parent, string path)
    {
        Transform current = parent;
        foreach (string part in path.Split('/'))
        {
            Transform next = current.Find(part);
            if (next == null)
            {
                var go = new GameObject(part);
                go.AddComponent<RectTransform>();
                go.transform.SetParent(current, false);
                next = go.transform;
            }
            current = next;
        }
        return (RectTransform)current;
    }

    /// <summary>A root rectangle of the given size, as the screen is (1920 × 1080).</summary>
    internal static RectTransform Screen(GameObject go)
    {
        var rect = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(1920f, 1080f);
        if (go.GetComponent<Canvas>() == null) go.AddComponent<Canvas>();
        return rect;
    }

    /// <summary>Stretches the rectangle over its parent.</summary>
    internal static RectTransform Fill(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        return rect;
    }

    /// <summary>Places the rectangle by its bottom-left corner, at that offset from the parent's bottom-left.</summary>
    internal static RectTransform Place(RectTransform rect, float x, float y, float width, float height)
    {
        rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }
}

public class Hud : MonoBehaviour
{
    public static Hud instance;

    /// <summary>Set while the build-piece or radial menus are up (never by the stand-in itself).</summary>
    public bool m_pieceSelection;
    public bool m_radial;
    /// <summary>How often the eitr and stamina bars flashed "empty".</summary>
    public int m_eitrFlashes;
    public int m_staminaFlashes;

    private void Awake()
    {
        instance = this;
        RectTransform root = GuiParts.Fill(GuiParts.Path(GuiParts.Screen(gameObject), "hudroot"));
        GuiParts.Place(GuiParts.Path(root, "healthpanel"), 40f, 120f, 260f, 40f);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool InRadial() => instance != null && instance.m_radial;

    public static bool IsPieceSelectionVisible() => instance != null && instance.m_pieceSelection;

    public void EitrBarEmptyFlash() => m_eitrFlashes++;

    public void StaminaBarEmptyFlash() => m_staminaFlashes++;
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    private GameObject m_root;

    private void Awake()
    {
        instance = this;
        RectTransform root = GuiParts.Fill(GuiParts.Path(GuiParts.Screen(gameObject), "root"));
        RectTransform bar = GuiParts.Path(root, "Skills/SkillsFrame/Skills/SkillList/SkillElement/levelbar");
        GuiParts.Place(bar, 0f, 0f, 200f, 24f);
        GuiParts.Fill(GuiParts.Path(bar, "bkg")).gameObject.AddComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 0.8f);
        GuiParts.Place(GuiParts.Path(bar, "bar"), 0f, 0f, 100f, 24f).gameObject.AddComponent<Image>().color = new Color(0.9f, 0.7f, 0.3f);
        var text = GuiParts.Fill(GuiParts.Path(bar, "leveltext")).gameObject.AddComponent<TextMeshProUGUI>();
        text.fontSize = 16f;
        RectTransform craft = GuiParts.Place(GuiParts.Path(root, "Craft"), 0f, 40f, 120f, 32f);
        craft.gameObject.AddComponent<Button>().targetGraphic = craft.gameObject.AddComponent<Image>();
        m_root = root.gameObject;
        m_root.SetActive(false);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_root.activeSelf;

    public void Show() => m_root.SetActive(true);

    public void Hide() => m_root.SetActive(false);
}

public class Minimap : MonoBehaviour
{
    public enum PinType
    {
        Icon3,
        Boss,
        RandomEvent,
        EventArea
    }

    public class PinData
    {
        public string m_name;
        public PinType m_type;
        public Vector3 m_pos;
        public bool m_save;
        public bool m_checked;
        /// <summary>Radius of an area pin in world units (0 = a plain icon).</summary>
        public float m_worldSize;
        public bool m_doubleSize;
        public bool m_animate;
        public RectTransform m_uiElement;
        public Image m_iconElement;
    }

    public static Minimap instance;

    /// <summary>Set while the large map is open.</summary>
    public bool m_largeMap;
    /// <summary>World units across the map.</summary>
    public float m_mapSize = 2000f;
    public readonly List<PinData> m_pins = new List<PinData>();

    private RectTransform m_pinRoot;

    private void Awake()
    {
        instance = this;
        m_pinRoot = GuiParts.Fill(GuiParts.Path(GuiParts.Screen(gameObject), "map/pins"));
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsOpen() => instance != null && instance.m_largeMap;

    private void Update()
    {
        UpdateDynamicPins(Time.deltaTime);
        UpdatePins();
    }

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked)
    {
        var pin = new PinData { m_pos = pos, m_type = type, m_name = name, m_save = save, m_checked = isChecked };
        m_pins.Add(pin);
        return pin;
    }

    public void RemovePin(PinData pin)
    {
        if (pin == null || !m_pins.Remove(pin)) return;
        if (pin.m_uiElement) Object.Destroy(pin.m_uiElement.gameObject);
        pin.m_uiElement = null;
        pin.m_iconElement = null;
    }

    /// <summary>The pass over the pins that follow moving things; the stand-in map has none of its own.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateDynamicPins(float dt)
    {
    }

    /// <summary>Gives each pin its icon on the map (made once) and puts it at the pin's world position.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdatePins()
    {
        Rect area = m_pinRoot.rect;
        foreach (PinData pin in m_pins)
        {
            if (!pin.m_uiElement)
            {
                var go = new GameObject("pin " + pin.m_type);
                pin.m_uiElement = go.AddComponent<RectTransform>();
                go.transform.SetParent(m_pinRoot, false);
                pin.m_iconElement = go.AddComponent<Image>();
            }
            float size = pin.m_worldSize > 0f ? pin.m_worldSize * 2f / m_mapSize * area.width : pin.m_doubleSize ? 64f : 32f;
            pin.m_uiElement.sizeDelta = new Vector2(size, size);
            pin.m_uiElement.anchoredPosition = new Vector2(pin.m_pos.x / m_mapSize * area.width, pin.m_pos.z / m_mapSize * area.height);
        }
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    public static MessageHud instance;

    /// <summary>The messages shown, oldest first (the last 100).</summary>
    public readonly List<(MessageType Type, string Text)> m_shown = new List<(MessageType, string)>();

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>Shows the message: here it is written to the console as "[Message Center] text".</summary>
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null, bool unique = false, bool high = false)
    {
        if (string.IsNullOrEmpty(text)) return;
        string shown = amount > 0 ? text + " x" + amount : text;
        m_shown.Add((type, shown));
        if (m_shown.Count > 100) m_shown.RemoveAt(0);
        System.Console.WriteLine("[Message " + type + "] " + shown);
    }
}

/// <summary>Name plates over the characters near the player; the stand-in keeps the names they show.</summary>
public class EnemyHud : MonoBehaviour
{
    public static EnemyHud instance;

    public float m_maxShowDistance = 30f;
    public readonly Dictionary<Character, string> m_huds = new Dictionary<Character, string>();

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void LateUpdate()
    {
        if (Player.m_localPlayer != null) UpdateHuds(Player.m_localPlayer, Time.deltaTime);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateHuds(Player player, float dt)
    {
        m_huds.Clear();
        foreach (Character character in Character.GetAllCharacters())
        {
            if (character == null || character == player || character.IsDead()) continue;
            if (Vector3.Distance(character.transform.position, player.transform.position) <= m_maxShowDistance)
                m_huds[character] = character.m_name;
        }
    }
}

public class Chat : MonoBehaviour
{
    public static Chat instance;

    /// <summary>Set while the chat input has the keyboard.</summary>
    public bool m_focused;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public bool HasFocus() => m_focused;
}

/// <summary>The pause menu.</summary>
public class Menu : MonoBehaviour
{
    public static Menu instance;
    public bool m_visible;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;
}

/// <summary>The trader's window.</summary>
public class StoreGui : MonoBehaviour
{
    public static StoreGui instance;
    public bool m_visible;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;
}

/// <summary>The text entry dialog (signs, names).</summary>
public class TextInput : MonoBehaviour
{
    public static TextInput instance;
    public bool m_visible;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;
}

/// <summary>The game's command console (it shadows System.Console in the global namespace, as the game's does).</summary>
public class Console : MonoBehaviour
{
    public static Console instance;
    public bool m_visible;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;
}
