using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;


namespace GALRANIA.Utils
{
    /// <summary>
    /// Various   utilities that generally apply over pathfinding tasks or calculations are collected here
    /// </summary>
    public static class PathfindingUtilities
    {
        // Spawning Utilities
        #region
        public static Vector3[] GetSpawnPointsAroundObject(Transform target, GridGraph graph,
            int numPoints, int minDistance = 5, int maxDistance = 20, bool includeTargetPoint = false)
        {
            // https://forum.unity.com/threads/need-help-with-spawning-enemy-around-in-a-circle.345190/ Alternative solution

            if (numPoints <= 0)
            {
                Debug.LogError("Need at least one spawn point");
                // Callers get null here rather than an empty array.
                return null;
            }

            // get nodes near the object
            var nodes = GetNodesNearTarget(target, graph, maxDistance);
            nodes.Shuffle();

            // then check them for the criteria
            nodes = nodes.Where(x =>
            {
                // This is full 3D distance, so height differences count against min and max.
                var distance = Vector3.Distance((Vector3)x.position, target.position);
                var minDistValid =  distance >= minDistance;
                var maxDistValid = distance <= maxDistance;

                var valid = (x.Walkable && minDistValid && maxDistValid);

                if (valid && !includeTargetPoint)
                {
                    // Only a node whose center exactly equals the target position is excluded.
                    valid = (Vector3)x.position != target.position;
                }
                
                return valid;
            }).ToList();

            if (numPoints > nodes.Count)
            {
                Debug.LogWarning("Warning, not enough cells found matching query.");
                // The result can be shorter than requested, or empty.
                numPoints = nodes.Count;
            }

            var outputPoints = new Vector3[numPoints];
            for (int i = 0; i < numPoints; i++)
            {

                // The int overload excludes the upper bound. Removing each pick below keeps every
                // point on a distinct node.
                var randomIndex = (int)UnityEngine.Random.Range(0, nodes.Count);
                var randomNode = nodes[randomIndex];
                // convert from node coordinate to position, and then select a random location within the node
                var outputPoint = randomNode.RandomPointOnSurface();
                // append to output
                outputPoints[i] = outputPoint;

                // remove this node so it won't be used again
                nodes.RemoveAt(randomIndex);
            }

            return outputPoints;
        }
        #endregion

        // Node Functions
        #region
        public static List<GraphNode> GetNodesNearTarget(Transform target, GridGraph graph, float radius)
        {
            // Bounds takes a full size, so the box is twice the radius: a radius of 20 covers plus
            // or minus 20 on each axis.
            var box = new Bounds(target.position, Vector3.one * radius * 2);
            var nodes = graph.GetNodesInRegion(box);
            return nodes;
        }
        #endregion

        // Picks a random point inside a sphere of searchRadius, flattened to y = 0 and made relative to the given transform.
        public static Vector3 PickRandomPoint(Transform transform, float searchRadius)
        {
            // Zeroing y gives a point anywhere within the radius on the XZ plane, including right
            // at the transform.
            var pointPos = UnityEngine.Random.insideUnitSphere * searchRadius;
            pointPos.y = 0;
            pointPos += transform.position;

            return pointPos;
        }

        public static GraphNode GetRandomWalkableNode(List<GraphNode> nodes)
        {
            nodes.Shuffle();

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Walkable)
                    return nodes[i];
            }
            
            // Returned when the list is empty or has no walkable node.
            return null;
        }

        public static void WanderToRandomPoint(AIPath _pathfinder, Transform startingTransform, float minDistance, float maxDistance)
        {
               // minDistance and maxDistance bound the search radius, not the distance actually
               // travelled. The point can still land close to the start.
               var randomPointDist = UnityEngine.Random.Range(minDistance, maxDistance);
             _pathfinder.destination = PickRandomPoint(startingTransform, randomPointDist);
            _pathfinder.SearchPath();
        }

        public static void CheckPathBetweenPoints(Vector3 point1, Vector3 point2, 
            Action onPath, Action onNoPath)
        {
            var node1 = AstarPath.active.GetNearest(point1, NNConstraint.Default).node;
            var node2 = AstarPath.active.GetNearest(point2, NNConstraint.Default).node;

            var pathPossible = node1 != null && node2 != null && PathUtilities.IsPathPossible(node1, node2);

            // Exactly one of the two callbacks runs.
            if (pathPossible)
            {
                onPath.Invoke();
            }
            else
            {
                onNoPath.Invoke();
            }
        }

        public static bool PathExists(Vector3 thisPoint, Vector3 targetPoint)
        {
            var node1 = AstarPath.active.GetNearest(thisPoint, NNConstraint.Default).node;
            var node2 = AstarPath.active.GetNearest(targetPoint, NNConstraint.Default).node;

            // If either point has no nearest node, it counts as unreachable.
            if (node1 == null || node2 == null) return false;

            var pathPossible = PathUtilities.IsPathPossible(node1, node2);

            return pathPossible;
        }

        public static bool IsOnGraph(Vector3 pos)
        {
            var newPos = AstarPath.active.GetNearest(pos).position;
            var distance = Vector3.Distance(pos, newPos);

            // A position counts as on the graph if it is within 5 world units of its nearest graph
            // point.
            return distance < 5;
        }
    }
}
