/*
 * Component for a placed room that tracks its position, trigger bounds, exit doors and connectors,
 * and hides and restores the items inside it as its precombine loads and unloads. Awake caches
 * sibling components and must run before Initialize supplies the room instance and the room
 * service. On the first precombine enable, a coroutine waits a tenth of a second, hides every
 * interactable ItemActor inside the main and child-sector bounds, then reactivates them a frame
 * later. Before an unload the same scan hides the items, and the next enable reactivates them.
 */
using GALRANIA.Streaming;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a connector on a room with the room it leads to.
/// </summary>
[Serializable]
public class ConnectorData
{
    public IRoomPrefabConnector prefabConnector;
    public RoomPrefab connectedRoom;

    public ConnectorData(RoomPrefab connectedRoom, IRoomPrefabConnector prefabConnector)
    {
        this.prefabConnector = prefabConnector;
        this.connectedRoom = connectedRoom;
    }
}

[RequireComponent(typeof(PlayerRoomTrigger))]
[RequireComponent(typeof(RoomSector))]
public class RoomPrefab : MonoBehaviour, ILocation
{
    [SerializeField]
    [Tooltip("The height that the player pathfinding grid should be at when this room is entered")]
    private float _gridHeight = -.05f;

    /// <summary>
    /// Created in Awake; the id property reads through it, so id is only usable after Awake.
    /// </summary>
    private DeterministicID _id;

    public string id { get { return _id.id; } }

    #region Spawn Variables

    public RotateAngle rotateAngle { get; set; }

    #endregion

    #region Trigger Variables

    public RoomSector roomSector { get; private set; }


    public RoomInstance roomInstance;

    private List<GridDoor> exitDoors;

    private ConnectorData _topConnector;
    private ConnectorData _rightConnector;
    private ConnectorData _bottomConnector;
    private ConnectorData _leftConnector;

    public ConnectorData topConnector { get { return _topConnector; } }
    public ConnectorData rightConnector { get { return _rightConnector; } }
    public ConnectorData bottomConnector { get { return _bottomConnector; } }
    public ConnectorData leftConnector { get { return _leftConnector; } }

    public Bounds mainRoomBounds
    {
        get
        {
            // Returns an empty Bounds at the origin when no PlayerRoomTrigger is cached yet.
            if (!_roomTrigger)
            {
                return new Bounds();
            }
            return _roomTrigger.mainBounds;
        }
    }

    /// <summary>
    /// Has no guard like mainRoomBounds, so it needs the trigger cached by Awake.
    /// </summary>
    public List<Bounds> additionalBounds { get { return _roomTrigger.additionalBounds; } }

    private PlayerRoomTrigger _roomTrigger;

    public List<SpawnWall> spawnWalls
    {
        // Outside a loaded precombine, each read returns a new empty list.
        get { return precombine != null ? precombine.spawnWalls : new List<SpawnWall>(); }
    }

