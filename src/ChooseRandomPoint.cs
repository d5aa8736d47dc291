/*
 * Copies a random entry of points into targetPoint and succeeds; it fails without writing when the
 * array is null or empty. The int form of Random.Range excludes Length, so every index is valid.
 */
using UnityEngine;
using NodeCanvas.Framework;
using GALRANIA.Utils;
using Pathfinding;

public class ChooseRandomPoint : ActionTask
{
    public BBParameter<Vector3[]> points;
    public BBParameter<Vector3> targetPoint;


    protected override void OnExecute()
    {
        if (points.value == null || points.value.Length == 0)
        {
            EndAction(false);
            return;
        }

        targetPoint.value = points.value[Random.Range(0, points.value.Length)];
        EndAction(true);
    }

    
}
