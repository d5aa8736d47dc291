// Stand-in for the A* Pathfinding Project's AstarPath and AstarData (global, Pathfinding): the graphs and nearest-node queries.
using System;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData data = new AstarData();

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    public NNInfo GetNearest(Vector3 position)
    {
        return GetNearest(position, NNConstraint.None);
    }

    // The closest node over all graphs that meets the constraint (walkable for NNConstraint.Default).
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        var best = new NNInfo();
        var bestDistance = float.PositiveInfinity;
        foreach (var graph in data.graphs)
        {
            if (graph == null)
            {
                continue;
            }
            var info = graph.GetNearest(position, constraint);
            if (info.node != null && (info.position - position).sqrMagnitude < bestDistance)
            {
                bestDistance = (info.position - position).sqrMagnitude;
                best = info;
            }
        }
        return best;
    }

    // Applied at once: the walkability of the nodes inside the bounds is checked again against the colliders.
    public void UpdateGraphs(GraphUpdateObject update)
    {
        foreach (var graph in data.graphs)
        {
            if (graph is GridGraph grid)
            {
                grid.UpdateNodes(update.bounds);
            }
        }
    }

    /// <summary>
    /// Empty in this stub. In A*, this forces queued work items to complete immediately.
    /// </summary>
    public void FlushWorkItems()
    {
    }

    /// <summary>
    /// Empty in this stub, because UpdateGraphs already applies changes. In A*, this forces pending
    /// graph updates to finish immediately.
    /// </summary>
    public void FlushGraphUpdates()
    {
    }
}

namespace Pathfinding
{
    public class AstarData
    {
        // A removed graph leaves a null slot, as in A*.
        public NavGraph[] graphs = new NavGraph[0];

        public NavGraph AddGraph(Type type)
        {
            var graph = (NavGraph)Activator.CreateInstance(type);
            var index = Array.IndexOf(graphs, null);
            if (index < 0)
            {
                index = graphs.Length;
                Array.Resize(ref graphs, graphs.Length + 1);
            }
            graphs[index] = graph;
            return graph;
        }

        public bool RemoveGraph(NavGraph graph)
        {
            var index = Array.IndexOf(graphs, graph);
            if (graph == null || index < 0)
            {
                return false;
            }
            graphs[index] = null;
            return true;
        }
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;

        public Vector3 clampedPosition
        {
            get { return position; }
        }
    }

    public class NNConstraint
    {
        public bool constrainWalkability = true;

        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }

        public static NNConstraint None
        {
            get { return new NNConstraint { constrainWalkability = false }; }
        }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;

        public GraphUpdateObject(Bounds bounds)
        {
            this.bounds = bounds;
        }
    }
}
