/*
 * Drives the SCP-173 music from sightings. When a player-owned LookDetector spots the LookObject,
 * the global mix parameter is set to 1, and the sting and looping tension cues start on this
 * object once per sighting cycle. A BlinkSystemDisabled broadcast sets the parameter back to 0,
 * stops the tension cue by its key and clears stingPlayed, so the next sighting plays both cues
 * again.
 */
using GALRANIA.Audio;
using GALRANIA.LookObjects;
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class SCP173MusicControl : MonoBehaviour
    {
        [SerializeField] private MusicCueData spottedSting;
        [SerializeField] private LookObject lookObject;
        [SerializeField] private MusicCueData tensionLoop;
        [SerializeField] private string global173MixParameter;

        private bool stingPlayed;


        public void Awake()
        {
            lookObject.onSpotted += Spotted173;
            Messenger.AddListener(GameEvents.BlinkSystemDisabled, PlayerForgot173);
        }

        public void OnDestroy()
        {
            lookObject.onSpotted -= Spotted173;
            Messenger.RemoveListener(GameEvents.BlinkSystemDisabled, PlayerForgot173);
        }

        private void Spotted173(LookDetector detector)
        {
            // Sightings by non-player detectors change nothing.
            if(detector.isPlayer)
            {
                // Set on every player sighting, even when stingPlayed keeps the cues from
                // restarting.
                GameServices.musicController.SetGlobalParameter(global173MixParameter, 1);
                PlaySounds();
            }
        }

        private void PlayerForgot173()
        {
            GameServices.musicController.SetGlobalParameter(global173MixParameter, 0);
            // Only the tension cue is stopped, and only if its key matches the "173tension" key
            // used in PlaySounds.
            GameServices.musicController.StopCue("173tension");
            stingPlayed = false;
        }

        private void PlaySounds()
        {
            if(!stingPlayed)
            {
                // Set before the cues start, so further sightings in the same cycle skip both
                // PlayCue calls.
                stingPlayed = true;
                GameServices.musicController.PlayCue("173sting", spottedSting, gameObject);
                GameServices.musicController.PlayCue("173tension", tensionLoop, gameObject);
            }
        }
    }
}
