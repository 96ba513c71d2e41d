// Stand-in for UnityEngine.Animation (Unity engine): legacy animation component that keeps its clip and clip states; plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Legacy animation: its default clip and a state per clip name.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        /// <summary>The state of the named clip (made when first asked).</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!_states.TryGetValue(name, out AnimationState state))
                {
                    _states[name] = state = new AnimationState();
                }
                return state;
            }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>Enables the named clip's state from time 0.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            state.enabled = true;
            state.time = 0f;
            return true;
        }

        public void Sample()
        {
        }
    }
}
