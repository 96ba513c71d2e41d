// Stand-in for UnityEngine.RaycastHit2D (Unity engine): one result of a 2D ray or shape cast.
namespace UnityEngine
{
    /// <summary>What a 2D cast met: the collider, the contact point and normal, and the distance travelled.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
    }
}
