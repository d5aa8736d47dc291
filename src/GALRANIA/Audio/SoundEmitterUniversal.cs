/*
 * Plays a sound event from a streamed object, either as ambience when its streamable parent
 * enables it or when the player enters or exits a linked trigger volume. Triggered emitters store
 * a has-triggered flag in the game save under a key built from the object's serialized id, so a
 * trigger-once sound stays silent after a reload. Repetition modes set how long must pass before
 * the next play: almost no time, a fixed minDelay, or a random time between minDelay and maxDelay.
 * OnStreamableEnable attaches the trigger handlers and OnStreamableDisable removes them and stops
 * the sound.
 */
using UnityEngine;
using GALRANIA.Messages;
using GALRANIA.Utils;
using System;
using System.Collections.Generic;
using Rewired;
using MEC;
using GALRANIA.Streaming;

namespace GALRANIA.Audio
{
    [AddComponentMenu("GALRANIA Audio/GALRANIA Universal Sound Emitter")]
    [RequireComponent(typeof(SerializedIDComponent))]
    public class SoundEmitterUniversal : SimpleStreamableObject
    {      
        public SoundEventData SoundEvent => _soundEvent;
        [SerializeField]
        private SoundEventData _soundEvent;
        /// <summary>
        /// The volume and attenuation overrides are applied to the event right after each Play
        /// call.
        /// </summary>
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
        private bool playUponLoad = true;
        [SerializeField]
        private bool dontRestartIfAlreadyPlaying = true;

        [SerializeField]
        private EmitterType type;
        [SerializeField]
        private EventTrigger trigger;
        [SerializeField]
        private SoundTriggerType triggerEvent;
        [SerializeField]
        private bool preloadSamples;
        [SerializeField]
        private TriggerRepetition repetitionBehaviour;
        [SerializeField]
        private SerializedIDComponent _id;
        /// <summary>
        /// In seconds: minDelay alone is the wait in waitForSetInterval mode, and the two together
        /// bound the random wait in waitForRandomInterval mode.
        /// </summary>
        [SerializeField]
        [Range(0, 600f)] private float minDelay;
        [SerializeField]
        [Range(0, 600f)] private float maxDelay;

        private enum EmitterType
        {
            ambient,
            triggered
        }

        private enum SoundTriggerType
        {
            triggerOnEnter,
            triggerOnExit
        }

        private enum TriggerRepetition
        {
            alwaysTrigger,
            triggerOnce,
            waitForSetInterval,
            waitForRandomInterval
        }

        /// <summary>
        /// hasTriggered is loaded from and saved to the game save, while lastTriggerTime and
        /// nextTriggerDelay live only in memory, so after a reload the first repeat is measured
        /// from a start time of zero.
        /// </summary>
        private bool hasTriggered = false;
        private float lastTriggerTime = 0;
        private float nextTriggerDelay;

        /// <summary>
        /// Targets for the out parameters in the gizmo drawing, filled from the event description
        /// each time the object is selected.
        /// </summary>
        private float minDistance;
        private float maxDistance;
        private float soundSize;

        /// <summary>
        /// Maps the -80..0 dB slider linearly onto 0..1: -80 gives 0, -20 gives 0.75 and 0 gives 1.
        /// </summary>
        private float volumeInPercent => (volumeInDecibels + 80f) / 80f;
        private bool isTriggered => type == EmitterType.triggered;
        private bool triggeringOnce => repetitionBehaviour == TriggerRepetition.triggerOnce;
        private bool triggeringAlways => repetitionBehaviour == TriggerRepetition.alwaysTrigger;
        private bool triggeringSetInterval => repetitionBehaviour == TriggerRepetition.waitForSetInterval;
        private bool triggeringRandomInterval => repetitionBehaviour == TriggerRepetition.waitForRandomInterval;
        private bool triggeringDelay => triggeringSetInterval || triggeringRandomInterval;
        private bool triggeringMultiple => !triggeringOnce;

        /// <summary>
        /// The key holds the serialized id, so each emitter keeps its own has-triggered state.
        /// </summary>
        private string triggeredSaveKey => "SoundEmitterTriggered_ " + _id.id;
        private bool hasPlaybackObject => _soundEvent.PlaybackObject != null;

        MEC.CoroutineHandle loadingHandle;

        private void Reset()
        {
            // Makes sure the id component exists when this component is first added in the editor.
            _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
        }

        private void Awake()
        {
            // Samples are requested once in Awake, ahead of the first play.
            if (preloadSamples)
            {
                _soundEvent.PreloadSamples();
            }
        }

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            switch(type)
            {
                case EmitterType.ambient:
                    // Ambient emitters start only here, on each stream enable, and only when
                    // playUponLoad is set.
                    if (playUponLoad)
                    {
                        Play();
                    }
                    break;
                case EmitterType.triggered:
                    // When no save data exists, hasTriggered keeps its current value.
                    TriggeredSoundSaveData loadedData = GameServices.gameSaver.cachedFile.Load<TriggeredSoundSaveData>(triggeredSaveKey, null);
                    if(loadedData != null)
                    {
                        hasTriggered = loadedData.hasTriggered;
                    }

                    if(trigger != null)
                    {
                        trigger.onEnterTrigger += OnEnterTrigger;
                        trigger.onExitTrigger += OnExitTrigger;
                    }

                    // Seeds the first repeat wait with minDelay for a set interval and otherwise a
                    // random value between minDelay and maxDelay, for example 7.3 for bounds of 5
                    // and 10.
                    nextTriggerDelay = triggeringSetInterval ? minDelay : UnityEngine.Random.Range(minDelay, maxDelay);

                    if (trigger != null && trigger.PlayerInCollider()) //Player can still be in trigger when object is loaded
                    {
                        // HandleEnter is called directly here with a null collider, which it does
                        // not read.
                        HandleEnter(null);
                    }
                    break;
            }
        }

