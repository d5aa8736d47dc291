/*
 * Keeps two doors in opposite states. In the left state the left door is closed and the right door
 * open; the right state is the reverse. Each click of a listed button flips the state, and further
 * clicks are ignored until neither door is still switching. After the chunk loads, the stored
 * state is forced instantly two frames later.
 */
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class Lockroom : SimpleStreamableObject
{
    [SerializeField] private Door leftDoor;
    [SerializeField] private Door rightDoor;

    [SerializeField] private List<Button> buttons;

    /// <summary>
    /// Starts as left, the enum's first value, so a fresh room has the left door closed and the
    /// right door open.
    /// </summary>
    private LockroomState lockroomState;

    enum LockroomState
    {
        left,
        right
    }

    private bool doorsMoving;

    private void SetState(bool forceStateChange = false)
    {
        // A forced change skips the busy check and never sets the busy flag, so initial setup
        // cannot block later clicks.
        if (doorsMoving && !forceStateChange) return;

        if (!forceStateChange)
            doorsMoving = true;

        // Flips the state: from left it applies the right state, and from right it applies the
        // left state.
        if (lockroomState == LockroomState.left)
        {
            SetRightState(forceStateChange);
        }
        else
        {
            SetLeftState(forceStateChange);
        }
    }

    void SetInitialState()
    {
        if (lockroomState == LockroomState.left)
        {
            SetLeftState(true);
        }
        else
        {
            SetRightState(true);
        }
    }

    private void OnClick()
    {
        SetState();
    }

    void SetLeftState(bool forceStateChange)
    {
        lockroomState = LockroomState.left;

        // A door is toggled only when it differs from the target, so repeated calls leave doors
        // that are already in place alone.
        if (leftDoor.IsOpen)
            leftDoor.ToggleDoor(forceStateChange);

        if (!rightDoor.IsOpen)
            rightDoor.ToggleDoor(forceStateChange);

        if (!forceStateChange)
            Timing.RunCoroutine(_WaitForDoorStateChange());
    }

    void SetRightState(bool forceStateChange)
    {
        lockroomState = LockroomState.right;

        if (!leftDoor.IsOpen)
            leftDoor.ToggleDoor(forceStateChange);

        if (rightDoor.IsOpen)
            rightDoor.ToggleDoor(forceStateChange);

        if (!forceStateChange)
            Timing.RunCoroutine(_WaitForDoorStateChange());
    }

    IEnumerator<float> _WaitForDoorStateChange()
    {
        // Polls once per frame until neither door reports switching. If neither is switching at
        // the first check, the busy flag clears at once.
        if (leftDoor.switchingStates || rightDoor.switchingStates)
        {
            bool doneSwitching = false;
            while (!doneSwitching)
            {
                yield return Timing.WaitForOneFrame;
                doneSwitching = !(leftDoor.switchingStates || rightDoor.switchingStates);
            }
        }

        doorsMoving = false;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Subscriptions added here are removed in OnStreamableDisable.
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].onClick += OnClick;
        }
    }

    public override void OnStreamableDisable()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].onClick -= OnClick;
        }
    }

    public override void OnChunkLoaded()
    {
        Timing.RunCoroutine(_Load());
    }

    IEnumerator<float> _Load()
    {
        // Two frames pass before the initial state is forced.
        yield return Timing.WaitForOneFrame;
        yield return Timing.WaitForOneFrame;
        SetInitialState();
    }
}
