/*
 * Searches pathfinding nodes in a box around a look object for a spot from which that object is
 * visible, and writes the spot to movePoint. The precheck camera is enabled and moved to a random
 * point on each candidate node, aimed at the target and asked whether it can see it. The first
 * point that passes ends the action as a success. The camera is put back at its start position and
 * disabled again before OnExecute returns, so the whole search runs in one frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Utils;
using GALRANIA.AI;
using Pathfinding;
using GALRANIA.LookObjects;
using GALRANIA.WorldGen;

namespace GALRANIA.ActionTasks
{
    [Category("LookObjects"), Description("Given some watching entity and a look target, find a point that will let that entity see the look target")]
    public class GetLookTargetMovePoint : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<Vector3> movePoint;
        public BBParameter<LookObject> targetObject;
        public BBParameter<LookCamera> precheckCamera;

        /// <summary>
        /// Remembered so the camera can be returned after it is moved to each test point.
        /// </summary>
        Vector3 precheckCameraStartPoint;

        protected override void OnExecute()
        {
            precheckCamera.value.enabled = true;
            precheckCameraStartPoint = precheckCamera.value.transform.position;
            // GetMovePoint ends the action itself on every path, and the restoring lines below
            // still run afterwards.
            GetMovePoint();
            precheckCamera.value.transform.position = precheckCameraStartPoint;
            precheckCamera.value.enabled = false;
        }

        void GetMovePoint()
        {                        
            // The box is centred on the target with size 5 on each axis, so nodes up to 2.5 units
            // away along any axis qualify.
            var searchBounds = new Bounds(targetObject.value.transform.position, Vector3.one * 5);
            var nodesInRegion = Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph.GetNodesInRegion(searchBounds);
            // Shuffled so that when several nodes can see the target, the same one is not always
            // picked.
            nodesInRegion.Shuffle(true);

            if(nodesInRegion.Count == 0)
            {
                Debug.LogError("Cannot find any pathfinding nodes near the target");
                EndAction(false);
                return;
            }

            // The node the entity already stands on is dropped so that it must move somewhere new.
            // With only one candidate that node is kept, because removing it would leave nothing
            // to try.
            if(nodesInRegion.Count > 1)
            {
                for (int i = nodesInRegion.Count - 1; i >= 0; i--)
                {
                    if (nodesInRegion[i] == AstarPath.active.GetNearest(thisTransform.value.position).node)
                    {
                        nodesInRegion.RemoveAt(i);
                        break;
                    }
                }
            }

            // Each candidate gets a single random surface point; if that point cannot see the
            // target, the node is not tried again.
            for(int i = 0; i < nodesInRegion.Count; i ++)
            {
                var pt = nodesInRegion[i].RandomPointOnSurface();
                precheckCamera.value.transform.position = pt;
                precheckCamera.value.transform.LookAt(targetObject.value.transform.position);
                if(precheckCamera.value.CanSeeObject(targetObject.value))
                {
                    movePoint.value = pt;
                    EndAction(true);
                    return;
                }
            }

            // Reached when no candidate point can see the target.
            EndAction(false);
        }
    }

    public class SpeedDistanceMap
    {
        public float distanceToTarget;
        public float speed;
    }
}
