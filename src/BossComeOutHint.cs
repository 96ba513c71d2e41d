/*
 * Plays a timed cover fade. The Cover child's alpha follows CoverAlpha, evaluated at the elapsed
 * seconds, and once Duration has passed the UI asks UIManager to hide it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 车次型BOSS出场提示动画，固定两秒动画，动画结束后自动关闭
/// </summary>
public class BossComeOutHint : UIBase
{
    public AnimationCurve CoverAlpha;
    private Image _cover;
    private float _timer;
    [Range(0, 5)]
    public float Duration = 2f;

    private void Awake()
    {
        this._cover = transform.Find("Cover").GetComponent<Image>();
    }

    private void Update()
    {
        if (this._timer < Duration)
        {
            this._timer += Time.deltaTime;
            UpdateCoverAlpha();
        }
        else if (this._timer >= Duration)
        {
            // This is called on every frame after Duration until the UI is hidden.
            UIManager.Instance.HideUI(UIType);
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        this._timer = 0f;
        // Applies the alpha for t = 0 at once, so the first frame does not show a leftover alpha.
        UpdateCoverAlpha();
    }

    private void UpdateCoverAlpha()
    {
        float alpha = this.CoverAlpha.Evaluate(this._timer);
        this._cover.color = XUtil.SetColorAlpha(this._cover.color, alpha);
    }
}
