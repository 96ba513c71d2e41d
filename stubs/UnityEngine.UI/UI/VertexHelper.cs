// Stand-in for UnityEngine.UI.VertexHelper (Unity uGUI): vertex buffer of a graphic; holds nothing here.
namespace UnityEngine.UI
{
    /// <summary>Vertex buffer handed to OnPopulateMesh; nothing is drawn on this host.</summary>
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
