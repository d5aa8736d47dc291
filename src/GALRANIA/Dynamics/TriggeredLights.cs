/*
 * Switches a group of lights on when the trigger becomes occupied and off when it empties. Each
 * switch plays an optional sound and saves the on/off flag under a key built from the object's
 * serialized ID.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Streaming;

namespace GALRANIA.Dynamics
{
    
    [RequireComponent(typeof(SerializedIDComponent))]
    public class TriggeredLights : SimpleStreamableObject
    {
        [SerializeField] private EventTrigger _eventTrigger;

        [SerializeField] private SerializedIDComponent _id;

        private string SAVE_KEY => "TriggeredLights_" + _id.id + "_isSwitchedOn";

        [SerializeField] private List<ToggleableLight> lightBulbs;

        [SerializeField] private SoundEventData _onSound;
        [SerializeField] private SoundEventData _offSound;
        
        [SerializeField] private bool _playSoundLightsOn = true;
        [SerializeField] private bool _playSoundLightsOff = true;

        private bool _isSwitchedOn = false;

        /// <summary>
        /// The saved flag is read into _isSwitchedOn, and every bulb is reset to its default state
        /// when the chunk loads.
        /// </summary>
        public override void OnChunkLoaded()
        {
            _isSwitchedOn = GameServices.gameSaver.cachedFile.Load<bool>(SAVE_KEY, _isSwitchedOn);
            
            _eventTrigger.onEnterTrigger += HandleEnter;
            _eventTrigger.onExitTrigger += HandleExit;

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].DefaultLightState();
            }
        }

        /// <summary>
        /// Acts only when the trigger's count is exactly 1. Further entries while the trigger is
        /// occupied don't trigger again.
        /// </summary>
        private void HandleEnter(Collider other)
        {
            if (_eventTrigger.GetNumObjectsInCollider() == 1)
            {
                TurnLightBulbOn(other);
            }
        }

        /// <summary>
        /// Acts only once the trigger reports no objects. An exit that leaves others inside keeps
        /// the lights on.
        /// </summary>
        private void HandleExit(Collider other)
        {
            if (_eventTrigger.GetNumObjectsInCollider() < 1)
            {
                TurnLightBulbOff(other);
            }
        }

        /// <summary>
        /// The sound plays first, then the flag is saved, then every bulb is switched.
        /// </summary>
        private void TurnLightBulbOn(Collider other)
        {
            PlaySoundLightsOn();
            _isSwitchedOn = true;
            GameServices.gameSaver.cachedFile.Save<bool>(SAVE_KEY, _isSwitchedOn);

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].LightOn();
            }
        }

        private void TurnLightBulbOff(Collider other)
        {
            PlaySoundLightsOff();
            _isSwitchedOn = false;
            GameServices.gameSaver.cachedFile.Save<bool>(SAVE_KEY, _isSwitchedOn);

            for (int i = 0; i < lightBulbs.Count; i++)
            {
                lightBulbs[i].LightOff();
            }
        }

        /// <summary>
        /// _playSoundLightsOn and _playSoundLightsOff silence only the sounds. The lights and the
        /// save still change.
        /// </summary>
        private void PlaySoundLightsOn()
        {
            if (_playSoundLightsOn)
            {
                _onSound.Play(gameObject);
            }
        }

        private void PlaySoundLightsOff()
        {
            if (_playSoundLightsOff)
            {
                _offSound.Play(gameObject);
            }
        }
        
    }
}
