// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity engine): a colour blend evaluated from its keys.
using System;

namespace UnityEngine
{
    /// <summary>Colour over 0..1, blended linearly between colour keys and alpha keys (white, opaque by default).</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colorKeys[i].time < time)
                {
                    i++;
                }
                c = i == 0 ? colorKeys[0].color : i == n ? colorKeys[n - 1].color
                    : Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, (time - colorKeys[i - 1].time) / (colorKeys[i].time - colorKeys[i - 1].time));
            }
            n = alphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && alphaKeys[i].time < time)
                {
                    i++;
                }
                c.a = i == 0 ? alphaKeys[0].alpha : i == n ? alphaKeys[n - 1].alpha
                    : Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, (time - alphaKeys[i - 1].time) / (alphaKeys[i].time - alphaKeys[i - 1].time));
            }
            return c;
        }
    }

    /// <summary>A colour at a time of a Gradient.</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    /// <summary>An alpha at a time of a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
