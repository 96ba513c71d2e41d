// Stand-in for Spine.Skeleton (Spine runtime): a skeleton instance; it keeps its tint colour and poses nothing.
namespace Spine
{
    /// <summary>
    /// One posed instance of skeleton data, with its tint colour.
    /// </summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; }

        public float R { get; set; } = 1f;

        public float G { get; set; } = 1f;

        public float B { get; set; } = 1f;

        public float A { get; set; } = 1f;
    }
}
