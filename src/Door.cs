/*
 * A door made of panels that opens, closes, locks, saves its state and reports each change through
 * events. On streamable enable it loads the open and locked flags from the cached save file, or
 * seeds new save data from inspector values, then snaps every panel to that state. ToggleDoor
 * starts a MEC coroutine that runs the Begin handler and moves all panels until each reports done.
 * The open or close handler then flips isOpen, broadcasts and saves. The lock only blocks unforced
 * toggles.
 */
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using Sirenix.OdinInspector;
using MEC;
using UnityEngine;

[RequireComponent(typeof(SerializedIDComponent))]
public class Door : SerializedMonoBehaviour, IStreamableObject
{
    [SerializeField]
    protected SerializedIDComponent _serializedId;

    [SerializeField]
    protected bool doorLocked;

    /// <summary>
    /// When set, each close locks the door as the close begins.
    /// </summary>
    [SerializeField]
    private bool lockDoorOnClose;

    [SerializeField]
    protected List<DoorPanel> panels;

    [SerializeField]
    private DoorGridUpdater _gridUpdater;

    protected bool doorInitialized = false;

    [SerializeField]
    protected bool doorEnabled = true;

    [SerializeField]
    protected bool playSound;

    [SerializeField]
    protected SoundEventData openSound;

    [SerializeField]
    protected SoundEventData closeSound;

    public bool startOpen;
    protected bool isOpen;

    protected bool _switchingStates;

    /// <summary>
    /// Handle to the running _DoMove. Setting IsRunning to false stops it, on disable and when a
    /// new move replaces it.
    /// </summary>
    protected CoroutineHandle moveRoutine;

    public DoorLockedEvent onDoorLock;
    public DoorUnlockedEvent onDoorUnlock;
    public DoorStateSwitchBegin onDoorStateSwitchBegin;
    public DoorStateSwitchEnd onDoorStateSwitchEnd;

    public DoorEnabledEvent onDoorEnable;
    public DoorDisabledEvent onDoorDisable;

    [SerializeField]
    private bool _useGridUpdater = true;

    /// <summary>
    /// Stays null until LoadInitialState runs with a serialized ID. While it is null,
    /// SaveOnStateChange writes nothing.
    /// </summary>
    private DoorSaveData saveData;

    public bool DoorEnabled
    {
        get
        {
            return doorEnabled;
        }
    }

    public bool isLocked
    {
        get
        {
            return doorLocked;
        }
    }

    /// <summary>
    /// ToggleDoor requires this, along with being unlocked, unless forceToggle is passed.
    /// </summary>
    protected virtual bool canBeToggled
    {
        get
        {
            return doorEnabled && !_switchingStates;
        }
    }

