/*
 * Holds the data the teleport elevator passes around. A save record keeps the current floor's id
 * string. A per-object record pairs a GameObject with its offset from the elevator center, and
 * uses them to move, turn and re-track that object at the destination floor.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using GALRANIA.World;
using GALRANIA.World.Components;
using MEC;
using UnityEngine;
using System;

    #region ElevatorData (Structs and Classes)
    [System.Serializable]
public class TeleportElevatorSaveData
{
    public string currentFloorId;
}

/// <summary>
/// Used to store information about a specific GameObject being teleported
/// </summary>
public struct TeleportObject
{
    public GameObject gameObject;
    public Vector3 offsetVector;

    public TeleportObject(GameObject gameObject, Vector3 offsetVector)
    {
        this.gameObject = gameObject;
        this.offsetVector = offsetVector;
    }

    /// <summary>
    /// Places the object at the destination center plus its stored offset, then turns it using only
    /// the Y part of the converted angle.
    /// </summary>
    public void Teleport(Vector3 targetPosition, RotateAngle rotationOffset, ElevatorFloor newFloor)
    {
        gameObject.transform.position = targetPosition + offsetVector;
        
        var rotationOffsetDegrees = Utilities.ConvertRotateAngleToEuler(rotationOffset);
        gameObject.transform.Rotate(0, rotationOffsetDegrees.y, 0);

        if (Utilities.IsPlayer(gameObject))
        {
            // For the player, the same yaw is added to the mouse-look's x rotation, so the view
            // turns along with the body.
            var cachedMouseLookRotation = Engine.playerInput.mouseLook.currentRotation;
            cachedMouseLookRotation.x += rotationOffsetDegrees.y;

            Engine.playerInput.mouseLook.LookInDirection(cachedMouseLookRotation);
        }
            
        // Change traveler's notion of which elevator floor they should attribute themselves to
        var newFloorTracker = gameObject.GetComponent<ElevatorFloorTracker>();
        if (newFloorTracker != null)
            newFloorTracker.OnElevatorTransition(newFloor);
    }
}
#endregion
