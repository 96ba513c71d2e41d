/*
 * An ending window. OnShow clears the black cover at once, enables the image that matches the
 * current UI language and empties the hold bar. Holding Confirm fills KeyLayout's progress bar
 * over InvalidCommandTime seconds. Releasing resets the bar, and a full bar hides this window and
 * switches to the title screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DemoFinWindow : WindowBase
{
    public Image Fin_EN;
    public Image Fin_CN;
    public Image Fin_JP;
    public TextMeshProUGUI BossTimer;

    public CommandLayout KeyLayout;

    public float InvalidCommandTime = 1;
    public float Duration = 6f;

    private float _timeMark;
    private float _holdTime;
    private bool _finished;

    protected override void OnShow()
    {
        base.OnShow();

        var black = UIManager.Instance.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
        if (black)
        {
            black.ForceFadeOut();
        }

        // The Chinese and Japanese language names select their own images, and any other language
        // uses the English image.
        if (UIManager.Instance.UIMultipleLanguage.CurrentLanguage == "简体中文")
        {
            Fin_EN.enabled = false;
            Fin_CN.enabled = true;
            Fin_JP.enabled = false;
        }
        else if (UIManager.Instance.UIMultipleLanguage.CurrentLanguage == "日本語")
        {
            Fin_EN.enabled = false;
            Fin_CN.enabled = false;
            Fin_JP.enabled = true;
        }
        else
        {
            Fin_EN.enabled = true;
            Fin_CN.enabled = false;
            Fin_JP.enabled = false;
        }

        this.ResetProcessBar();
    }

    private void Start()
    {
        this._timeMark = Time.realtimeSinceStartup;
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                switch (inCmdState.InputState)
                {
                    case EInputState.Release:
                        ResetProcessBar();
                        break;
                    case EInputState.Press:
                    case EInputState.Hold:
                        // Each Press or Hold call adds one unscaled frame time, so the bar's
                        // timing assumes one call per frame. Example: with InvalidCommandTime at
                        // 1, the bar fills after about 60 calls at 60 fps.
                        this._holdTime += Time.unscaledDeltaTime;
                        this.UpdateKeylayoutProcessBar(_holdTime);
                        // Completion is read back from KeyLayout rather than from _holdTime.
                        if (KeyLayout.GetPercentInProcessBar() >= 1f)
                        {
                            this.GoToTitle();
                        }
                        break;
                    case EInputState.None:
                    default:
                        break;
                }
                break;
        }
    }

    private void GoToTitle()
    {
        this._finished = true;
        UIManager.Instance.HideUI(EMenuType.DemoFinWindow);
        ManagerRoot.Instance.GM.GamePhase = EGamePhase.TitleScreen;
    }

    private void ResetProcessBar()
    {
        this._holdTime = 0;
        // Progress writes are skipped when KeyLayout is not set.
        if (this.KeyLayout)
        {
            this.KeyLayout.UpdateProcessBar(0);
        }
    }

    private void UpdateKeylayoutProcessBar(float holdTime)
    {
        if (this.KeyLayout)
        {
            // The value is clamped to 0..1, so holding longer than InvalidCommandTime keeps the
            // bar full.
            var progress = Mathf.Clamp01(holdTime / InvalidCommandTime);
            this.KeyLayout.UpdateProcessBar(progress);
        }
    }
}
