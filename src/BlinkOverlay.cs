/*
 * Shows an overlay image while the player's eyes are closed or a dimension switch is running,
 * driven by Messenger events that are registered in Awake. When the eyes open, an MEC coroutine
 * hides the image after a short delay, and a new blink cancels any hide still pending.
 */
using GALRANIA.Messages;
using System.Collections;
using System.Collections.Generic;
using GALRANIA;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class BlinkOverlay : MonoBehaviour
{
    public Image overlayImage;
    private CoroutineHandle openEyesRoutine;

    void Awake()
    {
        Messenger.AddListener(GALRANIA.Messages.GameEvents.PLAYER_BLINKED, OnPlayerBlink);
        Messenger.AddListener(GALRANIA.Messages.GameEvents.PLAYER_OPENED_EYES, OnPlayerOpenEyes);
        Messenger.AddListener(WorldEvents.BeginDimensionSwitch, OnBeginDimensionSwitch);
        Messenger.AddListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);
        Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
        Messenger.AddListener(GameEvents.BlinkSystemDisabled, OnBlinkSystemDisable);
        // The GameObject is kept active and only the Image component is turned off, so the overlay
        // starts hidden and can be shown by enabling the component.
        overlayImage.gameObject.SetActive(true);
        overlayImage.enabled = false;
    }
    
    void OnPlayerBlink()
    {
        // Stops a pending delayed hide, so a blink that comes within the delay after opening the
        // eyes keeps the overlay visible.
        openEyesRoutine.IsRunning = false;
        overlayImage.enabled = true;
    }

    void OnPlayerOpenEyes()
    {
        openEyesRoutine = Timing.RunCoroutine(_DisableWithDelay());
    }

    IEnumerator<float> _DisableWithDelay()
    {
        // The overlay stays up for 0.05 s after the open-eyes event before it is hidden.
        yield return Timing.WaitForSeconds(0.05f);
        Debug.Log("Player opened eyes");
        overlayImage.enabled = false;

    }


    void OnBeginDimensionSwitch()
    {
        overlayImage.enabled = true;
    }

    void OnEndDimensionSwitch()
    {
        overlayImage.enabled = false;
    }

    void OnPlayerPressStart()
    {
        Debug.Log("Game load is complete");
        // Pressing start, ending a dimension switch and disabling the blink system all hide the
        // overlay, whatever blink state it was in.
        overlayImage.enabled = false;
    }

    void OnBlinkSystemDisable()
    {
        overlayImage.enabled = false;
    }
}
