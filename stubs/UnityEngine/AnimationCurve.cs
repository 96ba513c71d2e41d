// Stand-in for UnityEngine.AnimationCurve and UnityEngine.WrapMode (Unity engine): a curve evaluated from its keys.
using System;

namespace UnityEngine
{
    /// <summary>Curve through keys sorted by time, Hermite-interpolated with the keys' tangents.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode postWrapMode = WrapMode.Clamp;

        public int length => keys.Length;

        /// <summary>The curve's value at a time; before the first key the first value, after the last one as postWrapMode says.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = keys[0], last = keys[keys.Length - 1];
            float span = last.time - first.time;
            if (time > last.time && span > 0f)
            {
                if (postWrapMode == WrapMode.Loop)
                {
                    time = first.time + Mathf.Repeat(time - first.time, span);
                }
                else if (postWrapMode == WrapMode.PingPong)
                {
                    float t = Mathf.Repeat(time - first.time, span * 2f);
                    time = first.time + (t > span ? span * 2f - t : t);
                }
            }
            if (time <= first.time)
            {
                return first.value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe k1 = keys[i];
                if (time > k1.time)
                {
                    continue;
                }
                Keyframe k0 = keys[i - 1];
                float dt = k1.time - k0.time;
                if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                {
                    return dt <= 0f ? k1.value : k0.value;
                }
                float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                    + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
            }
            return last.value;
        }
    }

    /// <summary>How a curve continues past its last key.</summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
