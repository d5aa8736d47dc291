/*
 * Walks an IAstarAI to a random point on a random node of the player graph inside a Bounds, then
 * succeeds once the agent has finished that path. Auto-search is turned off and the path is
 * requested once through a Seeker. OnStop parks the agent and clears pathFound for the next run.
 */
using System.Collections.Generic;
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using Sirenix.OdinInspector;
using GALRANIA.Utils;
using GALRANIA.WorldGen;


namespace GALRANIA.ActionTasks
{
	public class WanderInArea : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;

        [BlackboardOnly] public BBParameter<Bounds> wanderBounds;
        [BlackboardOnly] public BBParameter<float> moveSpeed;

        [BlackboardOnly] public BBParameter<Seeker> pathseeker;
        [BlackboardOnly] public BBParameter<IAstarAI> pathfinder;

        /// <summary>
        /// Set by the seeker callback. Until then hasReachedTarget stays false, so an agent that
        /// has no path yet does not count as arrived.
        /// </summary>
        private bool pathFound = false;

        private bool hasReachedTarget => this.pathFound && (this.pathfinder.value.reachedEndOfPath || this.pathfinder.value.hasPath == false);

        private List<GraphNode> validNodes;

        protected override void OnExecute()
		{
            var ai = this.pathfinder.value;

            ai.canSearch = false;
            ai.canMove = true;
            ai.maxSpeed = this.moveSpeed.value;

            this.validNodes = Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph.GetNodesInRegion(this.wanderBounds.value);

            // An empty region fails the task before any path is requested.
            if (this.validNodes.Count == 0)
			{
                Debug.LogWarning("No pathfinding nodes found");
                this.EndAction(false);
                return;
			}

            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Count - 1.
            var point = this.validNodes[Random.Range(0, this.validNodes.Count)].RandomPointOnSurface();

            var path = ABPath.Construct(this.thisTransform.value.position, point, null);

            this.pathseeker.value.StartPath(path, this.OnPathFound);
        }

        private void OnPathFound(Path p)
		{
            this.pathFound = true;
		}

        protected override void OnUpdate()
		{
            // if we've reached the target, complete action
            if(this.pathFound && this.hasReachedTarget)
			{
                EndAction(true);
			}
		}

        protected override void OnStop(bool interrupted)
        {
            StopMoving();

            this.pathFound = false;
        }

        private void StopMoving()
        {
            var ai = this.pathfinder.value;

            ai.destination = this.thisTransform.value.position;
            ai.canMove = false;
        }
    }
}
