// Stand-in for UnityEngine.BoxCollider2D (Unity engine): box collider of a size (plus edge radius).
namespace UnityEngine
{
    /// <summary>Axis-aligned box collider.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;

        internal override void LocalShapeInternal(float sx, float sy, ref Physics2D.Shape shape)
        {
            shape.half = new Vector2((size.x * 0.5f + edgeRadius) * sx, (size.y * 0.5f + edgeRadius) * sy);
        }
    }
}
