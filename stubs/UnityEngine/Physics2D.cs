// Stand-in for UnityEngine.Physics2D (Unity engine): 2D queries as plain geometry over the live colliders, the fixed-step body motion and trigger messages; no solver.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>2D queries over enabled colliders on active objects (axis-aligned boxes and circles; rotation ignored).</summary>
    public static class Physics2D
    {
        /// <summary>A query or collider shape: a box of half size, or a circle when radius is not negative.</summary>
        internal struct Shape
        {
            public Vector2 center;
            public Vector2 half;
            public float radius;
        }

        internal static Vector2 gravity = new Vector2(0f, -9.81f);
        public static float defaultContactOffset { get; set; } = 0.01f;
        private static readonly HashSet<long> s_Ignored = new HashSet<long>();
        private static Dictionary<long, (Collider2D, Collider2D)> s_Pairs = new Dictionary<long, (Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Sweep(Box(origin, Vector2.zero), direction, distance, c => InMask(c, layerMask));
            return hits.Count > 0 ? hits[0] : default;
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return Fill(Sweep(Box(origin, Vector2.zero), direction, distance, contactFilter.KeepsInternal), results);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            // The angle argument is not used, so the cast box stays axis-aligned, while Unity
            // turns the box by angle degrees; OverlapBoxAll below drops its angle the same way.
            return Sweep(Box(origin, size * 0.5f), direction, distance, c => InMask(c, layerMask)).ToArray();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return Sweep(Circle(origin, radius), direction, distance, c => InMask(c, layerMask)).ToArray();
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            return Overlap(Box(point, size * 0.5f), layerMask).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Overlap(Circle(point, radius), layerMask).ToArray();
        }

        /// <summary>Colliders in the box with corners pointA and pointB, up to results' length; returns their count.</summary>
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask)
        {
            List<Collider2D> found = Overlap(Box((pointA + pointB) * 0.5f, Vector2.Max(pointA - pointB, pointB - pointA) * 0.5f), layerMask);
            int n = Mathf.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }

        /// <summary>Keeps or drops a pair of colliders from trigger messages.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore)
            {
                s_Ignored.Add(Key(collider1, collider2));
            }
            else
            {
                s_Ignored.Remove(Key(collider1, collider2));
            }
        }

        internal static int CastInternal(Shape shape, Vector2 direction, float distance, ContactFilter2D filter, RaycastHit2D[] results, Collider2D self)
        {
            Rigidbody2D body = self.AttachedRigidbodyInternal;
            return Fill(Sweep(shape, direction, distance, c => c != self && (body == null || c.AttachedRigidbodyInternal != body) && filter.KeepsInternal(c)), results);
        }

        /// <summary>Called by the frame loop once per fixed step: moves the bodies, then sends trigger enter, stay and exit messages.</summary>
        internal static void FixedStepInternal()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.StepInternal(dt);
            }
            List<Collider2D> live = Live();
            Shape[] shapes = new Shape[live.Count];
            Rigidbody2D[] bodies = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].ShapeInternal;
                bodies[i] = live[i].AttachedRigidbodyInternal;
            }
            Dictionary<long, (Collider2D, Collider2D)> now = new Dictionary<long, (Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // A pair of two non-trigger colliders gets no message and no contact response
                    // here, while Unity sends OnCollisionEnter2D, OnCollisionStay2D and
                    // OnCollisionExit2D for such contacts and separates the bodies.
                    if ((!a.isTrigger && !b.isTrigger) || (bodies[i] == null && bodies[j] == null) || (object)bodies[i] == bodies[j]
                        || s_Ignored.Contains(Key(a, b)) || !Overlaps(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    now[Key(a, b)] = (a, b);
                }
            }
            Dictionary<long, (Collider2D, Collider2D)> before = s_Pairs;
            s_Pairs = now;
            foreach (KeyValuePair<long, (Collider2D, Collider2D)> pair in now)
            {
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            foreach (KeyValuePair<long, (Collider2D, Collider2D)> pair in before)
            {
                if (!now.ContainsKey(pair.Key))
                {
                    Send(pair.Value, "OnTriggerExit2D");
                }
            }
        }

        private static void Send((Collider2D, Collider2D) pair, string message)
        {
            Deliver(pair.Item1, pair.Item2, message);
            Deliver(pair.Item2, pair.Item1, message);
        }

        /// <summary>Sends to the collider's object and, when it differs, to its rigidbody's object.</summary>
        private static void Deliver(Collider2D to, Collider2D other, string message)
        {
            if (to == null)
            {
                return;
            }
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = to.AttachedRigidbodyInternal;
            if (body != null && body.gameObject != to.gameObject)
            {
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        private static Shape Box(Vector2 center, Vector2 half) => new Shape { center = center, half = half, radius = -1f };

        private static Shape Circle(Vector2 center, float radius) => new Shape { center = center, half = new Vector2(radius, radius), radius = radius };

        private static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        private static List<Collider2D> Live()
        {
            List<Collider2D> live = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.IsLiveInternal)
                {
                    live.Add(c);
                }
            }
            return live;
        }

        private static List<Collider2D> Overlap(Shape shape, int layerMask)
        {
            List<Collider2D> found = Live();
            found.RemoveAll(c => !InMask(c, layerMask) || !Overlaps(shape, c.ShapeInternal));
            return found;
        }

        private static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int n = Mathf.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        private static bool Overlaps(Shape a, Shape b)
        {
            if (a.radius >= 0f && b.radius >= 0f)
            {
                return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            }
            if (a.radius >= 0f || b.radius >= 0f)
            {
                Shape circle = a.radius >= 0f ? a : b, box = a.radius >= 0f ? b : a;
                return (Closest(box, circle.center) - circle.center).sqrMagnitude <= circle.radius * circle.radius;
            }
            return Mathf.Abs(a.center.x - b.center.x) <= a.half.x + b.half.x && Mathf.Abs(a.center.y - b.center.y) <= a.half.y + b.half.y;
        }

        /// <summary>The point of the shape nearest to q (q itself when inside).</summary>
        private static Vector2 Closest(Shape s, Vector2 q)
        {
            if (s.radius >= 0f)
            {
                Vector2 d = q - s.center;
                return d.sqrMagnitude <= s.radius * s.radius ? q : s.center + d.normalized * s.radius;
            }
            return new Vector2(Mathf.Clamp(q.x, s.center.x - s.half.x, s.center.x + s.half.x), Mathf.Clamp(q.y, s.center.y - s.half.y, s.center.y + s.half.y));
        }

        /// <summary>Hits of the shape moved along direction up to distance, nearest first; a shape that starts inside hits at 0.</summary>
        private static List<RaycastHit2D> Sweep(Shape a, Vector2 direction, float distance, System.Predicate<Collider2D> keep)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live())
            {
                if (keep(c) && SweepOne(a, d, distance, c.ShapeInternal, out RaycastHit2D hit))
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits;
        }

        private static bool SweepOne(Shape a, Vector2 d, float maxDistance, Shape b, out RaycastHit2D hit)
        {
            hit = default;
            float t = 0f;
            Vector2 normal = -d;
            if (!Overlaps(a, b))
            {
                if (d == Vector2.zero)
                {
                    return false;
                }
                if (a.radius >= 0f && b.radius >= 0f)
                {
                    Vector2 m = a.center - b.center;
                    float r = a.radius + b.radius, bq = Vector2.Dot(m, d), disc = bq * bq - m.sqrMagnitude + r * r;
                    if (bq > 0f || disc < 0f)
                    {
                        return false;
                    }
                    t = -bq - Mathf.Sqrt(disc);
                    normal = (a.center + d * t - b.center).normalized;
                }
                else
                {
                    // Box-and-box and circle-and-box pairs are both swept as boxes, so a circle
                    // counts as its bounding square here, while Unity casts a circle against a box
                    // with its exact round outline.
                    Vector2 h = a.half + b.half;
                    float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                    if (!Slab(a.center.x, d.x, b.center.x, h.x, ref enter, ref exit, out _)
                        || !Slab(a.center.y, d.y, b.center.y, h.y, ref enter, ref exit, out bool hitY) || enter > exit || enter < 0f)
                    {
                        return false;
                    }
                    t = enter;
                    normal = hitY ? new Vector2(0f, d.y > 0f ? -1f : 1f) : new Vector2(d.x > 0f ? -1f : 1f, 0f);
                }
                if (t > maxDistance)
                {
                    return false;
                }
            }
            Vector2 p = a.center + d * t;
            float reach = t == 0f ? 0f : a.radius >= 0f ? a.radius : Mathf.Abs(normal.x) * a.half.x + Mathf.Abs(normal.y) * a.half.y;
            hit.point = Closest(b, p - normal * reach);
            hit.normal = normal;
            hit.distance = t;
            return true;
        }

        /// <summary>Narrows [enter, exit] by one axis' slab; entered tells whether this axis now sets the entry.</summary>
        private static bool Slab(float origin, float dir, float center, float half, ref float enter, ref float exit, out bool entered)
        {
            entered = false;
            if (Mathf.Abs(dir) < 1e-12f)
            {
                return Mathf.Abs(origin - center) <= half;
            }
            float t1 = (center - half - origin) / dir, t2 = (center + half - origin) / dir;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            if (t1 > enter)
            {
                enter = t1;
                entered = true;
            }
            exit = Mathf.Min(exit, t2);
            return true;
        }
    }
}
