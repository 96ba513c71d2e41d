/*
 * Builds the options menu. On Awake it finds five buttons under OptionS and wires each click to
 * open its submenu, or the title menu, through UIManager.ShowUI. It also makes Control the first
 * selected button. OnDisable clears the selected state of the Language, Audio, Video and Exit
 * buttons with OnDeselect(null) once they exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenu : MenuBase
{
    private XButton m_BtnControl;
    private XButton m_BtnLanguage;
    private XButton m_BtnAudio;
    private XButton m_BtnVideo;
    private XButton m_BtnExit;

    /// <summary>
    /// Guards InitView so listeners are added only once; OnDisable checks it so the buttons are
    /// touched only after they have been found.
    /// </summary>
    private bool m_bInitView;

    void Awake()
    {
        InitView();
    }
    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            m_BtnControl = transform.FindComponentAtPath<XButton>("OptionS/Control");
            m_BtnLanguage = transform.FindComponentAtPath<XButton>("OptionS/Language");
            m_BtnAudio = transform.FindComponentAtPath<XButton>("OptionS/Audio");
            m_BtnVideo = transform.FindComponentAtPath<XButton>("OptionS/Video");
            m_BtnExit = transform.FindComponentAtPath<XButton>("OptionS/Exit");

            m_BtnControl.onClick.AddListener(OnClickControl);
            m_BtnLanguage.onClick.AddListener(OnClickLanguage);
            m_BtnAudio.onClick.AddListener(OnClickAudio);
            m_BtnVideo.onClick.AddListener(OnClickVideo);
            m_BtnExit.onClick.AddListener(OnClickExit);

            FirstSelectButton = m_BtnControl;
        }
    }

    void OnDisable()
    {
        if (m_bInitView)
        {
            m_BtnLanguage.OnDeselect(null);
            m_BtnAudio.OnDeselect(null);
            m_BtnVideo.OnDeselect(null);
            m_BtnExit.OnDeselect(null);
        }
    }

    private void OnClickExit()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.TitleMenu);
    }

    private void OnClickVideo()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionVideoMenu);
    }

    private void OnClickAudio()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionAudioMenu);
    }

    private void OnClickLanguage()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionLanguageMenu);
    }

    private void OnClickControl()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionControlMenu);
    }
}
