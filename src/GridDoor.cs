/*
 * A door placed between generated rooms that also acts as the streaming parent of its own child
 * streamable objects and as a sector connector. The room generator initializes it with a
 * deterministic ID. That ID becomes the save key, so the door can load and apply its saved open
 * state, enable each child with itself as parent, and pin its sector member to static bounds.
 * ConnectFront and ConnectBack record the rooms and pass their sectors to the door portal. While
 * enabled, the door listens for cluster and map load completion so it can turn its renderers and
 * lights back on and refresh its sector membership.
 */
using System.Collections;
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class GridDoor : Door, IRoomPrefabConnector, ISectorConnector, ILocationConnector, IStreamableParent
{
    [SerializeField, Tooltip("Whether to save the door's open / closed state")]
    private bool _saveDoorState = true;

    private RoomPrefab _frontRoom;
    private RoomPrefab _backRoom;
    [SerializeField] private SECTR_Member _memberComponent;

    private DeterministicID deterministicId;
    [OdinSerialize] private IStreamableObject[] streamableObjects;
    [SerializeField] private DoorPortal _doorPortal;
    /// <summary>
    /// Reads the stored room directly, so ConnectFront must have run first. Returns null when that
    /// room has no room sector.
    /// </summary>
    public SECTR_Sector frontSector => _frontRoom.roomSector != null ? _frontRoom.roomSector.sector : null;
    public SECTR_Sector backSector => _backRoom.roomSector != null ? _backRoom.roomSector.sector : null;
    /// <summary>
    /// True only when both connected rooms provide a sector.
    /// </summary>
    public bool portalsConnected => frontSector != null && backSector != null;
    /// <summary>
    /// Recomputed from this door's own rotation on every read; child streamables use it as their
    /// parent angle.
    /// </summary>
    public RotateAngle parentAngle => Utilities.GetRotateAngle(gameObject);
    public Transform worldPosition => transform;
    /// <summary>
    /// As a streamable parent, the door reports no sector of its own.
    /// </summary>
    public SECTR_Sector parentSector => null;
    public bool isPlaced => true;
    public RoomPrefab front => _frontRoom;
    public RoomPrefab back => _backRoom;
    public string deterministicSaveKey => deterministicId.id;

    Transform IRoomPrefabConnector.transform => transform;
    Transform ISectorConnector.transform => transform;
    GameObject ILocationConnector.gameObject => gameObject;

    protected override string SAVE_KEY
    {
        // Built from the serialized ID, so the key is only stable after Initialize injects the
        // deterministic ID.
        get { return $"GridDoor_{_serializedId.id}"; }
    }

    private void OnEnable()
    {
        // The sector member is switched on and off with the door. The listeners added here are
        // removed in OnDisable using the same handler.
        _memberComponent.enabled = true;
        Messenger.AddListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        Messenger.AddListener(LoadEvents.MapLoadComplete, OnLoadComplete);
    }

    private void OnDisable()
    {
        _memberComponent.enabled = false;
        Messenger.RemoveListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        Messenger.RemoveListener(LoadEvents.MapLoadComplete, OnLoadComplete);
    }

    private IEnumerator<float> _ForceUpdate()
    {
        yield return Timing.WaitForOneFrame;

        _memberComponent.ForceUpdate();
    }

    private void OnLoadComplete()
    {
        ResetAfterClusterLoad();
        RefreshDoorSector();
        onDoorEnable?.Invoke(this);
    }

    public void RefreshDoorSector()
    {
        _memberComponent.ForceUpdate();
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
    }

    protected override void LoadInitialState()
    {
        // A missing key loads as false, so an unsaved door starts closed.
        startOpen = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, false);
    }

    void IRoomPrefabConnector.Initialize(DeterministicID deterministicId)
    {
        this.deterministicId = deterministicId;
        // The key is injected before LoadInitialState because SAVE_KEY is built from it.
        _serializedId.InjectKey(deterministicId.id);
        LoadInitialState();
        SetInitialState();

        // Each child receives this door as its parent, so it takes its angle from parentAngle and
        // gets a null sector.
        for (var i = 0; i < streamableObjects.Length; i++)
        {
            streamableObjects[i].OnStreamableEnable(this);
        }

        // Static mode is set first, and the ForceUpdate below then computes the placed door's
        // bounds once.
        _memberComponent.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;

        ResetAfterClusterLoad();
        _memberComponent.ForceUpdate();
    }

    public void ConnectFront(RoomPrefab front)
    {
        this._frontRoom = front;
        // The room is stored before the portal is set, because frontSector reads the stored room.
        _doorPortal.SetFrontSector(frontSector);
    }

    public void ConnectBack(RoomPrefab back)
    {
        this._backRoom = back;
        _doorPortal.SetBackSector(backSector);
    }

    /// <summary>
    /// Sets the portal sectors without recording rooms, so frontSector and backSector still report
    /// the rooms.
    /// </summary>
    public void Connect(SECTR_Sector front, SECTR_Sector back)
    {
        _doorPortal.SetFrontSector(front);
        _doorPortal.SetBackSector(back);
    }

    public Bounds connectorBounds => _memberComponent.RenderBounds;

    public override void SaveOnStateChange()
    {
        // With saving switched off nothing is written, and the next LoadInitialState falls back to
        // closed.
        if (_saveDoorState)
        {
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, isOpen);
        }
    }

    private void ResetAfterClusterLoad()
    {
        // Turns all mesh renderers and lights under the door, among active objects, back on; this
        // method never turns them off.
        var meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in meshRenderers)
        {
            meshRenderer.enabled = true;
        }

        var lights = GetComponentsInChildren<Light>();
        foreach (var l in lights)
        {
            l.enabled = true;
        }
    }
}