        IEnumerator<float> PlayWhenFinishedLoading()
        {
            while(Engine.GameState == GameState.loading)
            {
                yield return Timing.WaitForOneFrame;
            }

            Play();
        }

        public override void OnStreamableDisable()
        {
            Timing.KillCoroutines(loadingHandle);
            Stop();

            // Removing the handlers here pairs with the subscriptions in OnStreamableEnable, so
            // repeated enable and disable cycles do not stack handlers.
            if (trigger != null)
            {
                trigger.onEnterTrigger -= OnEnterTrigger;
                trigger.onExitTrigger -= OnExitTrigger;
            }
        }

        void OnEnterTrigger(Collider collider)
        {
            // Only the player's collider counts, and any other collider entering the volume is
            // ignored.
            if(Utilities.IsColliderPlayer(collider))
            {
                HandleEnter(collider);
            }
        }

        void HandleEnter(Collider collider)
        {
            if (triggerEvent == SoundTriggerType.triggerOnEnter)
            {
                // Fires on the first trigger and, unless set to trigger once, again once more than
                // nextTriggerDelay seconds have passed since the last play.
                if (!hasTriggered || (triggeringMultiple && Time.time - lastTriggerTime > nextTriggerDelay))
                {
                    // The first play is saved at once, so a trigger-once emitter stays silent in
                    // later sessions.
                    if(!hasTriggered)
                    {
                        hasTriggered = true;
                        TriggeredSoundSaveData data = new TriggeredSoundSaveData(){hasTriggered = true};
                        GameServices.gameSaver.cachedFile.Save<TriggeredSoundSaveData>(triggeredSaveKey, data);
                    }
                    lastTriggerTime = Time.time;
                    // Sets the wait before the next repeat: 0.01 s for alwaysTrigger, minDelay for
                    // a set interval, and otherwise a random value. Random mode with bounds 5 and
                    // 10 might pick 7.3, so re-entering 4 s later does nothing.
                    nextTriggerDelay = triggeringAlways ? 0.01f : triggeringSetInterval ? minDelay : UnityEngine.Random.Range(minDelay, maxDelay);
                    Play();
                }
            }
        }

        void OnExitTrigger(Collider collider)
        {
            if (Utilities.IsColliderPlayer(collider))
            {
                HandleExit(collider);
            }
        }

        void HandleExit(Collider collider)
        {
            // Works like HandleEnter but fires when the player leaves the volume, and it shares
            // the same flag, save key and timing fields.
            if (triggerEvent == SoundTriggerType.triggerOnExit)
            {
                if (!hasTriggered || (triggeringMultiple && Time.time - lastTriggerTime > nextTriggerDelay))
                {
                    if(!hasTriggered)
                    {
                        hasTriggered = true;
                        TriggeredSoundSaveData data = new TriggeredSoundSaveData(){hasTriggered = true};
                        GameServices.gameSaver.cachedFile.Save<TriggeredSoundSaveData>(triggeredSaveKey, data);
                    }
                    lastTriggerTime = Time.time;
                    nextTriggerDelay = triggeringAlways ? 0.01f : triggeringSetInterval ? minDelay : UnityEngine.Random.Range(minDelay, maxDelay);
                    Play();
                }
            }
        }

        public void Play()
        {
            if(dontRestartIfAlreadyPlaying)
            {
                // With dontRestartIfAlreadyPlaying set, a call while the event is playing and not
                // paused is ignored, and a paused event is played again.
                if(_soundEvent.IsPlaying() && !_soundEvent.IsPaused())
                {
                    return;
                }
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

        private void OnDrawGizmos()
        {
            // The icon sits on the playback object when the event has one and on this transform
            // otherwise, and its image shows whether the emitter is triggered.
            Gizmos.DrawIcon(hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position, isTriggered ? "CBComponents/SoundEmitterTriggered.png" : "CBComponents/SoundEmitter.png");
        }

        private void OnDrawGizmosSelected()
        {
            // Only a valid event description can be queried, and without one no attenuation
            // spheres are drawn.
            if(_soundEvent.EventDescription.isValid())
            {
                _soundEvent.EventDescription.getMinimumDistance(out minDistance);
                _soundEvent.EventDescription.getMaximumDistance(out maxDistance);
                _soundEvent.EventDescription.getSoundSize(out soundSize);

                Gizmos.color = Color.white;
                // White marks the minimum distance, grey the maximum and cyan the sound size; with
                // overrideAttenuation set, the override values replace the event's minimum and
                // maximum.
                Gizmos.DrawWireSphere(hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position, overrideAttenuation ? overrideMinDistance : minDistance);
                Gizmos.color = Color.grey;
                Gizmos.DrawWireSphere(hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position, overrideAttenuation ? overrideMaxDistance : maxDistance);
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position, soundSize);
            }
        }
    }
}
