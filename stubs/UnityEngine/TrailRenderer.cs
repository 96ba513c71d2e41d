// Stand-in for UnityEngine.TrailRenderer (Unity engine): a Renderer whose trail holds no points.
namespace UnityEngine
{
    /// <summary>Renderer of a trail; no points are recorded.</summary>
    public class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }
}
