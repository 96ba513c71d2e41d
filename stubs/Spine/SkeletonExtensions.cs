// Stand-in for Spine.Unity.SkeletonExtensions (spine-unity): the colour helper on Skeleton.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Extension methods on Spine runtime objects.
    /// </summary>
    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
