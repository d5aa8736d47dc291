/*
 * Keeps a door button's emissive material in step with one or more doors. It subscribes to each
 * listed door's open/close, enable/disable and lock/unlock events while enabled, and picks the
 * matching preset from an LCZDoorButtonEmissiveAsset. All doors drive the same emissive component,
 * so whichever door raised an event last decides the look.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Interactables.Components;

namespace GALRANIA.Interactables
{
    public class LCZDoorButtonEmissive : MonoBehaviour
    {
        [SerializeField]
        private LCZDoorButtonEmissiveAsset _emissiveAsset;

        [SerializeField]
        private List<Door> _doors;

        [SerializeField]
        private ToggleEmissiveComponent _emissiveComponent;
       

        /// <summary>
        /// Subscriptions are added here and removed in OnDisable with identical handlers. Changes
        /// to _doors while the component is enabled would leave the two lists unmatched.
        /// </summary>
        private void OnEnable()
        {
            for(int i = 0; i < _doors.Count; i++)
            {
                _doors[i].onDoorStateSwitchBegin += OnStateSwitchBegin;
                _doors[i].onDoorStateSwitchEnd += OnStateSwitchEnd;
                _doors[i].onDoorEnable += OnDoorEnable;
                _doors[i].onDoorDisable += OnDoorDisable;
                _doors[i].onDoorLock += OnDoorLock;
                _doors[i].onDoorUnlock += OnDoorUnlock;
            }                                            
        }       

        private void OnDisable()
        {
            for (int i = 0; i < _doors.Count; i++)
            {
                _doors[i].onDoorStateSwitchBegin -= OnStateSwitchBegin;
                _doors[i].onDoorStateSwitchEnd -= OnStateSwitchEnd;
                _doors[i].onDoorEnable -= OnDoorEnable;
                _doors[i].onDoorDisable -= OnDoorDisable;
                _doors[i].onDoorLock -= OnDoorLock;
                _doors[i].onDoorUnlock -= OnDoorUnlock;
            }
        }

        private void OnStateSwitchBegin(Door d, bool isOpening)
        {
            if(isOpening)
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.openingEmissive);
            }
            else
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.closingEmissive);
            }
        }

        /// <summary>
        /// A door that finishes closing shows the locked preset if it is locked, and otherwise the
        /// closed preset. An open door always shows open.
        /// </summary>
        private void OnStateSwitchEnd(Door d, bool isOpen)
        {
            if(isOpen)
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.openEmissive);
            }
            else
            {
                if(d.isLocked)
                {
                    _emissiveComponent.ToggleEmissive(_emissiveAsset.lockedEmissive);
                }
                else
                {
                    _emissiveComponent.ToggleEmissive(_emissiveAsset.closedEmissive);
                }                
            }
        }

        /// <summary>
        /// Re-enabling a door restores the preset for its current state, since disabling had
        /// replaced it with the disabled look.
        /// </summary>
        private void OnDoorEnable(Door d)
        {
            if(d.IsOpen)
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.openEmissive);
            }
            else
            {
                if(d.isLocked)
                {
                    _emissiveComponent.ToggleEmissive(_emissiveAsset.lockedEmissive);
                }
                else
                {
                    _emissiveComponent.ToggleEmissive(_emissiveAsset.closedEmissive);
                }             
            }
        }

        private void OnDoorDisable(Door d)
        {
            _emissiveComponent.ToggleEmissive(_emissiveAsset.disabledEmissive);
        }

        private void OnDoorLock(Door door)
        {
            if (_emissiveComponent == null)
            {
                Debug.LogError("Emissive component", this);
            }

            if (_emissiveAsset == null)
            {
                Debug.LogError("Emissive asset", this);
            }
            _emissiveComponent.ToggleEmissive(_emissiveAsset.lockedEmissive);
        }

        /// <summary>
        /// After an unlock the look goes back to open or closed, depending on whether the door is
        /// open.
        /// </summary>
        private void OnDoorUnlock(Door door)
        {
            if(door.IsOpen)
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.openEmissive);
            }
            else
            {
                _emissiveComponent.ToggleEmissive(_emissiveAsset.closedEmissive);
            }
        }
       
    }
}
