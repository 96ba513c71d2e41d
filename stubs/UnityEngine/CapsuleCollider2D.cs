// Stand-in for UnityEngine.CapsuleCollider2D (Unity engine): capsule collider, tested as its box.
namespace UnityEngine
{
    /// <summary>Capsule collider treated as the box of its size.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        internal override void LocalShapeInternal(float sx, float sy, ref Physics2D.Shape shape)
        {
            shape.half = new Vector2(size.x * 0.5f * sx, size.y * 0.5f * sy);
        }
    }
}
