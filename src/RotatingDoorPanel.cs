/*
 * A door panel that turns its hinge to open or closed local Euler rotations with a DOTween tween
 * lasting rotateTime seconds. Move is empty because the tween animates on its own. DoneSwitching
 * reports whether the current tween's completion callback has cleared the rotating flag.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class RotatingDoorPanel : DoorPanel
{
    [SerializeField] private GameObject doorHinge;
    [SerializeField] private float rotateTime = 2f;
    [SerializeField] private Vector3 closedRotation;
    [SerializeField] private Vector3 openRotation;

    Vector3 _targetRotation;
    Tween rotateTween;
    private bool _isRotating = false;

    public override void SwitchState(DoorPanelState targetState)
    {
        _targetPanelState = targetState;

        if (_targetPanelState == DoorPanelState.open)
        {
            _targetRotation = openRotation;
        }
        else
        {
            _targetRotation = closedRotation;
        }

        _isRotating = true;
        // A new switch kills the previous tween so only one acts on the hinge.
        rotateTween?.Kill();
        // Kill does not run the old tween's OnComplete, so the flag stays set until this new tween
        // finishes.
        rotateTween = doorHinge.transform.DOLocalRotate(_targetRotation, rotateTime).OnComplete(() => { _isRotating = false; });
    }

    public override bool DoneSwitching()
    {
        return !_isRotating;
    }

    public override void Move()
    {

    }

    public override void InstantMove()
    {
        // Sends any existing tween to its end rotation; does nothing when SwitchState has never
        // run.
        rotateTween?.Complete();
    }

    public override void FinishMove()
    {
        rotateTween?.Complete();
    }

    public override void InstantOpen()
    {
        _targetPanelState = DoorPanelState.open;
        // Sets the angles directly without creating a tween.
        doorHinge.transform.localEulerAngles = openRotation;
    }

    public override void InstantClose()
    {
        _targetPanelState = DoorPanelState.closed;
        doorHinge.transform.localEulerAngles = closedRotation;
    }
}
