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
