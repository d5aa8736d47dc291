/*
 * Runs a streamed hazard that counts colliders in a warn zone and an attack zone. It shows charge
 * particles while anything is in warn range and fires a timed kill field when anything is in
 * attack range. Three shared state-store flags drive it: one locks or unlocks an office door, one
 * switches the gate off, and one selects the overcharged phase with its own timings, particles and
 * sounds. OnFirstLoad must fetch those flags before OnStreamableEnable subscribes to them, and
 * OnChunkLoaded applies their values and registers the zone callbacks. Update polls the counts
 * only after the game-load callback sets isInitialized, and each attack runs as a MEC coroutine
 * guarded by the attacking flag.
 */
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.GameData;
using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.Serialization;

public class TeslaGate : SimpleStreamableObject
{
    [SerializeField]
    private LayerMask teslaTargetLayers;

    /// <summary>
    /// Set by TurnOffGates and cleared by TurnOnGates; while true, the zone enter and exit
    /// callbacks return early and Update does nothing.
    /// </summary>
    private bool gatesTurnedOff = false;
    /// <summary>
    /// Set by HandleTeslaGateOvercharge; inside _Attack it picks the overcharged particle system,
    /// the phase sound parameter and the power-switch sounds.
    /// </summary>
    private bool gatesOvercharged = false;

    [SerializeField]
    private EventTrigger notifyWarnRange = null;

    [SerializeField]
    private EventTrigger notifyAttackRange = null;

    [FormerlySerializedAs("killField")] [SerializeField]
    private AttackTrigger _attackTrigger = null;

    [SerializeField]
    private ParticleSystem chargeParticles = null;

    [SerializeField]
    private ParticleSystem attackParticles = null;

    [SerializeField] private ParticleSystem overchargedAttackParticles = null;
    [SerializeField]
    private WarningLight _enabledWarningLight;

    /// <summary>
    /// ParticleSystem modules are struct handles onto the live system, so writing to these cached
    /// copies later still changes the particles.
    /// </summary>
    private ParticleSystem.EmissionModule attackEmission;
    private ParticleSystem.EmissionModule overchargedAttackEmission;

    private float _particlesDuration = 0.5f;
    /// <summary>
    /// Working timings keep these defaults only until HandleTeslaGateOvercharge copies in the phase
    /// 1 or phase 2 set on chunk load.
    /// </summary>
    private float _cooldownDuration = 1f;
    private float _killFieldDuration = 0.5f;
    private float _fireDelay;

    /// <summary>
    /// HandleTeslaGateOvercharge copies the phase 1 values into the working fields when not
    /// overcharged, and the phase 2 values when overcharged.
    /// </summary>
    [SerializeField] private float phase1CooldownDuration;
    [SerializeField] private float phase1KillFieldDuration;
    [SerializeField] private float phase1FireDelay;
    [SerializeField] private float phase2CooldownDuration;
    [SerializeField] private float phase2KillFieldDuration;
    [SerializeField] private float phase2FireDelay;
    
    [SerializeField]
    private SoundEventData teslaGateIdle;
    [SerializeField]
    private string teslaGateParameter;
    [SerializeField]
    private SoundEventData teslaGateShock; // Event used to play teslaGateShock. If nothing is provided, does not play anything.
    [SerializeField]
    private SoundEventData teslaGatePowerChange; // Event used to play power off sound. If nothing is provided, does not play anything.
    [SerializeField]
    private string teslaGatePowerParameter;
    [SerializeField]
    private SoundEventData teslaGateShockAlarm; // Event used to play power off sound. If nothing is provided, does not play anything.
        
    /// <summary>
    /// True from the frame an attack starts until _Attack finishes its cooldown. It blocks new
    /// attacks and stops CheckWarnRange from switching particles, so the attack coroutine alone
    /// drives them.
    /// </summary>
    private bool attacking = false;

    /// <summary>
    /// Counts rise on enter and fall on exit, clamped at zero. Kills lower them after an attack,
    /// and UpdateTriggerZones overwrites them with the triggers' own counts.
    /// </summary>
    private int objectsInAttackRange = 0;
    private int objectsInWarnRange = 0;

