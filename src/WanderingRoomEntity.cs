/*
 * Stores the area an entity should wander in and whether it is wandering; nothing here moves it,
 * and StopWandering keeps the last bounds.
 */
using UnityEngine;

public class WanderingRoomEntity : MonoBehaviour
{
    public Bounds wanderBounds {get; private set;}
    public bool isWandering {get; private set;}
    public void StartWanderingInArea(Bounds wanderBounds)
    {
        this.wanderBounds = wanderBounds;
        this.isWandering = true;
    }
    
    public void StopWandering()
    {
        this.isWandering = false;
    }
}
