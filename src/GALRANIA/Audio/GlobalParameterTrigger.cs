/*
 * Sets an FMOD Studio global parameter to a fixed value while the player is inside a trigger
 * volume and restores the earlier value on exit. The value read on the first enter is kept in
 * originalValue, and entered records that a restore is pending, so disabling while the player is
 * inside restores the parameter too. The two seek-speed flags separately choose whether setting
 * and restoring jump at once or move at the parameter's seek speed.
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
    [AddComponentMenu("GALRANIA Audio/GALRANIA Global Parameter Trigger")]
    public class GlobalParameterTrigger : SimpleStreamableObject
    {
        [SerializeField]
        [ParamRef]
        private string parameter;

        [SerializeField]
        private float value;

        [SerializeField]
        private EventTrigger trigger;

        [SerializeField]
        private bool ignoreSeekSpeed;

        [SerializeField]
        private bool ignoreSeekSpeedOnReset;

        /// <summary>
        /// Parameter value read on entry and written back on exit.
        /// </summary>
        float originalValue;
        bool entered;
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
            // Restores only if an enter was applied, so streaming out while the player is outside
            // leaves the parameter alone.
            if (entered)
            {
                HandleExit();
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
            // The value is saved only on the first enter, so a second enter without an exit, as
            // when the zone streams in around the player, keeps the value to restore.
            if (!entered)
            {
                RuntimeManager.StudioSystem.getParameterByName(parameter, out originalValue);
            }
            RuntimeManager.StudioSystem.setParameterByName(parameter, value, ignoreSeekSpeed);
            entered = true;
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
            RuntimeManager.StudioSystem.setParameterByName(parameter, originalValue, ignoreSeekSpeedOnReset);
            entered = false;
        }
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/GlobalParameterTrigger.png", true);
        }
    }
}