    private ParticleSystem.MainModule teslaParticlesMain;
    private ParticleSystem.EmissionModule chargeEmission;
    private ParticleSystem.VelocityOverLifetimeModule teslaVelocity;
    /// <summary>
    /// Velocity x multiplier read once on enable, so EnableChargeParticles can restore the warning
    /// look each time it runs.
    /// </summary>
    private float warningXModifier;
    private float chargeSoundWait;

    private CoroutineHandle attackRoutine;

    /// <summary>
    /// Stays false until the game-load callback fires and is reset on disable, so Update never
    /// polls the zones during loading.
    /// </summary>
    private bool isInitialized = false;

    [SerializeField]
    private Door teslaOfficeDoor;

    private StateVariable<bool> teslaOfficesOpened;
    private StateVariable<bool> teslaGatesTurnedOff;
    private StateVariable<bool> teslaGatesOvercharged;
    
    /// <summary>
    /// Fetches the three shared flags once. OnStreamableEnable and OnChunkLoaded use them without
    /// null checks, so this must run first.
    /// </summary>
    public override void OnFirstLoad(IStreamableParent parent)
    {
        teslaOfficesOpened = GameServices.stateStore.GetBool("teslaOfficesOpened");
        teslaGatesTurnedOff = GameServices.stateStore.GetBool("teslaGatesTurnedOff");
        teslaGatesOvercharged = GameServices.stateStore.GetBool("teslaGatesOvercharged");
    }

    /// <summary>
    /// Caches the particle modules and starts with every particle system off and the kill field
    /// down, then subscribes to the three flags. OnStreamableDisable removes the same handlers, so
    /// repeated enables do not stack them.
    /// </summary>
    public override void OnStreamableEnable(IStreamableParent parent)
    {
        _attackTrigger.DisableTrigger();
        teslaParticlesMain = chargeParticles.main;
        chargeEmission = chargeParticles.emission;
        teslaVelocity = chargeParticles.velocityOverLifetime;
        chargeEmission.enabled = false;
        warningXModifier = teslaVelocity.xMultiplier;
        attackEmission = attackParticles.emission;
        overchargedAttackEmission = overchargedAttackParticles.emission;
        attackEmission.enabled = false;
        overchargedAttackEmission.enabled = false;
        DisableAttackParticles();
        DisableOverchargeAttackParticles();
        
        teslaOfficesOpened.onVariableChanged += OnTeslaOfficeChange;
        teslaGatesTurnedOff.onVariableChanged += OnTeslaGateOperationalChange;
        teslaGatesOvercharged.onVariableChanged += OnTeslaGateOverchargeChange;
    }
    
    public override void OnChunkLoaded()
    {
        // Without both zone triggers nothing is registered and isInitialized stays false, so the
        // gate stays inert.
        if (notifyAttackRange == null || notifyWarnRange == null)
        {
            Debug.LogError("Error, tesla gate will not function as one or more of the triggers is offline.");
            return;
        }

        // The current flag values are applied before the zone callbacks are registered. Turning
        // the gate on here already counts the zones and starts the charge particles.
        HandleTeslaOfficeDoor(teslaOfficesOpened.Get());
        HandleTeslaGateEnabled(teslaGatesTurnedOff.Get());
        HandleTeslaGateOvercharge(teslaGatesOvercharged.Get());
        
        notifyAttackRange.Register(teslaTargetLayers, OnAttackTriggerEnter, OnAttackTriggerExit);
        notifyWarnRange.Register(teslaTargetLayers, OnWarnTriggerEnter, OnWarnTriggerExit);

        chargeSoundWait = 0.75f;

        // Takes the counts straight from the triggers, so colliders already inside at registration
        // are included.
        UpdateTriggerZones();

        StartSounds();

        GameLoadCallback callback = new GameLoadCallback();
        callback.WaitForGameLoad(() =>
        {
            isInitialized = true;
        });
    }

    private void OnWarnTriggerEnter(Collider obj)
    {
        if (gatesTurnedOff)
        {
            return;
        }
        Debug.Log("Object entering warning range.");
        objectsInWarnRange++;
    }

    private void OnWarnTriggerExit(Collider obj)
    {
        if (gatesTurnedOff)
        {
            return;
        }
        Debug.Log("Object exiting warning range.");
        objectsInWarnRange--;
        // Clamped so an exit without a matching enter, such as one for a collider that entered
        // while the gate was off, cannot drive the count below zero.
        objectsInWarnRange = (objectsInWarnRange < 0 ? 0 : objectsInWarnRange);
    }

