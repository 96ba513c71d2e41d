/*
 * Runs the game's audio: a crossfading pair of sources each for background music and narration, a
 * table of sound effects keyed by int play ids, and per-channel volume fades written through the
 * UI audio system. Clips requested by name arrive later from AudioClipPool through OrderClip
 * callbacks, and clips of finished sounds are handed back to the pool. DoUpdate drives everything
 * once per frame in a fixed order: music, narration, effects, volume recovery, then volume fades.
 * InitExecute must run first, because it loads the prefabs that the dialog assistor and every
 * effect object are built from, and PlayAudioClip returns -1 until it has.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : ManagerSingleton<AudioManager>
{
    #region 音频淡入淡出
    private enum EAudioState
    {
        Playing,
        FadeIn,
        FadeOut,
        Stoped,
    }
    /// <summary>
    /// Selects which of the four fade channels UpdateFadeVolume works on; None matches no case, so
    /// that call does nothing.
    /// </summary>
    public enum EAudioType
    {
        None,
        Bgm,
        Sound,
        Video,
        Dialog,
    }

    /// <summary>
    /// Pending fade target per channel: null means no fade is running, and a value is the volume
    /// the channel is moved toward each frame.
    /// </summary>
    private float? _fadeBgmVolume = null;
    private float? _fadeSoundVolume = null;
    private float? _fadeVideoVoume = null;
    private float? _fadeDialogVolume = null;
    /// <summary>
    /// Shared fade clock in unscaled seconds, used as the Lerp factor; any Silence call or
    /// RecoverAudio restarts it for every channel at once, not only for the one being changed.
    /// </summary>
    private float _fadeDeltaTime = 0;

    /// <summary>
    /// Moves one channel a step toward its pending target by lerping from the live volume with the
    /// shared clock as factor; Mathf.Lerp clamps the factor to 1, so once the clock passes one
    /// second the channel lands on the target.
    /// </summary>
    private void UpdateFadeVolume(EAudioType audioType)
    {
        // Added on every call, and UpdateFadeAudio calls this four times a frame, so within one
        // frame the clock reads one, two, three and four deltas for Bgm, Sound, Video and Dialog
        // in turn.
        _fadeDeltaTime += Time.unscaledDeltaTime;
        bool curValid = false;
        float currVolume = 0f;
        float fadeVolume = 0f;
        // Ceiling for the new volume: the saved setting of the same channel, so a fade never goes
        // above the level the player chose.
        float lastVolume = 0f;
        switch (audioType)
        {
            case EAudioType.Bgm:
                curValid = _fadeBgmVolume != null;
                if (curValid)
                {
                    currVolume = GetBgmVolume;
                    fadeVolume = _fadeBgmVolume.Value;
                    lastVolume = Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume;
                }
                break;
            case EAudioType.Sound:
                curValid = _fadeSoundVolume != null;
                if (curValid)
                {
                    currVolume = GetSoundVolume;
                    fadeVolume = _fadeSoundVolume.Value;
                    lastVolume = Singleton<SaveDataManager>.Instance.GameSettings.SoundVolume;
                }
                break;
            case EAudioType.Video:
                curValid = _fadeVideoVoume != null;
                if( curValid)
                {
                    currVolume = GetVideoVolume;
                    fadeVolume = _fadeVideoVoume.Value;
                    lastVolume = Singleton<SaveDataManager>.Instance.GameSettings.VideoVolume;
                }
                break;
            case EAudioType.Dialog:
                curValid = _fadeDialogVolume != null;
                if (curValid)
                {
                    currVolume = GetDialogVolume;
                    fadeVolume = _fadeDialogVolume.Value;
                    lastVolume = Singleton<SaveDataManager>.Instance.GameSettings.DialogVolume;
                }
                break;
        }
        if (curValid)
        {
            // Example: live 0.2, target 0.8, saved 0.8 and factor 0.05 give 0.2 + 0.6 × 0.05 =
            // 0.23; the next frame starts from 0.23, so each step covers a share of the gap that
            // is still left.
            var newVolume = Mathf.Clamp(Mathf.Lerp(currVolume, fadeVolume, _fadeDeltaTime), 0f, lastVolume);
            // Without the UI audio system nothing is written and the target stays pending.
            if (Singleton<UIManager>.Instance.UIAudioSystem != null)
            {
                switch (audioType)
                {
                    case EAudioType.Bgm:
                        Singleton<UIManager>.Instance.UIAudioSystem.SetBgmVolume(newVolume);
                        break;
                    case EAudioType.Sound:
                        Singleton<UIManager>.Instance.UIAudioSystem.SetSoundVolume(newVolume);
                        break;
                    case EAudioType.Video:
                        Singleton<UIManager>.Instance.UIAudioSystem.SetVideoVolume(newVolume);
                        break;
                    case EAudioType.Dialog:
                        Singleton<UIManager>.Instance.UIAudioSystem.SetDialogVolume(newVolume);
                        break;
                }
            }

            // The check takes currVolume, which was read before this frame's write, so it judges
            // last frame's level rather than the one just set.
            if (StaticFloat.IsZero(currVolume, fadeVolume))
            {
                switch (audioType)
                {
                    case EAudioType.Bgm:
                        _fadeBgmVolume = null;
                        break;
                    case EAudioType.Sound:
                        _fadeSoundVolume = null;
                        break;
                    case EAudioType.Video:
                        _fadeVideoVoume = null;
                        break;
                    case EAudioType.Dialog:
                        _fadeDialogVolume = null;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The fixed order here decides how far the shared clock has advanced for each channel.
    /// </summary>
    private void UpdateFadeAudio()
    {
        UpdateFadeVolume(EAudioType.Bgm);
        UpdateFadeVolume(EAudioType.Sound);
        UpdateFadeVolume(EAudioType.Video);
        UpdateFadeVolume(EAudioType.Dialog);
    }

    /// <summary>
    /// Starts a fade of the music to 0 with the clock restarted; the other Silence methods do the
    /// same for their channel. The target holds only while UpdateAudioRecover finds control
    /// forbidden, since on any other frame RecoverAudio replaces it with the saved level.
    /// </summary>
    public void SilenceBgm()
    {
        _fadeDeltaTime = 0;
        _fadeBgmVolume = 0;
    }

    public void SilenceSound()
    {
        _fadeDeltaTime = 0;
        _fadeSoundVolume = 0;
    }

    public void SilenceDialog()
    {
        _fadeDeltaTime = 0;
        _fadeDialogVolume = 0;
    }

    public void SilenceVideo()
    {
        _fadeDeltaTime = 0;
        _fadeVideoVoume = 0;
    }

    /// <summary>
    /// Sets only the music target back to the saved level and, unlike RecoverAudio, leaves the
    /// shared clock as it is, so the fade runs at whatever factor the clock already holds.
    /// </summary>
    public void RecoverBgm()
    {
        // Exact float comparison: a channel that already equals its saved setting gets no target,
        // so no fade starts for it.
        if (GetBgmVolume != Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume)
        {
            _fadeBgmVolume = Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume;
        }
    }

    /// <summary>
    /// Points every channel whose live volume differs from its saved setting back at that setting
    /// and restarts the shared clock.
    /// </summary>
    public void RecoverAudio()
    {
        _fadeDeltaTime = 0;

        if (GetBgmVolume != Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume)
        {
            _fadeBgmVolume = Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume;
        }

        if (GetSoundVolume != Singleton<SaveDataManager>.Instance.GameSettings.SoundVolume)
        {
            _fadeSoundVolume = Singleton<SaveDataManager>.Instance.GameSettings.SoundVolume;
        }

        if (GetDialogVolume != Singleton<SaveDataManager>.Instance.GameSettings.DialogVolume)
        {
            _fadeDialogVolume = Singleton<SaveDataManager>.Instance.GameSettings.DialogVolume;
        }

        if (GetVideoVolume != Singleton<SaveDataManager>.Instance.GameSettings.VideoVolume)
        {
            _fadeVideoVoume = Singleton<SaveDataManager>.Instance.GameSettings.VideoVolume;
        }
    }


    /// <summary>
    /// Runs RecoverAudio on every frame in which control is not forbidden, no black cover is up and
    /// no video window is showing. Because it runs just before UpdateFadeAudio and restarts the
    /// clock each time, recovery fades use a factor of only one to four frame deltas and ease back
    /// gradually instead of snapping.
    /// </summary>
    private void UpdateAudioRecover()
    {
        bool control = Singleton<ManagerRoot>.Instance.GM.ForbidControl;
        BlackCoverCtrl cover = Singleton<UIManager>.Instance.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
        VideoPlayWindow vpw = Singleton<UIManager>.Instance.GetUI<VideoPlayWindow>(EMenuType.VideoPlayWindow);
        bool forbiddenControl = control || cover.IsCover || (vpw != null && vpw.IsShowing);
        if (!forbiddenControl)
        {
            RecoverAudio();
        }
    }

    /// <summary>
    /// The getters read live levels from the UI audio system's mixer; fades change these without
    /// touching the saved settings.
    /// </summary>
    public float GetGameVolume
    {
        get
        {
            return Singleton<UIManager>.Instance.UIAudioSystem.GetMasterVolume;
        }
    }

    public float GetBgmVolume
    {
        get
        {
            return Singleton<UIManager>.Instance.UIAudioSystem.GetBgmVolume;
        }
    }

    public float GetSoundVolume
    {
        get
        {
            return Singleton<UIManager>.Instance.UIAudioSystem.GetSoundVolume;
        }
    }

    public float GetDialogVolume
    {
        get
        {
            return Singleton<UIManager>.Instance.UIAudioSystem.GetDialogVolume;
        }
    }

    public float GetVideoVolume
    {
        get
        {
            return Singleton<UIManager>.Instance.UIAudioSystem.GetVideoVolume;
        }
    }

    /// <summary>
    /// Each setter writes both the live level and the saved setting, so the new value also becomes
    /// the recovery target and the fade ceiling; with no UI audio system nothing is written at all,
    /// saved setting included.
    /// </summary>
    public void SetGameVolume(float newVolume)
    {
        if (Singleton<UIManager>.Instance.UIAudioSystem != null)
        {
            Singleton<UIManager>.Instance.UIAudioSystem.SetMasterVolume(newVolume);
            Singleton<SaveDataManager>.Instance.GameSettings.GameVolume = newVolume;

        }
    }

    public void SetBgmVolume(float newVolume)
    {
        if (Singleton<UIManager>.Instance.UIAudioSystem != null)
        {
            Singleton<UIManager>.Instance.UIAudioSystem.SetBgmVolume(newVolume);
            Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume = newVolume;

        }
    }

    /// <summary>
    /// Sets the sound-effect channel, the one the fades call Sound.
    /// </summary>
    public void SetPlayingVolume(float newVolume)
    {
        if (Singleton<UIManager>.Instance.UIAudioSystem != null)
        {
            Singleton<UIManager>.Instance.UIAudioSystem.SetSoundVolume(newVolume   );
            Singleton<SaveDataManager>.Instance.GameSettings.SoundVolume = newVolume;
        }
    }

    public void SetDialogVolume(float newVolume)
    {
        if (Singleton<UIManager>.Instance.UIAudioSystem != null)
        {
            Singleton<UIManager>.Instance.UIAudioSystem.SetDialogVolume(newVolume);
            Singleton<SaveDataManager>.Instance.GameSettings.DialogVolume = newVolume;

        }
    }
    public void SetVideoVolume(float newVolume)
    {
        if (Singleton<UIManager>.Instance.UIAudioSystem != null)
        {
            Singleton<UIManager>.Instance.UIAudioSystem.SetVideoVolume(newVolume);
            Singleton<SaveDataManager>.Instance.GameSettings.VideoVolume = newVolume;

        }
    }

    #endregion

    /// <summary>
    /// Filled by InitalizePrefab; Resources.Load gives null for a missing path, and the as cast
    /// keeps that null.
    /// </summary>
    private GameObject m_AudioListenerPrefab;
    private GameObject m_AudioPlayingPrefab3D;
    private GameObject m_AudioBgmPrefab;
    private GameObject m_AudioPlayingPrefab;
    private GameObject m_AudioDialogPrefab;

    /// <summary>
    /// Set in InitExecute; the PlayAudioClip overloads refuse to play until it is true.
    /// </summary>
    private bool _bInit;

    /// <summary>
    /// Live effects by play id; entries leave only through UpdateSounds, StopAudioClip and
    /// StopAllAudioClip.
    /// </summary>
    private Dictionary<int, AudioPlayingInfo> _playingSounds = new Dictionary<int, AudioPlayingInfo>();
    /// <summary>
    /// Effects already stopped and waiting for UpdateSounds to recycle their clip and destroy their
    /// object; staging them lets loops over _playingSounds finish before anything is removed.
    /// </summary>
    private Dictionary<int, AudioPlayingInfo> _sound2Del = new Dictionary<int, AudioPlayingInfo>();
    /// <summary>
    /// Automatic play ids count down from -2, so they are always negative and never -1, which
    /// callers read as no sound. Caller-supplied ids share the same table.
    /// </summary>
    private int _currPlayingId = -2;

#region Override Implement
    /// <summary>
    /// Order matters: prefabs are loaded before the listener and the dialog assistor are built from
    /// them. The dialog assistor is created here while the music assistor waits for first use, and
    /// both read a mixer group from UIManager's audio system when created.
    /// </summary>
    protected override bool InitExecute()
    {
        IsUpdating = true;
        _bInit = true;
        InitalizePrefab();
        InitialzeAudioListoner();
        InitializeDialogSource();
        return true;
    }

    private void InitialzeAudioListoner()
    {
        // One listener instance is created here and kept across scene loads.
        var obj = Object.Instantiate<GameObject>(m_AudioListenerPrefab);
        Object.DontDestroyOnLoad(obj);
    }

    private void InitalizePrefab()
    {
        m_AudioListenerPrefab = Resources.Load("Prefabs/Audio/AudioListener") as GameObject;
        m_AudioPlayingPrefab3D = Resources.Load("Prefabs/Audio/AudioPlaying3D") as GameObject;
        m_AudioBgmPrefab = Resources.Load("Prefabs/Audio/AudioBgm") as GameObject;
        m_AudioPlayingPrefab = Resources.Load("Prefabs/Audio/AudioPlaying") as GameObject;
        m_AudioDialogPrefab = Resources.Load("Prefabs/Audio/AudioDialog") as GameObject;
    }
#endregion
#region Bgm

    private ExclusiveAudioAssistor _bgmAssistor;
    /// <summary>
    /// Built on first access, so the UI audio system must exist by the first music call; the true
    /// argument is passed on to RecycleClip whenever this assistor hands a faded clip back.
    /// </summary>
    private ExclusiveAudioAssistor BgmAssistor
    {
        get
        {
            if (_bgmAssistor == null)
            {
                _bgmAssistor = new ExclusiveAudioAssistor(m_AudioBgmPrefab, "BGMHolder", Singleton<UIManager>.Instance.UIAudioSystem.GetBgmMixerGroup, true);
            }
            return _bgmAssistor;
        }
    }

    /// <summary>
    /// The bundle name is the clip name lowercased, so each track is looked up in a bundle of its
    /// own name, and the same name is then given to UnloadBundleWhenCleared. The new track fades in
    /// over fadeDuration only once its clip has arrived.
    /// </summary>
    public void PlayBGM(string bgmName, float fadeDuration = 1f, System.Action onStartPlaying = null)
    {
        var abName = bgmName.ToLower();
        BgmAssistor.Play(bgmName, abName, fadeDuration, true, onStartPlaying);
        Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(abName);
    }

    public void PauseBGM(bool pause)
    {
        BgmAssistor.Pause(pause);
    }

    public void StopBGM()
    {
        BgmAssistor.Stop();
    }

    public void FadeOutBGM(float fadeDuration = 1f)
    {
        BgmAssistor.FadeOut(fadeDuration);
    }

    /// <summary>
    /// Only loads the clip through the pool and hands it to finishPreparing; nothing plays and the
    /// assistor's state is untouched.
    /// </summary>
    public void PrepareBGM(string bgmName, System.Action<string, AudioClip> finishPreparing)
    {
        BgmAssistor.Prepare(bgmName, bgmName.ToLower(), finishPreparing);
    }

    private void UpdateBgm()
    {
        BgmAssistor.Update();
    }
#endregion
#region Dialog

    private ExclusiveAudioAssistor _dialogAssistor;
    private void InitializeDialogSource()
    {
        _dialogAssistor = new ExclusiveAudioAssistor(m_AudioDialogPrefab, "DialogHolder", Singleton<UIManager>.Instance.UIAudioSystem.GetDialogMixerGroup, true);
    }

    /// <summary>
    /// Narration is looked up in the bundle of the current chapter; the short default fade switches
    /// lines almost at once.
    /// </summary>
    public void PlayDialogAudio(string dialogAudioName, float fadeDuration = 0.0625f, bool loop = false)
    {//旁白
        _dialogAssistor.Play(dialogAudioName, XUtil.GetAudioABNameByCurrentChapter(), fadeDuration, loop);
    }

    public void PauseDialogAudio(bool pause)
    {
        _dialogAssistor.Pause(pause);
    }

    public void StopDialogAudio()
    {
        _dialogAssistor.Stop();
    }

    public void FadeOutDialogAudio(float fadeDuration = 0.0625f)
    {
        _dialogAssistor.FadeOut(fadeDuration);
    }

    /// <summary>
    /// True after Stop or FadeOut and once a line has ended without being paused; false while a
    /// requested line is still loading.
    /// </summary>
    public bool IsDialogAudioStoped()
    {
        return _dialogAssistor.IsStoped;
    }

    private void UpdateDialogAudio()
    {
        _dialogAssistor.Update();
    }
#endregion
#region Audio Management

    /// <summary>
    /// True from the moment PlayAudioClip registers an id until the sound is stopped; a request by
    /// name still waiting for its clip is not yet in the table.
    /// </summary>
    public bool IsAudioPlaying(int id)
    {
        AudioPlayingInfo info;

        return _playingSounds.TryGetValue(id, out info);
    }

    /// <summary>
    /// 将要停止播放某个音频
    /// </summary>
    /// <param name="id"></param>
    public void StopAudioClip(int id)
    {
        AudioPlayingInfo info;
        // Looping sounds never run out of time, so they are stopped now and staged for disposal. A
        // one-shot instead gets ForceFadeOut, which makes the time already played its whole
        // duration, so the next UpdateSounds in which its clock has moved finds it out of time and
        // stops it. An unknown id does nothing.
        if (_playingSounds.TryGetValue(id, out info))
        {
            if (info.AudioSrc.loop)
            {
                info.AudioSrc.Stop();
                _sound2Del.Add(id, info);
                _playingSounds.Remove(id);
            }
            else
            {
                info.ForceFadeOut();
            }
        }
    }

    public void StopAllAudioClip()
    {
        // Stops, recycles and destroys every live effect at once, bypassing the staging table;
        // effects already staged in _sound2Del are still disposed of by the next UpdateSounds.
        foreach (var kvp in _playingSounds)
        {
            kvp.Value.AudioSrc.Stop();
            Singleton<AudioClipPool>.Instance.RecycleClip(kvp.Value.AudioSrc.clip, false);
            GameObject.Destroy(kvp.Value.AudioSrc.gameObject);
        }
        _playingSounds.Clear();
    }

    public void PauseAllAudioClip(bool pause)
    {
        foreach (var kvp in _playingSounds)
        {
            // Entries marked IgnorePause, which include every UI sound, keep playing.
            if (kvp.Value.IgnorePause)
            {
                continue;
            }
            if (pause)
            {
                kvp.Value.AudioSrc.Pause();
            }
            else
            {
                kvp.Value.AudioSrc.UnPause();
            }
        }
    }

    /// <summary>
    /// Pauses or resumes one effect regardless of its IgnorePause flag; an unknown id does nothing.
    /// </summary>
    public void PauseAudioClip(int id, bool pause)
    {
        AudioPlayingInfo info;
        if (_playingSounds.TryGetValue(id, out info))
        {
            if (pause)
            {
                info.AudioSrc.Pause();
            }
            else
            {
                info.AudioSrc.UnPause();
            }
        }
    }
    
    /// <summary>
    /// 开始播放一个UI声音
    /// </summary>
    /// <param name="uiSoundType"></param>
    public void PlayUISound(EUISound uiSoundType)
    {
        // No UI sounds play on the title screen.
        if (Singleton<ManagerRoot>.Instance.GM.GamePhase == EGamePhase.TitleScreen)
        {
            return;
        }

        // Every case plays a one-shot with an automatic id and ignorePause set, so it runs on the
        // unscaled clock and is skipped by PauseAllAudioClip; only Block is looked up in the
        // character's bundle instead of the UI one. A value with no case plays nothing.
        switch (uiSoundType)
        {
            case EUISound.Select:
                PlaySoundClip(XUtil.GetGGC().UISelectSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.Confirm:
                PlaySoundClip(XUtil.GetGGC().UIConfirmSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.Back:
                PlaySoundClip(XUtil.GetGGC().UIBackSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.Nagetive:
                PlaySoundClip(XUtil.GetGGC().NagetiveSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.OutOfEp:
                PlaySoundClip(XUtil.GetGGC().OutOfEpSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.TakePotion:
                PlaySoundClip(XUtil.GetGGC().TakePotionSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.EncounterEnemey:
                PlaySoundClip(XUtil.GetGGC().EncounterEnemySound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.Block:
                PlaySoundClip(XUtil.GetGGC().BlockSound, XUtil.GetAudioABNameByCharacter(), false, null, true);
                break;
            case EUISound.WearEquip:
                PlaySoundClip(XUtil.GetGGC().WearEquipSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.ImproveEquip:
                PlaySoundClip(XUtil.GetGGC().ImprovingEquipSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.TakeOffEquip:
                PlaySoundClip(XUtil.GetGGC().TakeOffEquipSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.GetItem:
                PlaySoundClip(XUtil.GetGGC().GetItemSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.GetSoul:
                PlaySoundClip(XUtil.GetGGC().GetSoulSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.LevelUp:
                PlaySoundClip(XUtil.GetGGC().AgenLevelUpSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.FullOfMana:
                PlaySoundClip(XUtil.GetGGC().ManaFullSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.ShowESC:
                PlaySoundClip(XUtil.GetGGC().UIShowESCSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.ShowTutorial:
                PlaySoundClip(XUtil.GetGGC().UIShowTutorialSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.ShowChoice:
                PlaySoundClip(XUtil.GetGGC().UIShowChoiceSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.ShowMap:
                PlaySoundClip(XUtil.GetGGC().UIShowMapSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.HideMap:
                PlaySoundClip(XUtil.GetGGC().UIHideMapSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.GetTask:
                PlaySoundClip(XUtil.GetGGC().GetTaskSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.CompleteTask:
                PlaySoundClip(XUtil.GetGGC().CompleteTaskSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.AddSkillPoint:
                PlaySoundClip(XUtil.GetGGC().AddSkillPointSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.NewInstance:
                PlaySoundClip(XUtil.GetGGC().NewInstanceSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.GetArtifact:
                PlaySoundClip(XUtil.GetGGC().GetArtifactSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.KillBoss:
                PlaySoundClip(XUtil.GetGGC().KillBossSound, XUtil.GetUIAudioABName(), false, null, true);
                break;
            case EUISound.UseStory:
                PlaySoundClip(XUtil.GetGGC().UseStorySound, XUtil.GetUIAudioABName(), false, null, true);
                break;
        }
    }

    /// <summary>
    /// 请求一个普通的音效
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="abName"></param>
    /// <param name="loop"></param>
    /// <param name="specificPlayingId"></param>
    /// <param name="ignorePause"></param>
    /// <param name="onPlayIdReturn"></param>
    public void PlaySoundClip(string clipName, string abName, bool loop = false, int? specificPlayingId = null, bool ignorePause = false, System.Action<int> onPlayIdReturn = null)
    {
        // The sound starts later, when the pool returns the clip, so its id can only reach the
        // caller through onPlayIdReturn; an empty clipName orders nothing and the callback never
        // runs.
        OrderAudioClip(clipName, abName, (a, clip) =>
        {
            OnSoundReturn(a, clip, loop, specificPlayingId, ignorePause, onPlayIdReturn);
        });
    }

    /// <summary>
    /// 请求一个3D范围的音效
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="abName"></param>
    /// <param name="position"></param>
    /// <param name="loop"></param>
    /// <param name="specificPlayingId"></param>
    /// <param name="ignorePause"></param>
    /// <param name="onPlayIdReturn"></param>
    public void PlaySouldClip3D(string clipName, string abName, Vector3 position, bool loop = false, int? specificPlayingId = null, bool ignorePause = false, System.Action<int> onPlayIdReturn = null)
    {
        // Works like PlaySoundClip but places the sound at position, which is captured when the
        // request is made, not when the clip arrives.
        OrderAudioClip(clipName, abName, (a, clip) =>
        {
            OnSound3DReturn(a, clip, position, loop, specificPlayingId, ignorePause, onPlayIdReturn);
        });
    }

    /// <summary>
    /// 使用一个Audio Clip进行播放
    /// </summary>
    /// <param name="ac"></param>
    /// <param name="loop"></param>
    /// <param name="specificPlayingId"></param>
    /// <param name="ignorePause"></param>
    public int PlayAudioClip(AudioClip ac, bool loop = false, int? specificPlayingId = null, bool ignorePause = false)
    {
        // A null or destroyed clip, or a call before InitExecute, yields -1 without touching the
        // id counter.
        if (!_bInit || !ac)
            return -1;

        // A caller's id is used as given; otherwise the counter is read and then decremented, so
        // automatic ids run -2, -3, -4 and so on.
        int id = specificPlayingId != null ? (int)specificPlayingId : _currPlayingId--;
        GameObject obj;
        AudioSource src;
        AudioPlayingInfo ai;
        // An id already in the table reuses its AudioSource: the clip is replaced and the timing
        // restarted by Reset, while the entry keeps the ignorePause it was created with.
        if (_playingSounds.TryGetValue(id, out ai))
        {
            src = ai.AudioSrc;
            obj = src.gameObject;
            src.Stop();
            src.clip = ac;
            src.loop = loop;
            // Volume goes back to 1 because FadeOutUpdate lowers it on the source itself.
            src.volume = 1;
            src.Play();
            ai.Reset();
        }
        else
        {
            obj = Object.Instantiate(m_AudioPlayingPrefab) as GameObject;
            // Effect objects live across scene loads and are destroyed only by this manager.
            Object.DontDestroyOnLoad(obj);
            src = obj.GetComponent<AudioSource>();
            src.clip = ac;
            src.loop = loop;
            src.volume = 1;
            src.Play();

            _playingSounds.Add(id, new AudioPlayingInfo(src, ignorePause));
        }

        return id;
    }

    /// <summary>
    /// 使用Audio Clip进行3D范围的播放
    /// </summary>
    /// <param name="ac"></param>
    /// <param name="position"></param>
    /// <param name="loop"></param>
    /// <param name="specificPlayingId"></param>
    /// <param name="ignorePause"></param>
    public int PlayAudioClip3D(AudioClip ac, Vector3 position, bool loop = false, int? specificPlayingId = null, bool ignorePause = false)
    {
        if (!_bInit || !ac)
            return -1;
        
        int id = specificPlayingId != null? (int)specificPlayingId : _currPlayingId--;
        GameObject obj;
        AudioSource src;
        AudioPlayingInfo ai;
        if (_playingSounds.TryGetValue(id, out ai))
        {
            src = ai.AudioSrc;
            obj = src.gameObject;
            src.Stop();
            src.clip = ac;
            src.loop = loop;
            src.volume = 1;
            src.Play();
            ai.Reset();
        }
        else
        {
            obj = Object.Instantiate(m_AudioPlayingPrefab3D) as GameObject;
            Object.DontDestroyOnLoad(obj);
            obj.name = ac.name;
            src = obj.GetComponent<AudioSource>();
            src.clip = ac;
            src.loop = loop;
            src.volume = 1;
            src.Play();

            _playingSounds.Add(id, new AudioPlayingInfo(src, ignorePause));
        }

        // On both paths the object is set to follow the given position, so reusing an id also
        // moves the sound; the 3D prefab needs an Audio3DBattleObject component for this line.
        Audio3DBattleObject battleObject = obj.GetComponent<Audio3DBattleObject>();
        battleObject.SetFollowPosition(position);
        return id;
    }

    /// <summary>
    /// 使用Audio Clip进行3D范围的播放
    /// </summary>
    /// <param name="ac"></param>
    /// <param name="sourceObj"></param>
    /// <param name="loop"></param>
    /// <param name="specificPlayingId"></param>
    /// <param name="ignorePause"></param>
    public int PlayAudioClip3D(AudioClip ac, GameObject sourceObj, bool loop = false, int? specificPlayingId = null, bool ignorePause = false)
    {
        if (!_bInit || !ac)
            return -1;

        int id = specificPlayingId != null ? (int)specificPlayingId : _currPlayingId--;
        GameObject obj;
        AudioSource src;
        AudioPlayingInfo ai;
        if (_playingSounds.TryGetValue(id, out ai))
        {
            src = ai.AudioSrc;
            obj = src.gameObject;
            src.Stop();
            src.clip = ac;
            src.loop = loop;
            src.volume = 1;
            src.Play();
            ai.Reset();
        }
        else
        {
            // A new object starts at the source's position and rotation; a reused one is not moved
            // here and relies on SetFollowTarget below.
            obj = Object.Instantiate(m_AudioPlayingPrefab3D, sourceObj.transform.position, sourceObj.transform.rotation) as GameObject;
            Object.DontDestroyOnLoad(obj);
            src = obj.GetComponent<AudioSource>();
            src.clip = ac;
            src.loop = loop;
            src.volume = 1;
            src.Play();
            _playingSounds.Add(id, new AudioPlayingInfo(src, ignorePause));
        }

        Audio3DBattleObject battleObject = obj.GetComponent<Audio3DBattleObject>();
        battleObject.SetFollowTarget(sourceObj);
        return id;
    }

    /// <summary>
    /// 调整当前正在播放的音效，使其声音平滑表现
    /// </summary>
    private void AdjustMultiplePlayingAudioTime()
    {
        // Counting, trimming and clearing happen together each frame, so _dictAdjustAudio never
        // carries counts from one frame into the next.
        CalculateAdustInfos();
        AdjustPlayingSoundsTime();
        _dictAdjustAudio.Clear();
    }

    /// <summary>
    /// Counts how many live effects share each clip.
    /// </summary>
    private void CalculateAdustInfos()
    {
        AudioPlayingInfo infoTemp = null;
        foreach (var kvp in _playingSounds)
        {
            infoTemp = kvp.Value;

            int num = 0;
            if (!_dictAdjustAudio.TryGetValue(infoTemp.AudioSrc.clip, out num))
            {
                _dictAdjustAudio.Add(infoTemp.AudioSrc.clip, 0);
            }
            _dictAdjustAudio[infoTemp.AudioSrc.clip]++;
        }
    }

    //由于同一种音效音量太大，导致爆音，所以根据声音重叠程度，进行音量调低
    private void AdjustPlayingSoundsTime()
    {
        // Both limits come from the release config. The code cuts remaining play time, not volume:
        // past AudioStartFadeNum copies of one clip, some copies are shortened and so reach the
        // fade-out window of UpdateSounds sooner, and AudioNumMax scales the cut.
        int startFadeNum = XUtil.GetRealseCfg().AudioStartFadeNum;
        int numMax = XUtil.GetRealseCfg().AudioNumMax;
        AudioClip clip = null;
        int num = 0;
        int cur = 0;
        AudioPlayingInfo info = null;
        foreach (KeyValuePair<AudioClip, int> kvp in _dictAdjustAudio)
        {
            clip = kvp.Key;
            num = kvp.Value;
            if (clip != null && num > startFadeNum)
            {
                // 由于声音本身有时间差异、以及large cap的原因，需要前轻后重
                cur = num - startFadeNum;
                foreach (KeyValuePair<int, AudioPlayingInfo> kvp2 in _playingSounds)
                {

                    info = kvp2.Value;
                    if (info != null && info.AudioSrc.clip == clip)
                    {
                        // Example with AudioStartFadeNum 3, AudioNumMax 10 and five copies: cur
                        // starts at 2, so the first copy met loses 20% of its remaining time, the
                        // second 10%, and the rest get a clamped 0, in the dictionary's
                        // enumeration order.
                        float val = Mathf.Clamp01((float)cur / (float)numMax);
                        cur--;
                        // This runs every frame, so the cuts compound for as long as the overlap
                        // lasts.
                        info.ReduceTime(val);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 一段音频返回，（可能偶然没返回(如果音频加载错误)）
    /// </summary>
    private void OnSoundReturn(string audioName, AudioClip ac, bool loop = false, int? specificPlayingId = null, bool ignorePause = false, System.Action<int> onPlayIdReturn = null)
    {
        // If the pool hands back no clip, PlayAudioClip returns -1 and the caller's callback
        // receives -1.
        var id = PlayAudioClip(ac, loop, specificPlayingId, ignorePause);
        if (onPlayIdReturn != null)
        {
            onPlayIdReturn(id);
        }
    }

    /// <summary>
    /// 一段3D音效返回
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="ac"></param>
    /// <param name="position"></param>
    private void OnSound3DReturn(string audioName, AudioClip ac, Vector3 position, bool loop = false, int? specificPlayingId = null, bool ignorePause = false, System.Action<int> onPlayIdReturn = null)
    {
        // The same applies to 3D sounds: -1 reaches the callback when no clip came back.
        var id = PlayAudioClip3D(ac, position, loop, specificPlayingId, ignorePause);
        if (onPlayIdReturn != null)
        {
            onPlayIdReturn(id);
        }
    }

    /// <summary>
    /// 向Pool申请一个音效
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="order"></param>
    private void OrderAudioClip(string audioName, string abName, System.Action<string, AudioClip> order)
    {
        // An empty name orders nothing, so order is never called and the request gets no answer.
        if (!string.IsNullOrEmpty(audioName))
        {
            Singleton<AudioClipPool>.Instance.OrderClip(abName, audioName, order, false);
        }
    }

    /// <summary>
    /// Trims overlapping copies first, then retires effects whose time is up and fades those in
    /// their final AudioFadeOutTime seconds, and disposes of staged entries only after that loop.
    /// </summary>
    private void UpdateSounds()
    {
        AdjustMultiplePlayingAudioTime();

        foreach (var kvp in _playingSounds)
        {
            AudioPlayingInfo info = kvp.Value;
            // Loops have infinite duration after Reset and are also excluded here, so they end
            // only through StopAudioClip or StopAllAudioClip.
            if (info.IsOutOfTime && !info.AudioSrc.loop)
            {
                info.AudioSrc.Stop();
                // Staged rather than removed, since removing from _playingSounds inside this
                // foreach would make the enumerator throw.
                _sound2Del.Add(kvp.Key, info);
            }
            else if (info.IsFadeOut)
            {
                info.FadeOutUpdate();
            }
        }
        foreach (var kvp in _sound2Del)
        {
            AudioSource aus = kvp.Value.AudioSrc;
            AudioPlayingInfo current;
            // Removes the entry only if it is still the same object: StopAudioClip already removed
            // its own entry, and the id may since belong to a new sound that must survive.
            if (_playingSounds.TryGetValue(kvp.Key, out current) && current == kvp.Value)
            {
                _playingSounds.Remove(kvp.Key);
            }
            GameObject go = aus.gameObject;
            // The clip goes back to the pool before the object holding the source is destroyed.
            Singleton<AudioClipPool>.Instance.RecycleClip(aus.clip, false);
            Object.Destroy(go);
        }
        _sound2Del.Clear();
    }
#endregion

    /// <summary>
    /// Scratch counts of live copies per clip, rebuilt and cleared inside each
    /// AdjustMultiplePlayingAudioTime.
    /// </summary>
    private System.Collections.Generic.Dictionary<AudioClip, int> _dictAdjustAudio = new System.Collections.Generic.Dictionary<AudioClip, int>();
    /// <summary>
    /// Effects are updated before recovery and fades, and RecoverAudio has to run right before
    /// UpdateFadeAudio for the shared clock to hold the small per-frame factors that recovery fades
    /// rely on.
    /// </summary>
    public override void DoUpdate()
    {
        UpdateBgm();
        UpdateDialogAudio();
        UpdateSounds();
        UpdateAudioRecover();
        UpdateFadeAudio();
    }

    /// <summary>
    /// Records when an effect started and how long it may run, on the scaled game clock or, with
    /// IgnorePause, the unscaled one; UpdateSounds uses it to decide when to fade and when to stop.
    /// </summary>
    public class AudioPlayingInfo
    {
        /// <summary>
        /// 播放音频的mark点
        /// </summary>
        public float TimeMark { get; private set; }
        /// <summary>
        /// Seconds the effect may run from TimeMark: the clip length, infinite for loops, lowered
        /// by ReduceTime or ForceFadeOut.
        /// </summary>
        private float _duration;
        public AudioPlayingInfo(AudioSource auSrc, bool ignorePause = false)
        {
            AudioSrc = auSrc;
            IgnorePause = ignorePause;

            // Timing is set up only when a source and a clip are present; otherwise TimeMark and
            // _duration stay 0.
            if (AudioSrc && auSrc.clip)
            {
                Reset();
            }

        }
        public AudioSource AudioSrc { get; private set; }

        /// <summary>
        /// True inside the last AudioFadeOutTime seconds: for a 3 s clip and a 0.5 s fade time it
        /// turns true after 2.5 s of playing.
        /// </summary>
        public bool IsFadeOut { get { return _validTime - TimeMark > _duration - XUtil.GetGGC().AudioFadeOutTime; } }
        public bool IsOutOfTime { get { return _validTime - TimeMark > _duration; } }
        public bool IsLoop { get; private set; }
        public bool IgnorePause { get; private set; }

        /// <summary>
        /// Unscaled time keeps IgnorePause effects on schedule when the time scale is 0.
        /// </summary>
        private float _validTime { get { return IgnorePause ? Time.unscaledTime : Time.time; } }
        /// <summary>
        /// Cuts a share of the time left, not of the whole length: with 2 s left and percent 0.2,
        /// _duration drops by 0.4 s, so the sound now ends 1.6 s from now.
        /// </summary>
        public void ReduceTime(float percent)
        {
            float len = TimeMark + _duration - _validTime;

            float reduceLen = len * percent;
            _duration -= reduceLen;
        }

        /// <summary>
        /// Makes the elapsed time the whole duration, so the effect counts as out of time as soon
        /// as its clock moves on.
        /// </summary>
        public void ForceFadeOut()
        {
            _duration = _validTime - TimeMark;
        }
        /// <summary>
        /// Lowers volume linearly on unscaled time, so a source at full volume reaches 0 after
        /// AudioFadeOutTime seconds.
        /// </summary>
        public void FadeOutUpdate()
        {
            if (AudioSrc && !IsLoop)
            {
                AudioSrc.volume -= Time.unscaledDeltaTime / XUtil.GetGGC().AudioFadeOutTime;
            }
        }

        /// <summary>
        /// Restarts timing from now; loops get an infinite duration, which keeps them out of both
        /// the fade test and the out-of-time test.
        /// </summary>
        public void Reset()
        {
            _duration = AudioSrc.loop ? float.PositiveInfinity : AudioSrc.clip.length;
            TimeMark = _validTime;
        }
    }

    /// <summary>
    /// Plays one track at a time on a pair of AudioSources. FadeOut, and so also Play, swaps the
    /// pair so the track that was playing becomes the outgoing source and fades down while the
    /// other source takes the new clip and fades up, both driven by one timer in Update. The new
    /// track starts only when its clip arrives from the pool.
    /// </summary>
    public class ExclusiveAudioAssistor
    {
        /// <summary>
        /// Fade length and timer, in unscaled seconds, shared by the outgoing and the incoming
        /// source.
        /// </summary>
        private float _fadeDuration;
        private float _fadeTimer;

        private GameObject _rootHolder;

        private AudioSource _prevAudio;
        private AudioSource _currAudio;

        public string RootObjectName { get; private set; }
        public string CurrAudioName { get; private set; }
        public bool IsPaused { get; private set; }
        /// <summary>
        /// Example: with a 2 s fade, 0.5 s in gives 0.25, so the outgoing source plays at 0.75 and
        /// the incoming one at 0.25; a zero duration makes FadeFinished true at once.
        /// </summary>
        public float FadePercent { get { return Mathf.Clamp01(_fadeTimer / _fadeDuration); } }
        public bool FadeFinished { get { return _fadeTimer >= _fadeDuration; } }

        /// <summary>
        /// Reads give 0 and writes do nothing when the source has been destroyed; CurrVolume below
        /// behaves the same.
        /// </summary>
        public float PrevVolume
        {
            get { return _prevAudio ? _prevAudio.volume : 0f; }
            private set
            {
                if (_prevAudio)
                    _prevAudio.volume = value;
            }
        }
        public float CurrVolume
        {
            get { return _currAudio ? _currAudio.volume : 0f; }
            private set
            {
                if (_currAudio)
                    _currAudio.volume = value;
            }
        }

        public bool IsStoped { get; private set; }
        /// <summary>
        /// True between a Play request and the arrival of its clip; meanwhile Update leaves the
        /// incoming volume and IsStoped alone.
        /// </summary>
        public bool IsWaitingForClip { get; private set; }
        public bool DestroyFadedClipOnClear { get; private set; }

        /// <summary>
        /// Builds both sources from one prefab under a root kept across scene loads and routes both
        /// to the given mixer group.
        /// </summary>
        public ExclusiveAudioAssistor(GameObject audioObjPrefab, string rootObjectName, AudioMixerGroup audioMixerGroup, bool destroyFadedOnClear)
        {
            RootObjectName = rootObjectName;
            _rootHolder = new GameObject(rootObjectName);
            GameObject inst = GameObject.Instantiate(audioObjPrefab) as GameObject;
            inst.transform.SetParent(_rootHolder.transform);
            _prevAudio = inst.GetComponent<AudioSource>();
            _prevAudio.outputAudioMixerGroup = audioMixerGroup;
            GameObject inst2 = GameObject.Instantiate(audioObjPrefab) as GameObject;
            inst2.transform.SetParent(_rootHolder.transform);
            _currAudio = inst2.GetComponent<AudioSource>();
            _currAudio.outputAudioMixerGroup = audioMixerGroup;
            GameObject.DontDestroyOnLoad(_rootHolder);

            CurrAudioName = string.Empty;
            DestroyFadedClipOnClear = destroyFadedOnClear;
        }

        /// <summary>
        /// Fades the outgoing source and, when the fade ends, stops it and returns its clip to the
        /// pool; then, unless a clip is still loading, fades the incoming source up, or marks it
        /// stopped if it has ended without being paused.
        /// </summary>
        public void Update()
        {
            _fadeTimer += Time.unscaledDeltaTime;

            if (_prevAudio.isPlaying)
            {
                PrevVolume = 1f - FadePercent;
                if (FadeFinished)
                {
                    _prevAudio.Stop();
                    if (_prevAudio.clip != null)
                    {
                        Singleton<AudioClipPool>.Instance.RecycleClip(_prevAudio.clip, DestroyFadedClipOnClear);
                        _prevAudio.clip = null;
                    }
                }
            }

            if (IsWaitingForClip)
                return;

            if (_currAudio.isPlaying)
            {
                CurrVolume = FadeFinished ? 1f : Mathf.Min(FadePercent, 1f);
            }
            else if (!IsPaused)
            {
                IsStoped = true;
            }
        }

        /// <summary>
        /// Always fades out the current track first, even when a name is empty and nothing new is
        /// ordered; fadeDuration then replaces FadeOut's default of 1 s for both sources.
        /// </summary>
        public void Play(string audioName, string abName, float fadeDuration, bool loop, System.Action onStartPlaying = null)
        {
            FadeOut();
            if (!string.IsNullOrEmpty(abName) && !string.IsNullOrEmpty(audioName))
            {
                IsStoped = false;
                IsWaitingForClip = true;
                _fadeDuration = fadeDuration;
                // The clip arrives later through OnAudioReturn; a Stop or FadeOut in the meantime
                // sets IsStoped and makes it discard the clip.
                Singleton<AudioManager>.Instance.OrderAudioClip(audioName, abName, (a, clip) =>
                {
                    OnAudioReturn(a, clip, loop, onStartPlaying);
                });
            }
        }

        /// <summary>
        /// The flag also makes a clip that arrives during a pause load but stay paused.
        /// </summary>
        public void Pause(bool pause)
        {
            IsPaused = pause;
            if (pause)
                _currAudio.Pause();
            else
                _currAudio.Play();
        }

        /// <summary>
        /// Stops at once without a fade and keeps the clip on the source; the outgoing source is
        /// left to finish its own fade.
        /// </summary>
        public void Stop()
        {
            _currAudio.Stop();
            IsStoped = true;
        }

        /// <summary>
        /// After the swap, the track that was playing is the outgoing source and fades over
        /// fadeDuration in Update. The source now current is the old outgoing one, so stopping it
        /// and recycling its clip drops the previous outgoing track at once.
        /// </summary>
        public void FadeOut(float fadeDuration = 1f)
        {
            SwapAudioChainBeforePlayNewOne();
            _fadeDuration = fadeDuration;
            _fadeTimer = 0f;
            CurrAudioName = string.Empty;
            _currAudio.Stop();
            if (_currAudio.clip != null)
            {
                Singleton<AudioClipPool>.Instance.RecycleClip(_currAudio.clip, DestroyFadedClipOnClear);
                _currAudio.clip = null;
            }
            IsStoped = true;
        }

        /// <summary>
        /// Stopping the old outgoing source first means at most one track is fading out at any
        /// time.
        /// </summary>
        public void SwapAudioChainBeforePlayNewOne()
        {
            if (_prevAudio.isPlaying)
            {
                _prevAudio.Stop();
            }

            AudioSource temp = _prevAudio;
            _prevAudio = _currAudio;
            _currAudio = temp;
        }

        public void Prepare(string audioName, string abName, System.Action<string, AudioClip> finishPreparing)
        {
            Singleton<AudioManager>.Instance.OrderAudioClip(audioName, abName, finishPreparing);
        }

        private void OnAudioReturn(string audioName, AudioClip ac, bool loop, System.Action onStartPlaying = null)
        {
            // IsStoped is set by Stop and FadeOut, so a clip arriving after either is ignored.
            if (IsStoped)
                return;

            AudioClip temp = ac;

            _currAudio.clip = temp;
            _currAudio.loop = loop;
            if (onStartPlaying != null)
            {
                onStartPlaying();
            }
            if (IsPaused)
                _currAudio.Pause();
            else
                _currAudio.Play();
            if (ac)
            {
                CurrAudioName = ac.name;
            }
            // Resetting the shared timer starts the fade-in now; an outgoing source still playing
            // goes back to full volume and fades again from there over the new duration.
            _fadeTimer = 0f;

            IsWaitingForClip = false;
        }

        private void OrderAudioClip(string audioName, System.Action<string, AudioClip> order)
        {
            if (!string.IsNullOrEmpty(audioName))
            {
                Singleton<AudioClipPool>.Instance.OrderClip("audios", audioName, order, false);
            }
        }
    }
}
