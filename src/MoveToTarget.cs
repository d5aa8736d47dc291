/*
 * Chases a damage receiver with an IAstarAI agent. The task fails when target is null or
 * unreachable at the start. Each update it succeeds within 0.5 units of the target and fails once
 * no path exists. Otherwise it moves the destination to the target's current position, so a moving
 * target is followed. Any stop sets the destination to the agent's own position and disables
 * search and movement.
 */
using UnityEngine;
using GALRANIA.Utils;
using NodeCanvas.Framework;
using Pathfinding;
using GALRANIA.AI;

public class MoveToTarget : ActionTask
{
    public BBParameter<Transform> thisTransform;
    public BBParameter<float> moveSpeed;
    public BBParameter<IDamageReceiver> target;
    public BBParameter<IAstarAI> pathfinder;
    public BBParameter<bool> animateMovement;
    public BBParameter<MovingUnitAnimator> movingAnimator;
    public BBParameter<string> moveStateName;

    protected override void OnExecute()
    {
        if (target.value == null)
        {
            EndAction(false);
            return;
        }

        if (!PathfindingUtilities.PathExists(thisTransform.value.position, target.value.receiverTransform.position))
        {
            EndAction(false);
            return;
        }


        IAstarAI unityPath = pathfinder.value;
        unityPath.destination = target.value.receiverTransform.position;
        unityPath.maxSpeed = moveSpeed.value;
        unityPath.canSearch = true;
        unityPath.canMove = true;
    }

    protected override void OnUpdate()
    {
        if (Vector3.Distance(thisTransform.value.position, target.value.receiverTransform.position) < 0.5f)
        {
            EndAction(true);
            return;
        }

        if (!PathfindingUtilities.PathExists(thisTransform.value.position, target.value.receiverTransform.position))
        {
            EndAction(false);
            return;
        }


        // This is reassigned every frame, not only when a path ends, because the target's
        // transform can move.
        pathfinder.value.destination = target.value.receiverTransform.position;
    }


    protected override void OnStop(bool interrupted)
    {
        StopMoving();
    }

    void StopMoving()
    {
        pathfinder.value.destination = thisTransform.value.position;
        pathfinder.value.canSearch = false;
        pathfinder.value.canMove = false;
    }
}