    private void OnAttackTriggerEnter(Collider obj)
    {
        if (gatesTurnedOff)
        {
            return;
        }
        Debug.Log("Object entering attack range.");
        objectsInAttackRange++;
    }

    private void OnAttackTriggerExit(Collider obj)
    {
        if (gatesTurnedOff)
        {
            return;
        }
        objectsInAttackRange--;
        objectsInAttackRange = (objectsInAttackRange < 0 ? 0 : objectsInAttackRange);
        Debug.Log("Object exiting attack range.");
    }

    /// <summary>
    /// Leaves the gate idle and quiet for the next enable: the kill field is down, every particle
    /// system and sound is stopped, the attack ends and both counts are zero.
    /// </summary>
    public override void OnStreamableDisable()
    {
        if (_attackTrigger.triggerEnabled)
        {
            _attackTrigger.DisableTrigger();
        }

        DisableOverchargeAttackParticles();
        DisableAttackParticles();
        DisableChargeParticles();

        StopSounds();

        isInitialized = false;
        attacking = false;
        // Setting IsRunning to false on the MEC handle kills the attack coroutine if one is
        // running.
        attackRoutine.IsRunning = false;
        objectsInAttackRange = 0;
        objectsInWarnRange = 0;
        
        teslaOfficesOpened.onVariableChanged -= OnTeslaOfficeChange;
        teslaGatesTurnedOff.onVariableChanged -= OnTeslaGateOperationalChange;
        teslaGatesOvercharged.onVariableChanged -= OnTeslaGateOverchargeChange;
    }

    /// <summary>
    /// Raises the charge emission for the attack wind-up, from the 1 per second set by
    /// EnableChargeParticles to 15 per second.
    /// </summary>
    private void SetChargingAttackParticles()
    {
        chargeEmission.rateOverTime = 15f;
        
    }

    private void EnableAttackParticles()
    {
        attackEmission.enabled = true;
        attackParticles.Play();
    }

    private void DisableAttackParticles()
    {
        attackEmission.enabled = false;
        attackParticles.Stop();
    }

    private void EnableOverchargeAttackParticles()
    {
        overchargedAttackEmission.enabled = true;
        overchargedAttackParticles.Play();
    }

    private void DisableOverchargeAttackParticles()
    {
        overchargedAttackEmission.enabled = false;
        overchargedAttackParticles.Stop();

    }

    private void EnableChargeParticles()
    {
        // Resets lifetime, speed and velocity to the warning look each time, with a slow rate of 1
        // per second that _Attack later raises.
        teslaParticlesMain.startLifetime = new ParticleSystem.MinMaxCurve(0.05f, 0.5f);

        teslaVelocity.xMultiplier = warningXModifier;
        teslaParticlesMain.startSpeed = 0f;

        chargeEmission.rateOverTime = 1f;
        chargeEmission.enabled = true;
        chargeParticles.Play();
    }

    private void DisableChargeParticles()
    {
        chargeEmission.enabled = false;
        chargeParticles.Stop();
    }

    private void Update()
    {
        if (isInitialized && !gatesTurnedOff)
        {
            CheckWarnRange();
            CheckAttackRange();
        }             
    }

    private void CheckWarnRange()
    {
        // chargeEmission.enabled doubles as the charging state, so particles switch only when it
        // changes. While attacking, both branches are skipped.
        if (objectsInWarnRange > 0 && !chargeEmission.enabled && !attacking)
        {
            EnableChargeParticles();
        }
        else if (objectsInWarnRange <= 0 && chargeEmission.enabled && !attacking)
        {
            DisableChargeParticles();
        }

    }

    private void CheckAttackRange()
    {
        // Only a rising edge starts an attack, and attacking stays true until _Attack finishes, so
        // a target standing in range gets one attack per full cycle.
        if (objectsInAttackRange > 0 && !attacking)
        {
            attacking = true;
            attackRoutine = Timing.RunCoroutineSingleton(_Attack(), attackRoutine, SingletonBehavior.Overwrite);
        }
    }

    private void StartSounds()
    {
        teslaGateIdle.Play();
    }

