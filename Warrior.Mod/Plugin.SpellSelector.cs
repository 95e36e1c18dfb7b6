using System.Linq;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Runs every frame while the selector key is held. The learned spells of the active class
    /// stand on a wheel; the one under the pointer, clicked or picked with its number key
    /// becomes the selection. TickSpells hides the wheel when the key is released.
    /// </summary>
    private void ShowSpellSelector()
    {
        ClassSpell[] learned = ClassMagic.Spells(_state.ClassId).Where(s => _spells.Learned(_state, s.Id)).ToArray();
        for (int i = 0; i < learned.Length && i < 9; i++)
            if (Input.GetKeyDown(KeyCode.Alpha1 + i)) SelectSpell(learned[i].Id);
        // The wheel is rebuilt only when the class, its learned spells or the selection change.
        string stamp = _state.ClassId + "|" + string.Join(",", learned.Select(s => s.Id)) + "|" + _spellSelected;
        if (_spellUi != null && stamp == _spellUiStamp)
        {
            _spellUi.SetActive(true);
            return;
        }
        if (_spellUi != null)
        {
            _spellUi.SetActive(false);
            Destroy(_spellUi);
        }
        LoadUiSkins();
        _spellUiStamp = stamp;
        _spellUi = UiCanvas("OathboundSpells", 90);
        RectTransform wheel = Rect(_spellUi.transform, "SpellWheel", 0f, 0f, 560f, 560f);
        wheel.anchorMin = wheel.anchorMax = wheel.pivot = new Vector2(.5f, .5f);
        wheel.anchoredPosition = Vector2.zero;
        ClassSpell chosen = learned.FirstOrDefault(s => s.Id == _spellSelected);
        Text(wheel, "Selected", chosen != null ? chosen.Name : "Learn your first spell at a capstone", 130f, 250f, 300f, 60f,
            22f, _headingSkin, Amber, TextAlignmentOptions.Center);
        // Spells go clockwise from the top, 200 units from the centre.
        for (int i = 0; i < learned.Length; i++)
        {
            ClassSpell spell = learned[i];
            float angle = Mathf.PI / 2f - i * 2f * Mathf.PI / learned.Length;
            Button slot = Button(wheel, "Spell-" + spell.Id, (i < 9 ? i + 1 + " · " : "") + spell.Name,
                280f + Mathf.Cos(angle) * 200f - 90f, 280f - Mathf.Sin(angle) * 200f - 28f, 180f, 56f, true,
                () => SelectSpell(spell.Id));
            slot.GetComponent<Image>().color = spell.Id == _spellSelected ? new Color(1f, 0.82f, 0.55f) : new Color(.62f, .60f, .55f, .85f);
            slot.gameObject.AddComponent<TalentHover>().Entered = _ => SelectSpell(spell.Id);
        }
    }

    /// <summary>
    /// Persist saves the selection under oathbound.&lt;class&gt;.spell.
    /// </summary>
    private void SelectSpell(string id)
    {
        if (id == _spellSelected) return;
        _spellSelected = id;
        Persist();
    }
}
