/*
 * Moves an AIPath agent to targetPoint. OnExecute fails at once if no path exists and otherwise
 * sets up the agent. OnUpdate succeeds within 0.5 units and fails if the path disappears. It also
 * re-issues the destination when the agent has no path or has already arrived. OnStop halts the
 * agent whatever the outcome.
 */
using UnityEngine;
using NodeCanvas.Framework;
using GALRANIA.Utils;
using Pathfinding;
using GALRANIA.AI;

public class MoveToPoint : ActionTask
{
    public BBParameter<Vector3> currentPosition;
    public BBParameter<float> moveSpeed;
    public BBParameter<Vector3> targetPoint;
    public BBParameter<Pathfinding.AIPath> pathfinder;
    public BBParameter<bool> animateMovement;
    public BBParameter<MovingUnitAnimator> movingAnimator;
    public BBParameter<string> moveStateName;


    protected override void OnExecute()
    {
        if (!PathfindingUtilities.PathExists(currentPosition.value, targetPoint.value))
        {
            EndAction(false);
            return;
        }

        SetTargetPoint();
    }

    /// <summary>
    /// Sets destination, speed, searching and moving together. OnUpdate can call it again, which
    /// also restarts the move animation state.
    /// </summary>
    void SetTargetPoint()
    {
        AIBase aiPath = pathfinder.value;
        aiPath.destination = targetPoint.value;
        aiPath.maxSpeed = moveSpeed.value;
        aiPath.canSearch = true;
        aiPath.canMove = true;


        if (animateMovement.value)
        {
            movingAnimator.value.PlayState(moveStateName.value);
        }
    }

    protected override void OnUpdate()
    {
        // Arrival is a straight-line distance check. A target 0.4 units away ends the action even
        // if the agent is still moving.
        if (Vector3.Distance(currentPosition.value, targetPoint.value) < 0.5f)
        {
            EndAction(true);
            return;
        }

        if (!PathfindingUtilities.PathExists(currentPosition.value, targetPoint.value))
        {
            EndAction(false);
            return;
        }

        if (!pathfinder.value.hasPath || pathfinder.value.reachedDestination)
        {
            SetTargetPoint();
        }
    }

    protected override void OnStop(bool interrupted)
    {
        StopMoving();
    }

    void StopMoving()
    {
        // Besides disabling search and movement, the destination is moved onto the current
        // position.
        pathfinder.value.destination = currentPosition.value;
        pathfinder.value.canSearch = false;
        pathfinder.value.canMove = false;

        if (animateMovement.value)
        {
            movingAnimator.value.StopAnimating(true);
        }
    }
}
