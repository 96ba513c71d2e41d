// Stand-in for Spine.AnimationState (Spine runtime): tracks of playing animations, advanced in time, with their events.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Plays animations on tracks: SetAnimation raises Interrupt, End and Dispose for the entry it replaces
    /// and Start for the new one; Update advances time and raises Complete at the end of each loop.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Interrupt;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Dispose;
        public event TrackEntryDelegate Complete;

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            _data = data;
        }

        public float TimeScale { get; set; } = 1f;

        /// <summary>
        /// Replaces the entry of the track; throws ArgumentException when the skeleton has no such animation.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = _data.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            }
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            TrackEntry old = _tracks[trackIndex];
            TrackEntry entry = new TrackEntry(animation, loop);
            _tracks[trackIndex] = entry;
            if (old != null)
            {
                Interrupt?.Invoke(old);
                End?.Invoke(old);
                Dispose?.Invoke(old);
            }
            Start?.Invoke(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        /// <summary>
        /// Advances every track by delta seconds times TimeScale.
        /// </summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry entry = _tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float duration = entry.AnimationEnd - entry.AnimationStart;
                float before = entry.TrackTime;
                entry.TrackTime += delta;
                bool complete;
                if (entry.Loop)
                {
                    complete = duration == 0f || Math.Floor(entry.TrackTime / duration) > Math.Floor(before / duration);
                }
                else
                {
                    complete = !entry.Completed && entry.TrackTime >= duration;
                    entry.Completed |= complete;
                }
                if (complete)
                {
                    Complete?.Invoke(entry);
                }
            }
        }
    }
}
