// Stand-in for the text entry field (TMPro.TMP_InputField): holds the entered text within its limits,
// shows it on its text component (the placeholder only while empty), and reports changes.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        public RectTransform textViewport;
        public TMP_Text textComponent;
        public Graphic placeholder;
        public LineType lineType;
        /// <summary>Most characters kept; 0: no limit.</summary>
        public int characterLimit;
        public bool richText = true;
        public Color caretColor = Color.white;
        public bool customCaretColor;
        public Color selectionColor = Color.white;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        [SerializeField] private string m_Text = "";

        /// <summary>Setting the text reports a change through onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        public void SetTextWithoutNotify(string input) => Set(input, false);

        private void Set(string value, bool notify)
        {
            value ??= "";
            if (lineType == LineType.SingleLine) value = value.Replace("\r", "").Replace("\n", "");
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (value == m_Text) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
            if (notify) onValueChanged.Invoke(value);
        }
    }
}
