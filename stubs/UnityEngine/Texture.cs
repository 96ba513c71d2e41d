// Stand-in for UnityEngine.Texture and FilterMode (Unity engine): size and filter mode, no pixels.
namespace UnityEngine
{
    /// <summary>Base of the texture assets: a size and a filter mode.</summary>
    public class Texture : Object
    {
        internal Texture()
        {
        }

        public int width { get; internal set; }

        public int height { get; internal set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Texture sampling filter.</summary>
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }
}
