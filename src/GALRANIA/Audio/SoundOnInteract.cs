/*
 * Plays a sound event when a linked clickable object is clicked, with optional volume and
 * attenuation overrides applied after each play. The click handler is attached when the streamable
 * parent enables the object, and it is removed and the sound stopped when the object is disabled.
 */
using UnityEngine;
using GALRANIA.Messages;
using GALRANIA.Utils;
using DG.Tweening;
using System;
using GALRANIA.Streaming;



namespace GALRANIA.Audio
{
    //Use to trigger sound events when the player interacts with an interactable object;
    [AddComponentMenu("GALRANIA Audio/GALRANIA Sound on Interact")]
    public class SoundOnInteract : SimpleStreamableObject
    {
        public SoundEventData SoundEvent => _soundEvent;
        [SerializeField]
        private SoundEventData _soundEvent;
        [SerializeField]
        private bool overrideVolume;
        [SerializeField]
        [Range(-80f,0f)]
        private float volumeInDecibels;

        [SerializeField]
        private bool overrideAttenuation;
        [SerializeField]
        [Range(0f,10000f)]
        private float overrideMinDistance = -1;
        [SerializeField]
        [Range(0f,10000f)]
        private float overrideMaxDistance = -1;
        [SerializeField]
        private ClickableObject clickableObject;


        /// <summary>
        /// Maps -80..0 dB linearly onto 0..1, so -40 dB gives 0.5.
        /// </summary>
        private float volumeInPercent => (volumeInDecibels + 80f) / 80f;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if(clickableObject != null)
            {
                clickableObject.onClick += Play;
            }
        }

        public override void OnStreamableDisable()
        {
            if (clickableObject != null)
            {
                // Removing the handler keeps a click on a streamed-out object from playing a
                // sound.
                clickableObject.onClick -= Play;
            }
            
            Stop();
        }

        public void Play()
        {
            // Clicks while the event is playing and not paused are ignored, so rapid clicks do not
            // restart it.
            if(_soundEvent.IsPlaying() && !_soundEvent.IsPaused())
            {
                return;
            }

            _soundEvent.Play(gameObject, false);
            if(overrideVolume)
            {
                _soundEvent.SetVolume(volumeInPercent);
            }
            if(overrideAttenuation)
            {
                _soundEvent.SetMinDistance(overrideMinDistance);
                _soundEvent.SetMaxDistance(overrideMaxDistance);
            }
        }

        public void Stop()
        {
            _soundEvent.Stop(true);
        }
    }
}
