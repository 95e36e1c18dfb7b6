using System;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    // The talent web: one column per branch, one row per tier, and the lanes of a fork placed
    // either side of their branch column. Positions are measured from the content centre.
    private const float TreeWidth = 2500f;
    private const float TreeHeight = 1450f;
    private const float TreeColumn = 340f;
    private const float TreeLane = 80f;
    private const float TreeRow = 130f;

    /// <summary>
    /// A rectangle placed from the parent's top-left corner: x grows to the right and y grows
    /// downward, so callers write positions as they read on screen.
    /// </summary>
    private static RectTransform Rect(Transform parent, string name, float x, float y, float width, float height)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
        rect.anchoredPosition = new Vector2(x, -y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// Draws the rectangle with the native sprite of the skin, or a plain colour without one. The
    /// image lets clicks pass; callers that must catch them set raycastTarget themselves.
    /// </summary>
    private static Image Skin(RectTransform rect, Image skin, Color colour)
    {
        var image = rect.gameObject.AddComponent<Image>();
        if (skin != null)
        {
            image.sprite = skin.sprite;
            image.type = skin.type;
        }
        image.color = colour;
        image.raycastTarget = false;
        return image;
    }

    /// <summary>
    /// A label in the native font of the skin; it never catches clicks, so a label on a button
    /// leaves the click to the button.
    /// </summary>
    private TMP_Text Text(Transform parent, string name, string text, float x, float y, float width, float height,
        float size, TMP_Text skin, Color colour, TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft)
    {
        TMP_Text label = Rect(parent, name, x, y, width, height).gameObject.AddComponent<TextMeshProUGUI>();
        if (skin != null) label.font = skin.font;
        label.text = text;
        label.fontSize = size;
        label.color = colour;
        label.alignment = alignment;
        label.raycastTarget = false;
        return label;
    }

    /// <summary>
    /// A native-looking button with its text in a child named "Label".
    /// </summary>
    private Button Button(Transform parent, string name, string label, float x, float y, float width, float height,
        bool interactable, UnityAction onClick)
    {
        RectTransform rect = Rect(parent, name, x, y, width, height);
        Image background = Skin(rect, _buttonSkin.GetComponent<Image>(), Color.white);
        background.raycastTarget = true;
        var button = rect.gameObject.AddComponent<Button>();
        button.targetGraphic = background;
        button.transition = _buttonSkin.transition;
        button.colors = _buttonSkin.colors;
        button.spriteState = _buttonSkin.spriteState;
        button.interactable = interactable;
        button.onClick.AddListener(onClick);
        Text(rect, "Label", label, 8f, 0f, width - 16f, height, 18f, _bodySkin, interactable ? Amber : Pale,
            TextAlignmentOptions.Center);
        return button;
    }

    /// <summary>
    /// A 2-unit frame inside a square node of the given size, inset from its edge.
    /// </summary>
    private static void Border(RectTransform rect, float size, Color colour, float inset)
    {
        const float width = 2f;
        float span = size - inset * 2f;
        Skin(Rect(rect, "Border", inset, inset, span, width), null, colour);
        Skin(Rect(rect, "Border", inset, size - inset - width, span, width), null, colour);
        Skin(Rect(rect, "Border", inset, inset, width, span), null, colour);
        Skin(Rect(rect, "Border", size - inset - width, inset, width, span), null, colour);
    }

    /// <summary>
    /// The root sits at the top centre and each tier is one row further down. Branches are
    /// columns around the centre; lane 1 of a fork goes left of its column and lane 2 right.
    /// </summary>
    private Vector2 NodePosition(Talent talent)
    {
        int branches = _state.Definition.Branches.Count;
        float x = talent.Branch < 0 ? 0f : (talent.Branch - (branches - 1) / 2f) * TreeColumn;
        if (talent.LaneIndex > 0) x += (talent.LaneIndex - 1.5f) * 2f * TreeLane;
        return new Vector2(x, TreeHeight / 2f - 90f - talent.Tier * TreeRow);
    }

    /// <summary>
    /// Takes the sprites and font of the native skill list and a native inventory button. The
    /// skins are kept while the objects they came from live, so a button built here later is
    /// never taken as the native one.
    /// </summary>
    private void LoadUiSkins()
    {
        if (_panelSkin != null && _barSkin != null && _bodySkin != null && _buttonSkin != null) return;
        InventoryGui gui = InventoryGui.instance;
        Transform level = gui != null ? gui.transform.Find("root/Skills/SkillsFrame/Skills/SkillList/SkillElement/levelbar") : null;
        Button button = gui != null ? gui.GetComponentInChildren<Button>(true) : null;
        if (level == null || button == null || button.GetComponent<Image>() == null)
            throw new InvalidOperationException("Native inventory skin assets missing.");
        _panelSkin = _cardSkin = level.Find("bkg").GetComponent<Image>();
        _barSkin = level.Find("bar").GetComponent<Image>();
        _headingSkin = _bodySkin = _detailSkin = level.Find("leveltext").GetComponent<TMP_Text>();
        _buttonSkin = button;
    }

    /// <summary>
    /// A screen overlay of its own, so the class screens draw above the game HUD and take the
    /// pointer.
    /// </summary>
    private static GameObject UiCanvas(string name, int order)
    {
        var root = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        // A new canvas already renders as a screen overlay; the order puts it above the HUD.
        root.GetComponent<Canvas>().sortingOrder = order;
        return root;
    }
}
