/*
 * Drives the settings menu: a one-time setup binds six buttons under VerticalLayout to handlers
 * that open the game, control, language, audio or video sub-menu, or go back to the previous UI.
 * Each time the menu is shown, every PauseOptionItem child is refreshed and the game button takes
 * the selection. Each time it is hidden, the game settings are saved through SaveDataManager.
 */
using UnityEngine;
using UnityEngine.Events;  // 必须引用这行代码

/// <summary>
///  设置界面UI 
/// </summary>
public class PauseOptionMenu : MenuBase
{
    /// <summary>
    /// Collected once from all PauseOptionItem components under VerticalLayout; it stays null until
    /// InitView has run.
    /// </summary>
    private PauseOptionItem[] _optionLst;  // 设置界面子选项的数组
    private XButton btnGame;
    /// <summary>
    /// Guards InitView so the lookups and listener bindings happen once; without it, calling
    /// InitView from both Awake and OnShow would add every click listener twice.
    /// </summary>
    private bool _bInitialize;

    private void Awake()
    {
        InitView();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Calling InitView here as well means btnGame and the items are set even if OnShow is
        // reached first; the flag makes the repeat call do nothing.
        InitView();
        // 每次打开设置界面时刷新设置选项
        if (_optionLst != null)
        {
            for (int i = 0; i < _optionLst.Length; i++)
            {
                _optionLst[i].Refresh();
            }
        }
        // 设置进入游戏选项为默认选中选项
        btnGame.Select();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // 关闭设置界面时保存设置
        SaveDataManager.Instance.SaveGameSettings();
    }

    private void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            // 初始化子选项
            btnGame = base.transform.FindComponentAtPath<XButton>("VerticalLayout/game");
            _optionLst = base.transform.Find("VerticalLayout").GetComponentsInChildren<PauseOptionItem>();

            /* 绑定UI按钮和事件 */
            XButton btnControl = base.transform.FindComponentAtPath<XButton>("VerticalLayout/control");
            XButton btnLanguage = base.transform.FindComponentAtPath<XButton>("VerticalLayout/language");
            XButton btnAudio = base.transform.FindComponentAtPath<XButton>("VerticalLayout/audio");
            XButton btnVideo = base.transform.FindComponentAtPath<XButton>("VerticalLayout/video");
            XButton btnExit = base.transform.FindComponentAtPath<XButton>("VerticalLayout/exit");
            btnGame.onClick.AddListener(OnClickBtnGame);
            btnControl.onClick.AddListener(OnClickBtnControl);
            btnLanguage.onClick.AddListener(OnClickBtnLanguage);
            btnAudio.onClick.AddListener(OnClickBtnAudio);
            btnVideo.onClick.AddListener(OnClickBtnVideo);
            btnExit.onClick.AddListener(OnClickBtnExit);
        }
    }
    private void OnClickBtnExit()
    {
        // Goes back to whatever UIManager has before this menu's UIType, then plays the back
        // sound.
        UIManager.Instance.BackToPrevUI(UIType);
        PlayBackAudio();
    }
    private void OnClickBtnVideo()
    {
        UIManager.Instance.ShowUI(EMenuType.OptionVideoMenu);
    }
    private void OnClickBtnAudio()
    {
        UIManager.Instance.ShowUI(EMenuType.OptionAudioMenu);
    }
    private void OnClickBtnLanguage()
    {
        UIManager.Instance.ShowUI(EMenuType.OptionLanguageMenu);
    }
    private void OnClickBtnControl()
    {
        UIManager.Instance.ShowUI(EMenuType.OptionControlMenu);
    }
    private void OnClickBtnGame()
    {
        UIManager.Instance.ShowUI(EMenuType.OptionGameMenu);
    }
}
