// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, Image, RectMask2D and GraphicRaycaster
// hold their settings; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        /// <summary>Whether the pointer can hit this graphic.</summary>
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Marks the graphic for a redraw; there is no drawing, so nothing to do.</summary>
        public virtual void SetAllDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
    }

    /// <summary>Finds the graphics of its canvas under the pointer; nothing raycasts here.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }

    /// <summary>Clips children to this rectangle when drawn; there is no drawing.</summary>
    public class RectMask2D : UIBehaviour
    {
    }
}
