/*
 * Tests what creatures sense of the player and what the player sees. Players come with foley from
 * PlayerTests and AudioTests. Listeners are kinematic bodies with a NoiseDetector, the proximity
 * creature pairs a ProximityDetector with a StealthMeter, and the eyes are a camera looking at a
 * look object for SCP-173. Noise tests send the OnLeftFoot message and read the detector's latest
 * event. Sight tests step frames and read the look object's state and the seen list.
 */
using System.Collections.Generic;
using GALRANIA.AI.Stealth;
using GALRANIA.Audio;
using GALRANIA.LookObjects;
using GALRANIA.Messages;
using UnityEngine;
using Xunit;

/// <summary>
/// What creatures sense of the player (step noise, closeness) and what the player's eyes see (look
/// objects such as SCP-173).
/// </summary>
public class StealthTests : GameTest
{
    /// <summary>
    /// One list per test instance. It collects the statue's events and the messenger's spotted
    /// broadcast in the order they arrive, so their relative order can be asserted.
    /// </summary>
    private readonly List<string> seen = new List<string>();

    public StealthTests()
    {
        SetGameState(GameState.active);
    }

    /// <summary>
    /// The player with its foley: footsteps come as the head-bob animation's OnLeftFoot/OnRightFoot events.
    /// </summary>
    private static Player NewWalkingPlayer(out NoiseEmitter emitter)
    {
        // A local is needed here because an out parameter cannot be assigned inside a lambda. The
        // callback writes the local, and it is copied to the out parameter after NewPlayer
        // returns.
        NoiseEmitter noise = null;
        Player player = PlayerTests.NewPlayer(p =>
        {
            var steps = ScriptableObject.CreateInstance<MappedAudio>();
            steps.audioMaterialMaps.Add(new FootstepMaterialMap { materialName = "concrete", materialSound = new SoundEventData() });
            noise = AudioTests.AddFoley(p, steps).noiseEmitter;
        });
        emitter = noise;
        return player;
    }

    /// <summary>A creature's body (kinematic) with the ears of its prefab.</summary>
    private static NoiseDetector NewListener(Vector3 position, float hearingRange)
    {
        var creature = new GameObject("Creature");
        // The object stays inactive while its components are added and the range is written, so
        // the detector first wakes with the hearing range already set.
        creature.SetActive(false);
        creature.transform.position = position;
        creature.AddComponent<Rigidbody>().isKinematic = true;
        creature.AddComponent<CapsuleCollider>();
        var ears = Set(creature.AddComponent<NoiseDetector>(), "maxDetectionDistance", hearingRange);
        creature.SetActive(true);
        return ears;
    }

    private static void Step(Player player)
    {
        player.gameObject.SendMessage("OnLeftFoot");
        // Two frames pass so that the step's noise has reached the ears before the caller checks
        // them.
        UnityPlayer.Step(2);
    }

    [Fact]
    public void AFootstepMakesNoiseThatACreatureInRangeHears()
    {
        Player player = NewWalkingPlayer(out NoiseEmitter emitter);
        NoiseDetector ears = NewListener(new Vector3(2.2f, 1f, 0f), 5f);
        UnityPlayer.Step(5);
        Assert.False(ears.hasDetectionEvent);

        Step(player);

        Assert.True(ears.hasDetectionEvent);
        var heard = (NoiseDetectionEvent)ears.GetLatestEvent();
        Assert.Equal(NoiseLevel.walk, heard.noiseLevel);
        // The event's distance matches the listener's 2.2 offset along x, to two decimal places.
        Assert.Equal(2.2f, heard.distance, 2);
        Assert.Same(emitter, heard.detectedObject);
        Assert.Same(player, heard.detectedObject.damageReceiver);
        // Five frames later the event has cleared and the emitter is silent, so a single step's
        // noise does not last.
        UnityPlayer.Step(5);
        Assert.False(ears.hasDetectionEvent);
        Assert.False(emitter.isEmitting);
    }

    [Fact]
    public void AStepCutShortByDisablingThePlayerEndsItsNoiseAndLaterStepsAreHeard()
    {
        Player player = NewWalkingPlayer(out NoiseEmitter emitter);
        NoiseDetector ears = NewListener(new Vector3(2.2f, 1f, 0f), 5f);
        UnityPlayer.Step(5);
        player.gameObject.SendMessage("OnLeftFoot");
        UnityPlayer.Step();
        Assert.True(emitter.isEmitting);

        player.gameObject.SetActive(false); // stops the noise's coroutine mid-way
        UnityPlayer.Step(5);
        player.gameObject.SetActive(true);
        UnityPlayer.Step(60);
        // Sixty frames after reactivation the emitter must be quiet, even though its coroutine was
        // cut off, and the ears must hold no event. That way the next step is heard as a fresh
        // one.
        Assert.False(emitter.isEmitting);
        Assert.False(ears.hasDetectionEvent);

        Step(player);
        Assert.True(ears.hasDetectionEvent);
    }

