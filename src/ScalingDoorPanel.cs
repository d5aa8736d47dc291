/*
 * A door panel that scales its mesh between closed and open scales with a DOTween tween lasting
 * moveDuration seconds. Move is empty because the tween runs on its own. DoneSwitching is false
 * from SwitchState until that tween's OnComplete runs.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class ScalingDoorPanel : DoorPanel
{
    [SerializeField] private GameObject mesh;
    [SerializeField] private float moveDuration = 1.4f;
    [SerializeField] private Vector3 closedScale;
    [SerializeField] private Vector3 openScale;

    bool moving;
    Tweener scaleTweener;

    public override void SwitchState(DoorPanelState targetPanelState)
    {
        _targetPanelState = targetPanelState;
        moving = true;
        // Killing the previous tweener skips its OnComplete, so moving stays true until the new
        // tween ends.
        scaleTweener?.Kill();

        if (_targetPanelState == DoorPanelState.closed)
        {
            scaleTweener = mesh.transform.DOScale(closedScale, moveDuration).OnComplete(() =>
            {
                moving = false;
            });
        }
        else
        {
            scaleTweener = mesh.transform.DOScale(openScale, moveDuration).OnComplete(() =>
            {
                moving = false;
            });
        }
    }

    public override void Move()
    {

    }

    public override bool DoneSwitching()
    {
        return !moving;
    }

    public override void InstantMove()
    {
        FinishMove();
    }

    public override void FinishMove()
    {
        // Reads the tweener, so SwitchState must have created one first.
        scaleTweener.Complete(true);
    }

    public override void InstantOpen()
    {
        _targetPanelState = DoorPanelState.open;
        // Setting the scale directly leaves any running tween and the moving flag unchanged.
        mesh.transform.localScale = openScale;
    }

    public override void InstantClose()
    {
        _targetPanelState = DoorPanelState.closed;
        mesh.transform.localScale = closedScale;
    }
}
