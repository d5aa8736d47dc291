/*
 * Drives a group of ToggleableLight bulbs from wall buttons. It works in one of two modes. In
 * single-button mode, one click handle toggles each bulb. In two-button mode, separate on and off
 * handles set the bulbs, the switched-on state is saved under a per-object key, and only the
 * button for the opposite state stays clickable. Handlers are subscribed in OnChunkLoaded and
 * removed in OnStreamableDisable. When the buttons have emissives, two EmissiveSwitch instances
 * light whichever button matches the current state.
 */
using GALRANIA.Audio;
using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALRANIA.Interactables
{
    [Serializable]
    public class EmissiveSwitch
    {
        [SerializeField]
        private ToggleEmissiveComponent onButtonEmissiveComponent;

        [SerializeField]
        private MappedEmissive _onEmissive;

        [SerializeField]
        private MappedEmissive _offEmissive;

        [SerializeField]
        private EmissiveSwitchState _currentState;
        public EmissiveSwitchState currentState => _currentState;

        public void SwitchOn()
        {
            onButtonEmissiveComponent.ToggleEmissive(_onEmissive);
            _currentState = EmissiveSwitchState.on;
        }

        public void SwitchOff()
        {
            onButtonEmissiveComponent.ToggleEmissive(_offEmissive);
            _currentState = EmissiveSwitchState.off;
        }

        public void Toggle()
        {
            // Every state other than on is switched on.
            if(_currentState == EmissiveSwitchState.on)
            {
                SwitchOff();
            }
            else
            {
                SwitchOn();
            }
        }
    }
        
    [RequireComponent(typeof(SerializedIDComponent))]
    public class LightToggle : SimpleStreamableObject
    {
        [SerializeField]
        private bool _playSoundOnClick = true;

        [SerializeField]
        private ClickableObject _clickHandle;

        [SerializeField]
        private bool _hasIndividualButtons;

        [SerializeField]
        private ClickableObject _onClickHandle;

        [SerializeField]
        private ClickableObject _offClickHandle;

        [SerializeField]
        private bool _isSwitchedOn;

        [SerializeField]
        private SerializedIDComponent _id;
        /// <summary>
        /// The key includes the SerializedIDComponent id, so each light switch saves separately.
        /// For an id of 12 the key is "LightToggle_12_isSwitchedOn".
        /// </summary>
        private string SAVE_KEY => $"LightToggle_{_id.id}_isSwitchedOn";

        [SerializeField]
        private bool _buttonsHaveEmissives;

        [SerializeField]
        private EmissiveSwitch _onSwitch;

        [SerializeField]
        private EmissiveSwitch _offSwitch;

        [SerializeField]
        private List<ToggleableLight> lightBulbs;

        [SerializeField]
        private SoundEventData buttonSound;

        /// <summary>
        /// Only two-button mode loads the saved state. In single-button mode _isSwitchedOn keeps
        /// its serialized value, and the emissives set below reflect that value.
        /// </summary>
        public override void OnChunkLoaded()
        {
            if(_hasIndividualButtons)
            {
                // The serialized value is the fallback when nothing has been saved yet.
                _isSwitchedOn = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, _isSwitchedOn);
                _onClickHandle.onClick += TurnLightBulbOn;
                _offClickHandle.onClick += TurnLightBulbOff;
                ToggleButtonInteraction();
            }
            else
            {
                _clickHandle.onClick += ToggleLightBulb;
            }

            if(_buttonsHaveEmissives)
            {
                if(_isSwitchedOn)
                {
                    TurnEmissiveStateOn();
                }
                else
                {
                    TurnEmissiveStateOff();

                }
            }

            // Each bulb restores its own saved state, separately from this switch's state.
            for(int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].DefaultLightState();
            }
        }

        /// <summary>
        /// Removes whichever handlers OnChunkLoaded added, chosen by the same flag.
        /// _hasIndividualButtons must not change between the two calls.
        /// </summary>
        public override void OnStreamableDisable()
        {
            if (_hasIndividualButtons)
            {
                _onClickHandle.onClick -= TurnLightBulbOn;
                _offClickHandle.onClick -= TurnLightBulbOff;
            }
            else
            {
                _clickHandle.onClick -= ToggleLightBulb;
            }
           
        }

        /// <summary>
        /// Each bulb flips its own state, so bulbs that start in different states stay opposite to
        /// each other.
        /// </summary>
        private void ToggleLightBulb()
        {
            PlaySoundOnClick();

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].ToggleLight();
            }
        }

        private void TurnLightBulbOn()
        {
            PlaySoundOnClick();

            if (_buttonsHaveEmissives)
            {
                TurnEmissiveStateOn();
            }

            // The state is saved on each press, then the buttons are swapped so only the off
            // button can be clicked.
            if (_hasIndividualButtons)
            {
                _isSwitchedOn = true;
                GameServices.gameSaver.cachedFile.Save(SAVE_KEY, _isSwitchedOn);
                ToggleButtonInteraction();
            }

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].LightOn();
            }
        }

        private void TurnLightBulbOff()
        {
            PlaySoundOnClick();

            if (_buttonsHaveEmissives)
            {
                TurnEmissiveStateOff();
            }

            if (_hasIndividualButtons)
            {
                _isSwitchedOn = false;
                GameServices.gameSaver.cachedFile.Save(SAVE_KEY, _isSwitchedOn);
                ToggleButtonInteraction();
            }

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].LightOff();
            }
        }

        private void PlaySoundOnClick()
        {
            if (_playSoundOnClick)
            {
                buttonSound.Play(gameObject);
            }
        }

        /// <summary>
        /// The on button's emissive lights up and the off button's goes dark. TurnEmissiveStateOff
        /// does the reverse.
        /// </summary>
        private void TurnEmissiveStateOn()
        {
            _onSwitch.SwitchOn();
            _offSwitch.SwitchOff();
        }

        private void TurnEmissiveStateOff()
        {
            _onSwitch.SwitchOff();
            _offSwitch.SwitchOn();
        }

        /// <summary>
        /// Disables the button for the state already in effect, so a second press of the same
        /// button cannot happen.
        /// </summary>
        private void ToggleButtonInteraction()
        {
            if(_isSwitchedOn)
            {
                _onClickHandle.DisableInteraction();
                _offClickHandle.EnableInteraction();
            }
            else
            {
                _offClickHandle.DisableInteraction();
                _onClickHandle.EnableInteraction();
            }
        }
    }
}
