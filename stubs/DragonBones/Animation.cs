// Stand-in for DragonBones.Animation (DragonBones runtime): plays one animation at a time and raises its events.
using System;
using System.Collections.Generic;

namespace DragonBones
{
    /// <summary>
    /// Animation controller of an armature. FadeIn replaces the playing state; on the next advance "fadeOut"
    /// (old state) and "fadeIn" (new state) are dispatched, then "loopComplete" at the end of each loop
    /// and "complete" once playTimes loops have played (0 plays for ever).
    /// </summary>
    public class Animation
    {
        public float timeScale = 1f;

        private readonly UnityArmatureComponent _owner;
        private readonly Dictionary<string, KeyValuePair<float, int>> _data = new Dictionary<string, KeyValuePair<float, int>>();
        private readonly List<KeyValuePair<string, AnimationState>> _pending = new List<KeyValuePair<string, AnimationState>>();
        private AnimationState _current;

        internal Animation(UnityArmatureComponent owner)
        {
            _owner = owner;
        }

        public List<string> animationNames { get; } = new List<string>();

        internal void AddAnimation(string name, float duration, int playTimes)
        {
            animationNames.Add(name);
            _data[name] = new KeyValuePair<float, int>(duration, playTimes);
        }

        /// <summary>
        /// Plays the named animation (null when the armature has none of that name). A playTimes below 0 takes
        /// the animation's own count. There is one layer: layer, group and fadeOutMode (the game's
        /// AnimationFadeOutMode) do not change which state fades out.
        /// </summary>
        public AnimationState FadeIn(string animationName, float fadeInTime, int playTimes, int layer, string group, Enum fadeOutMode)
        {
            if (animationName == null || !_data.TryGetValue(animationName, out KeyValuePair<float, int> data))
            {
                return null;
            }
            if (_current != null)
            {
                _pending.Add(new KeyValuePair<string, AnimationState>("fadeOut", _current));
            }
            _current = new AnimationState(animationName, data.Key, playTimes < 0 ? data.Value : playTimes);
            _pending.Add(new KeyValuePair<string, AnimationState>("fadeIn", _current));
            return _current;
        }

        /// <summary>
        /// Plays the named animation from progress (0 to 1) of its length.
        /// </summary>
        public AnimationState GotoAndPlayByProgress(string animationName, float progress, int playTimes)
        {
            AnimationState state = FadeIn(animationName, 0f, playTimes, 0, null, null);
            if (state != null)
            {
                state.Time = state._duration * progress;
            }
            return state;
        }

        internal void AdvanceTime(float passedTime)
        {
            KeyValuePair<string, AnimationState>[] pending = _pending.ToArray();
            _pending.Clear();
            foreach (KeyValuePair<string, AnimationState> item in pending)
            {
                _owner.DispatchEvent(item.Key, item.Value);
            }
            AnimationState state = _current;
            if (state == null || state.IsComplete)
            {
                return;
            }
            state.Time += passedTime * timeScale;
            int played = state._duration > 0f ? (int)Math.Floor(state.Time / state._duration) : state.PlayedTimes + 1;
            if (state.playTimes > 0 && played >= state.playTimes)
            {
                played = state.playTimes;
                state.IsComplete = true;
            }
            if (played > state.PlayedTimes)
            {
                state.PlayedTimes = played;
                _owner.DispatchEvent("loopComplete", state);
            }
            if (state.IsComplete)
            {
                _owner.DispatchEvent("complete", state);
            }
        }
    }
}
