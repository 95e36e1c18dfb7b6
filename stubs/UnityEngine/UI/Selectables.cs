// Stand-in for the engine's UI controls (UnityEngine.UI): Selectable, Button and Scrollbar. Settings are
// held; Button.onClick runs its listeners when invoked; a Scrollbar places its handle by value and size.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates the engine's selectable controls: they hold settings, and a Scrollbar moves its
    /// handle's anchors whenever its value, size, direction or handle is set.
    /// </summary>
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
    }

    public struct SpriteState
    {
    }

    public struct Navigation
    {
        public enum Mode
        {
            None,
            Automatic
        }

        public Mode mode;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
        /// <summary>
        /// All five tints are white in this stub, unlike Unity's default block, whose highlighted,
        /// pressed, selected and disabled tints are greyer or fainter, so tinting shows no state
        /// change.
        /// </summary>
        public ColorBlock colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = Color.white,
            pressedColor = Color.white,
            selectedColor = Color.white,
            disabledColor = Color.white
        };
        public SpriteState spriteState;
        public Graphic targetGraphic;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 1f;

        public RectTransform handleRect
        {
            get => m_HandleRect;
            set { m_HandleRect = value; PlaceHandle(); }
        }

        public Direction direction
        {
            get => m_Direction;
            set { m_Direction = value; PlaceHandle(); }
        }

        /// <summary>Position of the handle along the track, 0 to 1.</summary>
        public float value
        {
            get => m_Value;
            set { m_Value = Mathf.Clamp01(value); PlaceHandle(); }
        }

        /// <summary>Part of the track the handle covers, 0 to 1.</summary>
        public float size
        {
            get => m_Size;
            set { m_Size = Mathf.Clamp01(value); PlaceHandle(); }
        }

        /// <summary>The handle's anchors span `size` of the track, starting at `value` of the free part.</summary>
        private void PlaceHandle()
        {
            if (m_HandleRect == null) return;
            bool reversed = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
            float start = (reversed ? 1f - m_Value : m_Value) * (1f - m_Size);
            bool vertical = m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom;
            Vector2 min = Vector2.zero, max = Vector2.one;
            if (vertical) { min.y = start; max.y = start + m_Size; }
            else { min.x = start; max.x = start + m_Size; }
            m_HandleRect.anchorMin = min;
            m_HandleRect.anchorMax = max;
        }
    }
}
