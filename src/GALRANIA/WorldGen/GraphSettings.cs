/*
 * Holds A* grid graph settings, partly set in the inspector, and copies them onto a GridGraph.
 * SetCollisionSettings writes the masks, collider shape and offset, and uses rayLength as the
 * collision ray's fromHeight. characterHeight and maxClimb are written only when the graph is a
 * LayerGridGraph.
 */
using Pathfinding;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class GraphSettings
    {
        [Tooltip("The additional size to add to the grid to allow it to overlap with other grids")] public float sizeOverlap = 25f;
        public ColliderType colliderType = ColliderType.Capsule;
        public float diameter = 1f;
        public float height = 2f;
        public float rayLength = 100f;
        public float characterHeight = 1f;
        public float maxClimb = .9f;

        public void SetCollisionSettings(GridGraph graph)
        {
            graph.collision.mask = obstacleMask;
            graph.collision.heightMask = heightMask;
            graph.collision.type = colliderType;
            graph.collision.diameter = diameter;
            graph.collision.height = height;
            graph.collision.collisionOffset = collisionOffset;
            // A later write can replace this; RadialGridMapGridService sets fromHeight again on
            // every cluster load.
            graph.collision.fromHeight = rayLength;

            if (graph is LayerGridGraph)
            {
                (graph as LayerGridGraph).characterHeight = characterHeight;
                (graph as LayerGridGraph).maxClimb = maxClimb;
            }
        }

        #region Copied stuff
        public float nodeSize;
        public LayerMask obstacleMask;
        public LayerMask heightMask;
        public float collisionOffset;
        #endregion
    }
}
