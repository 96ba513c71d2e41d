// Stand-in for DragonBones.EventObject (DragonBones runtime): what an animation event listener receives.
namespace DragonBones
{
    /// <summary>
    /// An animation event: its type ("fadeIn", "fadeOut", "loopComplete", "complete") and the state it concerns.
    /// </summary>
    public class EventObject
    {
        public readonly string type;
        public readonly AnimationState animationState;

        internal EventObject(string type, AnimationState animationState)
        {
            this.type = type;
            this.animationState = animationState;
        }
    }
}
