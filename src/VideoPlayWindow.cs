/*
 * Plays a subtitled video in a menu window using one of two backends picked from saved game
 * settings: AVPro, which opens a file from streaming assets, or Unity's VideoPlayer, which draws
 * into a render texture shown by a RawImage. Showing the window clears the previous backend, picks
 * the mode, then looks up the subtitle group's video name and starts playback. Both subtitle
 * displays are refilled from the group's items and fed the playback time each frame, from Update
 * for AVPro or from a coroutine for VideoPlayer. Prepared listeners fire when the video is ready,
 * and finish listeners fire when playback ends or the confirm key is held long enough, then are
 * dropped.
 */
using JsonConfig;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;


public class VideoPlayWindow : MenuBase
{
    /// <summary>
    /// Selected backend; ChangeVideoMode only ever sets AVPro or VideoPlayer, and while the value
    /// is None both ClearAll and Play do nothing.
    /// </summary>
    public enum ERunVideoMode
    {
        None,
        AVPro,
        VideoPlayer,
        NS
    }

    private VideoPlayWindow.ERunVideoMode _currentRunMode;

    [Header("Command")]
    public CommandLayout KeylayoutTxt;
    /// <summary>
    /// Seconds the confirm key must be held to skip; with 1, holding for 0.5 seconds fills the bar
    /// halfway.
    /// </summary>
    public float InvalidCommandTime = 1f;


    [Header("AVPro")]
    public MediaPlayer AVProPlayer;
    public GameObject AVproObject;


    [Header("VideoPlayer")]
    public AudioSource Unity_AudioComp;
    public VideoPlayer Unity_VideoComp;
    public RawImage Unity_RawImage;
    public GameObject Unity_VideoObject;
    public GameObject Unity_VideoTip;



    /// <summary>
    /// Subtitle group id; zero or less makes PlaySubtitle do nothing.
    /// </summary>
    public int SubtitleGroupId;

    private VideoPlaySubtitle _showSubtitleFirst;
    private VideoPlaySubtitle _showSubtitleSecond;


    private bool IsModeAVPro { get { return _currentRunMode == ERunVideoMode.AVPro; } }
    private bool IsModeVideoPlayer { get { return _currentRunMode == ERunVideoMode.VideoPlayer; } }


    [ContextMenu("PreView")]
    public void PreView()
    {
        Play(SubtitleGroupId);
    }
    [ContextMenu("Test Invisible")]
    public void TestInvisible()
    {
        ChangeVideoMode();
    }
    [ContextMenu("ClearView")]
    public void ClearView()
    {
        Finish();
    }

    private void Awake()
    {
        InitView();
    }

    private bool m_bInitView;
    /// <summary>
    /// The flag stops repeated calls from adding the AVPro event listener twice. The RawImage and
    /// the VideoPlayer share one render texture, so the frames the player draws show in the UI.
    /// </summary>
    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;

            AVProPlayer.Events.AddListener(OnAVProEventCallBack);
            AVProPlayer.m_Loop = false;

            _showSubtitleFirst = base.transform.FindComponentAtPath<VideoPlaySubtitle>("CanvasRoot/Subtitle_Frist");
            _showSubtitleSecond = base.transform.FindComponentAtPath<VideoPlaySubtitle>("CanvasRoot/Subtitle_Second");

