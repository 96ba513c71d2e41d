// Stand-in for Spine.TrackEntry (Spine runtime): one animation playing on a track, with its time.
using System;

namespace Spine
{
    /// <summary>
    /// An animation set on a track of an AnimationState, and where it is in time.
    /// </summary>
    public class TrackEntry
    {
        internal bool Completed;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
            AnimationEnd = animation.Duration;
        }

        public Animation Animation { get; }

        public bool Loop { get; set; }

        /// <summary>
        /// Seconds since the entry started, scaled by the time scales.
        /// </summary>
        public float TrackTime { get; set; }

        public float MixDuration { get; set; }

        public float AnimationStart { get; set; }

        public float AnimationEnd { get; set; }

        /// <summary>
        /// Time within the animation: wraps between AnimationStart and AnimationEnd when looping, else stops at the end.
        /// </summary>
        public float AnimationTime
        {
            get
            {
                float duration = AnimationEnd - AnimationStart;
                if (!Loop)
                {
                    return Math.Min(TrackTime + AnimationStart, AnimationEnd);
                }
                return duration == 0f ? AnimationStart : AnimationStart + TrackTime % duration;
            }
        }
    }
}
