/*
 * Places the pooled SCP 131 objects on random pathfinding nodes inside the given bounds, over
 * several frames. Spawn marks the spawner busy and starts a coroutine. The coroutine enables the
 * streamed collection and waits until it is ready. It then moves each loaded object to a shuffled
 * node and collects that object's SCP131Instance. Callers poll spawning, then read success, error
 * and instances.
 */
using GALRANIA.Streaming;
using GALRANIA.Utils;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI
{
    public class SCP131Spawner
    {
        public bool success { get; private set; }
        public bool error { get; private set; }
        public bool spawning { get; private set; }
        public List<SCP131Instance> instances { get; private set; }

        public void Spawn(StreamedEntityCollection entityPool, Bounds spawnBounds)
        {
            // Calls made while a spawn is under way are ignored; spawning is set before the
            // coroutine starts.
            if (spawning) return;
            spawning = true;
            Timing.RunCoroutine(_SpawnEntitiesAsync(entityPool, spawnBounds));
        }

        private IEnumerator<float> _SpawnEntitiesAsync(StreamedEntityCollection entityPool, Bounds spawnBounds)
        {
            entityPool.EnableCollection();

            // Waits at least one frame after enabling the pool before checking isReady.
            yield return float.NegativeInfinity;
            while (!entityPool.isReady)
            {
                yield return float.NegativeInfinity;
            }

            var objects = entityPool.loadedInstances;
            // Created before the node check, so a spawn that finds no nodes leaves an empty list,
            // not null.
            instances = new List<SCP131Instance>();
            var positions = Engine.world.currentMap.GetMapService<GALRANIA.WorldGen.PathfindingGridService>().playerGraph.GetNodesInRegion(spawnBounds);

            // With no nodes, error is set and the coroutine stops with success still false.
            if (positions.Count == 0)
            {
                Debug.LogError("No spawn nodes found");
                error = true;
                spawning = false;
                yield break;
            }

            positions.Shuffle<global::Pathfinding.GraphNode>();

            for (int i = 0; i < objects.Count; i++)
            {
                var position = (Vector3)positions[0].position;
                objects[i].transform.position = position;
                instances.Add(objects[i].GetComponent<SCP131Instance>());
                // The last node is never removed, so with fewer nodes than objects the extra
                // objects share it: with 3 objects and 2 nodes, the second and third objects both
                // land on the second node.
                if (positions.Count > 1)
                {
                    positions.RemoveAt(0);
                }
            }
            spawning = false;
            success = true;
        }
    }
}
