/*
 * Two-trigger trap that may force SCP-106 to teleport. Entering the prepare trigger arms the trap
 * for 2 seconds. Entering the teleport trigger while armed rolls against teleportChance, and on
 * success broadcasts SCP106TrapTriggered with teleportWall. After the first success, later
 * successes also need the cooldown timer to be done. OnChunkLoaded creates the timer and registers
 * both triggers, so it must run before any trigger fires.
 */
using MEC;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using System.Collections.Generic;
using UnityEngine;

public class SCP106Trap : MonoBehaviour, IStreamableDependent
{

    [SerializeField] LayerMask colliderTargetLayer;
    [SerializeField] EventTrigger teleportTriggerTarget;
    [SerializeField] EventTrigger prepareTeleportTrigger;
    [SerializeField] SpawnWall teleportWall;
    /// <summary>
    /// Percent chance. Random.Range(0, 100) yields 0 through 99, so 30 succeeds on 30 of 100
    /// values, 0 never succeeds and 100 or more always succeeds.
    /// </summary>
    [SerializeField] int teleportChance;
    [SerializeField] float cooldownTime;
    bool canStartTeleport = false;
    /// <summary>
    /// Before the first success, StartTeleport ignores the cooldown.
    /// </summary>
    bool hasBeenTriggered = false;

    BehaviorTimer cooldownTimer;

    public void OnChunkLoaded()
    {
        cooldownTimer = new BehaviorTimer("Cooldown timer", cooldownTime, this.gameObject);
        System.Action<Collider> trigger = (obj) =>
        {
            StartTeleport();
        };
        System.Action<Collider> unTrigger = (obj) =>
        {
        };
        System.Action<Collider> prepareTrigger = (obj) =>
        {
            canStartTeleport = true;
            // Each arming starts its own reset coroutine. Arming at 0 s and again at 1.5 s lets
            // the first coroutine disarm at 2 s, so the second arming lasts only 0.5 s.
            Timing.RunCoroutine(_ResetTeleportAfterDelay());
        };
        System.Action<Collider> prepareUntrigger = (obj) =>
        {

        };
        teleportTriggerTarget.Register(colliderTargetLayer, trigger, unTrigger);
        prepareTeleportTrigger.Register(colliderTargetLayer, prepareTrigger, prepareUntrigger);

    }

    private void StartTeleport()
    {
        if (canStartTeleport)
        {
            if (cooldownTimer.Done() || !hasBeenTriggered)
            {
                if (Random.Range(0, 100) < teleportChance)
                {
                    Debug.Log("forced 106 to teleport");
                    Messenger.Broadcast(GameEvents.SCP106TrapTriggered, teleportWall);
                    // The first success starts the cooldown timer. Later successes call Reset on
                    // it instead.
                    if (!hasBeenTriggered)
                    {
                        cooldownTimer.Start();
                        hasBeenTriggered = true;
                    }
                    else
                    {
                        cooldownTimer.Reset();
                    }
                }
                else
                {
                    Debug.Log("did not force 106 to teleport");
                }
            }
            else
            {
                Debug.Log("Is cooldown timer done? " + cooldownTimer.Done());
            }
            // Any entry while armed uses up the arming, whether the roll or the cooldown let it
            // through or not.
            canStartTeleport = false;
        }
        else
        {
            Debug.Log("did not force 106 to teleport");
        }
    }

    private IEnumerator<float> _ResetTeleportAfterDelay()
    {
        yield return Timing.WaitForSeconds(2f);
        // Clears the flag whichever arming set it.
        if (canStartTeleport == true)
        {
            canStartTeleport = false;
        }
    }
}
