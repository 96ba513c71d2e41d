/*
 * Shows a window with a PS4 or Xbox icon picked from the current input device. It then starts
 * normal-mode play either when duraction seconds (5 by default) pass after showing, or when
 * UI_Confirm is held for InvalidCommandTime seconds (1 by default). OnShow stamps the show time
 * and clears the hold progress. Update and HandleInputCommand both lead into GoPlayGame, which
 * zeroes _showTime so the start runs once per showing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GamePadWindow : WindowBase {
    public CommandLayout KeylayoutTxt;
    public float InvalidCommandTime = 1f;
    public float duraction = 5.0f;

    private float _showTime;
    private Image _imgPs4;
    private Image _imgXBox;
    private bool _bInit;

    private float _holdTime;

    #region method
    /// <summary>
    /// Icon lookups run on the first show only; OnShow then reads both images directly.
    /// </summary>
    private void InitView()
    {
        if (!_bInit)
        {
            _bInit = true;
            _imgPs4 = transform.FindComponentAtPath<Image>("PS4Icon");
            _imgXBox = transform.FindComponentAtPath<Image>("XBoxIcon");
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        InitView();
        ResetProcessBar();
        _showTime = Time.realtimeSinceStartup;
        // None and Keyboard fall back to the Xbox icon; any other device leaves both icons as they
        // were.
        switch (Singleton<UserInputManager>.Instance.currentInput)
        {
            case EInputDevice.None:
            case EInputDevice.Keyboard:
            case EInputDevice.XBOX:
                _imgPs4.enabled = false;
                _imgXBox.enabled = true;
                break;
            case EInputDevice.DualShock4:
                _imgPs4.enabled = true;
                _imgXBox.enabled = false;
                break;
        }
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup > _showTime + duraction)
        {
            GoPlayGame();
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // A release of any command, not just UI_Confirm, clears the hold progress, so a hold must
        // be unbroken to count.
        if (inCmdState.InputState == EInputState.Release)
        {
            ResetProcessBar();
        }
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Hold)
                {
                    // Hold time grows by unscaled frame time on each Hold event; with
                    // InvalidCommandTime 1, a 0.5 s hold fills the bar to 0.5.
                    _holdTime += Time.unscaledDeltaTime;
                    UpdateKeylayoutProcessBar(_holdTime);

                    if (_holdTime >= InvalidCommandTime)
                    {
                        GoPlayGame();
                        inCmdState.Do();
                    }
                }
                break;
        }
    }

    private void GoPlayGame()
    {
        // Zeroing _showTime turns later calls from Update or input into no-ops until OnShow stamps
        // a new time.
        if (IsShowing && _showTime > 0)
        {
            _showTime = 0;
            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
            StartCoroutine(ClickCharactor());
        }
    }

    private IEnumerator ClickCharactor() {
        Singleton<UIManager>.Instance.CanNavigateMenu = false;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.LoadingScreen);
        Singleton<UIManager>.Instance.HideUI(UIType);
        // Waits one frame so the loading screen and the hidden window take effect before the game
        // starts.
        yield return null;
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        Singleton<UIManager>.Instance.CanNavigateMenu = true;
    }

    private void UpdateKeylayoutProcessBar(float holdTime)
    {
        if (KeylayoutTxt)
        {
            float fillValue = Mathf.Clamp01(holdTime / InvalidCommandTime);
            KeylayoutTxt.UpdateProcessBar(fillValue);
        }
    }

    private void ResetProcessBar()
    {
        _holdTime = 0f;
        if (KeylayoutTxt)
        {
            KeylayoutTxt.UpdateProcessBar(0.0f);
        }
    }
    #endregion
}
