/*
 * Sets a parameter on one sound emitter's event the first time the player enters a trigger volume.
 * It records that in the save file, so the change is not repeated on later visits or after
 * loading. The saved flag is read each time the object streams in, before the handlers are hooked
 * up, so a player already inside does not trigger it again after a load. The save key is built
 * from the ID component, so each placed trigger keeps its own record.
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
    public class SS2RadioTrigger : SimpleStreamableObject
    {
        /// <summary>
        /// The key is "TriggeredParameter_ " followed by the ID; if this format changes, records
        /// saved under the old format will no longer be found.
        /// </summary>
        private string triggeredSaveKey => $"TriggeredParameter_ {_id.id}";
        [SerializeField]
        [ParamRef]
        private string parameter;

        [SerializeField]
        private float value;

        [SerializeField]
        private SoundEmitterUniversal emitter;

        [SerializeField]
        private EventTrigger trigger;

        [SerializeField]
        private SerializedIDComponent _id;

        /// <summary>
        /// Loaded from save data on enable and set on the first enter; once it is true, enters do
        /// nothing.
        /// </summary>
        bool hasTriggered;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            TriggeredSoundSaveData data = GameServices.gameSaver.cachedFile.Load<TriggeredSoundSaveData>(
            triggeredSaveKey);
            // With no saved record, the flag keeps its current value.
            if (data != null)
            {
                hasTriggered = data.hasTriggered;
            }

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
        }


        void OnEnterTrigger(Collider collider)
        {
            if (collider.IsColliderPlayer())
            {
                HandleEnter();
            }
        }
        void HandleEnter()
        {
            if (!hasTriggered)
            {
                // The flag and the save record are written before the parameter changes, so the
                // trigger fires at most once, even across reloads.
                hasTriggered = true;
                GameServices.gameSaver.cachedFile.Save<TriggeredSoundSaveData>(triggeredSaveKey,
                new TriggeredSoundSaveData { hasTriggered = true });
                emitter.SoundEvent.SetParameter(parameter, value, false);
            }
        }
        void OnExitTrigger(Collider collider)
        {
            if (collider.IsColliderPlayer())
            {
                HandleExit();
            }
        }
        void HandleExit()
        {

        }
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/GlobalParameterTrigger.png", true);
        }
    }
}