    private void StopSounds()
    {
        teslaGateIdle.Stop(true);
    }

    /// <summary>
    /// Runs one attack cycle. With a fire delay of 0.5, a kill field of 2 and a cooldown of 3,
    /// sounds start at once and the field rises after 0.75 + 0.5 = 1.25 s. It stays up 2 s, then
    /// the gate rests 3 + 0.25 = 3.25 s before recounting the zones and clearing attacking.
    /// </summary>
    public IEnumerator<float> _Attack()
    {
        SetChargingAttackParticles();
        Debug.Log($"Before attack, {objectsInAttackRange} entities in attack range.");

        // The phase parameter is 2 when overcharged and 1 otherwise.
        teslaGateShock.StoreParameter("sl1tesla_phase", gatesOvercharged ? 2f : 1f);
        teslaGateShock.Play();
        teslaGateShockAlarm.Play();
        
        //fire off the attack sfx so that it's lined up to hit when the kill field appears. Tesla shock SFX is 25 frames at 24 fps.
        yield return Timing.WaitForSeconds(chargeSoundWait);
        yield return Timing.WaitForSeconds(_fireDelay);

        // The trigger's kill counter is cumulative, so its value before firing is kept to work out
        // this attack's kills alone.
        int prevEntitiesKilled = _attackTrigger.entitiesKilled;
        Debug.Log($"Previous entities killed: {_attackTrigger.entitiesKilled}");

        // Runs alongside this coroutine. The field's own timer decides when it drops, and the
        // frame-by-frame wait below follows that.
        Timing.RunCoroutine(_ToggleKillField());
        teslaGateIdle.StoreParameter("sl1tesla_power", 0f);
        DisableChargeParticles();
        if (gatesOvercharged)
        {
            EnableOverchargeAttackParticles();
        }
        else
        {
            EnableAttackParticles();
        }

        // Wakes 0.5 s before the field drops, so with a 2 s kill field the overcharged power-down
        // sound starts at 1.5 s.
        yield return Timing.WaitForSeconds(_killFieldDuration - 0.5f);
        
        if (gatesOvercharged)
        {
            teslaGatePowerChange.StoreParameter("sl1tesla_power_switch", 0f);
            teslaGatePowerChange.Play();
        }

        while (_attackTrigger.triggerEnabled) yield return float.NegativeInfinity;
        // Reached once the trigger is lowered, so the attack particles stop together with the
        // field.
        if (gatesOvercharged)
        {
            DisableOverchargeAttackParticles();
        }
        else
        {
            DisableAttackParticles();
        }
        
        int numEntitiesKilled = _attackTrigger.entitiesKilled - prevEntitiesKilled;
        Debug.Log($"Current entities killed: {numEntitiesKilled}");
        // Killed targets produce no exit event, so they are taken off both counts; 3 in attack
        // range with 2 killed leaves 1.
        objectsInAttackRange -= numEntitiesKilled;
        objectsInWarnRange -= numEntitiesKilled;
        Debug.Log($"After attack, {objectsInAttackRange} entities in attack range.");
        
        
        // Both branches rest about _cooldownDuration + 0.25 s. The overcharged branch waits the
        // cooldown minus 5 s, then 5.25 s for the power-up sound, so a cooldown of 8 gives 3 +
        // 5.25 = 8.25 s.
        if (gatesOvercharged)
        {
            yield return Timing.WaitForSeconds(_cooldownDuration - 5f);
            teslaGateIdle.StoreParameter("sl1tesla_power", 1f);
            teslaGatePowerChange.StoreParameter("sl1tesla_power_switch", 1f);
            teslaGatePowerChange.Play();
            yield return Timing.WaitForSeconds(5.25f); // powerup SFX is ~ 5 seconds
        }
        else
        {
            teslaGateIdle.StoreParameter("sl1tesla_power", 1f);
            yield return Timing.WaitForSeconds(_cooldownDuration + 0.25f);
        }

        // Recounts from the triggers before deciding the next step, replacing counts kept by hand
        // during the attack.
        UpdateTriggerZones();
        // If anything is still in warn range, charging resumes 0.25 s before attacking clears and
        // a new attack can start.
        if (objectsInWarnRange > 0)
        {
            EnableChargeParticles();
            yield return Timing.WaitForSeconds(0.25f);
        }

        attacking = false;
    }

