// Stand-in for the engine's UI layout components (UnityEngine.UI): their settings are held; no layout
// pass moves the children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A component that keeps its object out of the parent's layout.</summary>
    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    /// <summary>Sizes an object asks of its parent's layout; -1 means not set.</summary>
    public class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;

        public bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }
    }

    /// <summary>Lays the children out in cells of one size.</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Vector2 cellSize;
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 1;
    }
}
