// Stand-in for Spine.Animation (Spine runtime): a named animation of a given length; it has no timelines.
namespace Spine
{
    /// <summary>
    /// One animation of a skeleton: its name and its duration in seconds.
    /// </summary>
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; set; }
    }
}
