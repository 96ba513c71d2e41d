/*
 * Maps 0–1 volume levels onto an AudioMixer's decibel parameters and exposes its mixer groups by
 * name. Setters turn a level into decibels on a two-segment curve, and getters read the parameter
 * back and invert that curve. On first use the groups matching the mixer's Master path are cached
 * by name, and the saved BGM, sound, dialog and video levels are applied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioSystem : MonoBehaviour
{
    public AudioMixer AudioMix;
    private bool _intialize = false;
    /// <summary>
    /// Each of these strings must match an exposed parameter name on AudioMix, since SetFloat and
    /// GetFloat address parameters by these names.
    /// </summary>
    private string m_MasterVolume = "MasterVolume";
    private string m_BgmVolume = "BgmVolume";
    private string m_SoundVolume = "SoundVolume";
    private string m_DialogVolume = "DialogVolume";
    private string _VideoVolume = "VideoVolume";
    Dictionary<string, AudioMixerGroup> _audioMixerGroups = new Dictionary<string, AudioMixerGroup>();
    /// <summary>
    /// Curve breakpoints: a level of 0.1 sits at -30 dB and 0 sits at -80 dB, so the bottom tenth
    /// spans 50 dB and the upper nine tenths span 30 dB up to 0 dB.
    /// </summary>
    private float _db10To100 = -30;
    private float _db0To10 = -80;

    #region getter

    public float GetMasterVolume
    {
        get
        {
            return GetVolume(m_MasterVolume);
        }
    }

    public float GetBgmVolume
    {
        get
        {
            return GetVolume(m_BgmVolume);
        }
    }

    public float GetSoundVolume
    {
        get
        {
            return GetVolume(m_SoundVolume);
        }
    }

    public float GetDialogVolume
    {
        get
        {
            return GetVolume(m_DialogVolume);
        }
    }

    public float GetVideoVolume
    {
        get
        {
            return GetVolume(_VideoVolume);
        }
    }

    public AudioMixerGroup GetMasterMixerGroup
    {
        get
        {
            return GetMixerGroup("Master");
        }
    }

    public AudioMixerGroup GetBgmMixerGroup
    {
        get
        {
            return GetMixerGroup("Bgm");
        }

    }

    public AudioMixerGroup GetSoundMixerGroup
    {
        get
        {
            return GetMixerGroup("Sound");
        }
    }

    public AudioMixerGroup GetDialogMixerGroup
    {
        get
        {
            return GetMixerGroup("Dialog");
        }
    }

    public AudioMixerGroup GetVideoMixerGroup
    {
        get
        {
            return GetMixerGroup("Video");
        }
    }

    #endregion getter

    #region -- Member methods ------------------------------------------------

    /// <summary>
    /// Inverse of GetDbVolume for -80 to 0 dB. Above -30 dB the level lies between 0.1 and 1, e.g.
    /// -15 dB gives 0.1 + 0.9 * 15/30 = 0.55; otherwise it lies between 0 and 0.1, e.g. -55 dB
    /// gives 0.1 * 25/50 = 0.05. Anything under -80 dB clamps to 0.
    /// </summary>
    private float GetPercentVolume(float db)
    {
        float dbAbs = Mathf.Abs(db);
        float volume = 0f;
        if (db > _db10To100)
        {
            float v10To100 = Mathf.Abs(_db10To100);
            volume = 0.1f + 0.9f * (v10To100 - dbAbs) / v10To100;
        }
        else
        {
            float v0To10 = Mathf.Abs(_db0To10);
            volume = 0.1f * (v0To10 - dbAbs) / (v0To10 - Mathf.Abs(_db10To100));
        }

        return Mathf.Clamp(volume, 0, 1);
    }

    /// <summary>
    /// Above 0.1 the level is interpolated from -30 to 0 dB, so 0.55 gives -15 dB and 1 gives 0 dB;
    /// at or below 0.1 it is interpolated from -80 to -30 dB, so 0.05 gives -55 dB and 0 gives -80
    /// dB.
    /// </summary>
    private float GetDbVolume(float volume)  
    {
        float db = 0;
        if (volume > 0.1f)
        {
            float v10To100 = Mathf.Abs(_db10To100);
            float p = ((volume - 0.1f) / 0.9f) * v10To100;
            db = _db10To100 + p;
        }
        else
        {
            float v0To10 = Mathf.Abs(_db0To10);
            float v10To100 = Mathf.Abs(_db10To100);
            float v0To10v = v0To10 - v10To100;
            float p = (1 - (0.1f - volume) / 0.1f) * v0To10v;
            db = _db0To10 - (-p);
        }
        return db;
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Guarded to run once, whether reached from Awake or from the first group lookup.
    /// Dictionary.Add throws if two matching groups share a name.
    /// </summary>
    private void Initialize()
    {
        if (_intialize)
        {
            return;
        }
        _intialize = true;

        AudioMixerGroup[] groups = AudioMix.FindMatchingGroups("Master");
        foreach (AudioMixerGroup group in groups)
        {
            _audioMixerGroups.Add(group.name, group);
        }

        // Stored levels go through the same decibel conversion as the public setters.
        SetBgmVolume(Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume);
        SetSoundVolume(Singleton<SaveDataManager>.Instance.GameSettings.SoundVolume);
        SetDialogVolume(Singleton<SaveDataManager>.Instance.GameSettings.DialogVolume);
        SetVideoVolume(Singleton<SaveDataManager>.Instance.GameSettings.VideoVolume);
    }
    /// <summary>
    /// volume is percent
    /// </summary>
    /// <param name="newVolume">值在0-1之间</param>
    public void SetMasterVolume( float newVolume)
    {
        SetAudioVolume(m_MasterVolume, newVolume);
    }
    public void SetBgmVolume(float newVolume)
    {
        SetAudioVolume(m_BgmVolume, newVolume);
    }
    public void SetSoundVolume(float newVolume)
    {
        SetAudioVolume(m_SoundVolume, newVolume);
    }
    public void SetDialogVolume(float newVolume)
    {
        SetAudioVolume(m_DialogVolume, newVolume);
    }

    public void SetVideoVolume(float newVolume)
    {
        SetAudioVolume(_VideoVolume, newVolume);
    }

    /// <summary>
    /// Reads the named decibel parameter and converts it back to a 0–1 level with GetPercentVolume.
    /// </summary>
    private float GetVolume(string name)
    {
        float currentVolume = 1;
        if (AudioMix != null)
        {
            AudioMix.GetFloat(name, out currentVolume);
        }

        return GetPercentVolume(currentVolume);
    }

    /// <summary>
    /// Does nothing without a mixer; otherwise writes the converted decibel value to the named
    /// parameter.
    /// </summary>
    private void SetAudioVolume(string name,float newVolume)
    {
        if( AudioMix != null)
        {
            float volume = GetDbVolume(newVolume);
            AudioMix.SetFloat(name, volume);
        }
    }

    /// <summary>
    /// Calls Initialize first so a lookup before Awake still finds the cache. Returns null when no
    /// group has that name, so the getters' keys must equal the group names in the mixer.
    /// </summary>
    private AudioMixerGroup GetMixerGroup(string name)
    {
        Initialize();

        AudioMixerGroup audioMixerGroup = null;
         _audioMixerGroups.TryGetValue(name, out audioMixerGroup);
        return audioMixerGroup;
    }

    #endregion
}
