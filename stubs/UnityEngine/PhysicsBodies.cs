// Stand-in for Unity's bodies (UnityEngine.Rigidbody, Rigidbody2D, Cloth, Collision): a Rigidbody falls and takes forces, stopped by solid colliders.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 m_Force;

        public Rigidbody()
        {
            Physics.Register(this);
        }

        public float mass { get; set; } = 1f;

        public Vector3 velocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force)
        {
            m_Force += force;
        }

        internal void Step(float deltaTime)
        {
            Vector3 force = m_Force;
            m_Force = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            Vector3 acceleration = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
            Vector3 v = velocity + acceleration * deltaTime;
            Vector3 motion = v * deltaTime;
            var own = new System.Collections.Generic.List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.IsLive && !c.isTrigger && c.attachedRigidbody == this)
                {
                    own.Add(c);
                }
            }
            Vector3 moved = motion;
            if (own.Count > 0)
            {
                Bounds box = own[0].bounds;
                foreach (Collider c in own)
                {
                    box.Encapsulate(c.bounds);
                }
                // Unlike Unity, a contact here only stops motion along the blocked axis, and no
                // friction, bounce or rotation is ever applied.
                moved = Physics.Sweep(own, transform, box, motion, out _, null);
            }
            transform.position += moved;
            // A blocked axis loses its speed.
            velocity = new Vector3(moved.x == motion.x ? v.x : 0f, moved.y == motion.y ? v.y : 0f, moved.z == motion.z ? v.z : 0f);
        }
    }

    /// <summary>
    /// Empty here, unlike Unity's Rigidbody2D, which has its own 2D velocity, mass and force
    /// methods.
    /// </summary>
    public class Rigidbody2D : Component
    {
    }

    public class Cloth : Component
    {
        public Vector3 externalAcceleration { get; set; }

        public Vector3 randomAcceleration { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
