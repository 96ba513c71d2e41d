/*
 * Fades a full-screen black image. FadeT, clamped to 0..1, is mapped through FadeCurve to the
 * image alpha, and Update moves FadeT toward 1 or 0 on every frame at a rate of 1 / duration per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackCoverCtrl : UIBase
{
    public Image BlackCover;
    public AnimationCurve FadeCurve;

    private bool _isFadeIn;
    private float _alpha;
    private float _currFadeT = 1;
    private float _fadeDuration = 0.01f;

    public float FadeT
    {
        get { return this._currFadeT; }
        private set
        {
            this._currFadeT = Mathf.Clamp01(value);
            this._alpha = FadeCurve.Evaluate(this._currFadeT);
            BlackCover.color = XUtil.SetColorAlpha(BlackCover.color, this._alpha);
        }
    }

    public bool IsCover{get{return BlackCover.color.a > 0.01f;}}

    private void Update()
    {
        // Example: Fade(true, 2) at 60 fps adds about 0.0083 per frame and reaches 1 after two
        // seconds, where the clamp in FadeT holds it.
        float delta = (this._isFadeIn ? Time.deltaTime : -Time.deltaTime) / _fadeDuration;
        FadeT = _currFadeT + delta;
    }

    public void ForceFadeOut()
    {
        _isFadeIn = false;
        FadeT = 0f;
    }

    public void ForceFadeIn()
    {
        _isFadeIn = true;
        FadeT = 1f;
    }

    /// <summary>
    /// Fade cover alpha over the given duration
    /// </summary>
    /// <param name="fadeIn">true: fade value goes 0->1; false: fade value goes 1->0</param>
    public void Fade(bool fadeIn,float duration)
    {
        this._isFadeIn = fadeIn;
        // Durations below 0.01 are raised to 0.01, which keeps the divisor in Update above zero.
        this._fadeDuration = Mathf.Max(duration, 0.01f);
    }
}
