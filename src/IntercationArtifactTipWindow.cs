/*
 * A confirmation window requires the confirm input to be held until a progress bar fills, while
 * cancel or escape closes it at once. Each Press or Hold frame adds unscaled frame time to
 * _holdTime and pushes the clamped ratio to KeyLayout's bar. Release or hiding resets the timer
 * and the bar. When the bar reports full, the window returns to the previous UI and runs the
 * submit callback once, while cancel runs the cancel callback instead. Whichever path fires clears
 * the opposite callback so it cannot fire afterwards. Button and text are found under CanvasRoot
 * on first use.
 */
using System;
using UnityEngine;
public class IntercationArtifactTipWindow : WindowBase
{
    public CommandLayout KeyLayout;
    public XButton CursorBtn;

    XButton m_Button;
    XTextMeshUGUI m_TipContent;

    float _holdTime = 0f;

    /// <summary>
    /// Seconds of holding needed to fill the bar. With 1, about 60 frames at 60 fps complete it,
    /// and a 0.5 s hold shows half.
    /// </summary>
    public float InvalidCommandTime = 1f;

    bool m_bInitView = false;

    /// <summary>
    /// 点击确定按钮
    /// </summary>
    Action m_OnSubmitCall;
    /// <summary>
    /// 点击取消按钮
    /// </summary>
    Action m_OnCancelCall;

    public void AddSubmitAct(Action submitCall)
    {
        // Removing first means registering the same delegate again does not make it run twice.
        this.m_OnSubmitCall -= submitCall;
        this.m_OnSubmitCall += submitCall;
    }

    public void AddCancelAct(Action cancelCall)
    {
        this.m_OnCancelCall -= cancelCall;
        this.m_OnCancelCall += cancelCall;
    }

    private void InitView()
    {
        if (this.m_bInitView)
            return;
        this.m_bInitView = true;

        m_Button = base.transform.FindComponentAtPath<XButton>("CanvasRoot/Frame");
        m_TipContent = base.transform.FindComponentAtPath<XTextMeshUGUI>("CanvasRoot/Text");
    }

    /// <summary>
    /// 自定义物品弹框
    /// </summary>
    public void ShowConent( int overrideMLId, string[] args = null)
    {
        this.InitView();
        m_TipContent.SetMultipleLText(overrideMLId, args);
    }    

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:                
                if (inCmdState.InputState == EInputState.Press)
                {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    if (this.m_OnCancelCall != null)
                    {
                        this.m_OnCancelCall();
                        this.m_OnCancelCall = null;
                    }
                    // Dropping the submit callback as well means a confirm after a cancel has
                    // nothing stale to run.
                    this.m_OnSubmitCall = null;
                    this.PlayBackAudio();
                    inCmdState.Do();
                }
                break;
            case EInGameCommand.UI_Confirm:
                switch (inCmdState.InputState)
                {
                    case EInputState.Release:
                        ResetProcessBar();
                        break;
                    case EInputState.Press:
                    // Press and Hold both add time, so the very first frame of a press already
                    // counts toward the hold.
                    case EInputState.Hold:
                        _holdTime += Time.unscaledDeltaTime;
                        UpdateKeylayoutProcessBar(_holdTime);
                        // Completion is judged from the percent the bar stores, not from _holdTime
                        // directly.
                        if (KeyLayout.GetPercentInProcessBar() >= 1)
                        {
                            Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                            if (this.m_OnSubmitCall != null)
                            {
                                this.m_OnSubmitCall();
                                this.m_OnSubmitCall = null;
                            }
                            // Clearing the cancel callback keeps a later cancel from running it
                            // after a completed confirm.
                            this.m_OnCancelCall = null;
                        }
                        break;
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    void ResetProcessBar()
    {
        _holdTime = 0f;
        if (KeyLayout)
        {
            KeyLayout.UpdateProcessBar(0);
        }
    }

    void UpdateKeylayoutProcessBar(float holdTime)
    {

        if (KeyLayout)
        {
            // Clamp01 caps the ratio at 1, so holding past InvalidCommandTime keeps the bar full
            // instead of overshooting.
            float percent = Mathf.Clamp01(holdTime / InvalidCommandTime);
            KeyLayout.UpdateProcessBar(percent);
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        this.InitView();
        if (m_Button)
        {
            m_Button.Select();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Resetting here means the window reopens with an empty bar even if it closed mid-hold or
        // right after completing.
        ResetProcessBar();
        if (CursorBtn != null)
        {
            CursorBtn.Select();
            CursorBtn.ForceHighlight();
            CursorBtn = null;
        }
    }
}
