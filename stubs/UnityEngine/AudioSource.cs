// Stand-in for UnityEngine.AudioSource (Unity engine): keeps its settings and play state; plays no sound and never stops by itself (play-on-awake is not modelled).
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Sound player: playing from Play until Stop or Pause.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [System.NonSerialized] private bool _playing;
        [System.NonSerialized] private bool _paused;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }

        /// <summary>Volume, held within 0..1.</summary>
        public float volume { get => m_Volume; set => m_Volume = System.Math.Clamp(value, 0f, 1f); }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }

        /// <summary>True from Play until Stop or Pause, while the source is enabled and active.</summary>
        public bool isPlaying => _playing && isActiveAndEnabled;

        /// <summary>Starts playing; without a clip nothing plays.</summary>
        public void Play()
        {
            _playing = m_Clip != null;
            _paused = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing)
            {
                _playing = false;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _playing = true;
                _paused = false;
            }
        }
    }
}
