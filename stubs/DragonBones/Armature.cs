// Stand-in for DragonBones.Armature (DragonBones runtime): the armature instance with its animation and flip.
namespace DragonBones
{
    /// <summary>
    /// An armature: its animation controller and whether it is mirrored on X.
    /// </summary>
    public class Armature
    {
        internal Armature(Animation animation)
        {
            this.animation = animation;
        }

        public Animation animation { get; }

        public bool flipX { get; set; }
    }
}
