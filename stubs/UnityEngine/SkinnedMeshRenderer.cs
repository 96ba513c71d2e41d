// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a Renderer with nothing of its own.
namespace UnityEngine
{
    /// <summary>Renderer of a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
