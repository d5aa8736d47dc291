using System.Linq;
using FMOD.Studio;
using FMODUnity;
using GALRANIA.AI.Stealth;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Movement;
using GALRANIA.WorldGen;
using GALRANIA.WorldGen.RadialGridMap;
using UnityEngine;
using Xunit;

/// <summary>
/// Environmental audio follows the player through EnvironmentalAudioService into AudioController's
/// ambience layers; snapshots stop by id; footsteps sound by the surface underfoot.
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
        return RuntimeManager.liveInstances.Select(i => i.path).OrderBy(p => p).ToArray();
    }

    private static EventInstance Live(string path)
    {
        return RuntimeManager.liveInstances.Single(i => i.path == path);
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
        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
        player.AddComponent<CharacterController>();

        var zone = new GameObject("VentZone");
        zone.transform.position = new Vector3(10f, 0f, 0f);
        zone.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
        var eventTrigger = zone.AddComponent<EventTrigger>();
        eventTrigger.SetDefaultLayers();
        var audioTrigger = Set(zone.AddComponent<EnvironmentalAudioTrigger>(), "trigger", eventTrigger);
        Set(audioTrigger, "soundscapeData", new SoundscapeData
        {
            reverbER = "event:/reverb/vent_er", reverbTail = "event:/reverb/vent_tail", soundscape = "event:/soundscape/vent"
        });
        eventTrigger.OnStreamableEnable(null);
        audioTrigger.OnStreamableEnable(null);
        UnityPlayer.Step();
        Assert.Equal(new[] { "event:/roomtone/core", "event:/soundscape/core" }, Playing());

        player.transform.position = zone.transform.position;
        UnityPlayer.Step();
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

        Messenger.Broadcast<ILocation>(GameEvents.PlayerLocationChanged, coreRoom);

        Assert.False(roomtone.isValid());
        Assert.True(soundscape.isValid());
        Assert.Equal(new[] { "event:/roomtone/core", "event:/soundscape/core" }, Playing());
    }

    [Fact]
    public void SnapshotsStopByTheIdTheyWereGivenAndUnknownIdsAreIgnored()
    {
        audio.PlaySnapshot("snapshot:/Vent", out SerializedID vent);
        audio.PlaySnapshot("snapshot:/Pause", out SerializedID pause);

        audio.StopSnapshot(new SerializedID());
        audio.StopSnapshot(null);
        Assert.Equal(new[] { "snapshot:/Pause", "snapshot:/Vent" }, Playing());

        audio.StopSnapshot(vent);
        Assert.Equal(new[] { "snapshot:/Pause" }, Playing());
    }

    [Fact]
    public void AFootstepPlaysTheSoundOfTheSurfaceUnderfootOrTheDefaultForAnUnknownSurface()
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
        player.SetActive(false);
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMover>();
        AddFoley(player, steps);
        player.SetActive(true);
        var floor = new GameObject("Floor") { layer = 20 };
        floor.transform.position = new Vector3(0f, -1f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(4f, 0.2f, 4f);
        var surfaceTag = floor.AddComponent<FootstepSurface>();
        surfaceTag.surface = "metal";
        UnityPlayer.Step();

        player.SendMessage("OnLeftFoot");
        Assert.Equal("event:/footsteps/metal", RuntimeManager.liveInstances.Last().path);

        surfaceTag.surface = "carpet";
        player.SendMessage("OnRightFoot");
        Assert.Equal("event:/footsteps/concrete", RuntimeManager.liveInstances.Last().path);
    }
}
