// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset with no samples (a blank clip lasts 0 s).
namespace UnityEngine
{
    /// <summary>Sound asset with a length and no samples.</summary>
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        internal AudioClip()
        {
        }

        /// <summary>Length in seconds.</summary>
        public float length => m_Length;

        public bool UnloadAudioData() => true;
    }
}
