/*
 * Damages every receiver standing in a trigger zone at a fixed interval. While the field is
 * enabled, the registered trigger callbacks add IDamageReceivers on entry and remove them on exit.
 * A MEC coroutine checks every frame; when the game is in progress and the 0.25 second timer is
 * done, it resets the timer and attacks each attackable receiver for 1.0, coughing for the player.
 * Dead receivers are dropped from the list, with cough and death sounds for the player. Disable
 * turns the field off, stops the coroutine and hides the fog object.
 */
using System.Collections.Generic;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using UnityEngine;
using GALRANIA.Audio;
using MEC;

public class KillField : SimpleStreamableObject
{
    public LayerMask killFieldLayers;
    public EventTrigger killFieldNotifier;
    public GameObject fogParticles;

    [SerializeField]
    private ParticleSystem[] _killFog;
    [SerializeField]
    private AttackerData _attackData;

    [SerializeField]
    private SoundEventData _coughSound;
    [SerializeField]
    private SoundEventData _deathSound;

    private BehaviorTimer killIntervalTimer;
    /// <summary>
    /// Rebuilt on every streamable enable, so receivers from an earlier enable are forgotten.
    /// </summary>
    private List<IDamageReceiver> attackables;
    /// <summary>
    /// Gates both trigger handlers; once Disable clears it, entries and exits are ignored.
    /// </summary>
    private bool fieldEnabled;
    private CoroutineHandle killRoutine;

    private void OnKillFieldEnter(Collider coll)
    {
        if (fieldEnabled)
        {
            IDamageReceiver attackable = coll.GetComponent<IDamageReceiver>();
            if (attackable != null)
            {
                // No duplicate check; a receiver entering twice is listed twice, and each exit
                // removes one occurrence.
                attackables.Add(attackable);
                Debug.Log("Adding attackable " + coll.name);
            }
        }
    }

    private void OnKillFieldExit(Collider coll)
    {
        if (fieldEnabled)
        {
            IDamageReceiver attackable = coll.GetComponent<IDamageReceiver>();
            if (attackable != null && attackables.Contains(attackable))
            {
                attackables.Remove(attackable);
                Debug.Log("Removing attackable " + coll.name);
            }
            else
            {
                Debug.LogError("Error, object is exiting kill field but never entered it.");
            }
        }
    }

    private IEnumerator<float> _ApplyDamage()
    {
        while (true)
        {
            // With the 0.25 second interval this gives about four damage ticks per second.
            if (Engine.GameInProgress && killIntervalTimer.Done())
            {
                killIntervalTimer.Reset();
                for (int i = 0; i < attackables.Count; i++)
                {
                    // A receiver that is neither attackable nor dead stays in the list and is
                    // checked again next tick.
                    if (attackables[i].CanBeAttacked)
                    {
                        attackables[i].Attack(1.0f, _attackData);

                        if (attackables[i].IsPlayer)
                        {
                            _coughSound.Play(Engine.player.gameObject);
                        }
                    }
                    else if (attackables[i].IsDead)
                    {
                        if (attackables[i].IsPlayer)
                        {
                            _coughSound.Play(Engine.player.gameObject);
                            _deathSound.Play(Engine.player.gameObject);
                        }

                        // Stepping i back after RemoveAt keeps the element that shifted into slot
                        // i from being skipped; e.g. removing index 1 of [A,B,C] moves C to 1,
                        // which is checked next.
                        attackables.RemoveAt(i);
                        i--;
                    }
                }
            }

            // A MEC yield of NegativeInfinity resumes on the next frame.
            yield return float.NegativeInfinity;
        }
    }

    public void Disable()
    {
        fieldEnabled = false;
        killRoutine.IsRunning = false;

        fogParticles.SetActive(false);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        killFieldNotifier.Register(killFieldLayers, OnKillFieldEnter, OnKillFieldExit);

        killIntervalTimer = new BehaviorTimer("Kill Field Timer", 0.25f, gameObject);
        attackables = new List<IDamageReceiver>();
        fieldEnabled = true;
        if (fieldEnabled)
        {
            killIntervalTimer.Reset();

            killRoutine = Timing.RunCoroutine(_ApplyDamage());

            for (int i = 0; i < _killFog.Length; i++)
            {
                // Play(false) starts only this particle system, not its children.
                _killFog[i].Play(false);
            }
        }
    }

    public override void OnStreamableDisable()
    {
        // Only the damage coroutine stops here; the field flag, registered callbacks and fog are
        // left as they are.
        killRoutine.IsRunning = false;
    }
}
