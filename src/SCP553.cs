/*
 * Drives a butterfly flock that wakes when a player comes near and chases an entity that enters an
 * irritation zone. The flock flies back to its start once that entity leaves an active zone. Three
 * EventTriggers feed handlers subscribed in OnStreamableEnable. The irritated and attacking flags,
 * together with a single movement coroutine handle, decide which movement is running. Every mode
 * change swaps FlockController parameters through ModifyFlock and updates the aggressive parameter
 * of a looping sound.
 */
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MEC.Timing;

public class SCP553 : SimpleStreamableObject
{
    [SerializeField] private EventTrigger irritationNotifier;
    [SerializeField] private EventTrigger activeNotifier;
    [SerializeField] private EventTrigger enableNotifier;
    [SerializeField] private FlockController butterFlock;
    private Transform flockTransform;
    [SerializeField] private FlockParams idleParams;
    [SerializeField] private FlockParams attackParams;
    [SerializeField] private float moveSpeed = 3f;

    [SerializeField] private SoundEventData flyingSound;

    /// <summary>
    /// irritated stays true from the start of an attack until the flock is idle again; attacking is
    /// true only while chasing.
    /// </summary>
    private bool irritated;
    private bool attacking;
    private Transform target;
    private Vector3 startPoint;
    private CoroutineHandle currentMoveRoutine;
    private WaitForEndOfFrame frameTick;

    // If any player is around, enable Flock, else disable (prevent wasting CPU)
    void ToggleFlock()
    {
        bool hasPlayer = enableNotifier.GetNumObjectsInCollider() > 0;
        butterFlock.gameObject.SetActive(hasPlayer);
        if (hasPlayer)
        {
            PlayFlockSound();
        }
        else
        {
            flyingSound.Stop();
        }
    }

    // If Flock is not attacking, start attack on the entity
    void OnEntityEnterIrritationZone(Collider entity)
    {
        if (!attacking)
        {
            AttackTarget(entity.transform);
        }
    }

    void OnEntityExitIrritationZone(Collider entity)
    {
    }

    void OnEntityEnterActiveZone(Collider entity)
    {
    }

    // Activate flock
    void OnEnterEnableZone(Collider entity)
    {
        butterFlock.gameObject.SetActive(true);
        PlayFlockSound();
    }

    // Deactivate flock
    void OnExitEnableZone(Collider entity)
    {
        // An exit event fires for each collider that leaves, so the flock stays active while any
        // other object remains in the zone.
        if (enableNotifier.GetNumObjectsInCollider() > 0)
        {
            return;
        }
        if (irritated)
        {
            // Stops either the chase or the return trip, so nothing moves the flock after it is
            // snapped back.
            currentMoveRoutine.IsRunning = false;
            attacking = false;
        }
        flockTransform.position = startPoint;
        SetIdleMode();
        butterFlock.gameObject.SetActive(false);
        flyingSound.Stop();
    }

    // If in attack mode and player is no longer to blame, stop attack
    void OnEntityExitActiveZone(Collider entity)
    {
        // Only a chase is cancelled; a flock that is already returning is left alone.
        if (irritated && attacking)
        {
            attacking = false;
            currentMoveRoutine.IsRunning = false;
            currentMoveRoutine = RunCoroutine(_ReturnToStart());
        }
    }

    // Send entire Flock after Player and start attack
    void AttackTarget(Transform target)
    {
        irritated = true;
        attacking = true;
        // Stops any chase or return already running, so two routines never move the flock at once.
        currentMoveRoutine.IsRunning = false;

        this.target = target;
        currentMoveRoutine = RunCoroutine(_FlyToTarget());

        ModifyFlock(attackParams);

        // irritated was set above, so the sound's aggressive parameter goes to 1.
        PlayFlockSound();
    }

