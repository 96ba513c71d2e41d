// Stand-in for UnityEngine.Texture2D (Unity engine): a Texture with a size and no pixels.
namespace UnityEngine
{
    /// <summary>Image texture asset.</summary>
    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
