// Stand-in for UnityEngine.CanvasRenderer (Unity engine UI module): keeps the mesh handed to it; draws nothing.
namespace UnityEngine
{
    /// <summary>Holds what a UI graphic would draw.</summary>
    public sealed class CanvasRenderer : Component
    {
        private Mesh m_Mesh;

        /// <summary>True when the graphic is culled (never, on this host, unless set).</summary>
        public bool cull;

        public void SetMesh(Mesh mesh)
        {
            m_Mesh = mesh;
        }
    }
}
