/*
 * Shows an artifact the player has just obtained: icon, name and description. After a delay, the
 * panel fades in. ShowActifact fills the content and records new-module markers. OnShow plays a
 * sound and hides the key hint. Update raises the panel alpha after DelayTime and fades in the key
 * hint after a configured wait. Confirm closes the window only once that hint is fully visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetActifactWindow : WindowBase {

    private Image m_IconImg;
    private CanvasGroup m_CanvasGroup;
    private XTextMeshUGUI m_NameTxt;
    private XTextMeshUGUI m_DescriptionTxt;

    public float DelayTime;
    public float FadeOutTime;

    private float m_CurrentDelayTime;
    private bool m_bFadeOut;

    private bool m_bInitView = false;

    public XTextMeshUGUI KeyLayoutTxt;

    /// <summary>
    /// Becomes true only when the key hint reaches full alpha, which gates the confirm that closes
    /// the window.
    /// </summary>
    private bool m_EnableHide;
    private float m_RealShowTime;

    private void Awake() {
        ViewInitialize();
    }

    private void ViewInitialize() {
        if (!m_bInitView) {
            m_bInitView = true;

            m_CanvasGroup = transform.FindComponentAtPath<CanvasGroup>("UIRoot");
            m_IconImg = transform.FindComponentAtPath<Image>("UIRoot/Icon");
            m_NameTxt = transform.FindComponentAtPath<XTextMeshUGUI>("UIRoot/Name");
            m_DescriptionTxt = transform.FindComponentAtPath<XTextMeshUGUI>("UIRoot/Description");
            KeyLayoutTxt.alpha = 0f;
        }
    }

    /// <summary>
    /// A null artifact changes nothing, so the previous content and fade state stay as they were.
    /// </summary>
    public void ShowActifact(Artifact.Artifact actifact) {
        ViewInitialize();
        if (actifact != null) {
            m_CurrentDelayTime = 0;
            m_CanvasGroup.alpha = 0f;
            m_bFadeOut = true;

            m_IconImg.OrderSetSprite(actifact.IconNameWindow, false);
            m_NameTxt.SetMultipleLText(actifact.NameMLId);
            m_DescriptionTxt.SetMultipleLText(actifact.DescriptionMLId);

            Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Artifact, actifact.BaseSkillId);
            Singleton<GameInfo>.Instance.AddNewModule(ENewModule.ArtifactTree, actifact.BaseSkillId);
            var artifact = Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts;
            // With two or fewer artifacts, the Exercise module is also marked as new.
            if (artifact.Count <= 2) 
                Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Exercise);
        }
    }

    protected override void OnShow() {
        base.OnShow();
        m_RealShowTime = Time.realtimeSinceStartup;
        KeyLayoutTxt.alpha = 0f;
        m_EnableHide = false;
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.GetArtifact);
    }

    public void Update()
    {
        if(m_bFadeOut)
        {
            m_CurrentDelayTime += Time.unscaledDeltaTime;
            // After DelayTime, alpha rises by 1/FadeOutTime per second: with DelayTime 0.5 and
            // FadeOutTime 0.25, the panel is fully shown at about 0.75 s.
            if(m_CurrentDelayTime >= DelayTime)
            {
                m_CanvasGroup.alpha += Time.unscaledDeltaTime * 1 / FadeOutTime; //1/FadeInTime = EvaluateTime/ Lenght  -> _fadeInTimeer/ FadeInTIme
                if(m_CanvasGroup.alpha >= 1)
                {
                    m_bFadeOut = false;
                }
            }
        }

        // The key hint rises by 1 per second once HideTutorialWindow seconds of real time have
        // passed since OnShow.
        if (Time.realtimeSinceStartup - m_RealShowTime > Singleton<ManagerRoot>.Instance.GlobalCfg.HideTutorialWindow) {
            KeyLayoutTxt.alpha += Time.unscaledDeltaTime;
            if (!m_EnableHide && KeyLayoutTxt.alpha >= 0.999f)
                m_EnableHide = true;
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Press && m_EnableHide) {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                }
                break;
        }
        // The base handler always runs after this, whether or not confirm was accepted.
        base.HandleInputCommand(inCmdState);
    }
}
