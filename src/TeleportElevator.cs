using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using MEC;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Floors are saved and restored by this component's id, so every elevator needs its own
/// SerializedIDComponent for the save key to be unique.
/// </summary>
[RequireComponent(typeof(SerializedIDComponent))]
public class TeleportElevator : SimpleStreamableObject
{
    [SerializeField] private SerializedIDComponent _id;
        
    public LayerMask teleportLayers;
    /// <summary>
    /// Floors must be in order from top of the elevator shaft to the bottom
    /// </summary>
    public List<ElevatorFloor> floors;

    [SerializeField]
    private ElevatorFloor currentFloor;
    private ElevatorFloor targetFloor;
    public float transitTime = 5f;
        
    [SerializeField] private SoundEventData elevatorMovingSound;
    [SerializeField] private SoundEventData elevatorArrivingSound;

    private TeleportStage moveStage;
    private CoroutineHandle moveHandle;

    private Collider[] elevatorColliders;
    private List<TeleportObject> objectsToTeleport;

    /// <summary>
    /// One save entry per elevator; it holds only the id of the floor the elevator last stopped at.
    /// </summary>
    private string SAVE_KEY => $"TeleportElevator_{_id.id}";

    public bool elevatorIsMoving { get; private set; }

    private void Reset()
    {
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }      

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Allocation for 25 colliders is excessive, but better safe than sorry.
        elevatorColliders = new Collider[25];
        objectsToTeleport = new List<TeleportObject>(25);

