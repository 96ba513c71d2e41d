/*
 * An ending screen that fades an image in by ImageAlpha over unscaled time and reveals HintRoot
 * after Duration seconds. After that, a Cancel press returns the game to the title screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoFin : MenuBase
{
    public AnimationCurve ImageAlpha;

    private Image _image;
    private float _timer;
    public float Duration = 3;

    public GameObject HintRoot;

    public bool HitDuration
    {
        get { return this._timer > Duration; }
    }

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    private void Update()
    {
        this._image.color = XUtil.SetColorAlpha(this._image.color, this.ImageAlpha.Evaluate(this._timer));
        if (this.HitDuration && this.HintRoot && !this.HintRoot.activeSelf)
        {
            this.HintRoot.SetActive(true);
        }
        // The timer advances after it is used, so the first frame after OnShow evaluates the curve
        // at 0. Using unscaled time keeps it running even when the time scale is zero.
        this._timer += Time.unscaledDeltaTime;
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (this.HintRoot)
        {
            this.HintRoot.SetActive(false);
        }
        this._image.color = XUtil.SetColorAlpha(this._image.color, 0f);
        this._timer = 0f;
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
                // Presses that come before Duration are ignored, and every other command goes to
                // the base handler.
                if (this.HitDuration && inCmdState.InputState == EInputState.Press)
                {
                    ManagerRoot.Instance.GM.GamePhase = EGamePhase.TitleScreen;
                }
                break;
            default:
                base.HandleInputCommand(inCmdState);
                break;
        }
    }
}
