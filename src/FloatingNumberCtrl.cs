/*
 * Shows a number in two Text components and brightens the main one toward white over its life. The
 * base class supplies the life fraction and the original colour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FloatingNumberCtrl : FloatCtrlBase {

    public AnimationCurve BrightCurve;
    public Text TextComp;
    public Text BrightText;

    public override void Show() {
        transform.ScaleOne();
    }

    public override void Hide() {
        transform.ScaleZero();
    }

    protected override void DoUpdate() {
        base.DoUpdate();
        // For example, with brightness 0.5 a red origin (1,0,0) becomes (1,0.5,0.5).
        var brightness = BrightCurve.Evaluate(_lifePercent);
        TextComp.color = new Color(
            Mathf.Lerp(_originColor.r, 1f, brightness),
            Mathf.Lerp(_originColor.g, 1f, brightness),
            Mathf.Lerp(_originColor.b, 1f, brightness),
            1);
        // The bright copy's alpha is held at 1 every frame.
        BrightText.color = BrightText.color.SetColorAlpha(1);
    }

    public void SetNumber(uint num) {
        TextComp.text = num.ToString();
        BrightText.text = num.ToString();
    }
}