        Messenger.AddListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);

        for (int i = 0; i < floors.Count; i++)
        {
            floors[i].Initialize(this);
        }

        // With no save entry, or a saved id that matches no floor, currentFloor keeps its
        // serialized value.
        TeleportElevatorSaveData teleportElevatorSaveData = GameServices.gameSaver.cachedFile.Load<TeleportElevatorSaveData>(SAVE_KEY, null);

        if (teleportElevatorSaveData != null)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i].id.Equals(teleportElevatorSaveData.currentFloorId))
                {
                    currentFloor = floors[i];
                    break;
                }
            }
        }
    }

    public override void OnStreamableDisable()
    {
        Messenger.RemoveListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);
    }

    /// <summary>
    /// Calls the elevator to a given floor.
    /// </summary>
    /// <param name="floor"></param>
    public void CallElevator(ElevatorFloor floor)
    {
        if (floor != currentFloor && !elevatorIsMoving)
            moveHandle = Timing.RunCoroutine(_MoveToFloor(floor));
    }

    /// <summary>
    /// Moves the elevator to the floor above the given floor.
    /// </summary>
    /// <param name="callingFloor"></param>
    public void MoveUpButton(ElevatorFloor callingFloor)
    {
        // Check that we are calling the move up method of a floor that the elevator is currently on.
        if (callingFloor != currentFloor)
        {
            Debug.Log("Can't click a button in an elevator that's on a different floor.");
            return;
        }

        // Index 0 is the top of the shaft, so moving up means index - 1; index 0 has nothing above
        // it.
        int floorIndex = floors.IndexOf(currentFloor);

        if (floorIndex != 0 && !elevatorIsMoving && !currentFloor.elevatorDoor.switchingStates)
            moveHandle = Timing.RunCoroutine(_MoveToFloor(floors[floorIndex - 1]));
    }

    /// <summary>
    /// Moves the elevator to the floor below the given floor.
    /// </summary>
    /// <param name="callingFloor"></param>
    public void MoveDownButton(ElevatorFloor callingFloor)
    {
        if (callingFloor != currentFloor)
        {
            Debug.Log("Can't click a button in an elevator that's on a different floor.");
            return;
        }

        int floorIndex = floors.IndexOf(currentFloor);

        // The last index is the bottom floor, so moving down is refused there.
        if (floorIndex != floors.Count - 1 && !elevatorIsMoving && !currentFloor.elevatorDoor.switchingStates)
            moveHandle = Timing.RunCoroutine(_MoveToFloor(floors[floorIndex + 1]));
    }

    /// <summary>
    /// Runs only when no other move is in progress: the door closes, the occupants are gathered,
    /// transit time passes, they are moved to the target floor, and the target door opens before
    /// elevatorIsMoving clears and the floor is saved.
    /// </summary>
    private IEnumerator<float> _MoveToFloor(ElevatorFloor target)
    {
        Debug.Log("TeleportElevator: Teleport elevator move beginning");
        
        Messenger.Broadcast(GameEvents.EventSequenceBegin);

        elevatorIsMoving = true;
        moveStage = TeleportStage.pre;
        targetFloor = target;

        // Close current floor door.
        if (currentFloor.elevatorDoor.IsOpen)
            currentFloor.elevatorDoor.ToggleDoor(false);

        // Occupants are gathered only after the door has fully closed, so nothing can walk in or
        // out between the check and the move.
        while (currentFloor.elevatorDoor.IsOpen)
            yield return float.NegativeInfinity;
        
        GetObjectsInsideElevator();
        
        if (IsPlayerInElevator())
        { 
            elevatorMovingSound.Play();   
        }

        yield return Timing.WaitForSeconds(transitTime);
        
        // The occupants are gathered again after the wait so that objects that came or went during
        // transit are handled correctly; the first pass only decides whether to play the moving
        // sound.
        GetObjectsInsideElevator();

        TeleportObjectsInsideElevator(targetFloor.elevatorBounds);
        
        moveStage = TeleportStage.during;
            
        // This broadcasts before currentFloor is updated, so listeners get the old floor followed
        // by the new one.
        Messenger.Broadcast(WorldEvents.ElevatorArrivesAtFloor, currentFloor, targetFloor);

        elevatorArrivingSound.Play(targetFloor.gameObject);
        currentFloor = targetFloor;

        // Open the new floor door.
        currentFloor.elevatorDoor.ToggleDoor(false);

        moveStage = TeleportStage.post;

        while (!currentFloor.elevatorDoor.IsOpen)
            yield return float.NegativeInfinity;
            
        elevatorIsMoving = false;
        Messenger.Broadcast(GameEvents.EventSequenceEnd);

        Debug.Log("TeleportElevator: TeleportElevator move ending");
        
        // Saving happens only after a move completes; a move ended by OnEndDimensionSwitch is not
        // saved here.
        GameServices.gameSaver.cachedFile.Save(SAVE_KEY, new TeleportElevatorSaveData
        {
            currentFloorId = currentFloor.id,
        });
    }
        
    public bool IsElevatorOnFloor(ElevatorFloor floor)
    {
        return floor == currentFloor;
    }

    private void GetObjectsInsideElevator()
    {
        // Leftover entries from an earlier query would otherwise look like occupants, because the
        // null check below is what marks an unused slot.
        Array.Clear(elevatorColliders, 0, elevatorColliders.Length);
        // The buffer holds 25 slots, so if more than 25 colliders overlap, the extra ones are left
        // behind. An object with several colliders is added once per collider.
        Physics.OverlapBoxNonAlloc(
            currentFloor.elevatorBounds.center,
            currentFloor.elevatorBounds.extents,
            elevatorColliders,
            Quaternion.identity,
            (int)teleportLayers,
            QueryTriggerInteraction.Ignore
        );
                    
        objectsToTeleport.Clear();
        for (int j = 0; j < elevatorColliders.Length; j++)
        {
            if (elevatorColliders[j] == null)
                continue;

            Debug.Log($"TeleportElevator: Adding {elevatorColliders[j].gameObject} to objects to teleport.");
            // Offsets are measured from the centre of the current floor and rotated by the target
            // floor's angle, so each object keeps its place relative to the car on arrival.
            Vector3 colliderOffset = elevatorColliders[j].transform.position - currentFloor.elevatorBounds.center;
            // The current rotation offset is which direction the elevator facing TO the next floor.
            // So we need to see the current floor as if it was the last floor in order to properly calculate the offset of the objec.
            colliderOffset = colliderOffset.Rotate(rotationOffset);
            TeleportObject teleportObject = new TeleportObject(elevatorColliders[j].gameObject, colliderOffset);
            objectsToTeleport.Add(teleportObject);
        }
    }

    private bool IsPlayerInElevator()
    {
        bool playerInElevator = false;
        foreach (TeleportObject obj in objectsToTeleport)
        {
            if (obj.gameObject.IsPlayer())
            {
                playerInElevator = true;
            }
        }

        return playerInElevator;
    }

    private void TeleportObjectsInsideElevator(Bounds targetBounds)
    {
        for (int i = 0; i < objectsToTeleport.Count; i++)
        {
            Debug.Log($"TeleportElevator: Teleporting {objectsToTeleport[i].gameObject.name}");

            objectsToTeleport[i].Teleport(targetBounds.center, rotationOffset, targetFloor);
        }
    }

    /// <summary>
    /// If a dimension switch ends mid-move, the move is finished at once: at the pre stage the
    /// objects are teleported and the door opened, and at the during stage only the door is opened.
    /// At the pre stage the coroutine is stopped and the event sequence is ended here.
    /// </summary>
    private void OnEndDimensionSwitch()
    {
        if (gameObject.activeInHierarchy && elevatorIsMoving)
        {
            switch (moveStage)
            {
                case TeleportStage.pre:
                    Timing.KillCoroutines(moveHandle);
                    Messenger.Broadcast(GameEvents.EventSequenceEnd);
                    GetObjectsInsideElevator();
                    TeleportObjectsInsideElevator(targetFloor.elevatorBounds);
                    currentFloor = targetFloor;
                    currentFloor.elevatorDoor.ToggleDoor(false);
                    break;
                case TeleportStage.during:
                    currentFloor = targetFloor;
                    currentFloor.elevatorDoor.ToggleDoor(false);
                    break;
            }
            elevatorIsMoving = false;
        }
    }

    /// <summary>
    /// Angle which an object entering the TeleportElevator will be rotated by.
    /// </summary>
    private RotateAngle rotationOffset
    {
        get
        {
            if (currentDirection == ElevatorDirection.down)
            {
                return targetFloor.angleFromAbove;
            }
            else
            {
                return targetFloor.angleFromBelow;
            }
        }
    }
        
    private ElevatorDirection currentDirection
    {
        get
        {
            // Equal indices count as down, but a move never starts while the floor and target are
            // the same.
            if (floors.IndexOf(currentFloor) <= floors.IndexOf(targetFloor))
            {
                return ElevatorDirection.down;
            }
            else
            {
                return ElevatorDirection.up;
            }
        }
    }

    private enum ElevatorDirection
    {
        up,
        down
    }
        
    private enum TeleportStage
    {
        pre,
        during,
        post
    }
}
