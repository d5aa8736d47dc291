/*
 * Builds scenes by hand for each test: Xunit makes a new instance per test, so the constructor
 * registers a fresh AudioController in GameServices each time. Private fields are filled by name
 * through Set, and UnityPlayer.Step runs frames so that trigger zones notice the player. Outcomes
 * are read from RuntimeManager.liveInstances, either sorted by path through Playing or one at a
 * time through Live. Where a test skips Step, a Messenger broadcast or a direct call must have its
 * effect at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using GALRANIA.AI.Stealth;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Movement;
using GALRANIA.Streaming;
using GALRANIA.WorldGen;
using GALRANIA.WorldGen.RadialGridMap;
using UnityEngine;
using Xunit;

/// <summary>
/// Environmental audio follows the player through EnvironmentalAudioService into AudioController's
/// ambience layers; snapshots stop by id; emitters, music cues and the map's music; footsteps sound by the surface underfoot.
/// </summary>
public class AudioTests : GameTest
{
    private readonly AudioController audio;

    public AudioTests()
    {
        GameServices.audioController = audio = new GameObject("Engine").AddComponent<AudioController>();
    }

    /// <summary>The paths of the FMOD instances alive now, sorted.</summary>
    private static string[] Playing()
    {
        // Sorting makes the assertions independent of the order the instances started in;
        // duplicate paths stay, so two live copies of one event show up twice.
        return RuntimeManager.liveInstances.Select(i => i.path).OrderBy(p => p).ToArray();
    }

    private static EventInstance Live(string path)
    {
        // Single throws when no instance, or more than one, has the path, so each call also
        // asserts that exactly one copy of the event is alive.
        return RuntimeManager.liveInstances.Single(i => i.path == path);
    }

    /// <summary>A parameter's value on the live instance of an event.</summary>
    private static float Parameter(string path, string name)
    {
        // Reaches the instance's data member and then its parameters dictionary; a name never set
        // throws KeyNotFoundException rather than giving a default.
        return ((Dictionary<string, float>)Get(Get(Live(path), "data"), "parameters"))[name];
    }

    private static GameObject NewPlayer()
    {
        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
        player.AddComponent<CharacterController>();
        return player;
    }

    private static MusicCueData Cue(string path)
    {
        return Set(new MusicCueData(), "cuePath", path);
    }

    /// <summary>The LCZ's environmental audio service with the player placed in the core room.</summary>
    private static CoreRoomPrefab EnterCoreRoom(SoundscapeData coreRoomSoundscape)
    {
        var service = Set(new EnvironmentalAudioService(), "coreRoomSoundscape", coreRoomSoundscape);
        service.OnMapLoad(null);
        var coreRoom = new GameObject("CoreRoom").AddComponent<CoreRoomPrefab>();
        Messenger.Broadcast<ILocation>(GameEvents.PlayerEnteredLocation, coreRoom);
        return coreRoom;
    }

    /// <summary>The player's foley with its head-bob and noise emitter: steps sound from the map, concrete by default.</summary>
    internal static PlayerFoleySystem AddFoley(GameObject player, MappedAudio steps)
    {
        var headbob = player.AddComponent<HeadbobListener>();
        var foley = player.AddComponent<PlayerFoleySystem>();
        foley.noiseEmitter = player.AddComponent<NoiseEmitter>();
        foley.noiseEmitter.damageReceiverTransform = player.transform;
        Set(foley, "_mappedAudio", steps);
        Set(foley, "_defaultAudio", "concrete");
        Set(foley, "_headbobListener", headbob);
        // Each stance and sound field gets an empty object so that none of them is left null when
        // the foley component runs.
        foreach (string stance in new[] { "walkStanceInfo", "runStanceInfo", "crouchStanceInfo" })
        {
            Set(foley, stance, new StanceAudioInfo());
        }
        foreach (string sound in new[] { "turnSound", "shuffleSound", "crouchSound" })
        {
            Set(foley, sound, new SoundEventData());
        }
        return foley;
    }

    [Fact]
    public void EnteringAnAudioZoneChangesTheSoundscapeAndLeavingItRestoresThePreviousOne()
    {
        EnterCoreRoom(new SoundscapeData { roomtone = "event:/roomtone/core", soundscape = "event:/soundscape/core" });
        GameObject player = NewPlayer();

        EventTrigger eventTrigger = EntityTests.NewTrigger(new Vector3(10f, 0f, 0f));
        var audioTrigger = Set(eventTrigger.gameObject.AddComponent<EnvironmentalAudioTrigger>(), "trigger", eventTrigger);
        Set(audioTrigger, "soundscapeData", new SoundscapeData
        {
            reverbER = "event:/reverb/vent_er", reverbTail = "event:/reverb/vent_tail", soundscape = "event:/soundscape/vent"
        });
        audioTrigger.OnStreamableEnable(null);
        UnityPlayer.Step();
        Assert.Equal(new[] { "event:/roomtone/core", "event:/soundscape/core" }, Playing());

        player.transform.position = eventTrigger.transform.position;
        UnityPlayer.Step();
        // The vent zone sets no roomtone, and the core roomtone is gone from the list, so a layer
        // the zone leaves empty stops rather than carrying over.
        Assert.Equal(new[] { "event:/reverb/vent_er", "event:/reverb/vent_tail", "event:/soundscape/vent" }, Playing());

        player.transform.position = Vector3.zero;
        UnityPlayer.Step();
        Assert.Equal(new[] { "event:/roomtone/core", "event:/soundscape/core" }, Playing());
    }

    [Fact]
    public void ARestartFlagRestartsALayerWhoseEventIsUnchanged()
    {
        var coreRoom = EnterCoreRoom(new SoundscapeData
        {
            roomtone = "event:/roomtone/core", restartRoomtone = true, soundscape = "event:/soundscape/core"
        });
        EventInstance roomtone = Live("event:/roomtone/core");
        EventInstance soundscape = Live("event:/soundscape/core");

        // The same room is reported again: restartRoomtone makes the old roomtone handle invalid
        // while a new instance of the same event plays, and the soundscape, without the flag,
        // keeps its original instance.
        Messenger.Broadcast<ILocation>(GameEvents.PlayerLocationChanged, coreRoom);

        Assert.False(roomtone.isValid());
        Assert.True(soundscape.isValid());
        Assert.Equal(new[] { "event:/roomtone/core", "event:/soundscape/core" }, Playing());
    }

    [Fact]
    public void SnapshotsStopByTheIdTheyWereGivenAndAZoneHoldsOneUntilLeft()
    {
        SerializedID vent = null, pause = null;
        audio.PlaySnapshot("snapshot:/Vent", ref vent);
        audio.PlaySnapshot("snapshot:/Pause", ref pause);

        // Neither a fresh id nor null matches a snapshot that was started, so both calls leave
        // Pause and Vent playing.
        audio.StopSnapshot(new SerializedID());
        audio.StopSnapshot(null);
        Assert.Equal(new[] { "snapshot:/Pause", "snapshot:/Vent" }, Playing());

        audio.StopSnapshot(vent);
        Assert.Equal(new[] { "snapshot:/Pause" }, Playing());

        // The server room streams in with the player inside its hum zone: enabled, then entered.
        GameObject player = NewPlayer();
        EventTrigger zone = EntityTests.NewTrigger(Vector3.zero);
        var hum = Set(zone.gameObject.AddComponent<MixerSnapshotTrigger>(), "trigger", zone);
        Set(hum, "snapshotPath", "snapshot:/ServerHum");
        hum.OnStreamableEnable(null);
        UnityPlayer.Step(2);
        Assert.Equal(new[] { "snapshot:/Pause", "snapshot:/ServerHum" }, Playing());

        // Ten units out is outside the zone, which stops only its own snapshot; Pause, started
        // directly, goes on.
        player.transform.position = new Vector3(10f, 0f, 0f);
        UnityPlayer.Step();
        Assert.Equal(new[] { "snapshot:/Pause" }, Playing());
    }

    [Fact]
    public void AZoneStreamedOutStopsItsSnapshotAndRestoresItsParameterUntilEnteredAgain()
    {
        float Wetness() { RuntimeManager.StudioSystem.getParameterByName("Wetness", out float value); return value; }
        GameObject player = NewPlayer();
        EventTrigger zone = EntityTests.NewTrigger(Vector3.zero);
        var hum = Set(zone.gameObject.AddComponent<MixerSnapshotTrigger>(), "trigger", zone);
        Set(hum, "snapshotPath", "snapshot:/ServerHum");
        var wet = Set(zone.gameObject.AddComponent<GlobalParameterTrigger>(), "trigger", zone);
        Set(Set(wet, "parameter", "Wetness"), "value", 1f);
        // 0.25 is the value before any zone is entered; the zone sets 1 and must put 0.25 back.
        RuntimeManager.StudioSystem.setParameterByName("Wetness", 0.25f);
        hum.OnStreamableEnable(null);
        wet.OnStreamableEnable(null);
        UnityPlayer.Step(2);
        Assert.Equal(new[] { "snapshot:/ServerHum" }, Playing());
        Assert.Equal(1f, Wetness());

        // The player walks out in the frame the room streams out, so no exit event comes.
        player.transform.position = new Vector3(10f, 0f, 0f);
        hum.OnStreamableDisable();
        wet.OnStreamableDisable();
        Assert.Empty(Playing());
        Assert.Equal(0.25f, Wetness());

        // Streamed in again with the player inside, then left: the original value comes back.
        player.transform.position = Vector3.zero;
        hum.OnStreamableEnable(null);
        wet.OnStreamableEnable(null);
        // Both moves come before the two frames, so the frames run only with the player outside;
        // the asserts then require nothing playing and Wetness at its earlier 0.25.
        player.transform.position = new Vector3(10f, 0f, 0f);
        UnityPlayer.Step(2);
        Assert.Empty(Playing());
        Assert.Equal(0.25f, Wetness());
    }

    [Fact]
    public void AnIntervalEmitterPlaysAgainOnceItsDelayHasPassed()
    {
        GameServices.gameSaver = Set(audio.gameObject.AddComponent<GameSaver>(), "<cachedFile>k__BackingField", new ES3File());
        GameObject player = NewPlayer();
        EventTrigger zone = EntityTests.NewTrigger(new Vector3(10f, 0f, 0f));
        var emitter = zone.gameObject.AddComponent<SoundEmitterUniversal>();
        Set(emitter, "_id", zone.gameObject.AddComponent<SerializedIDComponent>());
        Set(emitter, "_soundEvent", Set(new SoundEventData(), "eventPath", "event:/sfx/drip"));
        Set(emitter, "trigger", zone);
        Set(emitter, "dontRestartIfAlreadyPlaying", false);
        Set(emitter, "minDelay", 1f);
        // The enum types come from the fields' current values, so each name is parsed into
        // whatever enum type that field declares, and an unknown name throws.
        foreach ((string field, string value) in new[] { ("type", "triggered"), ("repetitionBehaviour", "waitForSetInterval") })
        {
            Set(emitter, field, Enum.Parse(Get(emitter, field).GetType(), value));
        }
        emitter.OnStreamableEnable(null);
        var plays = new List<EventInstance>();
        foreach (int wait in new[] { 0, 20, 40 })
        {
            // Step(0) runs no frame, so the first entry comes in the frame right after enabling;
            // the later passes wait 20 and then 40 frames first.
            UnityPlayer.Step(wait);
            player.transform.position = zone.transform.position;
            UnityPlayer.Step();
            plays.Add(Live("event:/sfx/drip"));
            player.transform.position = Vector3.zero;
            UnityPlayer.Step();
        }

        // In at once, again 0.4 s later (too soon: the first play goes on) and 1.3 s later (played anew).
        Assert.Equal(new[] { false, false, true }, plays.Select(p => p.isValid()));
    }

    [Fact]
    public void MusicKeepsItsStartParametersAndTheMapsMusicStopsAtGameOverAndUnload()
    {
        MusicController music = GameServices.musicController = audio.gameObject.AddComponent<MusicController>();
        // The start parameter is read back with no frame run, so it must already be on the
        // instance when PlayCue returns.
        music.PlayCue("173scare", Cue("event:/music/173scare"), new List<ParamRef> { new ParamRef { Name = "173_distance", Value = 5f } });
        Assert.Equal(5f, Parameter("event:/music/173scare", "173_distance"));

        var lcz = Set(new AmbientMusicControllerLCZ(), "_ambientMusic", Cue("event:/music/lcz"));
        var map = new Map();
        map.Initialize(Set(ScriptableObject.CreateInstance<GALRANIA.World.MapData>(), "_mapLighting", new MapLighting()));
        Set(map, "_services", new List<IMapService> { lcz });
        lcz.OnPlayerPlaced();
        Messenger.Broadcast(GameEvents.PLAYER_DEAD, new AttackerData());
        // Of the two pieces of music, only the cue played directly survives PLAYER_DEAD; the map's
        // music from OnPlayerPlaced is gone.
        Assert.Equal(new[] { "event:/music/173scare" }, Playing());

        // Placing the player again starts the map's music anew, so the unload event is checked on
        // its own.
        lcz.OnPlayerPlaced();
        Messenger.Broadcast(LoadEvents.GameCleanedUp);
        Assert.Equal(new[] { "event:/music/173scare" }, Playing());
    }

    [Fact]
    public void FootstepsSoundByTheSurfaceUnderfootAndTurningFeedsItsSpeed()
    {
        var steps = ScriptableObject.CreateInstance<MappedAudio>();
        foreach (string surface in new[] { "concrete", "metal" })
        {
            steps.audioMaterialMaps.Add(new FootstepMaterialMap
            {
                materialName = surface,
                materialSound = Set(new SoundEventData(), "eventPath", "event:/footsteps/" + surface)
            });
        }
        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
        // The player stays inactive while components are added and fields filled, so Awake and
        // OnEnable run only at SetActive(true), once AddFoley has set everything.
        player.SetActive(false);
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMover>();
        // The turn sound gets an event path and the player as its playback object, so turning
        // produces a live event whose parameter is read at the end.
        Set(Set(Get(AddFoley(player, steps), "turnSound"), "eventPath", "event:/foley/turn"), "playbackObject", player);
        player.SetActive(true);
        var floor = new GameObject("Floor") { layer = 20 };
        floor.transform.position = new Vector3(0f, -1f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(4f, 0.2f, 4f);
        var surfaceTag = floor.AddComponent<FootstepSurface>();
        surfaceTag.surface = "metal";
        // One frame runs Start for the new components before any footstep is sent.
        UnityPlayer.Step();

        player.SendMessage("OnLeftFoot");
        Assert.Equal("event:/footsteps/metal", RuntimeManager.liveInstances.Last().path);

        // The surface carpet has no entry in the map, so the step falls back to the default,
        // concrete, set by AddFoley.
        surfaceTag.surface = "carpet";
        player.SendMessage("OnRightFoot");
        Assert.Equal("event:/footsteps/concrete", RuntimeManager.liveInstances.Last().path);

        // A turn from 359 to 1 degrees of yaw is a turn of 2 degrees.
        player.transform.eulerAngles = new Vector3(0f, 359f, 0f);
        UnityPlayer.Step();
        player.transform.eulerAngles = new Vector3(0f, 1f, 0f);
        UnityPlayer.Step();
        // The 3 compares to three decimal places; taking the short way round gives 2, where a
        // plain difference between 1 and 359 would be 358 in size.
        Assert.Equal(2f, Parameter("event:/foley/turn", "ply_turnspeed"), 3);
    }
}
