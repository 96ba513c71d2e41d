// Stand-in for RenderHeads.Media.AVProVideo.MediaPlayerEvent (AVPro Video): the event a media player raises.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Calls each listener with (MediaPlayer, EventType, ErrorCode); the error is always ErrorCode.None (0).
    /// </summary>
    public class MediaPlayerEvent
    {
        public enum EventType
        {
            FirstFrameReady,
            FinishedPlaying
        }

        private readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>
        /// Adds a method taking (MediaPlayer, EventType, ErrorCode); the game's ErrorCode type is not visible here.
        /// </summary>
        public void AddListener(Delegate call)
        {
            _listeners.Add(call);
        }

        internal void Invoke(MediaPlayer player, EventType eventType)
        {
            object[] arguments = { player, eventType, null };
            foreach (Delegate listener in _listeners.ToArray())
            {
                foreach (Delegate call in listener.GetInvocationList())
                {
                    call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
            }
        }
    }
}
