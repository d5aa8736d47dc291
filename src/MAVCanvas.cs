/*
 * Shows a full-screen error canvas when OnMAV is broadcast, pausing the game first; any click on
 * it logs an error and quits the application.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

//Used for displaying full page errors when error encountered

public class MAVCanvas : CanvasController, IPointerClickHandler
{
    void Awake()
    {
        Messenger.AddListener(UIEvents.OnMAV, OnAccessViolation);
        DisableCanvas();
    }

    void OnAccessViolation()
    {
        Engine.PauseGame();
        EnableCanvas();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("QUITTING");
        Application.Quit();
    }

}
