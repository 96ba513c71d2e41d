// Stand-in for DragonBones.WorldClock (DragonBones runtime): the clock type named by src's IAnimatable; armatures here advance with the frame loop.
namespace DragonBones
{
    /// <summary>
    /// Clock that drives animatables; unused, since each UnityArmatureComponent advances itself.
    /// </summary>
    public class WorldClock
    {
    }
}
