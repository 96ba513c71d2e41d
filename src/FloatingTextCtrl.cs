/*
 * Shows text over a shadow copy, with both fading by the FadeOut curve as the base class advances
 * the life fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingTextCtrl : FloatCtrlBase
{
    private Text _frontText;
    private Text _shadowText;

    public string CurrText {
        get { return _frontText.text; }
        set {
            _frontText.text = value;
            _shadowText.text = value;
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Expects child objects named "Text" and "Shadow" with Text components.
        _frontText = transform.Find("Text").GetComponent<Text>();
        _shadowText = transform.Find("Shadow").GetComponent<Text>();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();
        _frontText.color = new Color(_originColor.r, _originColor.g, _originColor.b, FadeOut.Evaluate(_lifePercent));
        // The shadow keeps its own RGB and only takes the faded alpha.
        _shadowText.color = new Color(_shadowText.color.r, _shadowText.color.g, _shadowText.color.b, FadeOut.Evaluate(_lifePercent));
    }

    public override void SetColor(Color newColor)
    {
        // Stored in _originColor because DoUpdate rebuilds the front colour from it every frame.
        _originColor = newColor;
        _frontText.color = newColor;
    }
}