    private IEnumerator<float> _ToggleKillField()
    {
        // raise the field up
        _attackTrigger.EnableTrigger();

        // then wait for a cycle
        yield return Timing.WaitForSeconds(_killFieldDuration);

        // then turn it off
        _attackTrigger.DisableTrigger();
    }

    private void UpdateTriggerZones()
    {
        objectsInAttackRange = notifyAttackRange.GetNumObjectsInCollider();
        objectsInWarnRange = notifyWarnRange.GetNumObjectsInCollider();
        Debug.Log($"After updating, there are {objectsInAttackRange} objects in attack range.");
    }
    
    private void OnTeslaOfficeChange(bool value)
    {
        HandleTeslaOfficeDoor(value);
    }

    private void OnTeslaGateOperationalChange(bool value)
    {
        HandleTeslaGateEnabled(value);
    }

    private void OnTeslaGateOverchargeChange(bool value)
    {
        HandleTeslaGateOvercharge(value);
    }
    
    private void HandleTeslaOfficeDoor(bool officesOpened)
    {
        if (officesOpened)
        {
            teslaOfficeDoor.UnlockDoor();
        }
        else
        {
            teslaOfficeDoor.LockDoor();
        }
    }

    /// <summary>
    /// The flag is true when the gates are switched off, so true calls TurnOffGates.
    /// </summary>
    private void HandleTeslaGateEnabled(bool gatesDisabled)
    {
        if (gatesDisabled)
        {
            TurnOffGates();
        }
        else
        {
            TurnOnGates();
        }
    }

    /// <summary>
    /// Copies the chosen phase's cooldown, kill field and fire delay into the working fields that
    /// _Attack and _ToggleKillField read.
    /// </summary>
    private void HandleTeslaGateOvercharge(bool gatesOvercharged)
    {
        if (gatesOvercharged)
        {
            this.gatesOvercharged = true;
            _cooldownDuration = phase2CooldownDuration;
            _killFieldDuration = phase2KillFieldDuration;
            _fireDelay = phase2FireDelay;
        }
        else
        {
            this.gatesOvercharged = false;
            _cooldownDuration = phase1CooldownDuration;
            _killFieldDuration = phase1KillFieldDuration;
            _fireDelay = phase1FireDelay;
        }
    }
    
    /// <summary>
    /// Counts are zeroed because enter and exit events are ignored while the gate is off.
    /// </summary>
    private void TurnOffGates()
    {
        gatesTurnedOff = true;
        DisableChargeParticles();
        teslaGateIdle.StoreParameter(teslaGatePowerParameter, 0f);
        _enabledWarningLight.Disable();
        objectsInAttackRange = 0;
        objectsInWarnRange = 0;
    }

    private void TurnOnGates()
    {
        gatesTurnedOff = false;
        // Enter and exit events were ignored while off, so take the counts from the triggers.
        UpdateTriggerZones();
        EnableChargeParticles();
        teslaGateIdle.StoreParameter(teslaGatePowerParameter, 1f);
        _enabledWarningLight.Enable();
    }
    
    /// <summary>
    /// Serialised group for the gate's indicator: one light object with its Light, an animator and
    /// one emissive material slot, all switched together.
    /// </summary>
    [System.Serializable]
    public class WarningLight
    {
        public GameObject lightObject = null;
        public Animator animator = null;
        [SerializeField] private Renderer _emissiveRenderer = null;
        [SerializeField] private int _materialIndex = 0;

        public void Enable()
        {
            Toggle(true);
        }

        public void Disable()
        {
            Toggle(false);
        }
        
        /// <summary>
        /// Needs a Light on lightObject and a _materialIndex within the renderer's materials. Only
        /// that one material has its emission keyword switched.
        /// </summary>
        private void Toggle(bool enabled)
        {
            lightObject.SetActive(enabled);
            lightObject.GetComponent<Light>().enabled = enabled;
            animator.enabled = enabled;

            if (enabled)
            {
                _emissiveRenderer.materials[_materialIndex].EnableKeyword("_EMISSION");
            }
            else
            {
                _emissiveRenderer.materials[_materialIndex].DisableKeyword("_EMISSION");
            }
        }
    }
}
