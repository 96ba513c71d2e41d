/*
 * A hold-to-confirm prompt closes immediately on cancel or escape and runs the cancel callback,
 * while confirm must be held until KeyLayout's progress bar fills. Press and Hold frames add
 * unscaled time to _holdTime, which is turned into a 0–1 fill against InvalidCommandTime. Release
 * and OnHide reset both the timer and the bar. Once the bar is full, the window goes back to the
 * previous UI and invokes the submit callback a single time. Each exit path nulls the opposite
 * callback. The button and text are found directly under the window root on first show or on
 * ShowConent.
 */
using System;
using UnityEngine;
public class IntercationHoldTipWindow : WindowBase
{
    public CommandLayout KeyLayout;
    public XButton CursorBtn;

    XButton m_Button;
    XTextMeshUGUI m_TipContent;

    float _holdTime = 0f;

    /// <summary>
    /// For example, with the value 2 a 1 s hold fills half the bar. With 0, any positive hold time
    /// gives an infinite ratio that clamps to a full bar at once.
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

    /// <summary>
    /// Removing the delegate first keeps a repeated registration from running it twice.
    /// </summary>
    public void AddSubmitAct(Action submitCall)
    {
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

        m_Button = base.transform.FindComponentAtPath<XButton>("Frame");
        m_TipContent = base.transform.FindComponentAtPath<XTextMeshUGUI>("Text");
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
                        // Nulling after the call makes the cancel callback one-shot.
                        this.m_OnCancelCall = null;
                    }
                    this.m_OnSubmitCall = null;
                    this.PlayBackAudio();
                    inCmdState.Do();
                }
                break;
            case EInGameCommand.UI_Confirm:
                switch (inCmdState.InputState)
                {
                    case EInputState.Release:
                        // Letting go before the bar fills discards the progress, so the next press
                        // starts from zero.
                        ResetProcessBar();
                        break;
                    case EInputState.Press:
                    case EInputState.Hold:
                        _holdTime += Time.unscaledDeltaTime;
                        UpdateKeylayoutProcessBar(_holdTime);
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
            // The ratio of held time to required time is clamped into 0–1, so over-holding keeps
            // the bar at exactly full.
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
        // Resetting here means reopening starts with an empty bar, whether the window closed
        // mid-hold or on completion.
        ResetProcessBar();

        if (CursorBtn != null)
        {
            CursorBtn.Select();
            CursorBtn.ForceHighlight();
            CursorBtn = null;
        }
    }
}
