// Stand-in for UnityEngine.Video.VideoPlayer and VideoSource (Unity engine): keeps its settings and play state; a clip has no frames, so a non-looping play ends after the frame it started in.
namespace UnityEngine.Video
{
    /// <summary>Video player: prepared at once; playback of a frameless clip ends the frame after Play unless looping.</summary>
    public class VideoPlayer : Behaviour
    {
        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private VideoSource m_Source;
        [SerializeField] private bool m_Looping;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private RenderTexture m_TargetTexture;
        [System.NonSerialized] private bool _playing;
        private int _playFrame;

        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                isPrepared = false;
            }
        }

        public VideoSource source { get => m_Source; set => m_Source = value; }

        public bool isLooping { get => m_Looping; set => m_Looping = value; }

        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        public ushort controlledAudioTrackCount { get; set; }

        /// <summary>Playback position in seconds; a frameless clip stays at 0.</summary>
        public double time { get; set; }

        public bool isPrepared { get; private set; }

        /// <summary>True from Play until Stop, or until the next frame when not looping, while enabled.</summary>
        public bool isPlaying => _playing && isActiveAndEnabled && (m_Looping || Time.frameCount <= _playFrame);

        /// <summary>Prepares at once when there is a clip.</summary>
        public void Prepare()
        {
            isPrepared = m_Clip != null;
        }

        public void Play()
        {
            if (m_Clip != null)
            {
                isPrepared = true;
                _playing = true;
                _playFrame = Time.frameCount;
            }
        }

        public void Stop()
        {
            _playing = false;
            isPrepared = false;
            time = 0;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }
    }

    /// <summary>Where a video player takes its video from.</summary>
    public enum VideoSource
    {
        VideoClip
    }
}
