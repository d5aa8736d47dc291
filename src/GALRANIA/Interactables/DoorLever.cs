/*
 * Subscribes to the base lever's toggle event only between streaming enable and disable. Each new
 * state is forwarded to every target door through the doors' script-driven open and close calls.
 */
using GALRANIA.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Interactables
{
    /// <summary>
    /// Lever that opens its doors when set open and closes them otherwise, refusing to move while any
    /// door is switching.
    /// </summary>
    public class DoorLever : Lever
    {

        [SerializeField]
        private List<Door> _targetDoors;

        /// <summary>
        /// An empty door list always allows toggling.
        /// </summary>
        protected override bool canToggle
        {
            get
            {
                for (int i = 0; i < _targetDoors.Count; i++)
                {
                    if (_targetDoors[i].switchingStates)
                        return false;
                }
                return true;
            }
        }

        public override void OnStreamableEnable(Streaming.IStreamableParent parent)
        {
            base.OnStreamableEnable(parent);
            // The handler is added after the base enable and removed after the base disable, so
            // one subscription lasts for each streamed-in period.
            onLeverToggled += OnLeverToggled;
        }

        public override void OnStreamableDisable()
        {
            base.OnStreamableDisable();
            onLeverToggled -= OnLeverToggled;
        }


        private void OnLeverToggled(LeverState newState)
        {
            // Any state other than open closes the doors, not only an explicit closed state.
            if(newState == LeverState.open)
            {
                for (int i = 0; i < _targetDoors.Count; i++)
                {
                    _targetDoors[i].OpenViaScript(false);
                }
            }
            else
            {
                for (int i = 0; i < _targetDoors.Count; i++)
                {
                    _targetDoors[i].CloseViaScript(false);
                }
            }
        }


    }
}
