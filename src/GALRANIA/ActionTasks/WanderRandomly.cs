/*
 * Keeps an IAstarAI wandering along RandomPath results requested through a Seeker, with
 * auto-search turned off. OnExecute sets the speed and requests the first path. Each update
 * requests another path when the current one has been reached with nothing pending, or when the
 * agent has no path and the seeker is idle. The task ends only by failing on a path error or by
 * being stopped, which parks the agent.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;


namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	public class WanderRandomly : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<float> moveSpeed;

        [BlackboardOnly] public BBParameter<IAstarAI> pathfinder;
        [BlackboardOnly] public BBParameter<Seeker> seeker;

        [BlackboardOnly] public BBParameter<float> minWanderDistance;
        [BlackboardOnly] public BBParameter<float> maxWanderDistance;

        private Vector3 targetPoint;

        protected override void OnExecute()
		{
            this.pathfinder.value.maxSpeed = this.moveSpeed.value;
            this.pathfinder.value.canSearch = false;
            this.pathfinder.value.canMove = true;

            this.GetPath();
        }

        protected override void OnUpdate()
		{
            // Requires that no path is pending, so a request already in flight is not duplicated.
            if (this.pathfinder.value.pathPending == false && this.pathfinder.value.hasPath && this.pathfinder.value.reachedDestination == true)
            {
                this.GetPath();
            }
            else if (this.pathfinder.value.hasPath == false && this.seeker.value.IsDone())
            {
                this.GetPath();
            }
        }

        protected override void OnStop(bool interrupted)
        {
            this.StopMoving();
        }

        private void StopMoving()
        {
            this.pathfinder.value.canSearch = false;
            this.pathfinder.value.canMove = false;
            this.pathfinder.value.destination = this.thisTransform.value.position;
        }

        private void GetPath()
        {
            // RandomPath takes an integer length in thousandths of a unit. Example: a roll of 3.25
            // becomes 3250.
            var path = RandomPath.Construct(this.thisTransform.value.position, (int)(Random.Range(this.minWanderDistance.value, this.maxWanderDistance.value) * 1000), null);

            this.seeker.value.StartPath(path, this.OnGetWanderPath);
        }

        private void OnGetWanderPath(Path p)
        {
            // Only failures are acted on here: the library's error log is printed and the task
            // fails.
            if (p.error)
			{
                Debug.LogError(p.errorLog);
                this.EndAction(false);
                return;
			}
        }
    }
}
