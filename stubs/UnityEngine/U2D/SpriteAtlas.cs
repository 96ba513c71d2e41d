// Stand-in for UnityEngine.U2D.SpriteAtlas (Unity engine): a sprite atlas asset holding nothing.
namespace UnityEngine.U2D
{
    /// <summary>Sprite atlas asset.</summary>
    public class SpriteAtlas : Object
    {
        internal SpriteAtlas()
        {
        }
    }
}
