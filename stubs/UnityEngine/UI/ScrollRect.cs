// Stand-in for the engine's scroll view (UnityEngine.UI.ScrollRect): the wheel moves the content within
// the viewport at once (no inertia), Clamped and Elastic keep it inside, the normalized positions read
// and set where it stands, the vertical scrollbar follows, and onValueChanged reports each move. The
// content sits directly in the viewport.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport
        }

        public RectTransform content;
        /// <summary>The visible area; none: this object's rectangle.</summary>
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        /// <summary>Content units moved per unit of wheel.</summary>
        public float scrollSensitivity = 1f;
        /// <summary>Slowing of a flung content; nothing here is flung.</summary>
        public float decelerationRate = 0.1f;
        public Scrollbar verticalScrollbar;
        public ScrollbarVisibility verticalScrollbarVisibility;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
        private Vector2 m_LastPosition;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalized(0, value.x);
                SetNormalized(1, value.y);
                Refresh();
            }
        }

        /// <summary>0: the content's left edge at the viewport's left edge; 1: the right edges meet.</summary>
        public float horizontalNormalizedPosition
        {
            get => GetNormalized(0);
            set { SetNormalized(0, value); Refresh(); }
        }

        /// <summary>0: the content's bottom edge at the viewport's bottom edge; 1: the top edges meet.</summary>
        public float verticalNormalizedPosition
        {
            get => GetNormalized(1);
            set { SetNormalized(1, value); Refresh(); }
        }

        /// <summary>A scroll moves the content at once and keeps no speed, so there is nothing to stop.</summary>
        public void StopMovement() { }

        /// <summary>Wheel up or right shows what lies above or to the left: the content moves the other way.</summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!isActiveAndEnabled || content == null) return;
            Vector2 wheel = data.scrollDelta;
            content.anchoredPosition += new Vector2(horizontal ? -wheel.x : 0f, vertical ? -wheel.y : 0f) * scrollSensitivity;
            Refresh();
        }

        private void LateUpdate() => Refresh();

        /// <summary>Keeps the content inside, updates the scrollbar and reports a move.</summary>
        private void Refresh()
        {
            if (content == null) return;
            if (movementType != MovementType.Unrestricted)
            {
                if (horizontal) Clamp(0);
                if (vertical) Clamp(1);
            }
            if (verticalScrollbar != null && Measure(out _, out Vector2 contentSize, out _, out Vector2 viewSize))
            {
                verticalScrollbar.size = contentSize.y > 0f ? Mathf.Clamp01(viewSize.y / contentSize.y) : 1f;
                verticalScrollbar.value = verticalNormalizedPosition;
            }
            if (content.anchoredPosition == m_LastPosition) return;
            m_LastPosition = content.anchoredPosition;
            onValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>Content larger than the viewport stays covering it; smaller content keeps to the top or left.</summary>
        private void Clamp(int axis)
        {
            if (!Measure(out _, out Vector2 contentSize, out _, out Vector2 viewSize)) return;
            float overflow = Pick(contentSize, axis) - Pick(viewSize, axis);
            float position = overflow > 0f ? Mathf.Clamp01(GetNormalized(axis)) : axis == 1 ? 1f : 0f;
            SetNormalized(axis, position);
        }

        private float GetNormalized(int axis)
        {
            if (!Measure(out Vector2 contentMin, out Vector2 contentSize, out Vector2 viewMin, out Vector2 viewSize)) return 0f;
            float overflow = Pick(contentSize, axis) - Pick(viewSize, axis);
            return Mathf.Abs(overflow) < 0.001f ? 0f : (Pick(viewMin, axis) - Pick(contentMin, axis)) / overflow;
        }

        /// <summary>Moves the content so that the part of it below (left of) the viewport is value times the overflow.</summary>
        private void SetNormalized(int axis, float value)
        {
            if (!Measure(out Vector2 contentMin, out Vector2 contentSize, out Vector2 viewMin, out Vector2 viewSize)) return;
            float overflow = Pick(contentSize, axis) - Pick(viewSize, axis);
            float move = Pick(viewMin, axis) - value * overflow - Pick(contentMin, axis);
            if (Mathf.Abs(move) < 0.0001f) return;
            content.anchoredPosition += axis == 0 ? new Vector2(move, 0f) : new Vector2(0f, move);
        }

        /// <summary>The content's and the viewport's rectangles in the viewport's space.</summary>
        private bool Measure(out Vector2 contentMin, out Vector2 contentSize, out Vector2 viewMin, out Vector2 viewSize)
        {
            contentMin = contentSize = viewMin = viewSize = Vector2.zero;
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return false;
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 a = view.InverseTransformPoint(corners[0]);
            Vector3 b = view.InverseTransformPoint(corners[2]);
            contentMin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            contentSize = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
            Rect area = view.rect;
            viewMin = new Vector2(area.xMin, area.yMin);
            viewSize = new Vector2(area.width, area.height);
            return true;
        }

        private static float Pick(Vector2 v, int axis) => axis == 0 ? v.x : v.y;
    }
}
