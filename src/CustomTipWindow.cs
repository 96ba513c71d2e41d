/*
 * A modal tip window shows one localized message and closes on cancel, escape or confirm, then
 * runs the matching one-shot callback. Callers register callbacks with AddSubmitAct or
 * AddCancelAct and set the text with ShowConent. InitView finds the button and text on first use,
 * from ShowConent or OnShow, whichever runs first. On confirm, the virtual DoConfirm hook runs
 * before the submit callback, so subclasses can add behaviour. When the window hides, focus goes
 * back to CursorBtn if one was set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CustomTipWindow : WindowBase {
    public XButton CursorBtn;
    protected XButton m_Button;
    protected XTextMeshUGUI m_TipContent;

    protected bool m_bInitView = false;

    /// <summary>
    /// 点击确定按钮
    /// </summary>
    protected Action m_OnSubmitCall;
    /// <summary>
    /// 点击取消按钮
    /// </summary>
    protected Action m_OnCancelCall;

    /// <summary>
    /// Removing before adding stops the same delegate from being registered twice, so a repeated
    /// call still leaves a single entry.
    /// </summary>
    public void AddSubmitAct(Action submitCall) {
        this.m_OnSubmitCall -= submitCall;
        this.m_OnSubmitCall += submitCall;
    }

    public void AddCancelAct(Action cancelCall) {
        this.m_OnCancelCall -= cancelCall;
        this.m_OnCancelCall += cancelCall;
    }

    protected virtual void InitView() {
        if (this.m_bInitView)
            return;
        this.m_bInitView = true;

        m_Button = base.transform.FindComponentAtPath<XButton>("CanvasRoot/Frame");
        m_TipContent = base.transform.FindComponentAtPath<XTextMeshUGUI>("CanvasRoot/Text");
    }

    /// <summary>
    /// 自定义物品弹框
    /// </summary>
    public void ShowConent( int overrideMLId, string[] args = null) {
        this.InitView();
        m_TipContent.SetMultipleLText(overrideMLId, args);
    }

    public override void HandleInputCommand(InputCommandState inCmdState) {
        switch (inCmdState.InputCommand) {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                if (inCmdState.InputState == EInputState.Press) {
                    // The window returns to the previous UI before the callback runs. The callback
                    // is nulled after one use, so a later press finds nothing to fire.
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    if (this.m_OnCancelCall != null) {
                        this.m_OnCancelCall();
                        this.m_OnCancelCall = null;
                    }
                    this.PlayBackAudio();
                    inCmdState.Do();
                }
                break;
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Press) {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    // DoConfirm runs before the submit callback and runs even when no callback is
                    // registered.
                    this.DoConfirm();
                    if (this.m_OnSubmitCall != null) {
                        this.m_OnSubmitCall();
                        this.m_OnSubmitCall = null;
                    }
                    this.PlayBackAudio();
                    inCmdState.Do();
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    protected virtual void DoConfirm()
    {

    }

    protected override void OnShow() {
        base.OnShow();
        this.InitView();
        if (m_Button) {
            m_Button.Select();
        }
    }

    protected override void OnHide() {
        base.OnHide();
        // Focus is restored to CursorBtn once, and then the reference is dropped so the next hide
        // does not repeat it.
        if (CursorBtn != null) {
            CursorBtn.Select();
            CursorBtn.ForceHighlight();
            CursorBtn = null;
        }
    }
}
