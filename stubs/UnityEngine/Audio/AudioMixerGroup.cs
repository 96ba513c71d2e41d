// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine): a named group of a mixer.
namespace UnityEngine.Audio
{
    /// <summary>Named output group of a mixer.</summary>
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }
}
