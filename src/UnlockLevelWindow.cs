/*
 * Popup shown when a new level unlocks. It looks up the level's config by id to fill a localized
 * description and an icon, and plays a sound when shown. A press of confirm or cancel runs the
 * matching callback, then goes back to the previous UI and plays the back sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 一个新地图解锁成功弹窗
/// </summary>
public class UnlockLevelWindow : WindowBase
{
    /// <summary>
    /// 介绍文本
    /// </summary>
    private XTextMeshUGUI _txtContent;
    /// <summary>
    /// 图片
    /// </summary>
    private Image _imgIcon;
    /// <summary>
    /// 是否已初始化
    /// </summary>
    private bool _bInitUi = false;

    /// <summary>
    /// 确认回调
    /// </summary>
    private Action m_OnSubmitCall;
    /// <summary>
    /// 取消回调
    /// </summary>
    private Action m_OnCancelCall;
    /// <summary>
    /// 添加确认回调
    /// </summary>
    /// <param name="submitCall"></param>
    public void AddSubmitAct(Action submitCall)
    {
        // Removing before adding keeps each delegate once. Callbacks stay registered after firing,
        // unlike the hide callbacks in UIBase.
        m_OnSubmitCall -= submitCall;
        m_OnSubmitCall += submitCall;
    }
    /// <summary>
    /// 添加取消回调
    /// </summary>
    /// <param name="cancelCall"></param>
    public void AddCancelAct(Action cancelCall)
    {
        m_OnCancelCall -= cancelCall;
        m_OnCancelCall += cancelCall;
    }
    private void Awake()
    {
        // The flag in InitUi makes this safe alongside ShowConent, which can run before Awake when
        // the window is still inactive.
        InitUi();
    }
    /// <summary>
    /// 初始化ui;
    /// </summary>
    private void InitUi()
    {
        if (!_bInitUi)
        {
            _bInitUi = true;
            // The components are looked up once, by the child paths Text and MonsterIcon.
            _txtContent = transform.FindComponentAtPath<XTextMeshUGUI>("Text");
            _imgIcon = transform.FindComponentAtPath<Image>("MonsterIcon");
        }
    }

    /// <summary>
    /// 显示一个新场景的消息
    /// </summary>
    /// <param name="newPageId"></param>
    public void ShowConent(int newPageId)
    {
        InitUi();
        var config = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(newPageId);
        // When the lookup yields no config, the previous text and icon are left unchanged.
        if (config)
        {
            _txtContent.SetMultipleLText(config.DescriptionId);
            _imgIcon.OrderSetSprite(config.IconName, false);
        }
    }

    #region OverrideMethod
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                if (inCmdState.InputState == EInputState.Press)
                {
                    // The callback runs before the UI manager is asked to go back.
                    if (m_OnCancelCall != null)
                    {
                        m_OnCancelCall();
                    }
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                }
                // Only Press acts here; other states fall through to the base call.
                break;
            // 确认;
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Press)
                {
                    if (m_OnSubmitCall != null)
                    {
                        m_OnSubmitCall();
                    }
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                }
                break;
            default:
                break;
        }
        // The base runs afterwards for every command, so direction handling still applies.
        base.HandleInputCommand(inCmdState);
    }
    protected override void OnShow()
    {
        base.OnShow();
        // Plays after the base show, and only when Show actually activated the window.
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.NewInstance);
    }
    #endregion;
}