    public bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }

    public bool switchingStates
    {
        get
        {
            return _switchingStates;
        }
    }

    /// <summary>
    /// For example, an id of 12 gives the key Door_12.
    /// </summary>
    protected virtual string SAVE_KEY
    {
        get
        {
            return string.Format("Door_{0}", _serializedId.id);
        }
    }
    private void Reset()
    {
        _serializedId = GetComponent<SerializedIDComponent>();
    }

    public void OnFirstLoad(IStreamableParent parent)
    {
        
    }

    public virtual void OnStreamableEnable(IStreamableParent parent)
    {
        // Loading must come first so that SetInitialState uses the saved startOpen.
        LoadInitialState();
        SetInitialState();
    }

    protected virtual void LoadInitialState()
    {
        if (_serializedId != null)
        {
            saveData = GameServices.gameSaver.cachedFile.Load<DoorSaveData>(SAVE_KEY, null);
            if (saveData != null)
            {
                // Saved values overwrite the inspector fields, so the saved state wins on this and
                // every later enable.
                startOpen = saveData.isOpen;
                doorLocked = saveData.isLocked;
            }
            else
            {
                saveData = new DoorSaveData();
                saveData.isOpen = startOpen;
                saveData.isLocked = doorLocked;
            }
        }
    }

    protected void SetInitialState()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            if (startOpen)
            {
                panels[i].InstantOpen();
            }
            else
            {
                panels[i].InstantClose();
            }
        }

        isOpen = startOpen;
        // Fires the end event with the loaded state so listeners can sync without a move. No save
        // is written here.
        onDoorStateSwitchEnd?.Invoke(this, isOpen);
    }

    public void OnStreamableDisable()
    {
        // A move stopped here leaves isOpen at its pre-move value, because only OnDoorOpen and
        // OnDoorClose change it.
        moveRoutine.IsRunning = false;
        _switchingStates = false;
    }

    protected virtual void OnOpenDoorBegin(bool completeInstantly = false)
    {
        if (playSound && !completeInstantly)
        {
            // f_direction is 1 for opening and 0 for closing. It is stored on the sound event
            // before the sound plays.
            openSound.StoreParameter("f_direction", 1f, true, false);
            openSound.Play(gameObject);
        }

        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].SwitchState(DoorPanelState.open);
        }

        Messenger.Broadcast(GameEvents.DoorStateChangeBegin, this);
        onDoorStateSwitchBegin?.Invoke(this, true);
    }

    protected virtual void OnCloseDoorBegin(bool completeInstantly = false)
    {
        if (playSound && !completeInstantly)
        {
            closeSound.StoreParameter("f_direction", 0f, true, false);
            closeSound.Play(gameObject);
        }

        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].SwitchState(DoorPanelState.closed);
        }

        Messenger.Broadcast(GameEvents.DoorStateChangeBegin, this);
        onDoorStateSwitchBegin?.Invoke(this, false);

        // Locking at the start of the close saves isOpen as still true. OnDoorClose then saves
        // again with isOpen false.
        if (lockDoorOnClose)
        {
            LockDoor();
        }
    }

    protected virtual void OnDoorOpen()
    {
        isOpen = true;
        Messenger.Broadcast(GameEvents.DoorStateChangeEnd, this);
        onDoorStateSwitchEnd?.Invoke(this, isOpen);
        SaveOnStateChange();
    }

    protected virtual void OnDoorClose()
    {
        isOpen = false;
        Messenger.Broadcast(GameEvents.DoorStateChangeEnd, this);
        onDoorStateSwitchEnd?.Invoke(this, isOpen);
        SaveOnStateChange();
    }

    public virtual void ToggleDoor(bool forceToggle = false, bool completeInstantly = false)
    {
        Debug.Log("Trying to toggle door");
        // forceToggle skips the enabled, locked and mid-move checks. For example, a locked door
        // moves only when forceToggle is true.
        bool toggle = (canBeToggled && !doorLocked) || forceToggle;

        if (toggle)
        {
            DoorToggleMethod(completeInstantly);
        }
    }

    protected void DoorToggleMethod(bool completeInstantly = false)
    {
        // A move already in progress is stopped before the new routine starts.
        if (_switchingStates)
        {
            Debug.LogError("Door is already switching states");
            moveRoutine.IsRunning = false;
        }
        
        // isOpen is unchanged by an interrupted move. So if a door is opening and gets toggled
        // again, the new routine sees it as still closed and runs the opening again.
        moveRoutine = Timing.RunCoroutine(_DoMove(completeInstantly));
    }

    private IEnumerator<float> _DoMove(bool instantMove = false)
    {
        _switchingStates = true;

        // Only the Begin handlers run here; an instant move plays no sound.
        if (isOpen)
        {
            OnCloseDoorBegin(instantMove);
        }
        else
        {
            OnOpenDoorBegin(instantMove);
        }

        if (instantMove)
        {
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].InstantMove();
            }
        }
        else
        {
            // Each frame every panel is moved, and the loop repeats while any panel is not done.
            // The yield follows every pass, so a non-instant move takes at least one frame.
            bool waitingOnPanels = true;

            while (waitingOnPanels)
            {
                waitingOnPanels = false;

                for (int i = 0; i < panels.Count; i++)
                {
                    panels[i].Move();
                    if (!panels[i].DoneSwitching())
                    {
                        waitingOnPanels = true;
                    }

                }
                yield return Timing.WaitForOneFrame;
            }
        }

        // isOpen still holds the state from before the move, so false means the door has just
        // opened.
        if (isOpen == false)
        {
            OnDoorOpen();
        }
        else
        {
            OnDoorClose();
        }

        _switchingStates = false;
    }

    public virtual void DisableDoor()
    {
        doorEnabled = false;
        onDoorDisable?.Invoke(this);
    }

    public virtual void EnableDoor()
    {
        doorEnabled = true;
        onDoorEnable?.Invoke(this);
    }

    /// <summary>
    /// These call DoorToggleMethod directly, skipping ToggleDoor, so they ignore the enabled,
    /// locked and mid-move state.
    /// </summary>
    public virtual void InstantOpenViaScript()
    {
        if (!isOpen)
        {
            DoorToggleMethod(true);
        }
    }

    public virtual void InstantCloseViaScript()
    {
        if (isOpen)
        {
            DoorToggleMethod(true);
        }
    }

    /// <summary>
    /// Forces the toggle through ToggleDoor, so lock and disabled state are ignored. It acts only
    /// when the stored state differs.
    /// </summary>
    public virtual void OpenViaScript(bool completeInstantly = false)
    {
        if (!isOpen)
        {
            ToggleDoor(true, completeInstantly);
        }
    }

    public virtual void CloseViaScript(bool completeInstantly = false)
    {
        if (isOpen)
        {
            ToggleDoor(true, completeInstantly);
        }
    }

    public virtual void ToggleDoorLock()
    {
        if (doorLocked)
        {
            UnlockDoor();
        }
        else
        {
            LockDoor();
        }
    }

    public virtual void OpenLockedDoorViaScript()
    {
        // Acts only while enabled, unlike OpenViaScript on its own.
        if (doorEnabled)
        {
            OpenViaScript();
            UnlockDoor();
        }  
    }

    public virtual void UnlockDoor()
    {
        // Guarded so the event and the save fire only on a real change.
        if (doorLocked)
        {
            doorLocked = false;
            onDoorUnlock?.Invoke(this);
            SaveOnStateChange();
        }
    }

    public virtual void LockDoor()
    {
        if (!doorLocked)
        {
            doorLocked = true;
            onDoorLock?.Invoke(this);
            SaveOnStateChange();
        }
    }

    public virtual void SaveOnStateChange()
    {
        // Without an ID or loaded save data, the state changes stay in memory only.
        if (_serializedId != null && saveData != null)
        {
            saveData.isOpen = isOpen;
            saveData.isLocked = doorLocked;
            GameServices.gameSaver.cachedFile.Save<DoorSaveData>(SAVE_KEY, saveData);
        }
    }

    /// <summary>
    /// Disables every panel's colliders and hides the grid updater's blocker. ResetPathfindingState
    /// re-enables the colliders and sets the blocker from IsOpen.
    /// </summary>
    public virtual void ForceEnablePathfinding()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].ForceAllowPathfinding();
        }

        if (_gridUpdater != null)
        {
            _gridUpdater.ForceEnablePathfinding();
        }
    }

    public virtual void ResetPathfindingState()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].ResetPathfindingState();
        }

        if (_gridUpdater != null)
        {
            _gridUpdater.ResetPathfindingState();
        }
    }
}
