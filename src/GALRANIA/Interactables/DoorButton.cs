/*
 * A button that toggles a list of doors, or handles locked doors by force-opening them or showing
 * a hint. Init subscribes to each door's lock, unlock, disable and enable events, and the button
 * switches its own interaction to follow them. A click plays the base button behavior and runs the
 * door routine when _openOnClick is set; TriggerClickExternally runs the same routine regardless
 * of that flag. An optional BlinkEmissiveComponent on the same object blinks after each routine.
 */
using GALRANIA.Interactables.Components;
using GALRANIA.Messages;
using GALRANIA.UI;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class DoorButton : Button
    {
        [SerializeField]
        private bool canOpenLockedDoors;
        [SerializeField]
        private bool disableOnLock = true;
        [SerializeField]
        private HintMessageReference hintMessage;
        [SerializeField, Tooltip("Sometimes we might want a door button to trigger something but not open immediately")]
        private bool _openOnClick = true;
        private HintMessageData hint;
        public List<Door> doors;

        protected BlinkEmissiveComponent blinkComponent;
        private string currentEmissiveName = "";

        /// <summary>
        /// True when at least one door is locked, closed and not switching states; a locked door
        /// that is open or mid-transition does not count.
        /// </summary>
        private bool doorIsLocked
        {
            get
            {
                for (int i = 0; i < doors.Count; i++)
                {
                    if (doors[i].isLocked)
                    {
                        if (!doors[i].IsOpen && !doors[i].switchingStates)
                            return true;
                    }
                }
                return false;
            }
        }

        private bool buttonDisabled;

        protected override void Init()
        {
            base.Init();
            blinkComponent = GetComponent<BlinkEmissiveComponent>();
            foreach (Door d in doors)
            {
                if (d == null)
                {
                    Debug.LogError("Error, door is null", this);
                }
                d.onDoorLock += OnDoorLock;
                d.onDoorUnlock += OnDoorUnlock;
                d.onDoorDisable += OnDoorDisable;
                d.onDoorEnable += OnDoorEnable;

                // A door that is already disabled disables the button right away instead of
                // waiting for an event.
                if (!d.DoorEnabled)
                {
                    OnDoorDisable(d);
                }
            }
        }

        public override void OnClick()
        {
            base.OnClick();
            if (_openOnClick)
                ClickRoutine();
        }

        public void TriggerClickExternally()
        {
            base.OnClick();
            ClickRoutine();
        }

        private void ClickRoutine()
        {
            foreach (Door d in doors)
            {
                // doorIsLocked checks all doors on each pass, so one locked door sends every door
                // in the list into this branch; without canOpenLockedDoors the hint is shown once
                // per door.
                if (doorIsLocked)
                {
                    if (canOpenLockedDoors)
                    {
                        d.OpenLockedDoorViaScript();
                    }
                    else
                    {
                        DisplayLockedMessage();
                    }
                }
                else
                {
                    // Each unlocked door is toggled from its own current state.
                    d.ToggleDoor(false, false);
                }
            }
            if (blinkComponent != null)
                blinkComponent.BlinkEmissive();
        }

        public override void OnTarget()
        {
            base.OnTarget();
        }

        public override void OnUntarget()
        {
            base.OnUntarget();
        }

        public void OnDoorDisable(Door parent)
        {
            buttonDisabled = true;
            DisableInteraction();
        }

        public void OnDoorEnable(Door parent)
        {
            buttonDisabled = false;
            EnableInteraction();
        }

        private void DisplayLockedMessage()
        {
            // The hint is looked up in the hint database each time it is shown.
            hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(hintMessage);
            GameServices.ui.hud.hintDisplay.DisplayMessage(hint);
        }

        private void OnDoorLock(Door door)
        {
            // With disableOnLock off, the button stays usable after a lock, so clicks reach the
            // locked-door branch of ClickRoutine.
            if (disableOnLock)
                DisableInteraction();
        }

        private void OnDoorUnlock(Door door)
        {
            // Interaction comes back only when no door is still locked and closed.
            if (!doorIsLocked)
                EnableInteraction();
        }
    }
}
