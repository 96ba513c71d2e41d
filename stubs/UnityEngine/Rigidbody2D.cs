// Stand-in for UnityEngine.Rigidbody2D, RigidbodyType2D and RigidbodyConstraints2D (Unity engine): a body moved by its velocity and gravity each fixed step; no contacts.
namespace UnityEngine
{
    /// <summary>2D body: a dynamic one moves its transform by velocity, gravity, force and drag each fixed step.</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints2D constraints;
        private Vector2 _force;

        public Vector2 velocity { get; set; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        /// <summary>Adds a force (mass times acceleration) that acts during the next fixed step.</summary>
        public void AddForce(Vector2 force)
        {
            _force += force;
        }

        internal void StepInternal(float dt)
        {
            if (bodyType != RigidbodyType2D.Dynamic || !gameObject.activeInHierarchy)
            {
                return;
            }
            Vector2 v = velocity + (Physics2D.gravity * gravityScale + _force / mass) * dt;
            _force = Vector2.zero;
            v *= 1f / (1f + drag * dt);
            velocity = v;
            transform.position += new Vector3(v.x * dt, v.y * dt, 0f);
        }
    }

    /// <summary>How a Rigidbody2D is simulated.</summary>
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    /// <summary>Motions of a Rigidbody2D that are held fixed.</summary>
    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4
    }
}