            Unity_RawImage.texture = ImageTexture;
            Unity_VideoComp.targetTexture = ImageTexture;
            Unity_VideoComp.playOnAwake = false;
        }
    }
    /// <summary>
    /// Reads the setting on each call and clears the inactive backend before activating the other,
    /// so only one can be playing.
    /// </summary>
    public void ChangeVideoMode()
    {
        bool sIsModeAVPro = Singleton<SaveDataManager>.Instance.GameSettings.isModeAVpro;
        if (sIsModeAVPro)
        {
            Unity_VideoObject.SetActive(false);
            ClearVideo_Unity();

            _currentRunMode = ERunVideoMode.AVPro;
            AVproObject.SetActive(true);
        }
        else
        {
            AVproObject.SetActive(false);
            ClearAvPro();

            _currentRunMode = ERunVideoMode.VideoPlayer;
            Unity_VideoObject.SetActive(true);
        }
    }
    private void ClearAll()
    {
        if (IsModeAVPro)
        {
            ClearAvPro();
        }
        else if (IsModeVideoPlayer)
        {
            ClearVideo_Unity();
        }
    }
    /// <summary>
    /// Stops and closes the AVPro media, then empties both subtitle displays.
    /// </summary>
    private void ClearAvPro()
    {
        AVProPlayer.Stop();
        AVProPlayer.CloseVideo();


        if (_showSubtitleFirst) _showSubtitleFirst.Clear();
        if (_showSubtitleSecond) _showSubtitleSecond.Clear();
    }
    private void ClearVideo_Unity()
    {
        if (m_playCoroutine != null)
        {
            // Stopping the coroutine first keeps it from feeding subtitles or calling Finish after
            // the clip is removed.
            StopCoroutine(m_playCoroutine);
            m_playCoroutine = null;
        }


        Unity_VideoComp.enabled = false;
        Unity_VideoComp.clip = null;
        // Releasing the texture drops the last drawn frame so it no longer shows.
        ImageTexture.Release();

        if (_showSubtitleFirst) _showSubtitleFirst.Clear();
        if (_showSubtitleSecond) _showSubtitleSecond.Clear();
    }

    /// <summary>
    /// 不隐藏视频区域
    /// </summary>
    private void ClearVideoNs()
    {
        if (m_playCoroutine != null)
        {
            StopCoroutine(m_playCoroutine);
            m_playCoroutine = null;
        }


        if (_showSubtitleFirst) _showSubtitleFirst.Clear();
        if (_showSubtitleSecond) _showSubtitleSecond.Clear();
    }
    private Coroutine m_playCoroutine;
    private Action m_FinishPlaying;//通知播放完成的回调
    private Action m_PreparedAct;//准备好的回调
    /// <summary>
    /// Removing before adding keeps at most one copy of a delegate, so registering it twice still
    /// invokes it once.
    /// </summary>
    public void AddPreparedListoner(Action act)
    {
        m_PreparedAct -= act;
        m_PreparedAct += act;
    }
    public void RemovePreparedListoner(Action act)
    {
        m_PreparedAct -= act;
    }

    public void AddFinishPlayingListoner(Action act)
    {
        m_FinishPlaying -= act;
        m_FinishPlaying += act;
    }
    public void RemoveFinishPlayingListoner(Action act)
    {
        m_FinishPlaying -= act;
    }
    protected override void OnShow()
    {
        base.OnShow();
        // ClearAll runs before ChangeVideoMode, so the backend cleared is the one from the
        // previous showing.
        ClearAll();

        if (Unity_VideoTip)
        {
            Unity_VideoTip.SetActive(Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode);
        }


        ChangeVideoMode();
        PlaySubtitle();
    }
    protected override void OnHide()
    {
        base.OnHide();
        // Resets the hold progress so the next showing starts with an empty bar.
        ResetProcessBar();
    }
    public void Play(int subtitleId)
    {
        SubtitleGroupId = subtitleId;
        PlaySubtitle();
    }
    /// <summary>
    /// Returns while hidden; OnShow calls this again, so an id set while hidden plays when the
    /// window shows. Config is read only in play mode, so PreView outside play mode finds no data.
    /// </summary>
    private void PlaySubtitle()
    {
        if (!IsShowing) return;

        if (SubtitleGroupId > 0)
        {
            SubtitleGroupData data = null;
            if (Application.isPlaying)
            {
                data = ConfigManager.SubtitleDatas.GetData(SubtitleGroupId);
            }

            if (data != null)
            {
                Play(data.VideoName);
            }
        }
    }
    /// <summary>
    /// AVPro plays right away. The VideoPlayer path hands the name to the asset preloader, and
    /// playback continues in its callback, CompleteLoadVideo.
    /// </summary>
    private void Play(string videoClipName)
    {
        if (string.IsNullOrEmpty(videoClipName))
        {
            return;
        }
        if (IsModeAVPro)
        {
            PlayVideo_AVPro(videoClipName);
        }
        else if (IsModeVideoPlayer)
        {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.loadAssetVideo(videoClipName, CompleteLoadVideo);
        }
    }
    private void PlayVideo_AVPro(string videoName)
    {
        RefreshSubtitle(SubtitleGroupId);
        // For a video named Intro, the path is the streaming assets folder plus /AVPro/Intro.
        // followed by the XUtil.Mp4FixReplace suffix.
        string path = Application.streamingAssetsPath + "/AVPro/" + videoName + "." + XUtil.Mp4FixReplace;
        if (!XUtil.ExistsFile(path))
        {
            Debug.Log("CompleteLoadVideo  路径无效：" + path);
            return;
        }

        byte[] bytes = XUtil.File2Bytes(path);
        if (bytes.Length > 0)
        {
            // The file bytes go through XUtil.EncryptByte before AVPro opens them from memory with
            // autoplay on.
            var pByte = XUtil.EncryptByte(bytes);
            AVProPlayer.OpenVideoFromBuffer(pByte, true);
        }
        else
        {
            Debug.Log("PlayVideo_AVPro  bytes.Length=0：");
        }
    }



    /// <summary>
    /// FinishedPlaying ends playback through Finish. FirstFrameReady applies the video volume and
    /// then notifies prepared listeners. Other events are ignored.
    /// </summary>
    void OnAVProEventCallBack(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode error)
    {
        if (player)
        {
            switch (eventType)
            {
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    {
                        Finish();
                    }
                    break;
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    {
                        float sVol = Singleton<AudioManager>.Instance.GetVideoVolume;
                        AVProPlayer.Control.SetVolume(sVol);

                        if (m_PreparedAct != null)
                        {
                            m_PreparedAct();
                        }
                    }
                    break;
            }
        }
    }
    private void UpdateAVPro()
    {
        if (IsModeAVPro && AVProPlayer.Control != null)
        {
            if (AVProPlayer.Control.IsPlaying())
            {
                // AVPro reports milliseconds and subtitles use seconds, so 2500 ms becomes 2.5.
                if (_showSubtitleFirst) _showSubtitleFirst.UpdateTime(AVProPlayer.Control.GetCurrentTimeMs() / 1000f);
                if (_showSubtitleSecond) _showSubtitleSecond.UpdateTime(AVProPlayer.Control.GetCurrentTimeMs() / 1000f);
            }
        }
    }

    /// <summary>
    /// Routes the clip's single audio track to the AudioSource and the video mixer group before
    /// playing. The coroutine handle is kept so ClearVideo_Unity can stop it.
    /// </summary>
    private void CompleteLoadVideo(string arg1, VideoClip videoClip)
    {
        Unity_VideoComp.enabled = true;
        Unity_VideoComp.controlledAudioTrackCount = 1;
        Unity_VideoComp.SetTargetAudioSource(0, Unity_AudioComp);
        Unity_VideoComp.EnableAudioTrack(0, true);

        Unity_AudioComp.outputAudioMixerGroup = Singleton<UIManager>.Instance.UIAudioSystem.GetVideoMixerGroup;
        m_playCoroutine = StartCoroutine(PlayVideoPlayer(videoClip));
    }
    /// <summary>
    /// Polls each frame until preparation ends, notifies prepared listeners, then plays and feeds
    /// the time to the subtitles. Finish runs when isPlaying turns false.
    /// </summary>
    private IEnumerator PlayVideoPlayer(VideoClip videoClip)
    {
        RefreshSubtitle(SubtitleGroupId);

        Unity_VideoComp.source = VideoSource.VideoClip;
        Unity_VideoComp.clip = videoClip;
        Unity_VideoComp.Prepare();

        while (!Unity_VideoComp.isPrepared)
        {
            yield return null;
        }

        if (m_PreparedAct != null)
        {
            m_PreparedAct();
        }
        Unity_VideoComp.Play();

        while (Unity_VideoComp.isPlaying)
        {
            if (_showSubtitleFirst) _showSubtitleFirst.UpdateTime((float)Unity_VideoComp.time);
            if (_showSubtitleSecond) _showSubtitleSecond.UpdateTime((float)Unity_VideoComp.time);
            yield return null;
        }
        Finish();
    }

    private void Update()
    {
        UpdateAVPro();
    }
    /// <summary>
    /// Each display is reset to its own type, then every item of the group is added to both. An
    /// unknown id leaves both displays empty.
    /// </summary>
    private void RefreshSubtitle(int subtitleGroupId)
    {
        if (_showSubtitleFirst) _showSubtitleFirst.Refresh(ESubTitleType.First);
        if (_showSubtitleSecond) _showSubtitleSecond.Refresh(ESubTitleType.Second);

        if (ConfigManager.SubtitleDatas.HasId(subtitleGroupId))
        {
            JsonConfig.SubtitleItem subtitleItem = null;
            var sScribtList = ConfigManager.SubtitleDatas.GetData(subtitleGroupId).subtileS;
            for (int i = 0; i < sScribtList.Count; i++)
            {
                subtitleItem = sScribtList[i];

                if (_showSubtitleFirst) _showSubtitleFirst.AddSubtitle(subtitleItem);
                if (_showSubtitleSecond) _showSubtitleSecond.AddSubtitle(subtitleItem);
            }
        }
    }
    /// <summary>
    /// Listeners are cleared after one call, so a later Finish such as ClearView does not notify
    /// them again. Callers must register again for the next video.
    /// </summary>
    public void Finish()
    {
        ClearAll();

        if (m_FinishPlaying != null)
        {
            m_FinishPlaying();
            m_FinishPlaying = null;
        }
    }

    private RenderTexture ImageTexture
    {
        get
        {
            if (m_ImageRender == null)
            {
                // Created on first use at 1920 by 1080 with no depth buffer.
                m_ImageRender = new RenderTexture(1920, 1080, 0);
            }
            return m_ImageRender;
        }
    }
    private RenderTexture m_ImageRender;
    /// <summary>
    /// 处理操作
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // A release resets the progress. A release of the confirm key still reaches the switch but
        // adds no time, because only Hold and Press accumulate.
        if (inCmdState.InputState == EInputState.Release)
        {
            ResetProcessBar();
        }
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                {
                    if (inCmdState.InputState == EInputState.Hold || inCmdState.InputState == EInputState.Press)
                    {
                        // Unscaled time keeps the bar filling when the game's time scale is zero.
                        _holdTime += Time.unscaledDeltaTime;
                        UpdateKeylayoutProcessBar(_holdTime);

                        // Once the bar is full, the video finishes, this window hides and the
                        // command is marked with Do.
                        if (KeylayoutTxt.GetPercentInProcessBar() >= 1f)
                        {
                            Finish();

                            Singleton<UIManager>.Instance.HideUI(UIType);
                            inCmdState.Do();
                        }
                    }
                }
                break;
        }
    }
    private float _holdTime = 0;
    private void UpdateKeylayoutProcessBar(float holdTime)
    {
        if (KeylayoutTxt)
        {
            // Holding for 0.3 seconds with InvalidCommandTime of 1 gives 0.3. Clamp01 caps longer
            // holds at 1.
            var percent = Mathf.Clamp01(holdTime / InvalidCommandTime);
            KeylayoutTxt.UpdateProcessBar(percent);
        }
    }
    private void ResetProcessBar()
    {
        _holdTime = 0;
        if (KeylayoutTxt)
        {
            KeylayoutTxt.UpdateProcessBar(0);
        }
    }
}
