// Stand-in for UnityEngine.RenderTexture and RenderTextureFormat (Unity engine): a Texture with a size and format; nothing is drawn into it.
namespace UnityEngine
{
    /// <summary>Render target texture.</summary>
    public class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTextureFormat format { get; private set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer) { format = format };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        /// <summary>Frees the (absent) GPU side; the object stays usable.</summary>
        public void Release()
        {
        }
    }

    /// <summary>Pixel format of a render texture.</summary>
    public enum RenderTextureFormat
    {
        ARGB32
    }
}
