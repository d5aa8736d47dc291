// Stand-in for Unity's physics scene (UnityEngine.Physics, RaycastHit): queries and trigger messages answered from the live colliders' world bounds.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        /// <summary>
        /// Unity's Collide value is not declared. UseGlobal always lets triggers through here,
        /// where Unity follows Physics.queriesHitTriggers.
        /// </summary>
        UseGlobal,
        Ignore,
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }

        public Vector3 normal { get; internal set; }

        public float distance { get; internal set; }

        public Collider collider { get; internal set; }

        /// <summary>
        /// Unity gives the attached Rigidbody's transform when there is one and the collider's
        /// otherwise; this always takes the collider's.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        // Contacts closer than this count as touching, not overlapping.
        private const float Skin = 1e-3f;

        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        private static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>(PairComparer.Instance);
        private static List<(Collider, Collider)> s_Touching = new List<(Collider, Collider)>();

        static Physics()
        {
            UnityPlayer.onReset += Clear;
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Register(Collider collider) => s_Colliders.Add(collider);

        internal static void Register(Rigidbody body) => s_Bodies.Add(body);

        private static void Clear()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Ignored.Clear();
            s_Touching.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, Vector3.zero, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, Vector3.zero, direction, maxDistance, layerMask, queryTriggerInteraction);
            // Hits arrive sorted nearest first, an order Unity's RaycastNonAlloc does not promise.
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = Cast(center, RotatedExtents(orientation, halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = new Bounds(center, RotatedExtents(orientation, halfExtents) * 2f);
            return Overlap(c => c.bounds.Intersects(box), layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Fill(OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction), results);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = Overlap(c => TouchesSphere(c, position, radius), layerMask, queryTriggerInteraction);
            return Fill(found.ToArray(), results);
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // The capsule as a row of spheres along its axis, at most half a radius apart.
            float length = (point1 - point0).magnitude;
            // For length 40 and radius 1, Ceiling(40 / 0.5) is 80, which is capped to 32 steps, so
            // the 33 spheres sit 1.25 apart, more than half a radius; Unity tests the exact
            // capsule.
            int steps = radius > 0f ? Math.Min(32, (int)Math.Ceiling(length / (radius * 0.5f))) : 1;
            List<Collider> found = Overlap(c =>
            {
                for (int i = 0; i <= steps; i++)
                {
                    Vector3 p = steps == 0 ? point0 : point0 + (point1 - point0) * ((float)i / steps);
                    if (TouchesSphere(c, p, radius))
                    {
                        return true;
                    }
                }
                return false;
            }, layerMask, queryTriggerInteraction);
            return Fill(found.ToArray(), results);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                s_Ignored.Add((collider1, collider2));
            }
            else
            {
                s_Ignored.Remove((collider1, collider2));
            }
        }

        // One physics step: bodies move, then trigger pairs get OnTriggerEnter/Stay/Exit.
        public static void Simulate(float step)
        {
            s_Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody body in s_Bodies.ToArray())
            {
                if (body != null && body.gameObject.activeInHierarchy)
                {
                    body.Step(step);
                }
            }
            UpdateTriggers();
        }

        private static List<Collider> Live()
        {
            s_Colliders.RemoveAll(c => c == null);
            return s_Colliders.FindAll(c => c.IsLive);
        }

        private static List<Collider> Overlap(Func<Collider, bool> test, int layerMask, QueryTriggerInteraction query)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live())
            {
                if (Accepts(c, layerMask, query) && test(c))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static int Fill(Collider[] found, Collider[] results)
        {
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            return ((1 << c.gameObject.layer) & layerMask) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        private static bool TouchesSphere(Collider c, Vector3 center, float radius)
        {
            return (c.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// This gives the axis-aligned half extents that enclose the rotated box. For half (1, 1,
        /// 0) turned 45° about Z, each of x and y sums 0.707 + 0.707, giving (1.414, 1.414, 0).
        /// OverlapBox and BoxCast use this larger box, where Unity tests the oriented box itself.
        /// </summary>
        internal static Vector3 RotatedExtents(Quaternion rotation, Vector3 half)
        {
            Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, half.z);
            return new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }

        // Sweeps a box (a ray when halfExtents is zero) against each collider's bounds, nearest first.
        // As in Unity, colliders that already hold the start are not reported.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 halfExtents, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider c in Live())
            {
                if (!Accepts(c, layerMask, query))
                {
                    continue;
                }
                // Each collider is tested as its axis-aligned world bounds, not its shape, so a
                // ray can hit the empty corner of a sphere's bounds and every normal points along
                // one world axis; Unity tests the exact shape.
                Bounds shape = c.bounds;
                Bounds grown = shape;
                grown.extents += halfExtents;
                if (RayBox(origin, dir, grown, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    Vector3 point = shape.ClosestPoint(origin + dir * distance);
                    hits.Add(new RaycastHit { point = point, normal = normal, distance = distance, collider = c });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            distance = 0f;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Get(origin, axis);
                float d = Get(dir, axis);
                float lo = Get(box.min, axis);
                float hi = Get(box.max, axis);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    normal = With(Vector3.zero, axis, d > 0f ? -1f : 1f);
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near < 0f || near > far)
            {
                return false;
            }
            distance = near;
            return true;
        }

        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        private static Vector3 With(Vector3 v, int axis, float value)
        {
            if (axis == 0)
            {
                v.x = value;
            }
            else if (axis == 1)
            {
                v.y = value;
            }
            else
            {
                v.z = value;
            }
            return v;
        }

        // Moves the movers' box by motion, axis by axis (X, Z, then Y), stopping at the first solid
        // collider on each axis. Colliders it already overlaps do not block, so it can get out of them.
        internal static Vector3 Sweep(List<Collider> movers, Transform root, Bounds box, Vector3 motion, out CollisionFlags flags, List<Collider> hits)
        {
            flags = CollisionFlags.None;
            List<Collider> solids = new List<Collider>();
            foreach (Collider c in Live())
            {
                if (!c.isTrigger && !movers.Contains(c) && !IsUnder(c.transform, root) && !(c is CharacterController cc && !cc.detectCollisions)
                    && !movers.Exists(m => s_Ignored.Contains((m, c))))
                {
                    solids.Add(c);
                }
            }
            List<Bounds> solidBounds = solids.ConvertAll(c => c.bounds);
            Vector3 moved = Vector3.zero;
            // Unity sweeps exact shapes along the whole motion. Here solids are their axis-aligned
            // bounds and the move is split into X, Z and Y, so against a slope or a rotated
            // collider the box stops at the enclosing bounds rather than at the surface.
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float d = Get(motion, axis);
                if (d == 0f)
                {
                    continue;
                }
                float allowed = d;
                Collider blocker = null;
                for (int i = 0; i < solids.Count; i++)
                {
                    Bounds o = solidBounds[i];
                    if (!OverlapsAcross(box, o, axis))
                    {
                        continue;
                    }
                    if (d > 0f && Get(box.max, axis) <= Get(o.min, axis) + Skin)
                    {
                        float gap = Math.Max(0f, Get(o.min, axis) - Get(box.max, axis));
                        if (gap < allowed)
                        {
                            allowed = gap;
                            blocker = solids[i];
                        }
                    }
                    else if (d < 0f && Get(box.min, axis) >= Get(o.max, axis) - Skin)
                    {
                        float gap = Math.Min(0f, Get(o.max, axis) - Get(box.min, axis));
                        if (gap > allowed)
                        {
                            allowed = gap;
                            blocker = solids[i];
                        }
                    }
                }
                if (blocker != null)
                {
                    flags |= axis != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                    if (hits != null && !hits.Contains(blocker))
                    {
                        hits.Add(blocker);
                    }
                }
                Vector3 step = With(Vector3.zero, axis, allowed);
                moved += step;
                box.center += step;
            }
            return moved;
        }

        private static bool OverlapsAcross(Bounds a, Bounds b, int axis)
        {
            for (int other = 0; other < 3; other++)
            {
                if (other != axis && (Get(a.min, other) >= Get(b.max, other) - Skin || Get(a.max, other) <= Get(b.min, other) + Skin))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        private static void UpdateTriggers()
        {
            List<Collider> live = Live();
            int n = live.Count;
            Bounds[] boxes = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            bool[] moving = new bool[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = live[i].bounds;
                bodies[i] = live[i].attachedRigidbody;
                moving[i] = bodies[i] != null || live[i] is CharacterController;
            }
            // As in Unity, a pair counts when one side is a trigger and one side moves (a Rigidbody or a CharacterController).
            List<(Collider, Collider)> now = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                if (!moving[i])
                {
                    continue;
                }
                for (int j = 0; j < n; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if (j == i || (moving[j] && j < i) || !(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject
                        || (bodies[i] != null && bodies[i] == bodies[j]) || s_Ignored.Contains((a, b)))
                    {
                        continue;
                    }
                    // Only a SphereCollider side gets a round test, with its bounds' center and x
                    // extent as the sphere. Other pairs are compared as two axis-aligned boxes,
                    // where Unity uses the real shapes.
                    bool touching = a is SphereCollider ? TouchesSphere(b, boxes[i].center, boxes[i].extents.x)
                        : b is SphereCollider ? TouchesSphere(a, boxes[j].center, boxes[j].extents.x)
                        : boxes[i].Intersects(boxes[j]);
                    if (touching)
                    {
                        now.Add((a, b));
                    }
                }
            }
            HashSet<(Collider, Collider)> nowSet = new HashSet<(Collider, Collider)>(now, PairComparer.Instance);
            HashSet<(Collider, Collider)> before = new HashSet<(Collider, Collider)>(s_Touching, PairComparer.Instance);
            List<(Collider, string, Collider)> messages = new List<(Collider, string, Collider)>();
            foreach ((Collider a, Collider b) in s_Touching)
            {
                if (!nowSet.Contains((a, b)))
                {
                    messages.Add((a, "OnTriggerExit", b));
                    messages.Add((b, "OnTriggerExit", a));
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                string message = before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                messages.Add((a, message, b));
                messages.Add((b, message, a));
            }
            s_Touching = now;
            foreach ((Collider target, string message, Collider other) in messages)
            {
                // The message goes to the collider's object and to its Rigidbody's object.
                if (target == null || !target.gameObject.activeInHierarchy)
                {
                    continue;
                }
                target.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = target.attachedRigidbody;
                if (body != null && body.gameObject != target.gameObject && body.gameObject.activeInHierarchy)
                {
                    body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public static readonly PairComparer Instance = new PairComparer();

            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
            {
                return (ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2))
                    || (ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1));
            }

            public int GetHashCode((Collider, Collider) pair)
            {
                return RuntimeHelpers.GetHashCode(pair.Item1) ^ RuntimeHelpers.GetHashCode(pair.Item2);
            }
        }
    }
}
