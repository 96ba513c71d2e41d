// Stand-in for UnityEngine.ScriptableObject (Unity engine): base of data assets loaded from JSON.
namespace UnityEngine
{
    /// <summary>Base of data assets; the loader fills their fields from a .asset JSON file.</summary>
    public class ScriptableObject : Object
    {
    }
}
