/*
 * Makes a box collider on this object a trigger and broadcasts when an object on the Player layer
 * enters or leaves it, passing itself so listeners can check triggerName.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;

public class PlayerTrigger: MonoBehaviour
{
    public string triggerName;
    public BoxCollider triggerCollider;

    void Awake()
    {
        // Awake replaces any collider assigned in the inspector with the one found or added here.
        triggerCollider = Utilities.FindOrCreateComponent<BoxCollider>(gameObject);
        triggerCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Messenger.Broadcast(GameEvents.PlayerEnteredTrigger, this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Messenger.Broadcast(GameEvents.PlayerLeftTrigger, this);
        }
    }
}
