/*
 * Plays a full-screen video and returns the game to the title screen when it ends or is skipped.
 * When shown, it picks a backend from the saved settings. With AVPro, it reads a file from
 * streaming assets, transforms its bytes and opens them from memory. With VideoPlayer, it loads a
 * clip and runs a coroutine that prepares, plays and waits for it to stop. Both paths notify the
 * prepared listeners and end in Finish. Finish clears the active backend, runs the finish
 * listeners once, hides the window, restarts the title BGM and sets the game phase. Holding
 * confirm fills a progress bar and finishes early.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections;

public class FinWindow : WindowBase {
    public enum ERunVideoMode {
        None,
        AVPro,
        VideoPlayer,
        NS
    }

    [Space(5)]
    [Header("Fin Setup")]
    public string BGVideoName;

    /// <summary>
    /// Set only by ChangeVideoMode; ClearAll and Play branch on it, so nothing plays until a mode
    /// is chosen.
    /// </summary>
    private ERunVideoMode _currentRunMode = ERunVideoMode.None;
    private bool IsModeAVPro {
        get { return _currentRunMode == ERunVideoMode.AVPro; }
    }

    private bool IsModeVideoPlayer {
        get { return _currentRunMode == ERunVideoMode.VideoPlayer; }
    }

    [Header("Command")]
    public CommandLayout KeylayoutTxt;

    [Header("AVPro")]
    public MediaPlayer AVProPlayer;
    public GameObject AVproObject;

    [Header("VideoPlayer")]
    public AudioSource Unity_AudioComp;
    public VideoPlayer Unity_VideoComp;
    public RawImage Unity_RawImage;
    public GameObject Unity_VideoObject;
    public GameObject Unity_VideoTip;

    [ContextMenu("Test Invisible")]
    public void TestInvisible() {
        ChangeVideoMode();
    }

    [ContextMenu("ClearView")]
    public void ClearView() {
        Finish();
    }

    /// <summary>
    /// Only the VideoPlayer backend uses the preload cache, so nothing is preloaded when AVPro is
    /// selected.
    /// </summary>
    public void Preload() {
        bool useAvPro = Singleton<SaveDataManager>.Instance.GameSettings.isModeAVpro;
        if (useAvPro == false) {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.PreloadAssetVideo(BGVideoName.ToLower(), BGVideoName);
        }
    }

    private bool m_bInitView;
    public float InvalidCommandTime = 2;
    private UnityEngine.Coroutine m_playCoroutine;
    private System.Action m_FinishPlaying;
    private System.Action m_PreparedAct;

    private float _holdTime;


    private void Awake() {
        InitView();
    }

    /// <summary>
    /// Guarded by a flag so the AVPro listener is added only once, even if this runs more than
    /// once.
    /// </summary>
    private void InitView() {
        if (!m_bInitView) {
            m_bInitView = true;
            AVProPlayer.Events.AddListener(OnAVProEventCallBack);
            // Looping is off, so AVPro raises FinishedPlaying at the end and the callback can call
            // Finish.
            AVProPlayer.m_Loop = false;
            // The raw image and the VideoPlayer share one render texture, so decoded frames appear
            // in the image.
            Unity_RawImage.texture = ImageTexture;
            Unity_VideoComp.targetTexture = ImageTexture;
            Unity_VideoComp.playOnAwake = false;
        }
    }

    /// <summary>
    /// Turns off and clears the other backend before switching, so two players never run at once.
    /// </summary>
    public void ChangeVideoMode() {
        bool useAvPro = Singleton<SaveDataManager>.Instance.GameSettings.isModeAVpro;
        if (useAvPro) {
            Unity_VideoObject.SetActive(false);
            ClearVideo_Unity();

            _currentRunMode = ERunVideoMode.AVPro;
            AVproObject.SetActive(true);
        } else {
            AVproObject.SetActive(false);
            ClearAvPro();

            _currentRunMode = ERunVideoMode.VideoPlayer;
            Unity_VideoObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears only the mode in _currentRunMode. OnShow calls it before ChangeVideoMode, so it
    /// clears whatever the previous showing used.
    /// </summary>
    private void ClearAll() {
        if (IsModeAVPro) {
            ClearAvPro();
        } else if (IsModeVideoPlayer) {
            ClearVideo_Unity();
        }
    }

    private void ClearAvPro() {
        AVProPlayer.Stop();
        AVProPlayer.CloseVideo();
    }

    private void ClearVideo_Unity() {
        if(m_playCoroutine != null) {
            StopCoroutine(m_playCoroutine);
            m_playCoroutine = null;
        }
        
        Unity_VideoComp.enabled = false;
        Unity_VideoComp.clip = null;
        // Releases the shared texture's GPU memory; the RenderTexture object is kept for reuse.
        ImageTexture.Release();
    }

    private void ClearVideoNs() {
        if (m_playCoroutine != null) {
            StopCoroutine(m_playCoroutine);
            m_playCoroutine = null;
        }
    }

    /// <summary>
    /// Removing before adding keeps a delegate from being registered twice when it is added again.
    /// </summary>
    public void AddPreparedListoner(System.Action act) {
        m_PreparedAct -= act;
        m_PreparedAct += act;
    }

    public void RemovePreparedListoner(System.Action act) {
        m_PreparedAct -= act;
    }

    public void AddFinishPlayingListoner(System.Action act) {
        m_FinishPlaying -= act;
        m_FinishPlaying += act;
    } 

    public void RemoveFinishPlayingListoner(System.Action act) {
        m_FinishPlaying -= act;
    }

    protected override void OnShow() {
        base.OnShow();
        Singleton<AudioManager>.Instance.StopBGM();
        Singleton<UIManager>.Instance.EnableUIBloom = false;

        if (Unity_VideoTip) {
            Unity_VideoTip.SetActive(Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode);
        }

        // Order matters: clear the old backend, select the new one from settings, then start
        // playback.
        ClearAll();
        ChangeVideoMode();
        PlayVideo();
    }

    protected override void OnHide() {
        base.OnHide();
        // Resets the hold timer so the next showing starts with an empty skip bar.
        ResetProcessBar();
    }

    private void PlayVideo() {
        Play(BGVideoName);
    }

    /// <summary>
    /// An empty name plays nothing, and the window stays up until it is skipped or Finish is
    /// called.
    /// </summary>
    private void Play(string videoClipName) {
        if (string.IsNullOrEmpty(videoClipName)) {
            return;
        }

        if (IsModeAVPro) {
            PlayVideo_AVPro(videoClipName);
            return;
        }

        if (IsModeVideoPlayer) {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.loadAssetVideo(videoClipName, CompleteLoadVideo);
            return;
        }
    }

    //----------------------------------------AVPro------------------------------
    private void PlayVideo_AVPro(string videoName) {
        // For example, a name "ending" resolves to streamingAssetsPath + "/AVPro/ending." followed
        // by XUtil.Mp4FixReplace.
        string path = Application.streamingAssetsPath + "/AVPro/" + videoName + "." + XUtil.Mp4FixReplace;
        if (!XUtil.ExistsFile(path)) {
            Debug.Log("CompleteLoadVideo  路径无效：" + path);
            return;
        }
        byte[] bytes = XUtil.File2Bytes(path);
        if (bytes.Length > 0) {
            // The bytes are passed through XUtil.EncryptByte before AVPro opens them, and the true
            // argument asks it to start playing.
            var re = XUtil.EncryptByte(bytes);

            AVProPlayer.OpenVideoFromBuffer(re, true);
        } else {
            Debug.Log("PlayVideo_AVPro  bytes.Length=0：");
        }
    }

    private void OnAVProEventCallBack(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode error) {
        if (player) {
            switch (eventType) {
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    Finish();
                    break;
                // Volume is applied on the first frame so the AVPro output follows the game's
                // video volume setting.
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    float newVideoVolume = Singleton<AudioManager>.Instance.GetVideoVolume;
                    AVProPlayer.Control.SetVolume(newVideoVolume);
                    if(m_PreparedAct != null) {
                        m_PreparedAct();
                    }
                    break;
            }
        }
    }

    // ------------------------VideoPlayer------------------
    private void CompleteLoadVideo(string arg1, VideoClip videoClip) {
        Unity_VideoComp.enabled = true;
        Unity_VideoComp.controlledAudioTrackCount = 1;
        // Routes audio track 0 into Unity_AudioComp so the sound goes through the video mixer
        // group.
        Unity_VideoComp.SetTargetAudioSource(0, Unity_AudioComp);
        Unity_VideoComp.EnableAudioTrack(0, true);
        Unity_AudioComp.outputAudioMixerGroup = Singleton<UIManager>.Instance.UIAudioSystem.GetVideoMixerGroup;

        m_playCoroutine = StartCoroutine(PlayVideoPlayer(videoClip));
    }

    private IEnumerator PlayVideoPlayer(VideoClip videoClip) {
        Unity_VideoComp.source = VideoSource.VideoClip;
        Unity_VideoComp.clip = videoClip;
        Unity_VideoComp.Prepare();
        // Polls once per frame until preparation completes; the prepared listeners fire only after
        // that.
        while (!Unity_VideoComp.isPrepared) {
            yield return null;
        }
        if (m_PreparedAct != null) {
            m_PreparedAct();
        }

        Unity_VideoComp.Play();
        // When isPlaying turns false, Finish runs; stopping the coroutine in ClearVideo_Unity
        // prevents that call.
        while (Unity_VideoComp.isPlaying) {
            yield return null;
        }
        Finish();
    }

    //------------------END FinWindow------------
    public void Finish() {
        ClearAll();

        // The listeners are cleared after they run, so each registration fires at most once.
        if (m_FinishPlaying != null) {
            m_FinishPlaying();
            m_FinishPlaying = null;
        }
        Singleton<UIManager>.Instance.HideUI(EMenuType.FinWindowCtrl);
        Singleton<AudioManager>.Instance.PlayBGM(XUtil.GetGGC().TitleBGMName);
        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
    }

    // ---------Utility-----
    RenderTexture m_ImageRender;
    private RenderTexture ImageTexture {
        get {
            if (m_ImageRender == null) {
                // Created on first use at 1920x1080 with no depth buffer.
                m_ImageRender = new RenderTexture(1920, 1080, 0);
            }
            return m_ImageRender;
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState) {
        // Any release resets the hold, so the skip bar only fills while confirm is held
        // continuously.
        if (inCmdState.InputState == EInputState.Release) {
            ResetProcessBar();
        }

        switch (inCmdState.InputCommand) {
            case EInGameCommand.UI_Confirm:
                switch (inCmdState.InputState) {
                    case EInputState.Hold:
                    case EInputState.Press:
                        // Unscaled time is used so the bar still fills when the game is paused;
                        // with InvalidCommandTime 2, a 1 s hold shows 0.5.
                        _holdTime += Time.unscaledDeltaTime;
                        UpdateKeylayoutProcessBar(_holdTime);
                        if (KeylayoutTxt.GetPercentInProcessBar() >= 1) {
                            Finish();
                        }
                        break;
                }
                break;

            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.Game_UpArrow:
            case EInGameCommand.Game_DownArrow:
            case EInGameCommand.UI_Right:
            case EInGameCommand.UI_Left:
            case EInGameCommand.UI_Up:
            case EInGameCommand.UI_Down:
                // Arrow commands are passed to Do and cause no other action in this window.
                inCmdState.Do();
                break;
        }
    }

    private void UpdateKeylayoutProcessBar(float holdTime) {
        if (KeylayoutTxt) {
            // Clamped so holding longer than InvalidCommandTime keeps the bar at 1.
            var currPercent = Mathf.Clamp01(holdTime / InvalidCommandTime);
            KeylayoutTxt.UpdateProcessBar(currPercent);
        }
    }

    private void ResetProcessBar() {
        _holdTime = 0f;
        if (KeylayoutTxt) {
            KeylayoutTxt.UpdateProcessBar(0);
        }
    }
}
