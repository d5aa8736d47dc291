/*
 * Starts and stops a list of sound events together as the player enters and leaves one trigger
 * volume. While the streaming system has the object enabled, it listens to the trigger's enter and
 * exit events. If the player is already inside when it streams in, it starts the sounds at once.
 * Playback and stopping run as MEC coroutines that handle one emitter per frame and skip entries
 * with no playback object. In the editor it draws its own icon plus linked icons at each grouped
 * emitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using FMODUnity;
using FMOD.Studio;
using MEC;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
namespace GALRANIA.Audio
{
    [AddComponentMenu("GALRANIA Audio/GALRANIA Area Sound Group")]
    public class AreaSoundGroup : SimpleStreamableObject
    {
        /// <summary>
        /// Sound events handled as a group; entries whose PlaybackObject is null are skipped both
        /// at runtime and when drawing gizmos.
        /// </summary>
        [SerializeField]
        private List<SoundEventData> emitters = new List<SoundEventData>();

        [SerializeField]
        private EventTrigger trigger;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if (trigger != null)
            {
                trigger.onEnterTrigger += OnEnterTrigger;
                trigger.onExitTrigger += OnExitTrigger;
            }
            // Covers the player already standing in the volume when the object streams in, since
            // no enter event fires in that case.
            if (trigger != null && trigger.PlayerInCollider())
            {
                HandleEnter();
            }
        }
        /// <summary>
        /// Removes only the handlers added in OnStreamableEnable, so enable and disable must come
        /// in pairs or a handler would be added twice.
        /// </summary>
        public override void OnStreamableDisable()
        {
            if (trigger != null)
            {
                trigger.onEnterTrigger -= OnEnterTrigger;
                trigger.onExitTrigger -= OnExitTrigger;
            }
        }
        void OnEnterTrigger(Collider other)
        {
            if (other.IsColliderPlayer())
            {
                HandleEnter();
            }
        }
        void HandleEnter()
        {
            MEC.Timing.RunCoroutine(_PlaySounds());
        }
        void OnExitTrigger(Collider other)
        {
            if (other.IsColliderPlayer())
            {
                HandleExit();
            }
        }
        void HandleExit()
        {
            MEC.Timing.RunCoroutine(_StopSounds());
        }
        IEnumerator<float> _PlaySounds()
        {
            foreach (SoundEventData sound in emitters)
            {
                if (sound.PlaybackObject != null)
                {
                    sound.Play();
                    // Waits a frame after each started sound, so a group of N valid emitters takes
                    // N frames to start instead of starting all in one frame.
                    yield return float.NegativeInfinity;
                }
            }
        }
        IEnumerator<float> _StopSounds()
        {
            foreach (SoundEventData sound in emitters)
            {
                if (sound.PlaybackObject != null)
                {
                    sound.Stop();
                    // Stopping is spread over frames the same way as starting, one valid emitter
                    // per frame.
                    yield return float.NegativeInfinity;
                }
            }
        }


        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/AreaSoundGroup.png", true);
            foreach (SoundEventData sound in emitters)
            {
                if (sound.PlaybackObject != null)
                {
                    Gizmos.DrawIcon(sound.PlaybackObject.transform.position, "CBComponents/SoundEmitterGrouped.png", true);
                }
            }
        }
        /// <summary>
        /// When the group is selected, grey lines run from it to each member emitter to show which
        /// ones belong to it.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.grey;
            foreach (SoundEventData sound in emitters)
            {
                if (sound.PlaybackObject != null)
                {
                    Gizmos.DrawLine(transform.position, sound.PlaybackObject.transform.position);
                }
            }
        }
    }
}
