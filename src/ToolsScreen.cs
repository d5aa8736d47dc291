/*
 * Back hides this screen and broadcasts MenuItemClosed; the map viewer button calls
 * Engine.LoadMapViewer.
 */
using GALRANIA.Messages;
using UnityEngine;

public class ToolsScreen : MonoBehaviour
{
   
    public void GoBackButton()
    {
        gameObject.SetActive(false);
        Messenger.Broadcast(UIEvents.MenuItemClosed);
    }

    public void MapViewerButton()
    {
        Engine.LoadMapViewer();
    }
}
