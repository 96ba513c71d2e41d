/*
 * Pulses an XTextMeshUGUI's alpha with a sine of t and keeps its RGB, as Image.ColorAlphaSin does.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextExtend
{
    public static void ColorAlphaSin(this XTextMeshUGUI text, float t, float minAlpha = 0, float maxAlpha = 1)
    {
        var alpha1 = XMath.Rescale(Mathf.Sin(t * Mathf.PI * 2), -1, 1, minAlpha, maxAlpha);
        text.color = new Color(text.color.r, text.color.g, text.color.b, alpha1);
    }
}
