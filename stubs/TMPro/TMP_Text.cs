// Stand-in for the text components (TMPro): TMP_Text holds its string and settings, and measures a text
// by a plain estimate (each glyph half the font size wide, lines 1.2 font sizes apart, words wrapped to
// the width). Nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public enum TextWrappingModes
    {
        NoWrap,
        Normal
    }

    public enum TextOverflowModes
    {
        Overflow,
        Ellipsis,
        Truncate
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private const float GlyphWidth = 0.5f;
        private const float LineHeight = 1.2f;

        public string text = "";
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode;
        /// <summary>Whether tags such as &lt;b&gt; format the text instead of showing.</summary>
        public bool richText = true;
        /// <summary>Whether the font size shrinks or grows within fontSizeMin..fontSizeMax to fit.</summary>
        public bool enableAutoSizing;
        public float fontSizeMin = 18f;
        public float fontSizeMax = 72f;

        /// <summary>Rebuilds the text's geometry; there is none to build.</summary>
        public void ForceMeshUpdate() { }

        /// <summary>The size the text needs at the font size: at most width wide when wrapping
        /// (0: no limit), as high as its lines.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string shown = text ?? "";
            if (richText) shown = Regex.Replace(shown, "<[^>]*>", "");
            float advance = fontSize * GlyphWidth;
            bool wrap = textWrappingMode != TextWrappingModes.NoWrap && width > 0f;
            int lines = 0;
            float widest = 0f;
            foreach (string paragraph in shown.Split('\n'))
            {
                lines++;
                float line = -1f;
                foreach (string word in paragraph.Split(' '))
                {
                    float wordWidth = word.Length * advance;
                    float next = line < 0f ? wordWidth : line + advance + wordWidth;
                    if (wrap && line >= 0f && next > width)
                    {
                        widest = Mathf.Max(widest, line);
                        lines++;
                        next = wordWidth;
                    }
                    line = next;
                }
                widest = Mathf.Max(widest, line);
            }
            return new Vector2(widest, lines * fontSize * LineHeight);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
