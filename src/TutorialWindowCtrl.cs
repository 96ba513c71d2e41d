/*
 * Shows a tutorial window for ShowTime seconds. SetupContent sets the title and description and
 * stores a video or image name. PlayVideo loads that video from an asset bundle, or sets the
 * image, but only while the window is showing, and OnShow calls it again so content set before
 * opening still plays. Update fades the canvas along AlphaCurve and hides the window when the time
 * runs out. Meanwhile a key-layout hint fades in after a configured delay, and once it is half
 * visible a confirm press closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialWindowCtrl : WindowBase
{
    public TMPro.TextMeshProUGUI Title;

    public VideoPlayer TutorVideoPlayer;

	public Image TutorialImage;
    public XTextMeshUGUI Description;
    public int PreviewTitleMLId;
    public int PreviewDescriptionMLId;
    public string PreviewLanguage = "简体中文";
    public string TutorBundleName = "tutor";
    public AnimationCurve AlphaCurve;
    public CanvasGroup CanvasAlpha;
    private float m_DeltaTime;
    public CanvasGroup CanvasKeyLayoutTxt;
    private float m_CommandShowUpTimer;
    private bool m_EnableHide;

    private string PlayVideoName = string.Empty;
    private string ShowImgName = string.Empty;
    public float ShowTime = 1f;

    System.Text.StringBuilder _descriptionText = new System.Text.StringBuilder();
    private bool _bInit = false;

    private void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        if (!_bInit)
        {
            _bInit = true;
            CanvasKeyLayoutTxt.alpha = 0;

            TutorVideoPlayer.isLooping = true;
            TutorVideoPlayer.playOnAwake = false;
            
            ClearImage();

            // The bundle name is lower-cased once here, so every later load uses the lower-case
            // form.
            TutorBundleName = TutorBundleName.ToLower();

            XButton backButton = TransformExtend.FindComponentAtPath<XButton>(this.transform, "CanvasRoot/BtnBack_AND");
            XButton backButton1 = TransformExtend.FindComponentAtPath<XButton>(this.transform, "BtnBack_AND");
            // The back buttons are hidden only when both paths resolve; if either is missing,
            // neither is touched.
            if (backButton && backButton1)
            {
                backButton.gameObject.SetActive(false);
                backButton1.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        m_DeltaTime = 0f;
        m_EnableHide = false;
        m_CommandShowUpTimer = 0f;
        CanvasKeyLayoutTxt.alpha = 0;

        Singleton<AudioManager>.Instance.PlayUISound(EUISound.ShowTutorial);

        ClearImage();
        ClearVideo();
        
        PlayVideo();
    }

    private void Update()
    {
        if (m_DeltaTime > ShowTime)
        {
            Singleton<UIManager>.Instance.HideUI(UIType);
            return;
        }

        m_DeltaTime += Time.deltaTime;

        // Dividing by ShowTime maps the curve onto 0 to 1 whatever the display time, so with
        // ShowTime 1 the curve is evaluated directly at elapsed seconds.
        CanvasAlpha.alpha = AlphaCurve.Evaluate(m_DeltaTime / ShowTime);
        m_CommandShowUpTimer += Time.unscaledDeltaTime;

        // The hint uses unscaled time, so it still appears when the time scale is zero. For
        // example, with HideTutorialWindow 2 the alpha stays 0 until 2 s, reaches 0.5 at 2.5 s
        // (which enables closing) and is full at 3 s.
        CanvasKeyLayoutTxt.alpha = Mathf.Clamp01(m_CommandShowUpTimer - Singleton<ManagerRoot>.Instance.GlobalCfg.HideTutorialWindow);
        if(!m_EnableHide && CanvasKeyLayoutTxt.alpha >= 0.5f)
        {
            m_EnableHide = true;
        }
    }

    private void ClearVideo()
    {
        TutorVideoPlayer.Stop();
        TutorVideoPlayer.clip = null;
        TutorVideoPlayer.targetTexture.Release();
        TutorVideoPlayer.enabled = false;
    }

	private void ClearImage()
	{
		TutorialImage.sprite = null;
        TutorialImage.enabled = false;
	}

    public void SetupContent(int titleMLId, string videoName, string imageName ,int descriptionMLId)
    {
        RefreshTitleText(titleMLId);
        PlayVideoName = videoName;
        ShowImgName = imageName;
        Description.SetMultipleLText(descriptionMLId);

        PlayVideo();
    }

    private void PlayVideo()
    {
        // Returning before the names are cleared keeps them stored, so the OnShow call can play
        // them later.
        if (!IsShowing) return;

        if (!string.IsNullOrEmpty(PlayVideoName))
        {
            TutorialImage.enabled = false;
            TutorVideoPlayer.enabled = true;

            // In simulation mode the video is loaded through the generic bundle loader using
            // TutorBundleName; otherwise the dedicated tutor-video loader is used.
            if(SimpleABManager.Instance.GetSimulationMode() == true)
            {
                MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadAssetVideoFromBundle(TutorBundleName, PlayVideoName, OnVideoReturn);
            }
            else
            {
                MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadTutorVideoFromBundle(PlayVideoName, OnVideoReturn);
            }
        }
        else if (!string.IsNullOrEmpty(ShowImgName))
        {
            TutorialImage.OrderSetImage(ShowImgName, false);
        }

        // The names are cleared after each attempt, so the same media is not loaded again on the
        // next show.
        PlayVideoName = string.Empty;
        ShowImgName = string.Empty;
    }

    private void OnVideoReturn(string orderName, VideoClip clip)
    {
        // A clip that arrives after the window has been hidden is ignored.
        if (IsShowing)
        {
            TutorVideoPlayer.source = UnityEngine.Video.VideoSource.VideoClip;
            TutorVideoPlayer.clip = clip;
            TutorVideoPlayer.Prepare();
            TutorVideoPlayer.Play();
		}
	}

    public void RefreshTitleText(int multilanguageId)
    {
        string text = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(multilanguageId);
        Title.SetText(text);
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                // Only the press state acts, and Do is called on every press whether or not the
                // window closes.
                if (inCmdState.InputState != EInputState.Press)
                    break;

                if (m_EnableHide)
                {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                }
                inCmdState.Do();
                break;
        }
    }
}
