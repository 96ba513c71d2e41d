/*
 * Shows a mission's type, name and description in a window and lets the caller react when the
 * player confirms or cancels. Callers register handlers with AddSubmitAct and AddCancelAct, then
 * call ShowConent with a mission id. On confirm or cancel, the input handler runs the matching
 * handler, returns to the previous UI and plays the back sound. The UI lookups are guarded by a
 * flag, so ShowConent also works if it runs before Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeMissionWindow : WindowBase
{ 
    XTextMeshUGUI _txtMissionType;
    XTextMeshUGUI _missionName;
    XTextMeshUGUI _missionContent;
    bool _bInitUI = false;
    System.Action m_OnSubmitCall;
    System.Action m_OnCancelCall;
    public void AddSubmitAct(System.Action submitCall)
    {
        // Removing first keeps a single copy of the handler even if it is registered more than
        // once, since removing a delegate that is not in the list changes nothing.
        m_OnSubmitCall -= submitCall;
        m_OnSubmitCall += submitCall;
    }

    public void AddCancelAct(System.Action cancelCall)
    {
        m_OnCancelCall -= cancelCall;
        m_OnCancelCall += cancelCall;
    }

    void Awake()
    {
        InitUi();
    }
    void InitUi()
    {
        if (!_bInitUI)
        {
            _bInitUI = true;
            _txtMissionType = transform.FindComponentAtPath<XTextMeshUGUI>("MissionType");
            _missionName = transform.FindComponentAtPath<XTextMeshUGUI>("MissionName");
            _missionContent = transform.FindComponentAtPath<XTextMeshUGUI>("MissionContent");
            // The back button is looked up only so it can be hidden; the window closes through the
            // confirm or cancel commands instead.
            XButton back = transform.FindComponentAtPath<XButton>("BtnBack_AND");
            if (back)
            {
                back.gameObject.SetActive(false);
            }
        }
    }

    public void ShowConent(int missionId)
    {
        // ShowConent can be reached before Awake, so the child lookups are made here as well.
        InitUi();
        MissionConfigure cfg = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(missionId);
        // When no config exists for the id, the three texts keep whatever they showed before.
        if (cfg)
        {
            // Main quests (IsMainQuest == 1) show text id 1429; every other value shows 1430.
            _txtMissionType.SetMultipleLText(cfg.IsMainQuest == 1 ? 1429 : 1430);
            _missionName.SetMultipleLText(XUtil.GetMissionNameLanguageId(missionId));
            _missionContent.SetMultipleLText(XUtil.GetMissionDescriptionLanguageId(missionId));
        }
    } 

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        // The cancel handler runs before the window goes back to the previous UI.
                        if (m_OnCancelCall != null)
                            m_OnCancelCall();
                        Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                        PlayBackAudio();
                        inCmdState.Do();
                    }
                }
                break;

            case EInGameCommand.UI_Confirm:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        if (m_OnSubmitCall != null)
                            m_OnSubmitCall();
                        Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                        PlayBackAudio();
                        inCmdState.Do();
                    }
                }
                break;
        }
        // The base handler still receives every command, including the ones handled above.
        base.HandleInputCommand(inCmdState);
    }

    protected override void OnShow()
    {
        base.OnShow();
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.GetTask);
    }
}
