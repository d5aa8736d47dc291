/*
 * Keeps one A* layered grid graph over the core room and, once a cluster starts loading, over that
 * cluster too. On map load it removes every existing graph and subscribes to the cluster load
 * messages. Once geometry exists it adds the graph over the core room bounds and applies the
 * GraphSettings. Each cluster load resizes and rescans the graph, and each streamed cluster
 * rescans it. The post-stream step scans only when no cluster load has done so, and the graph is
 * removed on unload.
 */
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.Utils;
using MEC;
using Pathfinding;
using Sirenix.Utilities;
using UnityEngine;
using Utilities = GALRANIA.Utils.Utilities;

namespace GALRANIA.WorldGen
{
    public class RadialGridMapGridService : PathfindingGridService
    {
        [SerializeField] private GraphSettings _graphSettings;

        public LayerGridGraph radialMapGraph { get; private set; }
        public override GridGraph playerGraph { get { return radialMapGraph; } }
        
        
        private GeneratedRadialGridMap generatedMap;

        /// <summary>
        /// Set by OnClusterLoadBegin so that _PostStreamContent skips its own scan.
        /// </summary>
        private bool hasLoadedCluster = false;

        public override void OnMapLoad(Map map)
        {
            Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnClusterLoadBegin);
            Messenger.AddListener(LoadEvents.ClusterPrecombinesStreamed, OnClusterStreamed);
            
            // Starts from no graphs, before OnMapGeometryCreated adds radialMapGraph.
            AstarPath.active.data.graphs.ForEach(x =>
            {
                AstarPath.active.data.RemoveGraph(x);
            });
        }

        private void OnClusterStreamed()
        {
            radialMapGraph.Scan();
        }

        private void OnClusterLoadBegin(RadialGridClusterBuilder cluster)
        {
            // The bounds grow to take in the cluster's grid, so the graph covers both the core
            // room and the loading cluster.
            Bounds corebounds = generatedMap.GetCoreRoomBounds();
            corebounds.Encapsulate(cluster.clusterBounds.gridBounds);

            
            Vector3 graphCenter = corebounds.center;
            // Moves the centre down to the bottom of the bounds: a centre y of 10 with a height of
            // 20 gives 0.
            graphCenter.y -= corebounds.size.y / 2f;
            
            radialMapGraph.center = graphCenter;
            // Collision rays then start the full bounds height above the graph, which is the top
            // of the bounds.
            radialMapGraph.collision.fromHeight = corebounds.size.y;
            
            // Set size of the graph
            float width = corebounds.size.x;
            float depth = corebounds.size.z;
            
            // Node counts truncate: a width of 101 with nodeSize 2 gives 50 nodes, and unlike
            // OnMapGeometryCreated no 50-node margin is added.
            radialMapGraph.SetDimensions((int)(width / _graphSettings.nodeSize), (int)(depth / _graphSettings.nodeSize), _graphSettings.nodeSize);
            radialMapGraph.Scan();
            // Makes queued graph updates finish now rather than over later frames.
            AstarPath.active.FlushGraphUpdates();

            hasLoadedCluster = true;
        }

        public override void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
            this.generatedMap = generatedMap as GeneratedRadialGridMap;

            Bounds bounds = this.generatedMap.GetCoreRoomBounds(); 

            radialMapGraph = AstarPath.active.data.AddGraph(typeof(LayerGridGraph)) as LayerGridGraph;

            Vector3 center = bounds.center;
            // The same bottom-of-bounds centring as in OnClusterLoadBegin.
            center.y -= bounds.size.y / 2f;

            radialMapGraph.center = center;
            // Adds 50 nodes per axis: a size of 100 with nodeSize 2 gives 50 + 50 = 100 nodes.
            // There is no scan here; the first scan comes from a cluster load or
            // _PostStreamContent.
            radialMapGraph.SetDimensions((int) (bounds.size.x / _graphSettings.nodeSize + 50f), (int)(bounds.size.z / _graphSettings.nodeSize + 50f), _graphSettings.nodeSize);

            _graphSettings.SetCollisionSettings(radialMapGraph);
        }

        public override void OnMapUnload()
        {
            AstarPath.active.data.RemoveGraph(radialMapGraph);
        }

        public override bool IsPlayerOnGrid()
        {
            // True when at least one node of the player graph lies within 16 units of the player.
            return PathfindingUtilities.GetNodesNearTarget(Engine.player.transform, playerGraph, 16f).Count > 0;
        }
        
        #region Streaming

        public override IEnumerator<float> _PostStreamContent()
        {
            yield return Timing.WaitForOneFrame;

            // After a one-frame wait, scans only when no cluster load has already done so.
            if (!hasLoadedCluster)
            {
                radialMapGraph.Scan();
            }
        }
        #endregion
        
    }
}
