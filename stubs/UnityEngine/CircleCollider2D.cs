// Stand-in for UnityEngine.CircleCollider2D (Unity engine): circle collider of a radius.
namespace UnityEngine
{
    /// <summary>Circle collider; its radius scales with the larger of the x and y scales.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void LocalShapeInternal(float sx, float sy, ref Physics2D.Shape shape)
        {
            shape.radius = radius * Mathf.Max(sx, sy);
            shape.half = new Vector2(shape.radius, shape.radius);
        }
    }
}
