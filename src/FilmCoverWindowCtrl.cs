using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen cover that fades in on show and fades out before it deactivates.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FilmCoverWindowCtrl : UIBase {
    private CanvasGroup _group;

    public CanvasGroup CGroup {
        get {
            if (!_group) {
                _group = GetComponent<CanvasGroup>();
            }

            return _group;
        }
    }

    [Range(0f, 2f)]
    public float FadeDuration = 0.25f;

    private float _fadeTimer = 1f;

    private Coroutine _fadeIn;

    private Coroutine _fadeOut;

    private void SetAlpha(float a) {
        CGroup.alpha = Mathf.Clamp01(a);
    }

    protected override void OnShow() {
        base.OnShow();
        this.gameObject.SetActive(true);
        this.SetAlpha(0.0f);
        this._fadeOut = null;
        this._fadeIn = this.StartCoroutine(this.Fade());
    }

    /// <summary>
    /// A fade needs an active object to run the coroutine on, so an inactive cover is left as it
    /// is. The UI channel calls Hide every frame while hidden, so a running fade-out is not
    /// restarted, and a running fade-in is stopped so the two do not share the timer.
    /// </summary>
    public override void Hide() {
        if (this.gameObject.activeSelf && this._fadeOut == null) {
            if (this._fadeIn != null) {
                this.StopCoroutine(this._fadeIn);
            }

            this._fadeOut = this.StartCoroutine(this.Fade(false));
        }
    }

    public void ForceHide() {
        // Deactivating stops any running fade coroutine, so the cover does not come back.
        this.gameObject.SetActive(false);
        this._fadeTimer = 0f;
    }

    private IEnumerator Fade(bool fadeIn = true) {
        this._fadeTimer = 0f;

        // A FadeDuration of 0 skips the loop, so the fade-in leaves alpha at 0.
        while (this._fadeTimer < FadeDuration) {
            this._fadeTimer += Time.deltaTime;
            float alpha = (fadeIn)
                ? this._fadeTimer / FadeDuration
                : 1f - this._fadeTimer / FadeDuration;
            this.SetAlpha(alpha);
            yield return null;
        }

        if (!fadeIn) {
            // Deactivated only at the end so the fade-out can be seen.
            this.gameObject.SetActive(false);
        }
    }
}
