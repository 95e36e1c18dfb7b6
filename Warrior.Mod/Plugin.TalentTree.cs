using System;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Runs every frame with a local player. The screen is rebuilt only when its stamp changes:
    /// the saved progression, the picker or respec step, or whether progress is allowed.
    /// </summary>
    private void UpdateTree()
    {
        if (!_open)
        {
            HideTree();
            return;
        }
        string stamp = (_choosingClass ? "picker|" : "tree|") + _confirmRespec + "|" + CanProgress + "|" + _state.Encode();
        if (_treeRoot != null && stamp == _treeStamp)
        {
            _treeRoot.SetActive(true);
            return;
        }
        // A rebuild keeps the view and the hovered node; SwitchClass clears _navigation so a new
        // class starts from the whole web.
        string hover = _hoverTalent;
        bool keepView = _navigation != null;
        float zoom = keepView ? _navigation.Zoom : TreeNavigation.Minimum;
        Vector2 position = keepView ? _navigation.Content.anchoredPosition : Vector2.zero;
        DestroyTree();
        _treeStamp = stamp;
        try
        {
            LoadUiSkins();
            _treeRoot = UiCanvas("OathboundTree", 100);
            _treePanel = Rect(_treeRoot.transform, "OathboundTalents", 0f, 0f, 1040f, 744f);
            _treePanel.anchorMin = _treePanel.anchorMax = _treePanel.pivot = new Vector2(.5f, .5f);
            _treePanel.anchoredPosition = Vector2.zero;
            Skin(_treePanel, _panelSkin, Color.white).raycastTarget = true;
            bool hasClass = _state.Definition != null;
            int points = _state.AvailablePoints;
            Text(_treePanel, "Title", hasClass ? _state.ClassName + " · Level " + _state.Level : "Oathbound",
                32f, 20f, 620f, 44f, 32f, _headingSkin, Amber, TextAlignmentOptions.Left);
            Text(_treePanel, "Points", _loadError ?? (hasClass ? points + " talent point" + (points == 1 ? "" : "s") + " available" : "No oath sworn"),
                660f, 28f, 348f, 30f, 19f, _bodySkin, Pale, TextAlignmentOptions.Right);
            if (_choosingClass || !hasClass) CreateClassPicker();
            else CreateTalentTree(keepView, zoom, position);
            if (hover != null && !_choosingClass && hasClass && _state.Definition.Find(hover) != null) ShowTooltip(hover, _hoverPoint);
        }
        catch (Exception exception)
        {
            // A screen that cannot be built is closed rather than retried every frame.
            Logger.LogError("Oathbound talent tree unavailable: " + exception);
            DestroyTree();
            CloseTree();
        }
    }

    /// <summary>
    /// The web of the active class in a pannable, zoomable view, with the respec, change-oath and
    /// close buttons under it.
    /// </summary>
    private void CreateTalentTree(bool keepView, float zoom, Vector2 position)
    {
        ClassDefinition definition = _state.Definition;
        RectTransform view = Rect(_treePanel, "TreeView", 32f, 76f, 976f, 610f);
        view.gameObject.AddComponent<RectMask2D>();
        Skin(view, _cardSkin, new Color(0f, 0f, 0f, .38f)).raycastTarget = true;
        RectTransform content = Rect(view, "TreeContent", 0f, 0f, TreeWidth, TreeHeight);
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(.5f, .5f);
        content.anchoredPosition = Vector2.zero;
        // Links are drawn first so the nodes cover their ends. A link is lit once its talent is
        // learned, which also means its prerequisite is.
        foreach (Talent talent in definition.Talents)
        {
            Talent prerequisite = talent.Prerequisite == null ? null : definition.Find(talent.Prerequisite);
            if (prerequisite == null) continue;
            Vector2 from = NodePosition(prerequisite), to = NodePosition(talent), span = to - from;
            RectTransform link = Rect(content, "Link-" + talent.Id, 0f, 0f, span.magnitude, 4f);
            link.anchorMin = link.anchorMax = link.pivot = new Vector2(.5f, .5f);
            link.anchoredPosition = (from + to) / 2f;
            link.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(span.y, span.x) * Mathf.Rad2Deg);
            Skin(link, _barSkin, _state.Has(talent.Id) ? new Color(.95f, .62f, .22f) : new Color(.38f, .35f, .29f));
        }
        foreach (Talent talent in definition.Talents) CreateNode(content, talent);
        _navigation = view.gameObject.AddComponent<TreeNavigation>();
        _navigation.Content = content;
        _navigation.Changed = HideTooltip;
        if (keepView)
        {
            _navigation.SetZoom(zoom);
            content.anchoredPosition = position;
        }
        else _navigation.Centre();
        // Respec asks first: the first click turns the button into the confirmation, the second
        // refunds every talent of the active class.
        int learned = _state.Purchased.Count;
        Button(_treePanel, "Respec", _confirmRespec ? "Confirm respec" : "Respec", 32f, 699f, 214f, 32f, CanProgress && learned > 0, () =>
        {
            if (!_open || !CanProgress) return;
            if (!_confirmRespec) { _confirmRespec = true; return; }
            _confirmRespec = false;
            _state.Respec();
            Persist();
        });
        if (_confirmRespec)
            Text(_treePanel, "RespecHint", "Refund all " + learned + " talents?", 262f, 699f, 314f, 32f, 17f, _detailSkin, Amber,
                TextAlignmentOptions.Left);
        Button(_treePanel, "ChangeOath", "Change oath", 592f, 699f, 214f, 32f, true, () => { _choosingClass = true; _confirmRespec = false; });
        Button(_treePanel, "Close", "Close", 822f, 699f, 186f, 32f, true, CloseTree);
    }

    /// <summary>
    /// Hides the screen and its tooltip but keeps them, so reopening an unchanged tree is cheap.
    /// </summary>
    private void HideTree()
    {
        HideTooltip();
        if (_treeRoot != null) _treeRoot.SetActive(false);
    }

    private void DestroyTree()
    {
        HideTooltip();
        // Destroy takes effect at the end of the frame, so the old screen is hidden first.
        if (_treeRoot != null)
        {
            _treeRoot.SetActive(false);
            Destroy(_treeRoot);
        }
        _treeRoot = null;
        _treePanel = null;
        _navigation = null;
        _classContent = null;
    }

    /// <summary>
    /// The picker's action: the active oath returns to its tree, any other unlocked oath is sworn.
    /// </summary>
    private void TakeOath(ClassDefinition definition)
    {
        if (definition.Id == _state.ClassId) _choosingClass = false;
        else SwitchClass(definition.Id);
    }
}
