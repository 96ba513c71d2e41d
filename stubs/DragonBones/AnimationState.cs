// Stand-in for DragonBones.AnimationState (DragonBones runtime): one playing animation and its time.
namespace DragonBones
{
    /// <summary>
    /// A playing animation: its name, length (_duration, seconds), play count and current time within a loop.
    /// </summary>
    public class AnimationState
    {
        public readonly string name;
        public float _duration;
        public int playTimes;

        internal float Time;
        internal int PlayedTimes;
        internal bool IsComplete;

        internal AnimationState(string name, float duration, int playTimes)
        {
            this.name = name;
            _duration = duration;
            this.playTimes = playTimes;
        }

        public float currentTime
        {
            get { return IsComplete || _duration <= 0f ? _duration : Time % _duration; }
        }
    }
}
