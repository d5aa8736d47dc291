/*
 * Applies damage or an instant kill to IDamageReceiver components whose colliders touch a box
 * trigger on this object, filtered by a layer mask. In single-hit mode OnTriggerEnter hits the
 * entity once. In damage-while-in-trigger mode, entering receivers are collected in a list, and a
 * coroutine started in OnEnable and stopped in OnDisable hits them every tick until they exit or
 * die. DealDamage is the one path for every hit and counts the kills.
 */
using GALRANIA.Audio;
using GALRANIA.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackTrigger : MonoBehaviour
{
    public float damage = 10f;
    public bool instaKill = false;
    /// <summary>
    /// Passed to each receiver along with the hit, so it knows who attacked.
    /// </summary>
    [SerializeField] private AttackerData _attackerData;

    public LayerMask triggerLayers;

    /// <summary>
    /// Chooses between one hit on entry and repeated hits every tickEvery seconds while inside; it
    /// is read in OnEnable, OnTriggerEnter and OnTriggerExit.
    /// </summary>
    [SerializeField] private bool damageWhileInTrigger;
    [SerializeField] private float tickEvery = 0.25f;
    BoxCollider trigger;
    private int _entitiesKilled;
    /// <summary>
    /// Counts receivers that reported IsDead right after a hit from this trigger.
    /// </summary>
    public int entitiesKilled {get {return _entitiesKilled;}} 
    public bool playSoundOnAttack = false;
    [SerializeField] private SoundEventData attackSound;

    /// <summary>
    /// Built once in Awake from tickEvery, so changing tickEvery later does not change the tick
    /// length.
    /// </summary>
    WaitForSeconds dotTick;
    Coroutine damageRoutine;
    public bool triggerEnabled {get {return trigger.enabled;}}

    /// <summary>
    /// Receivers currently inside in damage-while-in-trigger mode; Add does not check for
    /// duplicates, and each exit removes one entry.
    /// </summary>
    List<IDamageReceiver> entitiesInTrigger;

    public void EnableTrigger()
    {
        this.trigger.enabled = true;
    }

    public void DisableTrigger()
    {
        this.trigger.enabled = false;
    }

    private void Awake()
    {
        // Reuses an existing BoxCollider or adds one, then makes it a trigger so OnTriggerEnter
        // and OnTriggerExit fire instead of physical collisions.
        trigger = Utilities.FindOrCreateComponent<BoxCollider>(this.gameObject);
        this.trigger.isTrigger = true;
        _entitiesKilled = 0;
        dotTick = new WaitForSeconds(tickEvery);
        entitiesInTrigger = new List<IDamageReceiver>();
    }

    private void OnEnable()
    {
        if (damageWhileInTrigger)
        {
            // Unity calls Awake before OnEnable, so the list and the tick already exist when the
            // coroutine starts.
            damageRoutine = StartCoroutine(DamageOverTime());
        }
    }

    private void OnDisable()
    {
        if (damageRoutine != null)
        {
            StopCoroutine(damageRoutine);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // dont let an attack be triggered during boot
        if (!Engine.GameInProgress)
        {
            return;
        }
        // Tests the other object's layer bit against the mask: for layer 8 the bit is 256, and the
        // test passes only when the mask has bit 256 set.
        if ((triggerLayers & (1 << other.gameObject.layer))
            == 1 << other.gameObject.layer)
        {
            // This is null when the collider has no receiver; DealDamage ignores null.
            IDamageReceiver hitEntity = other.GetComponent<IDamageReceiver>();
            if (damageWhileInTrigger)
            {
                entitiesInTrigger.Add(hitEntity);
            }
            else
            {
                this.DealDamage(hitEntity);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (damageWhileInTrigger)
        {
	        if ((triggerLayers & (1 << other.gameObject.layer))
	            == 1 << other.gameObject.layer)
	        {
	            IDamageReceiver hitEntity = other.GetComponent<IDamageReceiver>();
                if (hitEntity != null) 
                {
	                if (entitiesInTrigger.Contains(hitEntity))
	                {
	                    entitiesInTrigger.Remove(hitEntity);
	                }
                }
	        }
        }
    }

    /// <summary>
    /// Plays the optional sound, then either kills instantly or deals damage. It returns true and
    /// bumps the kill count only if the receiver reports IsDead afterwards. A null or unattackable
    /// receiver gives false and has no effect.
    /// </summary>
    bool DealDamage(IDamageReceiver damageReceiver)
    {
        if (damageReceiver != null && damageReceiver.CanBeAttacked)
        {
            if (this.playSoundOnAttack)
            {
                this.attackSound.Play(this.gameObject);
            }
            if (instaKill)
            {
                Debug.Log("Trying to insta kill " + damageReceiver.Name);
                damageReceiver.InstaKill(_attackerData);
            }
            else
            {
                Debug.Log("Trying to attack " + damageReceiver.Name);
                damageReceiver.Attack(damage, _attackerData);
            }
            if (damageReceiver.IsDead)
            {
                Debug.Log("Killed entity " + damageReceiver.Name);
                _entitiesKilled++;
                return true;
            }
            return false;
        }
        return false;
    }

    IEnumerator DamageOverTime()
    {
        while (true)
        {
            // Walks backwards so that removing a dead entry does not shift the entries still to be
            // visited.
            for (var i = entitiesInTrigger.Count - 1; i >= 0 ; i--)
            {
                if (this.DealDamage(entitiesInTrigger[i]))
                {
                    entitiesInTrigger.Remove(entitiesInTrigger[i]);
                }
            }

            // Waits the cached tick before the next pass; with tickEvery 0.25, each receiver
            // inside is hit four times a second.
            yield return dotTick;
        }
    }
}
