/*
 * Disables every MonoBehaviour on this object and its children, except itself, when GamePaused is
 * broadcast, and enables them again on GameUnpaused. Listeners are added in Start and removed in
 * OnDestroy.
 */
using GALRANIA.Messages;
using UnityEngine;

public class DisableOnPause : MonoBehaviour
{
    private void Start()
    {
        Messenger.AddListener(GameEvents.GamePaused, OnGamePause);
        Messenger.AddListener(GameEvents.GameUnpaused, OnGameUnpause);
    }

    private void OnGamePause()
    {
        // Only behaviours found at the moment of the message are affected.
        MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>();

        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i] != this)
            {
                behaviours[i].enabled = false;
            }
        }
    }

    private void OnGameUnpause()
    {
        MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>();

        // No record is kept of which behaviours were enabled before the pause, so unpausing
        // enables every behaviour found.
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i] != this)
            {
                behaviours[i].enabled = true;
            }
        }
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener(GameEvents.GamePaused, OnGamePause);
        Messenger.RemoveListener(GameEvents.GameUnpaused, OnGameUnpause);
    }

}