    [Fact]
    public void CrouchedStepsCarryLessFarAndEarsIgnoreNoiseBeyondTheirRange()
    {
        Player player = NewWalkingPlayer(out NoiseEmitter emitter);
        NoiseDetector near = NewListener(new Vector3(1.2f, 1f, 0f), 5f);
        NoiseDetector far = NewListener(new Vector3(-2.2f, 1f, 0f), 5f);
        // At 1.6 units this listener is inside the walk noise's reach, since the far ear hears it
        // at 2.2. Its own range is only 1, so it has to stay silent in both stances.
        NoiseDetector deaf = NewListener(new Vector3(0f, 1f, 1.6f), 1f);
        UnityPlayer.Step(5);

        // The first ChangeStance call crouches the player. The near ear at 1.2 hears the crouched
        // step and the far ear at 2.2 does not, so crouched noise reaches somewhere between 1.2
        // and 2.2 units here.
        player.Mover.ChangeStance();
        Step(player);
        Assert.True(near.hasDetectionEvent);
        Assert.Equal(NoiseLevel.crouch, ((NoiseDetectionEvent)near.GetLatestEvent()).noiseLevel);
        Assert.False(far.hasDetectionEvent);
        Assert.False(deaf.hasDetectionEvent);

        // The second call stands the player up again. Sixty frames let the crouched step's noise
        // and events clear before the walking step.
        player.Mover.ChangeStance();
        UnityPlayer.Step(60);
        Step(player);
        Assert.True(far.hasDetectionEvent);
        Assert.Equal(NoiseLevel.walk, ((NoiseDetectionEvent)far.GetLatestEvent()).noiseLevel);
        Assert.False(deaf.hasDetectionEvent); // within the walk noise, beyond its own range
    }

    [Fact]
    public void APlayerCloseByFillsTheCreaturesStealthMeter()
    {
        ProximityEmitter presence = null;
        Player player = PlayerTests.NewPlayer(p =>
        {
            presence = p.AddComponent<ProximityEmitter>();
            presence.damageReceiverTransform = p.transform;
        });
        var creature = new GameObject("Creature");
        creature.SetActive(false);
        creature.transform.position = new Vector3(6f, 1f, 0f);
        var zone = creature.AddComponent<BoxCollider>();
        // A 3-unit box centred at x = 6 spans x from 4.5 to 7.5. The player starts outside it and
        // is later moved onto its edge at x = 4.5.
        zone.size = new Vector3(3f, 3f, 3f);
        var detector = creature.AddComponent<ProximityDetector>();
        Set(detector, "proximityTrigger", zone);
        Set(detector, "ignoreSelfColliders", new List<Collider>());
        Set(detector, "detectionLayers", (LayerMask)LayerMask.GetMask("Player"));
        var meter = creature.AddComponent<StealthMeter>();
        Set(meter, "detectsProximity", true);
        Set(meter, "proximityDetector", detector);
        creature.SetActive(true);
        var noticed = new List<StealthEmitter>();
        // Records each emitter that the meter reports to its listeners.
        meter.RegisterListener((emitter, level) => noticed.Add(emitter));
        UnityPlayer.Step(20);
        Assert.Equal(0f, meter.detectionLevel);

        player.transform.position = new Vector3(4.5f, 1f, 0f);
        UnityPlayer.Step();

        // One frame in range is enough to take detection from 0 straight to MAX_DETECTION.
        Assert.Equal(StealthMeter.MAX_DETECTION, meter.detectionLevel);
        Assert.True(detector.hasDetectionEvent);
        Assert.Same(presence, detector.GetLatestEvent().detectedObject);
        UnityPlayer.Step(20);
        Assert.Equal(new StealthEmitter[] { presence }, noticed); // told once, though sensed again
    }

    /// <summary>The player's eyes: a camera at head height looking along +z.</summary>
    private static PlayerLookCamera NewEyes()
    {
        var head = new GameObject("PlayerCamera");
        head.transform.position = new Vector3(0f, 1.6f, 0f);
        var camera = head.AddComponent<Camera>();
        // A far clip of 50 means the statue at z = 60 in the wall test is out of view.
        camera.farClipPlane = 50f;
        var eyes = Set(head.AddComponent<PlayerLookCamera>(), "cam", camera);
        // Only Default-layer colliders block sight. The test's wall and the statue's box sit on
        // that layer because their objects are created without setting one.
        eyes.obstacleLayer = LayerMask.GetMask("Default");
        return eyes;
    }

