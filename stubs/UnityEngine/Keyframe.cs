// Stand-in for UnityEngine.Keyframe (Unity engine): one key of an AnimationCurve.
using System;

namespace UnityEngine
{
    /// <summary>A curve key: time, value and the slopes in and out of it.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }
}
