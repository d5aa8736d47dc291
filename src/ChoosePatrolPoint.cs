/*
 * Writes the next point of the blackboard's PatrolPoints route into selectedPoint, then always
 * ends the action successfully.
 */
using UnityEngine;
using NodeCanvas.Framework;
using GALRANIA.Utils;

public class ChoosePatrolPoint : ActionTask
{
    public BBParameter<Vector3> selectedPoint;
    public BBParameter<PatrolPoints> patrolPoints;

    protected override void OnExecute()
    {
        selectedPoint.value = patrolPoints.value.GetNextPoint();

        EndAction(true);
    }
}
