/*
 * Returns the player to the title screen once the confirm command has been held long enough.
 * Showing the window forces the black cover to fade out and empties the progress bar. Each press
 * or hold frame adds to the held time and redraws the key layout's bar. A release empties the bar
 * again, so the hold must be one unbroken stretch.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 长按以退回游戏首页
/// </summary>
public class DemoFinExitWindow : WindowBase
{
    [SerializeField]
    public CommandLayout KeyLayout;
    [SerializeField]
    public Button LinkBtn_CN;
    [SerializeField]
    public TMPro.TextMeshProUGUI LinkTxt_CN;

    float _holdTime;
    bool _finished;

    /// <summary>
    /// Seconds of holding needed to fill the bar; with 1, half a second of holding shows 50%.
    /// </summary>
    public float InvalidCommandTime = 1f;

    protected override void OnShow()
    {
        base.OnShow();

        BlackCoverCtrl cover = Singleton<UIManager>.Instance.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
        if (cover != null)
        {
            cover.ForceFadeOut();
        }
        
        ResetProcessBar();
    }

    void Start()
    {
        LinkBtn_CN.onClick.AddListener(OnClickLink);
    }

    void OnClickLink()
    {

    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        EInGameCommand inCmd = inCmdState.InputCommand;
        if (inCmd == EInGameCommand.UI_Confirm)
        {
            EInputState inputState = inCmdState.InputState;
            switch (inputState)
            {
                case EInputState.Press:
                case EInputState.Hold:
                    // Unscaled delta keeps the hold counting even when Time.timeScale is zero.
                    _holdTime += Time.unscaledDeltaTime;
                    UpdateKeylayoutProcessBar(_holdTime);
                    
                    // trigger
                    if (KeyLayout.GetPercentInProcessBar() >= 1f)
                    {
                        GoToTitle();
                    }
                    break;
                case EInputState.Release:
                    ResetProcessBar();
                    break;
            }
        }
    }

    void GoToTitle()
    {
        _finished = true;
        // Hides this window first, then switches the game phase to the title screen.
        Singleton<UIManager>.Instance.HideUI(UIType);
        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
    }

    void ResetProcessBar()
    {
        _holdTime = 0f;
        if(KeyLayout)
        {
            KeyLayout.UpdateProcessBar(0f);
        }
    }

    void UpdateKeylayoutProcessBar(float holdTime)
    {
        if(KeyLayout)
        {
            // Example: 0.4s held with InvalidCommandTime 1 gives 0.4; 1.3s is clamped to 1.
            float percent = Mathf.Clamp01(holdTime/ InvalidCommandTime);
            KeyLayout.UpdateProcessBar(percent);
        }
    }
}