    /// <summary>
    /// A transform counts as inside when its position lies in the main bounds or any additional
    /// trigger bounds; the search stops at the first hit.
    /// </summary>
    public bool ContainsTransform(Transform transform)
    {
        var bounds = mainRoomBounds;
        if (bounds.Contains(transform.position))
            return true;
        foreach(var b in _roomTrigger.additionalBounds)
        {
            if (b.Contains(transform.position))
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when the room has been placed on the map.
    /// </summary>
    public bool isPlaced { get; private set; }

    [SerializeField]
    private bool _overrideGridHeight;

    /// <summary>
    /// The height that the player pathfinding grid should be at when this room is entered.
    /// </summary>
    public float gridHeight { get { return _gridHeight; } }

    #endregion

    #region Precombine Stuff

    /// <summary>
    /// Objects hidden by a scan and waiting to be reactivated.
    /// </summary>
    private List<GameObject> _disabledItems;

    public bool precombineEnabled { get; private set; }

    public PrecombineLoader precombineLoader { get; private set; }
    /// <summary>
    /// Holds only the last ItemActor examined during a scan.
    /// </summary>
    private ItemActor scannedActor;

    private Precombine precombine;

    #endregion

    #region Debug Settings

    private bool debugRoomBounds;

    #endregion

    #region ILocation Interface

    public string locationName { get { return roomInstance.roomData.displayName; } }
    public Bounds locationBounds { get { return mainRoomBounds; } }
    public bool isSafe { get { return roomInstance.roomData.isSafe; } }
    public Transform root { get { return transform; } }
    public string locationId { get { return roomInstance.seededId; } }

    /// <summary>
    /// Copies exitDoors into a new list on each read.
    /// </summary>
    public List<ILocationConnector> connectors { get { return exitDoors.Cast<ILocationConnector>().ToList(); } }

    private IRoomPrefabService roomService;

    public List<RoomPrefab> GetNeighbors()
    {
        return roomService.GetNeighbors(this);
    }
    #endregion

    #region Events

    public RoomPlacedEvent onRoomPlaced;

    /// <summary>
    /// Set after the first grab, so later enables only reactivate items hidden by
    /// BeforePrecombineUnload.
    /// </summary>
    private bool precombineLoadedOnce;

    public RoomPrecombineEnabled onPrecombineEnabled;
    public RoomPrecombineDisabled onPrecombineDisabled;

    #endregion

    private void Awake()
    {
        _disabledItems = new List<GameObject>(5);
        roomSector = GetComponent<RoomSector>();
        _roomTrigger = GetComponent<PlayerRoomTrigger>();
        precombineLoader = GetComponentInChildren<PrecombineLoader>();
        exitDoors = new List<GridDoor>();
        _id = new DeterministicID();
    }

    public void Initialize(RoomInstance roomData, IRoomPrefabService roomService)
    {
        roomInstance = roomData;
        this.roomService = roomService;
    }

    public void LockRoom()
    {
        for (int i = 0; i < exitDoors.Count; i++)
        {
            exitDoors[i].DisableDoor();
        }
    }

    public void UnlockRoom()
    {
        for (int i = 0; i < exitDoors.Count; i++)
        {
            exitDoors[i].EnableDoor();
        }
    }

    /// <summary>
    /// Only doors reported open are toggled, so closed doors are not flipped open.
    /// </summary>
    public void CloseAllExits()
    {
        for (int i = 0; i < exitDoors.Count; i++)
        {
            if (exitDoors[i].IsOpen)
                exitDoors[i].ToggleDoor(true, false);
        }
    }

    #region Precombine

    public void OnPlacementComplete()
    {
        // Listeners run before isPlaced is set, so isPlaced still reads false inside them.
        onRoomPlaced?.Invoke();
        isPlaced = true;
    }

    /// <summary>
    /// Runs the same grab-and-reactivate routine as the first precombine enable, without changing
    /// precombineEnabled.
    /// </summary>
    public void GrabInitialItems()
    {
        Timing.RunCoroutine(_GrabInitialItems());
    }

    public void OnPrecombineEnabled(Precombine precombine)
    {
        if (precombineLoadedOnce)
        {
            Timing.RunCoroutine(_ReEnableItems());
        }
        else
        {
            Timing.RunCoroutine(_GrabInitialItems());
        }

        // Both coroutines begin by waiting, so the precombine is already stored by the time they
        // scan or reactivate items.
        this.precombine = precombine;
        precombineEnabled = true;
        onPrecombineEnabled?.Invoke();
    }

    public void OnPrecombineDisabled()
    {
        precombine = null;
        precombineEnabled = false;
        onPrecombineDisabled?.Invoke();
    }

    /// <summary>
    /// Async routine to grab the initial items and disable them.
    /// </summary>
    private IEnumerator<float> _GrabInitialItems()
    {
        // After the wait the items are hidden, then reactivated a frame later through
        // _ReEnableItems; the flag is set once this has started.
        yield return Timing.WaitForSeconds(0.1f);
        GrabAllItemsInRoom();
        Timing.RunCoroutine(_ReEnableItems());
        precombineLoadedOnce = true;
    }

    public void BeforePrecombineUnload()
    {
        // Items stay inactive while the precombine is unloaded; the next OnPrecombineEnabled
        // reactivates them.
        GrabAllItemsInRoom();
    }

    /// <summary>
    /// Saves and disables the ItemActors inside the room and its child sectors.
    /// </summary>
    private void GrabAllItemsInRoom()
    {
        SaveAndDisableItemsInBounds(mainRoomBounds);

        if (roomSector.hasChildSectors)
        {
            var childSectorBounds = roomSector.childSectorBounds;
            for (int i = 0; i < childSectorBounds.Count; i++)
            {
                SaveAndDisableItemsInBounds(childSectorBounds[i]);
            }
        }
    }

    private void SaveAndDisableItemsInBounds(Bounds bounds, bool shouldUnfreeze = false)
    {
        // Builds a mask that contains only the InteractableObject layer.
        var mask = 1 << LayerMask.NameToLayer("InteractableObject");
        // OverlapBox takes half extents, so bounds.extents covers the whole axis-aligned bounds
        // with no rotation.
        var colliders = Physics.OverlapBox(bounds.center, bounds.extents, Quaternion.identity, mask);
        for (int i = 0; i < colliders.Length; i++)
        {
            scannedActor = colliders[i].GetComponent<ItemActor>();
            if (scannedActor != null)
            {
                // Hidden objects are recorded for _ReEnableItems; once inactive they are no longer
                // found by later overlap scans.
                _disabledItems.Add(colliders[i].gameObject);
                if (shouldUnfreeze)
                    scannedActor.Unfreeze();
                colliders[i].gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator<float> _ReEnableItems()
    {
        // Reactivation happens one frame after the call, and the list is cleared so each hidden
        // item is reactivated once.
        yield return Timing.WaitForOneFrame;
        for (int i = 0; i < _disabledItems.Count; i++)
        {
            _disabledItems[i].SetActive(true);
        }
        _disabledItems.Clear();
    }

    #endregion

    private void RefreshGridDoors()
    {
        for (int i = 0; i < exitDoors.Count; i++)
        {
            exitDoors[i].RefreshDoorSector();
        }
    }

    public void RotateToAngle(RotateAngle angle)
    {
        rotateAngle = angle;
        transform.eulerAngles = Utilities.ConvertRotateAngleToEuler(angle);
    }

    private void OnDrawGizmosSelected()
    {
        if (debugRoomBounds)
        {
            var bounds = mainRoomBounds;
            Gizmos.color = Color.blue;
            Gizmos.DrawCube(bounds.center, bounds.size);
        }
    }
}
