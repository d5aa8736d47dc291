/*
 * Shows a locked or unlocked emissive to match a door's state. When streamed in, it subscribes to
 * the door's lock and unlock events and at once applies the emissive for the current isLocked
 * value, so the look is right even before any event fires.
 */
using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using UnityEngine.Serialization;
using UnityEngine;

public class LockedDoorEmissive : SimpleStreamableObject
{
    [SerializeField] private ToggleEmissiveComponent emissiveComponent;
    [SerializeField] private MappedEmissive lockedEmissive;
    [SerializeField] private MappedEmissive unlockedEmissive;

    [SerializeField] private Door door;

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        door.onDoorUnlock += UnlockedDoorEmissive;
        door.onDoorLock += LockedDoorEmissives;
        DoorEmissiveToggle();
    }

    private void DoorEmissiveToggle()
    {
        if (door.isLocked)
        {
            emissiveComponent.ToggleEmissive(lockedEmissive);
        }
        else
        {
            emissiveComponent.ToggleEmissive(unlockedEmissive);
        }
    }


    private void LockedDoorEmissives(Door d)
    {
        emissiveComponent.ToggleEmissive(lockedEmissive);
    }

    private void UnlockedDoorEmissive(Door d)
    {
        emissiveComponent.ToggleEmissive(unlockedEmissive);
    }
}
