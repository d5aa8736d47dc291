/*
 * A looping effect that holds a target point, a reached callback and path-completion flags; its
 * OnStart and OnUpdate bodies are empty.
 */
using System;
using UnityEngine;
using Pathfinding;

public class FollowPathAction : LoopingEffectAction
{
    public Vector3 targetPoint;
    public Action onPointReachedAction;
    public bool waitForCompletePath = true;
    public bool targetReached;
    private bool gotCompletePath;

    protected override void OnStart()
    {

    }

    public override void OnUpdate()
    {

    }


}
