/*
 * Drives a clickable autoclave whose opened state is saved in the cached save file, under a key
 * built from the object's serialized ID. On enable it subscribes the click handler and restores
 * state. If already opened, it snaps the door to the open rotation, disables clicking and sets the
 * global audio parameter to 1; otherwise it enables clicking and sets the parameter to 0. A click
 * plays the sound, blocks further clicks, tweens the door open, raises the parameter and saves the
 * opened flag.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SerializedIDComponent))]
public class Autoclave : SimpleStreamableObject
{
    [SerializeField]
    private SerializedIDComponent _idComponent;
    [SerializeField]
    private ClickableObject _clickable;
    [SerializeField]
    private Transform _door;
    [SerializeField]
    private Vector3 _openRotation;
    [SerializeField]
    private float _rotateTime = 3;
    [SerializeField]
    private string _crystalDuckGlobal = "crystalduck_open";
    [SerializeField]
    private SoundEventData _autoclaveSound;

    private bool isOpened;

    /// <summary>
    /// One entry per instance, e.g. id "x" gives "Autoclave_x".
    /// </summary>
    private string SAVE_KEY
    {
        get { return "Autoclave_" + _idComponent.id; }
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        _clickable.onClick += OnClick;

        // Defaults to false when nothing has been saved for this key.
        isOpened = GameServices.gameSaver.cachedFile.Load<bool>(SAVE_KEY, false);
        if (isOpened)
        {
            _clickable.DisableInteraction();
            // Restore sets the local rotation absolutely, while the click tween adds _openRotation
            // relative to the current rotation, so both end poses agree only when the closed local
            // rotation is identity.
            _door.transform.localRotation = Quaternion.Euler(_openRotation);
            GameServices.audioController.SetGlobalParameter(_crystalDuckGlobal, 1, true);
        }
        else
        {
            _clickable.EnableInteraction();
            GameServices.audioController.SetGlobalParameter(_crystalDuckGlobal, 0, true);
        }
    }

    public override void OnStreamableDisable()
    {
        _clickable.onClick -= OnClick;
    }

    private void OnClick()
    {
        _autoclaveSound.Play(null);
        _clickable.DisableInteraction();
        // LocalAxisAdd rotates by _openRotation on top of the current local rotation over
        // _rotateTime seconds.
        _door.DORotate(_openRotation, _rotateTime, RotateMode.LocalAxisAdd);
        GameServices.audioController.SetGlobalParameter(_crystalDuckGlobal, 1);
        // The assignment sets isOpened and passes true to Save in one step.
        GameServices.gameSaver.cachedFile.Save(SAVE_KEY, isOpened = true);
    }
}
