// Stand-in for UnityEngine.MeshRenderer (Unity engine): a Renderer with nothing of its own.
namespace UnityEngine
{
    /// <summary>Renderer of a mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }
}
