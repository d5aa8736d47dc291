/*
 * Plays an FMOD mixer snapshot through the audio controller while the player is inside a trigger
 * volume. It stops the snapshot on exit or when the object streams out. The controller fills
 * snapshotID when the snapshot starts, and the same ID is passed back to stop that instance. Paths
 * that do not start with "snapshot:" are not played.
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
    [AddComponentMenu("GALRANIA Audio/GALRANIA Mixer Snapshot Trigger")]
    public class MixerSnapshotTrigger : SimpleStreamableObject
    {
        bool incorrectPath
        {
            get
            {
                return !snapshotPath.StartsWith("snapshot:");
            }
        }

        [SerializeField]
        [EventRef]
        private string snapshotPath;

        [SerializeField]
        private EventTrigger trigger;

        /// <summary>
        /// Handle filled in by PlaySnapshot through ref and later given to StopSnapshot; each enter
        /// can overwrite it.
        /// </summary>
        SerializedID snapshotID;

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
            // Stops the snapshot on streaming out, so it does not keep playing while the player is
            // elsewhere.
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
            if (snapshotPath.StartsWith("snapshot:"))
            {
                GameServices.audioController.PlaySnapshot(snapshotPath, ref snapshotID);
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
            GameServices.audioController.StopSnapshot(snapshotID);
        }
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/SnapshotTrigger.png", true);
        }
    }
}
