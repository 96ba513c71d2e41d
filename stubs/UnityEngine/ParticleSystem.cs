// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles; keeps play state, and a non-looping system counts as stopped once duration + start lifetime have passed.
namespace UnityEngine
{
    /// <summary>Particle system that keeps its play state and timing, emitting nothing.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_UseUnscaledTime;
        [System.NonSerialized] private bool? _playing;
        [System.NonSerialized] private float _startTime = Time.time;
        [System.NonSerialized] private float _startUnscaledTime = Time.unscaledTime;

        /// <summary>The main module; it writes through to this system.</summary>
        public MainModule main => new MainModule(this);

        public bool isStopped
        {
            get
            {
                if (!(_playing ?? m_PlayOnAwake))
                {
                    return true;
                }
                float elapsed = m_UseUnscaledTime ? Time.unscaledTime - _startUnscaledTime : Time.time - _startTime;
                return !m_Looping && elapsed >= m_Duration + m_StartLifetime;
            }
        }

        public void Play()
        {
            if (isStopped)
            {
                _startTime = Time.time;
                _startUnscaledTime = Time.unscaledTime;
            }
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }

        /// <summary>Main module: a view that reads and writes its system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool useUnscaledTime
            {
                get => _system.m_UseUnscaledTime;
                set => _system.m_UseUnscaledTime = value;
            }
        }
    }
}
