/*
 * Each frame, pushes the player with a constant force toward targetPoint on the horizontal plane.
 * Within 0.1 units, it calls the reached callback instead, and keeps calling it every frame the
 * player stays there.
 */
using UnityEngine;
using System;

public class MoveToPointEffect : LoopingEffectAction
{
    public Vector3 targetPoint;
    public float forceMagnitude;
    public Action onPointReachedAction;

    public override void OnUpdate()
    {

        Vector3 transformPoint = Engine.player.transform.position;
        // Copying the target's height makes vertical distance ignored. For example, a player at
        // (0,5,0) and a target at (3,0,4) give a distance of 5 and a direction of (0.6,0,0.8).
        transformPoint.y = targetPoint.y;

        Vector3 toTarget = targetPoint - transformPoint;

        if (toTarget.magnitude > 0.1f)
        {
            Vector3 dir = toTarget / toTarget.magnitude;
            Engine.player.Mover.AddMoveForce(dir * forceMagnitude);      
        }
        else
        {

            if (onPointReachedAction != null)
            {
                onPointReachedAction.Invoke();
            }

        }

    }

}
