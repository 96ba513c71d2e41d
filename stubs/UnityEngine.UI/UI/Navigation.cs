// Stand-in for UnityEngine.UI.Navigation (Unity uGUI): how a Selectable moves to its neighbours.
using System;

namespace UnityEngine.UI
{
    /// <summary>Navigation mode and explicit neighbours of a Selectable.</summary>
    [Serializable]
    public struct Navigation
    {
        /// <summary>Which moves are allowed; Automatic is Horizontal | Vertical.</summary>
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }
}
