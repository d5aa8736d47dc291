using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One moving part of a door. Door drives all of its panels through SwitchState, then Move or
/// InstantMove, until DoneSwitching.
/// </summary>
[System.Serializable]
public abstract class DoorPanel 
{
    /// <summary>
    /// Returns the target state, which can differ from where the panel physically is in the middle
    /// of a move.
    /// </summary>
    public DoorPanelState panelState
    {
        get
        {
            return _targetPanelState;
        }
    }

    [SerializeField]
    protected DoorPanelState _targetPanelState = DoorPanelState.closed;

    [SerializeField]
    private List<Collider> panelColliders;

    public abstract void SwitchState(DoorPanelState panelState);

    /// <summary>
    /// Check for if the panel is done switching states.
    /// </summary>
    /// <returns>True if it's done switching states.</returns>
    public abstract bool DoneSwitching();

    /// <summary>
    /// Use this to perform a standard move operation relative to the door's timing.
    /// </summary>
    public abstract void Move();

    /// <summary>
    /// Use this to force the door to complete its move operation immediately.
    /// </summary>
    public abstract void InstantMove();

    public abstract void InstantOpen();
    public abstract void InstantClose();
    public abstract void FinishMove();

    /// <summary>
    /// Turns off the panel colliders so they no longer block pathing; ResetPathfindingState turns
    /// them back on.
    /// </summary>
    public virtual void ForceAllowPathfinding()
    {
        if (panelColliders == null) return;
        for (int i = 0; i < panelColliders.Count; i++)
        {
            panelColliders[i].enabled = false;
        }
    }

    public virtual void ResetPathfindingState()
    {
        if (panelColliders == null) return;
        for (int i = 0; i < panelColliders.Count; i++)
        {
            panelColliders[i].enabled = true;
        }
    }
}
