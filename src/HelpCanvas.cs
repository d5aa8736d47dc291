/*
 * Shows the help canvas only while an interactable is zoomed in: the zoom-begin event enables the
 * message, the zoom-exit-end event disables it, and RenderCanvas then mirrors the message's
 * enabled flag onto the canvas.
 */
using TMPro;
using UnityEngine;
using GALRANIA.Interactables;
using GALRANIA.Messages;

//Just renders the help text for interactables
public class HelpCanvas : CanvasController
{
    [SerializeField]
    private TMP_Text _interactableScreenMessage;


    private bool shouldEnableCanvas
    {
        // The message's enabled flag is the only state, so canvas visibility cannot drift from it.
        get { return _interactableScreenMessage.enabled; }
    }


    private void Awake()
    {
        Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnInteractableScreenEnter);
        Messenger.AddListener(GameEvents.OnInteractableZoomExitEnd, OnInteractableScreenExit);
        _interactableScreenMessage.enabled = false;
        RenderCanvas();
    }


    /// <summary>
    /// The zoomed object is not used; every interactable shows the same message.
    /// </summary>
    private void OnInteractableScreenEnter(ZoomableObject arg1)
    {
        _interactableScreenMessage.enabled = true;
        RenderCanvas();
    }


    private void OnInteractableScreenExit()
    {
        _interactableScreenMessage.enabled = false;
        RenderCanvas();
    }



    private void RenderCanvas()
    {
        if (shouldEnableCanvas)
        {
            EnableCanvas();
        }
        else
        {
            DisableCanvas();
        }
    }

}
