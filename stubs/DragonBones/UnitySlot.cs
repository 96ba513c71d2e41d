// Stand-in for DragonBones.UnitySlot (DragonBones Unity runtime): a slot of an armature, named by src/DragonBones/DragonBonesTypes.cs.
namespace DragonBones
{
    /// <summary>
    /// A display slot of an armature; nothing is displayed.
    /// </summary>
    public class UnitySlot
    {
    }
}