    // Move Flock towards player
    IEnumerator<float> _FlyToTarget()
    {
        while (true)
        {
            // MoveTowards never overshoots. With moveSpeed 3 at 60 frames per second, the flock
            // moves 0.05 units a frame and stops moving once within 0.05 of the target. The
            // routine keeps following until it is stopped.
            if (Vector3.Distance(target.position, flockTransform.position) > .05f)
            {
                flockTransform.position = Vector3.MoveTowards(flockTransform.position, target.position, Time.deltaTime * moveSpeed);
            }

            // In MEC, yielding negative infinity waits one frame.
            yield return float.NegativeInfinity;
        }
    }

    // Return Flock to start
    IEnumerator<float> _ReturnToStart()
    {
        var reachedTarget = false;
        while (!reachedTarget)
        {
            // Checks before moving, so the loop ends on the first frame the flock is within 0.05
            // of the start, and then the flock switches to idle.
            reachedTarget = Vector3.Distance(startPoint, flockTransform.position) <= .05f;
            if (!reachedTarget)
            {
                flockTransform.position =
                    Vector3.MoveTowards(flockTransform.position, startPoint, Time.deltaTime * moveSpeed);
            }

            yield return float.NegativeInfinity;
        }

        SetIdleMode();
    }

    // Set idle flock parameters
    private void SetIdleMode()
    {
        // Clearing irritated before PlayFlockSound sets the aggressive parameter to 0.
        irritated = false;
        ModifyFlock(idleParams);
        PlayFlockSound();
    }

    // Change Parameters of the Flock
    void ModifyFlock(FlockParams flockParams)
    {
        // butterFlock is itself a FlockController, so this fetches the controller on the same
        // object and overwrites its fields in place.
        FlockController flocking = butterFlock.GetComponent<FlockController>();
        flocking._spawnSphere = flockParams.flockWidth;
        flocking._spawnSphereDepth = flockParams.flockDepth;
        flocking._spawnSphereHeight = flockParams.flockHeight;
        flocking._minAnimationSpeed = flockParams.minAnimationSpeed;
        flocking._maxAnimationSpeed = flockParams.maxAnimationSpeed;
        flocking._minDamping = flockParams.minTurnSpeed;
        flocking._maxDamping = flockParams.maxTurnSpeed;
        flocking._minSpeed = flockParams.minSpeed;
        flocking._maxSpeed = flockParams.maxSpeed;
        flocking._birdAvoid = flockParams.avoidObstacles;
        flocking._soarMaxTime = flockParams.soarTime;
        flocking._soarFrequency = flockParams.soarChance;
    }

    private void PlayFlockSound()
    {
        if (!flyingSound.IsPlaying())
        {
            flyingSound.Play();
        }
        
        // Set to 1 while irritated and 0 otherwise, whether or not the sound was just started.
        flyingSound.SetParameter("553_aggressive", irritated ? 1f : 0f);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        frameTick = new WaitForEndOfFrame();
        flockTransform = butterFlock.transform;
        flockTransform.gameObject.SetActive(true);
        // Detaches the flock so it moves in world space without following this object; OnDestroy
        // therefore destroys it explicitly.
        flockTransform.parent = null;
        // Recorded after detaching; this is the world position used by the return trip and by
        // OnExitEnableZone.
        startPoint = flockTransform.position;
        ToggleFlock();
        irritationNotifier.onEnterTrigger += OnEntityEnterIrritationZone;
        irritationNotifier.onExitTrigger += OnEntityExitIrritationZone;
        activeNotifier.onEnterTrigger += OnEntityEnterActiveZone;
        activeNotifier.onExitTrigger += OnEntityExitActiveZone;
        enableNotifier.onEnterTrigger += OnEnterEnableZone;
        enableNotifier.onExitTrigger += OnExitEnableZone;
    }

    public override void OnStreamableDisable()
    {
        // Hides and silences the flock while streamed out; the flock object stays detached.
        flockTransform.gameObject.SetActive(false);
        flyingSound.Stop();
    }

    void OnDestroy()
    {
        if (flockTransform != null)
            Destroy(flockTransform.gameObject);
    }
}
