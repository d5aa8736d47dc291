/*
 * Places an entity in a random non-safe room next to the player's room. It makes one try per frame
 * until a spot is found or maxAttempts tries have failed. Each try picks a neighbouring room, a
 * random walkable pathfinding node inside its bounds and a random point on that node. When
 * dontSpawnInLOS is set, the look object is moved there briefly to test whether it would be
 * observed. The spawn data is told when spawning begins and, with the current time, whether it
 * succeeded or failed.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Utils;
using GALRANIA.AI;
using GALRANIA.LookObjects;
using GALRANIA.WorldGen;
using System.Collections.Generic;
using Pathfinding;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class SpawnEntityInNeighborRoom : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<EntitySpawnData> spawnData;
        public BBParameter<bool> dontSpawnInLOS;
        public BBParameter<LookObject> lookObject;

        /// <summary>
        /// Set in the inspector. Both 0 and 1 allow exactly one try, because the limit is checked
        /// after the count is incremented.
        /// </summary>
        public int maxAttempts;
        int attempts;

        List<ILocation> playerRoomNeighbors;
        ILocation spawnRoom;
        List<GraphNode> spawnNodes;
        GraphNode spawnNode;

        protected override void OnExecute()
        {
            attempts = 0;
            spawnData.value.OnSpawnBegin();

            if(playerRoomNeighbors == null)
            {
                playerRoomNeighbors = new List<ILocation>(4);
            }
            if(spawnNodes == null)
            {
                spawnNodes = new List<GraphNode>(5);
            }
        }

        protected override void OnUpdate()
        {
            // EndAction runs before OnSpawnSuccess, so the spawn data hears of success after the
            // task has finished.
            if(TryToSpawn())
            {
                EndAction();
                spawnData.value.OnSpawnSuccess(Time.time);
            }
            else
            {
                attempts++;
                if (attempts >= maxAttempts)
                {
                    EndAction(false);
                    spawnData.value.OnSpawnFailure(Time.time);
                }
            }
        }

        bool TryToSpawn()
        {
            // Neighbours are fetched again on every try, so a player who changes rooms between
            // frames changes the candidates.
            playerRoomNeighbors = Engine.world.currentMap.GetPlayerLocationService().GetNeighbors();
            // Remove all safe rooms from possible spawns
            for(int i = playerRoomNeighbors.Count - 1; i >= 0; i--)
            {
                if(playerRoomNeighbors[i].isSafe)
                {
                    playerRoomNeighbors.RemoveAt(i);
                }
            }

            if(playerRoomNeighbors.Count == 0)
            {
                Debug.LogWarning("Spawn entity: All neighbor rooms of player are safe; will not spawn");
                return false;
            }

            // Only the first room after the shuffle is tried this frame; other rooms wait for
            // later attempts.
            playerRoomNeighbors.Shuffle(false);
            spawnRoom = playerRoomNeighbors[0];
            var bounds = spawnRoom.locationBounds;
            spawnNodes = Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph.GetNodesInRegion(bounds);
            // Null when the room has no walkable node, which counts as a failed attempt.
            spawnNode = GetRandomWalkableNode(spawnNodes);

            if(spawnNode != null)
            {
                var randomPoint = spawnNode.RandomPointOnSurface();

                if (dontSpawnInLOS.value)
                {                   
                    // The look object is saved, moved to the candidate point and updated so
                    // IsObserved reflects that spot. It is restored on both paths, so it always
                    // ends where it started.
                    var lookStartPos = lookObject.value.transform.position;
                    lookObject.value.transform.position = randomPoint;
                    lookObject.value.RequestUpdate();
                    if (lookObject.value.IsObserved)
                    {
                        Debug.Log("Not spawning entity in LoS");
                        lookObject.value.transform.position = lookStartPos;
                        return false;
                    }

                    lookObject.value.transform.position = lookStartPos;
                }

                Debug.Log("Found node to spawn entity: " + spawnNode);
                thisTransform.value.position = randomPoint;
                return true;
            }

            return false;
        }

        GraphNode GetRandomWalkableNode (List<GraphNode> nodes) 
        {
            // Shuffles the caller's list in place and returns the first walkable node, or null
            // when there is none or the list is empty.
            nodes.Shuffle(false);
            for(int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Walkable == true)
                { 
                    return nodes[i];
                }
            }

            return null;
        }

        protected override void OnStop()
        {
            // Drops the last try's room and node, so the task holds neither once it has stopped.
            playerRoomNeighbors.Clear();
            spawnRoom = null;
            spawnNodes.Clear();
            spawnNode = null;
        }
    }
}
