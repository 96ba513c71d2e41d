// Stand-in for UnityEngine.AnimationState (Unity engine): the play settings of one clip of a legacy Animation.
namespace UnityEngine
{
    /// <summary>Time and enabled flag of a clip in an Animation; kept, not played.</summary>
    public class AnimationState
    {
        public float time { get; set; }
        public bool enabled { get; set; }
    }
}
