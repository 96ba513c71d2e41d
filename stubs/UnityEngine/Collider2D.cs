// Stand-in for UnityEngine.Collider2D (Unity engine): base 2D collider, an axis-aligned box or circle in world space (rotation ignored).
namespace UnityEngine
{
    /// <summary>2D collider shape placed by its transform's position and lossy scale plus its offset.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public bool usedByComposite;
        public bool usedByEffector;

        /// <summary>World-space box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                Physics2D.Shape s = ShapeInternal;
                return new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), new Vector3(s.half.x * 2f, s.half.y * 2f, 0f));
            }
        }

        /// <summary>Sweeps this shape along a direction; fills results (nearest first) with what it meets and returns their count.</summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            return Physics2D.CastInternal(ShapeInternal, direction, distance, contactFilter, results, this);
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent, or null.</summary>
        internal Rigidbody2D AttachedRigidbodyInternal
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool IsLiveInternal => this != null && enabled && gameObject.activeInHierarchy;

        internal Physics2D.Shape ShapeInternal
        {
            get
            {
                Vector3 p = transform.position, s = transform.lossyScale;
                Physics2D.Shape shape = new Physics2D.Shape { center = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y), radius = -1f };
                LocalShapeInternal(Mathf.Abs(s.x), Mathf.Abs(s.y), ref shape);
                return shape;
            }
        }

        /// <summary>Sets the shape's half size (and radius for a circle) from the absolute scale.</summary>
        internal virtual void LocalShapeInternal(float sx, float sy, ref Physics2D.Shape shape)
        {
        }
    }
}
