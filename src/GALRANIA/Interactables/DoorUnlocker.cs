/*
 * Turns clicks on a handle into lock changes on one door. With _hasKey set, the player must hold
 * doorKey: a locked door is unlocked, and optionally opened, with a HUD message; an unlocked door
 * is relocked only if canLockDoor is set; and a missing key shows a hint instead. Without _hasKey,
 * every click flips the lock with no check. The handler is attached when the chunk loads and
 * removed on streaming disable.
 */
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class DoorUnlocker : SimpleStreamableObject
    {
        [SerializeField]
        private bool _hasKey;
        [SerializeField]
        private bool canLockDoor;
        [SerializeField]
        private bool _openOnUnlock;
        [SerializeField]
        private KeyReference doorKey;
        [SerializeField]
        private HintMessageReference hintMessage;
        [SerializeField]
        private ClickableObject _clickHandle;
        [SerializeField]
        private Door door;

        /// <summary>
        /// These delegate fields may be null, and each one is checked before it is invoked.
        /// </summary>
        public DoorUnlockEvent onDoorUnlock;
        public DoorUnlockEvent onKeyAccepted;
        public DoorUnlockEvent onKeyRejected;

        public override void OnChunkLoaded()
        {
            _clickHandle.onClick += ToggleDoorLock;
        }

        public override void OnStreamableDisable()
        {
            if (_clickHandle != null)
            {
                _clickHandle.onClick -= ToggleDoorLock;
            }
        }

        private void ToggleDoorLock()
        {
            if (_hasKey)
            {
                if (Engine.player.keyInventory.HasKey(doorKey))
                {
                    if (door.isLocked)
                    {
                        // The lock is flipped first, so the door is already unlocked when
                        // OpenViaScript runs.
                        door.ToggleDoorLock();
                        if (_openOnUnlock && !door.IsOpen)
                            door.OpenViaScript(false);
                        // The key builds the message from the given prefix.
                        GameServices.ui.hud.hintDisplay.DisplayMessage(doorKey.KeyMessage("You unlocked the door with "));
                        if (onDoorUnlock != null)
                        {
                            onDoorUnlock();
                        }
                        if (onKeyAccepted != null)
                        {
                            onKeyAccepted();
                        }
                    }
                    else if (canLockDoor)
                    {
                        door.ToggleDoorLock();
                        if (onKeyAccepted != null)
                        {
                            onKeyAccepted();
                        }
                    }
                }
                else
                {
                    HintMessageData m = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(hintMessage);
                    GameServices.ui.hud.hintDisplay.DisplayMessage(m);
                    if (onKeyRejected != null)
                    {
                        onKeyRejected();
                    }
                }
            }
            else
            {
                // Without a key requirement the lock flips both ways; onKeyAccepted fires every
                // time, and onDoorUnlock never fires.
                door.ToggleDoorLock();
                if (onKeyAccepted != null)
                {
                    onKeyAccepted();
                }
            }
        }
    }
}
