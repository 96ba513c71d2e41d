// Stand-in for UnityEngine.Mesh (Unity engine): a mesh asset with no geometry.
namespace UnityEngine
{
    /// <summary>Mesh asset; holds no geometry.</summary>
    public class Mesh : Object
    {
    }
}
