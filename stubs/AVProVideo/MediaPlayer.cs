// Stand-in for RenderHeads.Media.AVProVideo.MediaPlayer (AVPro Video): opens a buffer as a video of no length; decodes and shows nothing.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Video player. After OpenVideoFromBuffer, the next frame raises FirstFrameReady (and starts playing when
    /// autoPlay is set); the frame after, a video that does not loop ends and raises FinishedPlaying.
    /// </summary>
    public class MediaPlayer : MonoBehaviour, IMediaControl
    {
        public bool m_Loop;

        public float m_Volume = 1f;

        private MediaPlayerEvent _events;
        private bool _opening;
        private bool _autoPlay;
        private bool _playing;

        public IMediaControl Control
        {
            get { return this; }
        }

        public MediaPlayerEvent Events
        {
            get { return _events ?? (_events = new MediaPlayerEvent()); }
        }

        public bool OpenVideoFromBuffer(byte[] buffer, bool autoPlay)
        {
            CloseVideo();
            _opening = true;
            _autoPlay = autoPlay;
            return true;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void CloseVideo()
        {
            _opening = false;
            _playing = false;
        }

        void IMediaControl.SetVolume(float volume)
        {
            m_Volume = volume;
        }

        float IMediaControl.GetCurrentTimeMs()
        {
            return 0f;
        }

        bool IMediaControl.IsPlaying()
        {
            return _playing;
        }

        private void Update()
        {
            if (_opening)
            {
                _opening = false;
                _playing = _autoPlay;
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady);
            }
            else if (_playing && !m_Loop)
            {
                _playing = false;
                Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying);
            }
        }
    }
}
