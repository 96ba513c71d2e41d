// Stand-in for UnityEngine.Collision2D (Unity engine): a collision report (none are made, as no contacts are solved).
namespace UnityEngine
{
    /// <summary>The other object of a 2D collision.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }
}
