// Stand-in for A* Pathfinding Project movement scripts (Pathfinding): an agent that follows its path in straight lines at maxSpeed.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public interface IAstarAI
    {
        Vector3 destination { get; set; }
        bool canMove { get; set; }
        bool canSearch { get; set; }
        float maxSpeed { get; set; }
        bool hasPath { get; }
        bool reachedDestination { get; }
        bool reachedEndOfPath { get; }
        bool pathPending { get; }
        Vector3 position { get; }
        void SearchPath();
    }

    // While canSearch, a changed destination is searched on the next frame through the Seeker on this GameObject; the
    // search is pending until the Seeker completes it. Paths the Seeker completes are followed from where the agent stands,
    // and their end becomes the destination.
    [RequireComponent(typeof(Seeker))]
    public class AIBase : MonoBehaviour, IAstarAI
    {
        public float maxSpeed { get; set; } = 1f;
        public bool canMove { get; set; } = true;
        public bool canSearch { get; set; } = true;
        public float endReachedDistance = 0.2f;
        /// <summary>
        /// This stub never reads gravity: the agent moves along straight segments with no falling.
        /// In A*, NaN in each component means the project's Physics.gravity is used.
        /// </summary>
        public Vector3 gravity = new Vector3(float.NaN, float.NaN, float.NaN);
        public bool enableRotation = true;

        private static readonly Vector3 NoDestination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        public Vector3 destination { get; set; } = NoDestination;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }

        private readonly List<Vector3> path = new List<Vector3>();
        private int waypoint;
        private Vector3 searchedDestination = NoDestination;
        private Seeker seeker;

        public bool pathPending { get; private set; }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public float remainingDistance
        {
            get
            {
                if (!hasPath)
                {
                    return float.PositiveInfinity;
                }
                var distance = 0f;
                var from = position;
                for (var i = waypoint; i < path.Count; i++)
                {
                    distance += Vector3.Distance(from, path[i]);
                    from = path[i];
                }
                return distance;
            }
        }

        public bool reachedEndOfPath
        {
            get { return hasPath && remainingDistance <= endReachedDistance; }
        }

        public bool reachedDestination
        {
            get { return reachedEndOfPath && Vector3.Distance(position, destination) <= endReachedDistance; }
        }

        private void OnEnable()
        {
            FindSeeker();
        }

        private void Start()
        {
            FindSeeker();
        }

        private void OnDisable()
        {
            if (seeker != null)
            {
                seeker.pathCallback -= OnPathComplete;
            }
        }

        private void FindSeeker()
        {
            seeker = GetComponent<Seeker>();
            if (seeker != null)
            {
                seeker.pathCallback -= OnPathComplete;
                seeker.pathCallback += OnPathComplete;
            }
        }

        public void SearchPath()
        {
            if (float.IsInfinity(destination.x))
            {
                return;
            }
            searchedDestination = destination;
            pathPending = true;
            seeker.StartPath(ABPath.Construct(position, destination, null));
        }

        private void OnPathComplete(Path p)
        {
            pathPending = false;
            path.Clear();
            waypoint = 1;
            hasPath = !p.error && p.vectorPath.Count > 0;
            if (hasPath)
            {
                path.AddRange(p.vectorPath);
                destination = searchedDestination = path[path.Count - 1];
            }
        }

        private void Update()
        {
            if (canSearch && destination != searchedDestination)
            {
                SearchPath();
            }
            var from = transform.position;
            if (!canMove || !hasPath || Time.deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            var to = from;
            var step = maxSpeed * Time.deltaTime;
            while (step > 0f && waypoint < path.Count)
            {
                var d = Vector3.Distance(to, path[waypoint]);
                if (d <= step)
                {
                    to = path[waypoint++];
                    step -= d;
                }
                else
                {
                    to += (path[waypoint] - to) * (step / d);
                    step = 0f;
                }
            }
            velocity = (to - from) / Time.deltaTime;
            var flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (enableRotation && flat.sqrMagnitude > 1e-8f)
            {
                // This stub snaps the agent to face its move in one frame, while A*'s AIPath turns
                // gradually at its rotationSpeed.
                transform.rotation = Quaternion.LookRotation(flat);
            }
            transform.position = to;
        }
    }

    /// <summary>
    /// Adds nothing in this stub. A*'s AIPath has its own movement settings, such as
    /// slowdownDistance and pickNextWaypointDist, and its own acceleration.
    /// </summary>
    public class AIPath : AIBase
    {
    }
}
