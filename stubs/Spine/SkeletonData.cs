// Stand-in for Spine.SkeletonData (Spine runtime): the animations of a skeleton, without bones or attachments.
namespace Spine
{
    /// <summary>
    /// Shared data of a skeleton: its animations.
    /// </summary>
    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>
        /// The animation with that name, or null.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            for (int i = 0; i < Animations.Count; i++)
            {
                if (Animations.Items[i].Name == animationName)
                {
                    return Animations.Items[i];
                }
            }
            return null;
        }
    }
}
