// Stand-in for UnityEngine.AnimationClip (Unity engine): a named clip asset with no keys.
namespace UnityEngine
{
    /// <summary>Animation clip placeholder.</summary>
    public class AnimationClip : Object
    {
    }
}
