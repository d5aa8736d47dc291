/*
 * Deals repeated random damage to receivers inside an InstanceEventTrigger, using MEC coroutines
 * tracked per collider in a dictionary. Entering starts one damage routine per collider. Leaving
 * schedules a removal routine that, after a short grace period, drops the entry and stops both
 * routines, while re-entering first cancels that pending removal. OnDisable unsubscribes, stops
 * every routine and clears the dictionary.
 */
using GALRANIA.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

[System.Serializable]
public class DOTTriggerTarget
{
    /// <summary>
    /// Taken from the collider once at construction; it is null if the collider has no receiver.
    /// </summary>
    public IDamageReceiver damageReceiver;
    public CoroutineHandle damageRoutine;
    public CoroutineHandle killRoutine;

    public DOTTriggerTarget(Collider collider)
    {
        this.damageReceiver = collider.GetComponent<IDamageReceiver>();
    }
}

public class DamageWhileInTrigger : MonoBehaviour
{
    [SerializeField] private InstanceEventTrigger _eventTrigger;
    [SerializeField, Tooltip("Once something leaves this trigger the effect will persist this long before being removed")] 
    private float _persistsAfterLeaving = 0.2f;
    [SerializeField] private float _minDamage;
    [SerializeField] private float _maxDamage;
    [SerializeField] private float _minDamageInterval;
    [SerializeField] private float _maxDamageInterval;
    [SerializeField] private AttackerData _attackerData;

    Dictionary<Collider, DOTTriggerTarget> targets;
    
    void Awake()
    {
        this.targets = new Dictionary<Collider, DOTTriggerTarget>();
        // Replaces whatever was assigned in the Inspector with the component on this same object.
        this._eventTrigger = GetComponent<InstanceEventTrigger>();
    }

    void OnEnable()
    {
        this._eventTrigger.onEnterTrigger += this.OnEnterTrigger;
        this._eventTrigger.onExitTrigger += this.OnExitTrigger;
    }

    void OnDisable()
    {
        this._eventTrigger.onEnterTrigger -= this.OnEnterTrigger;
        this._eventTrigger.onExitTrigger -= this.OnExitTrigger;
        foreach (var targetEntry in this.targets)
        {
            var target = targetEntry.Value;
            target.damageRoutine.IsRunning = false;
            target.killRoutine.IsRunning = false;
        }
        this.targets.Clear();
    }

    void OnEnterTrigger(Collider collider)
    {
        if (!targets.ContainsKey(collider))
        {
            var newTarget = new DOTTriggerTarget(collider);
            this.targets.Add(collider, newTarget);
            newTarget.damageRoutine = Timing.RunCoroutine(_DamageRoutine(collider, newTarget));
        }
        else
        {
            // Re-entry within the grace period cancels the pending removal, so the running damage
            // routine carries on.
            this.targets[collider].killRoutine.IsRunning = false;
        }
    }

    void OnExitTrigger(Collider collider)
    {
        if (targets.ContainsKey(collider))
        {
            this.targets[collider].killRoutine = Timing.RunCoroutine(_RemoveTarget(collider));
        }
    }

    IEnumerator<float> _DamageRoutine(Collider collider, DOTTriggerTarget target)
    {
        while (true)
        {
            // Checked before each wait, so a receiver that has died is removed at the top of the
            // loop rather than hit again.
            if (target.damageReceiver.IsDead)
            {
                StopEffect(collider, target);
                yield break;
            }
            // Float Random.Range includes both ends: with intervals 0.5 and 1.5, hits land between
            // 0.5 and 1.5 seconds apart, each for a random amount between _minDamage and
            // _maxDamage.
            yield return Timing.WaitForSeconds(Random.Range(this._minDamageInterval, this._maxDamageInterval));
            target.damageReceiver.Attack(Random.Range(this._minDamage, this._maxDamage), this._attackerData);

            // Catches a target that is no longer inside and has no removal pending, and schedules
            // one.
            if (!this._eventTrigger.ContainsCollider(collider))
            {
                if (!target.killRoutine.IsRunning)
                {
                    target.killRoutine = Timing.RunCoroutine(_RemoveTarget(collider));
                }
            }
        }
    }

    IEnumerator<float> _RemoveTarget(Collider collider)
    {
        yield return Timing.WaitForSeconds(this._persistsAfterLeaving);
        // The entry may already be gone if the damage routine saw the receiver die during the
        // wait.
        if (targets.ContainsKey(collider))
        {
            var targetInfo = this.targets[collider];
            this.StopEffect(collider, targetInfo);
        }
    }

    void StopEffect(Collider collider, DOTTriggerTarget target)
    {
        // Removing the entry means a later enter event for this collider creates a fresh target
        // and a new damage routine.
        this.targets.Remove(collider);
        target.damageRoutine.IsRunning = false;
        target.killRoutine.IsRunning = false;
    }

}
