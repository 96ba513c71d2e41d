// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity uGUI): keeps cell size, spacing and constraint.
namespace UnityEngine.UI
{
    /// <summary>Grid layout; keeps settings only.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>Axis filled first.</summary>
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>Which count is fixed.</summary>
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public Constraint constraint
        {
            get => m_Constraint;
            set => m_Constraint = value;
        }

        /// <summary>Fixed row or column count, at least 1.</summary>
        public int constraintCount
        {
            get => m_ConstraintCount;
            set => m_ConstraintCount = value < 1 ? 1 : value;
        }
    }
}
