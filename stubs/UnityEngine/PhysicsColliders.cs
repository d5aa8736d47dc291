// Stand-in for Unity's colliders (UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, CharacterController): world bounds from the transform and the shape.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Collider()
        {
            Physics.Register(this);
        }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Axis-aligned box around the shape in world space; empty, as in Unity, while disabled or inactive.
        public Bounds bounds => IsLive ? WorldBounds() : default;

        protected virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy;

        protected Vector3 ToWorld(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * Vector3.Scale(t.lossyScale, local);
        }

        // Box around a sphere-swept segment given in local space (a capsule; a sphere when both ends meet).
        protected Bounds CapsuleBounds(Vector3 localCenter, float radius, float height, int direction)
        {
            GetCapsule(localCenter, radius, height, direction, out Vector3 a, out Vector3 b, out float r);
            Bounds result = new Bounds(a, Vector3.one * (2f * r));
            result.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
            return result;
        }

        protected Vector3 CapsuleClosestPoint(Vector3 position, Vector3 localCenter, float radius, float height, int direction)
        {
            GetCapsule(localCenter, radius, height, direction, out Vector3 a, out Vector3 b, out float r);
            Vector3 axis = b - a;
            float t = axis.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, axis) / axis.sqrMagnitude) : 0f;
            Vector3 onAxis = a + axis * t;
            Vector3 offset = position - onAxis;
            return offset.magnitude <= r ? position : onAxis + offset.normalized * r;
        }

        private void GetCapsule(Vector3 localCenter, float radius, float height, int direction, out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 scale = transform.lossyScale;
            float[] s = { Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z) };
            // A sphere (height 0) scales by the largest axis, a capsule's radius by the two axes across it.
            r = radius * Math.Max(s[(direction + 1) % 3], Math.Max(s[(direction + 2) % 3], height > 0f ? 0f : s[direction]));
            float half = Math.Max(0f, height * s[direction] * 0.5f - r);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
            Vector3 center = ToWorld(localCenter);
            Vector3 worldAxis = transform.rotation * axis * half;
            a = center - worldAxis;
            b = center + worldAxis;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        protected override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 extents = Physics.RotatedExtents(t.rotation, Vector3.Scale(t.lossyScale, size * 0.5f));
            return new Bounds(ToWorld(center), extents * 2f);
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            // Clamp in the box's own space, then back to world space.
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            local = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            Vector3 half = size * 0.5f;
            Vector3 lo = center - half;
            Vector3 hi = center + half;
            local = new Vector3(Mathf.Clamp(local.x, lo.x, hi.x), Mathf.Clamp(local.y, lo.y, hi.y), Mathf.Clamp(local.z, lo.z, hi.z));
            return ToWorld(local);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        protected override Bounds WorldBounds() => CapsuleBounds(center, radius, 0f, 1);

        public override Vector3 ClosestPoint(Vector3 position) => CapsuleClosestPoint(position, center, radius, 0f, 1);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        // 0, 1, 2 for the local X, Y, Z axis.
        public int direction { get; set; } = 1;

        protected override Bounds WorldBounds() => CapsuleBounds(center, radius, height, direction);

        public override Vector3 ClosestPoint(Vector3 position) => CapsuleClosestPoint(position, center, radius, height, direction);
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    /// <summary>
    /// Holds only the collider and the move direction, unlike Unity's ControllerColliderHit, which
    /// also gives the contact point, normal, move length and the hit object's rigidbody and
    /// transform.
    /// </summary>
    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }

        public Vector3 moveDirection { get; internal set; }
    }

    // An upright capsule moved by Move, which stops at solid colliders (no step climbing).
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public float stepOffset { get; set; } = 0.3f;

        public bool detectCollisions { get; set; } = true;

        public bool isGrounded { get; private set; }

        public Vector3 velocity { get; private set; }

        protected override Bounds WorldBounds() => CapsuleBounds(center, radius, height, 1);

        public override Vector3 ClosestPoint(Vector3 position) => CapsuleClosestPoint(position, center, radius, height, 1);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive)
            {
                return CollisionFlags.None;
            }
            List<Collider> hits = new List<Collider>();
            Vector3 moved = Physics.Sweep(new List<Collider> { this }, transform, bounds, motion, out CollisionFlags flags, hits);
            transform.position += moved;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
            foreach (Collider hit in hits)
            {
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = hit, moveDirection = motion.normalized }, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }
}
