/*
 * Shows a fixed HUD message whenever something enters the linked EventTrigger, but only after
 * Enable has been called, since isEnabled starts false. The trigger subscription follows the
 * streaming enable and disable calls. UpdateMessage changes the text used for later entries.
 */
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.UI;
using UnityEngine;
using GALRANIA.Utils;

[RequireComponent(typeof(SerializedIDComponent))]
public class DisplayMessageOnCollider : SimpleStreamableObject
{
    [SerializeField]
    private string _message;
    [SerializeField]
    private SerializedIDComponent _id;
    [SerializeField]
    private EventTrigger _notifier;
    private bool isEnabled;

    private void Reset()
    {
        // Runs when the component is added or reset in the editor, and fills in the required ID
        // component.
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }
    public void Enable()
    {
        isEnabled = true;
    }

    public void Disable()
    {
        isEnabled = false;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        _notifier.onEnterTrigger += OnPlayerEnterArea;

    }

    public override void OnStreamableDisable()
    {
        _notifier.onEnterTrigger -= OnPlayerEnterArea;
    }

    private void OnPlayerEnterArea(Collider coll)
    {
        if (isEnabled)
        {
            Debug.Log("DisplayMessageOnCollider: Trying to display message");
            // The message ID is the prefix plus the serialized id. Each entry while enabled sends
            // a new message.
            GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage(_message, "DisplayMessageOnCollider_" + _id.id));
        }
    }

    public void UpdateMessage(string message)
    {
        _message = message;
    }
}