    /// <summary>SCP-173's look object: a box that the player's sighting reports to the blink system.</summary>
    private LookObject NewStatue(Vector3 position)
    {
        var statueObject = new GameObject("SCP-173");
        // The object stays inactive while its look collider and the spotted broadcaster are wired,
        // so both are in place when it first wakes.
        statueObject.SetActive(false);
        statueObject.transform.position = position;
        var box = statueObject.AddComponent<BoxCollider>();
        box.size = new Vector3(0.6f, 2f, 0.6f);
        var statue = statueObject.AddComponent<LookObject>();
        statue.lookColliders = new List<LookCollider> { new LookCollider { collider = box, subdivisions = 1 } };
        Set(statueObject.AddComponent<BroadcastMessageOn173Spotted>(), "_lookObject", statue);
        statueObject.SetActive(true);
        statue.onSpotted += detector => seen.Add("spotted");
        statue.onBecomeVisible += detector => seen.Add("visible");
        statue.onBecomeHidden += () => seen.Add("hidden");
        // The listener is added each time a statue is built, so the spotted broadcast lands in the
        // same list as the statue's own events.
        Messenger.AddListener(SCPEvents.SCP173SpottedByPlayer, () => seen.Add("173 spotted by player"));
        return statue;
    }

    [Fact]
    public void TheStatueInViewIsSeenAndSpottedAndHiddenWhenTheCameraTurnsAway()
    {
        Player player = PlayerTests.NewPlayer();
        // The load-complete event is broadcast before the eyes and the statue exist. The blink
        // system is then checked to be active once the statue has been seen.
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        PlayerLookCamera eyes = NewEyes();
        LookObject statue = NewStatue(new Vector3(1f, 1f, 6f));

        UnityPlayer.Step();
        Assert.True(statue.IsObserved);
        Assert.True(statue.IsSeenByPlayer());
        Assert.Equal(new LookCamera[] { eyes }, statue.detectingCameras);
        // lastDetectedTime equals the current Time.time, so the detection happened in the frame
        // that was just stepped.
        Assert.Equal(Time.time, statue.lastDetectedTime);
        Assert.True(player.playerBlink.blinkSystemActive);

        // The camera starts at the identity rotation and faces +z toward the statue at z = 6.
        // Turning it 180 degrees about y leaves the statue behind it.
        eyes.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        UnityPlayer.Step();

        Assert.False(statue.IsObserved);
        Assert.Empty(statue.detectingCameras);
        // The broadcast arrives before the statue's own spotted and visible events, and hidden
        // follows once the camera turns away.
        Assert.Equal(new[] { "173 spotted by player", "spotted", "visible", "hidden" }, seen);
    }

    [Fact]
    public void WallsDistanceAndShutEyesHideTheStatue()
    {
        Player player = PlayerTests.NewPlayer();
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        NewEyes();
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0f, 1f, 3f);
        wall.size = new Vector3(10f, 10f, 0.2f);
        LookObject statue = NewStatue(new Vector3(0f, 1f, 6f));
        UnityPlayer.Step();
        // The wall at z = 3 is 10 units wide and tall and stands between the head at z = 0 and the
        // statue at z = 6.
        Assert.False(statue.IsObserved);

        wall.gameObject.SetActive(false);
        // With the wall gone, the statue at z = 60 is still beyond the far clip of 50.
        statue.transform.position = new Vector3(0f, 1f, 60f);
        UnityPlayer.Step();
        Assert.False(statue.IsObserved);

        statue.transform.position = new Vector3(0f, 1f, 6f);
        UnityPlayer.Step();
        Assert.True(statue.IsObserved);
        player.playerBlink.ManuallyBlink();
        // Five frames into a manual blink the player counts as blinking and the statue drops out
        // of sight. After the blink is stopped, eleven frames are allowed before it is seen again.
        UnityPlayer.Step(5);
        Assert.True(player.IsBlinking);
        Assert.False(statue.IsObserved);
        player.playerBlink.StopManuallyBlinking();
        UnityPlayer.Step(11);
        Assert.True(statue.IsObserved);
        // The wall and distance checks added nothing to the list. The blink added hidden, and the
        // next sighting repeated the spotted broadcast, spotted and visible.
        Assert.Equal(new[] { "173 spotted by player", "spotted", "visible", "hidden", "173 spotted by player", "spotted", "visible" }, seen);
    }
}
