/*
 * A door panel that slides its mesh between closed and open local positions. SwitchState only sets
 * the target. The door must then call Move every frame, which steps the mesh toward the target at
 * moveSpeed units per second until it is within 0.01 of it. The instant and finish calls snap the
 * mesh straight to a position.
 */
using System;
using UnityEngine;

[Serializable]
public class MovingDoorPanel : DoorPanel
{
    [SerializeField] private GameObject mesh;
    [SerializeField] private float moveSpeed = 1.4f;
    [SerializeField] private Vector3 closedPos;
    [SerializeField] private Vector3 openPos;

    Vector3 _targetPos;

    public override void SwitchState(DoorPanelState panelState)
    {
        _targetPanelState = panelState;

        if (_targetPanelState == DoorPanelState.open)
        {
            _targetPos = openPos;
        }
        else
        {
            _targetPos = closedPos;
        }
    }

    public override void Move()
    {
        if (DoneSwitching()) return;
        // Example: at moveSpeed 1.4 and 60 frames per second, each call moves about 0.023 units,
        // so a 1-unit slide takes about 0.7 seconds.
        mesh.transform.localPosition = Vector3.MoveTowards(mesh.transform.localPosition, _targetPos, Time.deltaTime * moveSpeed);
    }

    public override bool DoneSwitching()
    {
        // The 0.01 tolerance is also what makes Move stop stepping.
        return Vector3.Distance(mesh.transform.localPosition, _targetPos) < 0.01f;
    }

    public override void InstantMove()
    {
        mesh.transform.localPosition = _targetPos;
    }

    public override void FinishMove()
    {
        mesh.transform.localPosition = _targetPos;
    }

    /// <summary>
    /// Sets the state, target and position without a move.
    /// </summary>
    public override void InstantOpen()
    {
        _targetPanelState = DoorPanelState.open;
        _targetPos = openPos;
        mesh.transform.localPosition = openPos;
    }

    public override void InstantClose()
    {
        _targetPanelState = DoorPanelState.closed;
        _targetPos = closedPos;
        mesh.transform.localPosition = closedPos;
    }
}
