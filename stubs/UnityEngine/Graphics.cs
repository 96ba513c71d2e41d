// Stand-in for UnityEngine.Graphics (Unity engine): drawing calls that draw nothing.
namespace UnityEngine
{
    /// <summary>Drawing calls; no-ops here.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }
}
