// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): keeps exposed parameter values by name and hands out named groups; mixes nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    /// <summary>Mixer asset: exposed parameters by name and groups by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }

        /// <summary>False (and 0 dB) for a name never set.</summary>
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);

        /// <summary>The groups whose name contains the path's last part; a group of that name is made when missing.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string last = subPath.Substring(subPath.LastIndexOf('/') + 1);
            if (!_groups.ContainsKey(last))
            {
                _groups[last] = new AudioMixerGroup { name = last, audioMixer = this };
            }
            return _groups.Values.Where(g => g.name.Contains(last)).ToArray();
        }
    }
}
