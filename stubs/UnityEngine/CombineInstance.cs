// Stand-in for UnityEngine.CombineInstance (Unity engine): an empty mesh-combine entry.
namespace UnityEngine
{
    /// <summary>Entry of a mesh combine; holds nothing.</summary>
    public struct CombineInstance
    {
    }
}
