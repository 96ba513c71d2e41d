// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): what an Animator reports about a state.
namespace UnityEngine
{
    /// <summary>A state of an Animator: its hash, the time through it (1 is one full play) and whether it loops.</summary>
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool loop { get; internal set; }
    }
}
