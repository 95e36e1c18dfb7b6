// Stand-in for the engine's UI layout rectangle (UnityEngine.RectTransform): a Transform placed by
// anchors, pivot, anchored position and size delta within its parent's rectangle. Every change sets
// the local position from these, and places the child rectangles again.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta;

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set { m_AnchorMin = value; Place(); }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set { m_AnchorMax = value; Place(); }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set { m_Pivot = value; Place(); }
        }

        /// <summary>The pivot's offset from the anchor point (the point of the anchor area at the pivot's fraction).</summary>
        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set { m_AnchoredPosition = value; Place(); }
        }

        /// <summary>The size beyond the anchor area (the whole size when both anchors meet).</summary>
        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set { m_SizeDelta = value; Place(); }
        }

        /// <summary>Lower-left corner relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                Vector2 max = offsetMax;
                m_SizeDelta = max - value;
                m_AnchoredPosition = new Vector2(value.x + m_SizeDelta.x * m_Pivot.x, value.y + m_SizeDelta.y * m_Pivot.y);
                Place();
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            set
            {
                Vector2 min = offsetMin;
                m_SizeDelta = value - min;
                m_AnchoredPosition = new Vector2(min.x + m_SizeDelta.x * m_Pivot.x, min.y + m_SizeDelta.y * m_Pivot.y);
                Place();
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size(ParentRect().size);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Fills the four corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            PlaceChain();
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        private Vector2 Size(Vector2 parentSize) => new Vector2(
            m_SizeDelta.x + parentSize.x * (m_AnchorMax.x - m_AnchorMin.x),
            m_SizeDelta.y + parentSize.y * (m_AnchorMax.y - m_AnchorMin.y));

        /// <summary>The parent's rectangle; a parent that is no RectTransform counts as a point.</summary>
        private Rect ParentRect() => m_parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Sets the local position from the anchors, then places the child rectangles.</summary>
        private void Place()
        {
            PlaceSelf();
            foreach (Transform child in m_children)
                if (child is RectTransform r) r.Place();
        }

        private void PlaceSelf()
        {
            Rect area = ParentRect();
            float x = area.xMin + area.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
            float y = area.yMin + area.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            localPosition = new Vector3(x + m_AnchoredPosition.x, y + m_AnchoredPosition.y, localPosition.z);
        }

        /// <summary>Places this rectangle and its RectTransform ancestors, outermost first, in case one
        /// was moved to another parent since it was last placed.</summary>
        internal void PlaceChain()
        {
            if (m_parent is RectTransform parentRect) parentRect.PlaceChain();
            PlaceSelf();
        }
    }

    /// <summary>Conversions between screen points and rectangles. The canvases are drawn over the screen
    /// with no camera, so a screen point is the same as a world point.</summary>
    public static class RectTransformUtility
    {
        /// <summary>A screen point in the rectangle's local space; cam is the canvas camera (none: null).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Object cam, out Vector2 localPoint)
        {
            rect.PlaceChain();
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>A world point on the screen; cam is the canvas camera (none: null).</summary>
        public static Vector2 WorldToScreenPoint(Object cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}
