// Stand-in for UnityEngine.Input (Unity engine): key states set by the host; down/up edges last one frame. No mouse or touch.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keyboard state as set through SetKeyInternal; GetKeyDown/GetKeyUp are true for the frame after the change.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static Vector3 mousePosition => Vector3.zero;

        public static int touchCount => 0;

        public static bool GetKey(KeyCode key) => s_held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        /// <summary>For the host (the Player or a test): presses or releases a key; the edge shows in the next frame run.</summary>
        public static void SetKeyInternal(KeyCode key, bool down)
        {
            if (down ? s_held.Add(key) : s_held.Remove(key))
            {
                (down ? s_down : s_up).Add(key);
            }
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            EndFrame();
        }
    }
}
