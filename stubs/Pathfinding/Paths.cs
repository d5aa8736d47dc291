// Stand-in for A* Pathfinding Project paths and the Seeker (Pathfinding): paths searched over the graphs' connections, with callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public abstract class Path
    {
        public bool error;
        public string errorLog = "";
        public List<Vector3> vectorPath = new List<Vector3>();
        internal OnPathDelegate callback;

        internal abstract void Calculate();

        protected GraphNode StartNode(Vector3 start)
        {
            var node = AstarPath.active != null ? AstarPath.active.GetNearest(start, NNConstraint.Default).node : null;
            if (node == null)
            {
                Fail("Couldn't find a walkable node close to the start point");
            }
            return node;
        }

        protected void Fail(string message)
        {
            error = true;
            errorLog = message;
        }
    }

    // A breadth-first search over the walkable nodes' connections, from the start's nearest node to the walkable node nearest
    // the end, which the path ends on at the end's closest point; an error when that node cannot be reached.
    public class ABPath : Path
    {
        private Vector3 start;
        private Vector3 end;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            return new ABPath { start = start, end = end, callback = callback };
        }

        internal override void Calculate()
        {
            var from = StartNode(start);
            if (from == null)
            {
                return;
            }
            var to = AstarPath.active.GetNearest(end, NNConstraint.Default);
            var previous = new Dictionary<GraphNode, GraphNode> { { from, from } };
            var open = new Queue<GraphNode>();
            open.Enqueue(from);
            while (open.Count > 0 && !previous.ContainsKey(to.node))
            {
                var node = open.Dequeue();
                foreach (var next in node.graph.Neighbours(node))
                {
                    if (!previous.ContainsKey(next))
                    {
                        previous.Add(next, node);
                        open.Enqueue(next);
                    }
                }
            }
            if (!previous.ContainsKey(to.node))
            {
                Fail("Searched all reachable nodes, but could not find target");
                return;
            }
            vectorPath.Add(start);
            vectorPath.Add(to.position);
            for (var node = previous[to.node]; node != from; node = previous[node])
            {
                vectorPath.Insert(1, (Vector3)node.position);
            }
        }
    }

    // A random walk over walkable neighbours from the start's nearest node, until its cost (1000 per world unit) reaches length.
    public class RandomPath : Path
    {
        private Vector3 start;
        private int length;

        public static RandomPath Construct(Vector3 start, int length, OnPathDelegate callback)
        {
            return new RandomPath { start = start, length = length, callback = callback };
        }

        internal override void Calculate()
        {
            var node = StartNode(start);
            if (node == null)
            {
                return;
            }
            vectorPath.Add(start);
            var visited = new HashSet<GraphNode> { node };
            var stepCost = Math.Max(1, (int)Math.Round(node.graph.nodeSize * Int3.Precision));
            for (var cost = 0; cost < length; cost += stepCost)
            {
                var options = new List<GraphNode>(node.graph.Neighbours(node));
                var fresh = options.FindAll(n => !visited.Contains(n));
                if (fresh.Count > 0)
                {
                    options = fresh;
                }
                if (options.Count == 0)
                {
                    break;
                }
                node = options[Random.Range(0, options.Count)];
                visited.Add(node);
                vectorPath.Add((Vector3)node.position);
            }
        }
    }

    public class Seeker : MonoBehaviour
    {
        // Called for every path this seeker completes; an AIBase on the same GameObject follows them.
        public OnPathDelegate pathCallback;

        private Path path;

        // The path is searched on this seeker's next Update, as A* queues it; a newer path replaces one not yet searched.
        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            p.callback += callback;
            path = p;
            return p;
        }

        // True when no path waits to be searched.
        public bool IsDone()
        {
            return path == null;
        }

        private void Update()
        {
            var p = path;
            if (p == null)
            {
                return;
            }
            path = null;
            p.Calculate();
            p.callback?.Invoke(p);
            pathCallback?.Invoke(p);
        }
    }
}
