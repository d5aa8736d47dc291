/*
 * Marks a volume whose soundscape overrides the environmental audio while the player is inside it.
 * While streamed in, it hooks into an EventTrigger and turns enter and exit into Messenger
 * broadcasts that carry the trigger itself. The environmental audio service uses those broadcasts
 * to stack and restore soundscapes. The active flag makes enter and exit broadcasts alternate, and
 * disabling sends the exit, so a trigger that streams out is dropped from the service's stack.
 */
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
    [AddComponentMenu("GALRANIA Audio/GALRANIA Environmental Audio Trigger")]
    public class EnvironmentalAudioTrigger : SimpleStreamableObject
    {
        [SerializeField]
        SoundscapeData soundscapeData;

        [SerializeField]
        EventTrigger trigger;

        /// <summary>
        /// The keep flags tell the service to leave the matching layer as it is when this trigger's
        /// soundscape is applied.
        /// </summary>
        [SerializeField]
        bool keepRoomtone;

        [SerializeField]
        bool keepSoundscape;

        [SerializeField]
        bool keepDistantFX;

        [SerializeField]
        bool keepReverb;

        /// <summary>
        /// True between an entered broadcast and a left broadcast, so streaming in while inside and
        /// then getting a physics enter sends only one entered message.
        /// </summary>
        bool active;

        public SoundscapeData SoundscapeData => soundscapeData;
        public EventTrigger Trigger => trigger;
        public bool KeepRT => keepRoomtone;
        public bool KeepSS => keepSoundscape;
        public bool KeepDFX => keepDistantFX;
        public bool KeepRev => keepReverb;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if (trigger != null)
            {
                trigger.onEnterTrigger += OnEnterTrigger;
                trigger.onExitTrigger += OnExitTrigger;
            }
            if (trigger != null && trigger.PlayerInCollider())
            {
                HandleEnter();
            }
        }
        public override void OnStreamableDisable()
        {
            if (trigger != null)
            {
                trigger.onEnterTrigger -= OnEnterTrigger;
                trigger.onExitTrigger -= OnExitTrigger;
            }
            // Sends the left message if the trigger was active, so the service drops it when it
            // streams out with the player inside.
            HandleExit();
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
            if (!active)
            {
                Messenger.Broadcast<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerEntered, this);
                active = true;
            }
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
            if (active)
            {
                Messenger.Broadcast<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerLeft, this);
                active = false;
            }
        }
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/EnvironmentScape.png", true);
        }
    }
}
