// Stand-in for UnityEngine.LineRenderer (Unity engine): keeps its points and colours.
namespace UnityEngine
{
    /// <summary>Renderer of a polyline: keeps its points and colours.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public Color startColor { get => m_StartColor; set => m_StartColor = value; }

        public Color endColor { get => m_EndColor; set => m_EndColor = value; }

        /// <summary>Copies points up to positionCount, as Unity does.</summary>
        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }
    }
}
