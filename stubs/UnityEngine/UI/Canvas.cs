// Stand-in for the engine's UI canvas (UnityEngine.Canvas, CanvasGroup): settings held; nothing is drawn.
// A canvas at the root covers the screen (1920 x 1080, origin at the bottom left), so a point on its
// rectangles is a screen point.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private const float ScreenWidth = 1920f;
        private const float ScreenHeight = 1080f;

        /// <summary>Screen pixels per canvas unit.</summary>
        public float scaleFactor = 1f;
        /// <summary>Canvases with a higher order draw above the others.</summary>
        public int sortingOrder;

        private void Awake()
        {
            if (transform.parent != null || transform is not RectTransform rect) return;
            rect.sizeDelta = new Vector2(ScreenWidth, ScreenHeight);
            rect.anchoredPosition = new Vector2(ScreenWidth / 2f, ScreenHeight / 2f);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        /// <summary>Whether the pointer can hit the graphics below this group.</summary>
        public bool blocksRaycasts = true;
        /// <summary>Whether the controls below this group take input.</summary>
        public bool interactable = true;
    }
}
