// Stand-in for A* Pathfinding Project graphs (Pathfinding): a scanned grid of nodes with walkability, areas and region queries.
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Pathfinding
{
    public abstract class NavGraph
    {
        // Any node, walkable or not, as A* answers a graph's own GetNearest.
        public NNInfo GetNearest(Vector3 position)
        {
            return GetNearest(position, NNConstraint.None);
        }

        internal abstract NNInfo GetNearest(Vector3 position, NNConstraint constraint);
    }

    // width x depth square nodes of nodeSize centred on center. Scan places a node on the ground found by a ray down
    // through collision.heightMask (or at center.y when none is hit) and makes it unwalkable where a collider in
    // collision.mask overlaps its collision box; 4-neighbours within maxClimb of each other are connected.
    public class GridGraph : NavGraph
    {
        public Vector3 center;
        public float nodeSize = 1f;
        public int width;
        public int depth;
        public float maxClimb = 0.4f;
        public GraphCollision collision = new GraphCollision();

        private GraphNode[] nodes = new GraphNode[0];
        internal bool areasDirty;
        private static uint lastArea;

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        public void Scan()
        {
            nodes = new GraphNode[width * depth];
            for (var z = 0; z < depth; z++)
            {
                for (var x = 0; x < width; x++)
                {
                    var node = new GraphNode(this, x, z);
                    nodes[z * width + x] = node;
                    CheckNode(node);
                }
            }
            areasDirty = true;
        }

        private Vector3 NodeCenter(int x, int z)
        {
            return center + new Vector3((x + 0.5f - width * 0.5f) * nodeSize, 0f, (z + 0.5f - depth * 0.5f) * nodeSize);
        }

        private void CheckNode(GraphNode node)
        {
            var point = NodeCenter(node.x, node.z);
            RaycastHit hit;
            if (collision.heightMask != 0 && Physics.Raycast(new Ray(point + Vector3.up * collision.fromHeight, Vector3.down), out hit,
                collision.fromHeight + 0.01f, collision.heightMask, QueryTriggerInteraction.Ignore))
            {
                point.y = hit.point.y;
            }
            node.position = (Int3)point;
            var radius = collision.diameter * nodeSize * 0.5f;
            var box = new Vector3(radius, collision.height * 0.5f, radius);
            var boxCenter = point + Vector3.up * (collision.collisionOffset + collision.height * 0.5f + 0.05f);
            // This stub ignores collision.type and always tests an axis-aligned box. A* tests a
            // capsule, sphere or ray, as type selects.
            node.walkable = collision.mask == 0
                || Physics.OverlapBox(boxCenter, box, Quaternion.identity, collision.mask, QueryTriggerInteraction.Ignore).Length == 0;
        }

        internal void UpdateNodes(Bounds bounds)
        {
            foreach (var node in GetNodesInRegion(bounds))
            {
                CheckNode(node);
            }
            areasDirty = true;
        }

        private GraphNode NodeAt(int x, int z)
        {
            return x >= 0 && z >= 0 && x < width && z < depth && nodes.Length == width * depth ? nodes[z * width + x] : null;
        }

        // Nodes whose centres lie inside the bounds on the horizontal plane.
        public List<GraphNode> GetNodesInRegion(Bounds bounds)
        {
            var result = new List<GraphNode>();
            foreach (var node in nodes)
            {
                var p = (Vector3)node.position;
                if (p.x >= bounds.min.x && p.x <= bounds.max.x && p.z >= bounds.min.z && p.z <= bounds.max.z)
                {
                    result.Add(node);
                }
            }
            return result;
        }

        internal override NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            var local = position - center;
            var node = NodeAt((int)Math.Floor(local.x / nodeSize + width * 0.5f), (int)Math.Floor(local.z / nodeSize + depth * 0.5f));
            if (node == null || (constraint.constrainWalkability && !node.walkable))
            {
                node = null;
                var best = float.PositiveInfinity;
                foreach (var candidate in nodes)
                {
                    var d = ((Vector3)candidate.position - position).sqrMagnitude;
                    if (d < best && (candidate.walkable || !constraint.constrainWalkability))
                    {
                        best = d;
                        node = candidate;
                    }
                }
            }
            if (node == null)
            {
                return new NNInfo();
            }
            var p = (Vector3)node.position;
            var half = nodeSize * 0.5f;
            var clamped = new Vector3(Mathf.Clamp(position.x, p.x - half, p.x + half), p.y, Mathf.Clamp(position.z, p.z - half, p.z + half));
            return new NNInfo { node = node, position = clamped };
        }

        internal IEnumerable<GraphNode> Neighbours(GraphNode node)
        {
            // This stub links only the four axis neighbours. A*'s grid graphs connect eight
            // neighbours by default.
            var offsets = new[] { 1, 0, -1, 0, 0, 1, 0, -1 };
            for (var i = 0; i < 8; i += 2)
            {
                var other = NodeAt(node.x + offsets[i], node.z + offsets[i + 1]);
                if (other != null && other.walkable && Mathf.Abs(other.position.y - node.position.y) <= maxClimb * Int3.Precision)
                {
                    yield return other;
                }
            }
        }

        // Labels each connected set of walkable nodes with its own area, as A* does after a scan or update.
        internal void UpdateAreas()
        {
            if (!areasDirty)
            {
                return;
            }
            areasDirty = false;
            foreach (var node in nodes)
            {
                node.area = 0;
            }
            var open = new Stack<GraphNode>();
            foreach (var start in nodes)
            {
                if (!start.walkable || start.area != 0)
                {
                    continue;
                }
                start.area = ++lastArea;
                open.Push(start);
                while (open.Count > 0)
                {
                    foreach (var next in Neighbours(open.Pop()))
                    {
                        if (next.area == 0)
                        {
                            next.area = start.area;
                            open.Push(next);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This stub is a plain grid with one node per cell and never reads characterHeight. A*'s
    /// layered grid graph can stack several walkable nodes in one cell.
    /// </summary>
    public class LayerGridGraph : GridGraph
    {
        public float characterHeight = 0.4f;
    }

    public class GraphCollision
    {
        public LayerMask mask;
        public LayerMask heightMask;
        public ColliderType type = ColliderType.Capsule;
        public float diameter = 1f;
        public float height = 2f;
        public float collisionOffset;
        public float fromHeight = 100f;
    }

    public enum ColliderType
    {
        Sphere,
        Capsule
    }

    public class GraphNode
    {
        internal readonly GridGraph graph;
        internal readonly int x;
        internal readonly int z;
        internal bool walkable;
        internal uint area;

        internal GraphNode(GridGraph graph, int x, int z)
        {
            this.graph = graph;
            this.x = x;
            this.z = z;
        }

        public Int3 position { get; internal set; }

        public bool Walkable
        {
            get { return walkable; }
            set
            {
                walkable = value;
                graph.areasDirty = true;
            }
        }

        public uint Area
        {
            get
            {
                graph.UpdateAreas();
                return area;
            }
        }

        public Vector3 RandomPointOnSurface()
        {
            var half = graph.nodeSize * 0.5f;
            return (Vector3)position + new Vector3(Random.Range(-half, half), 0f, Random.Range(-half, half));
        }
    }

    // A position in millimetres, as A* stores node positions.
    public struct Int3
    {
        public const int Precision = 1000;

        public int x;
        public int y;
        public int z;

        public static explicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x, p.y, p.z) / Precision;
        }

        public static explicit operator Int3(Vector3 v)
        {
            return new Int3 { x = (int)Math.Round(v.x * Precision), y = (int)Math.Round(v.y * Precision), z = (int)Math.Round(v.z * Precision) };
        }
    }

    public static class PathUtilities
    {
        public static bool IsPathPossible(GraphNode a, GraphNode b)
        {
            return a != null && b != null && a.walkable && b.walkable && a.Area == b.Area;
        }
    }
}
