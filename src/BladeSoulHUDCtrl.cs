/*
 * Shows a charge bar and a release bar taken from children named Fill, Glow, ReleaseFill and
 * ReleaseGlow. SetValue writes both fills, and Update pulses the glow while the charge bar is
 * full.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeSoulHUDCtrl : UIBase
{
    private Image _fillLine, _glow;
    private Image _releaseFill, _releaseGlow;
    public GameObject ReleaseHint;

    public Vector3 BladeMarkRangeX;
    public Vector2 ReleaseGlowRange = Vector2.one;

    public float FillPercent
    {
        get { return this._fillLine.fillAmount; }
        set { this._fillLine.fillAmount = value; }
    }

    public bool IsGlowing { get { return this._fillLine.fillAmount >= 1f; } }

    public float ReleasePercent
    {
        get { return this._releaseFill.fillAmount; }
        set { this._releaseFill.fillAmount = value; }
    }

    private void Awake()
    {
        this._fillLine = transform.Find("Fill").GetComponent<Image>();
        this._glow = transform.Find("Glow").GetComponent<Image>();

        this._releaseFill = transform.Find("ReleaseFill").GetComponent<Image>();
        this._releaseGlow = transform.Find("ReleaseGlow").GetComponent<Image>();

        this.SetValue(0f, 0f);
    }

    public void SetValue(float fillPercent, float releasePercent)
    {
        this.FillPercent = fillPercent;
        this.ReleasePercent = releasePercent;
        // The release glow alpha is ReleaseGlowRange.y while any release amount remains, and
        // ReleaseGlowRange.x otherwise.
        this._releaseGlow.color = XUtil.SetColorAlpha(this._releaseGlow.color, this.ReleasePercent > 0f ? this.ReleaseGlowRange.y : this.ReleaseGlowRange.x);
        // This is an exact comparison, so the hint appears only when the fill is exactly 1.
        this.ReleaseHint.SetActive(this.FillPercent == 1f);
    }

    private void Update()
    {
        // A sine at 4π rad/s gives two pulses per second, with alpha moving between 0 and 1.
        this._glow.color = XUtil.SetColorAlpha(this._glow.color, this.IsGlowing ? Mathf.Sin(Time.time * Mathf.PI * 4) * 0.5f + 0.5f : 0f);
    }
}
