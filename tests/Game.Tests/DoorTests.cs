/*
 * Builds doors and their controls in code, each door with one sliding panel and a serialized ID,
 * and drives them by clicks, script calls and streaming events while stepping frames. Buttons,
 * airlock buttons and levers call into the doors. The tests check panel positions, lock rules,
 * begin and end broadcasts, sound instances, and the state each door writes to the game saver's
 * cached file. The constructor initializes game services and broadcasts the start of a game load
 * before any door is created.
 */
using System.Collections.Generic;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using UnityEngine;
using Xunit;

/// <summary>
/// Doors as their buttons and levers drive them: the panels slide over frames, the door keeps
/// its lock rules and saves its state in the game's cached save file.
/// </summary>
public class DoorTests : GameTest
{
    /// <summary>
    /// Local position of a panel's mesh when its door is fully open; closed is the origin, and the
    /// tests accept anything within 0.01 of either.
    /// </summary>
    private static readonly Vector3 OpenPos = new Vector3(1.4f, 0f, 0f);

    public DoorTests()
    {
        BindConsoleKey();
        GameServices.Initialize(new GameObject("Engine"));
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
    }

    [Fact]
    public void AButtonOpensAndClosesItsDoorOverFramesAndTheDoorSavesItsState()
    {
        Door door = NewDoor("Door", false);
        var button = NewButton<DoorButton>(b => b.doors = new List<Door> { door });
        var broadcasts = new List<string>();
        Messenger.AddListener<Door>(GameEvents.DoorStateChangeBegin, d => broadcasts.Add("begin " + d.name));
        Messenger.AddListener<Door>(GameEvents.DoorStateChangeEnd, d => broadcasts.Add("end " + d.name));

        button.OnClick();
        // After ten frames the panels are still moving, so the second click lands mid-move.
        UnityPlayer.Step(10);
        Assert.True(door.switchingStates);
        button.OnClick(); // refused while the panels move
        // StepUntil gives up after 200 frames and returns false if the door is still switching,
        // which fails the test.
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));

        Assert.True(door.IsOpen);
        Assert.True(Vector3.Distance(OpenPos, Panel(door).localPosition) < 0.01f);
        Assert.Equal(new[] { "begin Door", "end Door" }, broadcasts);
        // The open state is read back from the saved data, not from the door object.
        Assert.True(Saved(door).isOpen);

        button.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));
        Assert.False(door.IsOpen);
        Assert.True(Panel(door).localPosition.magnitude < 0.01f);
        Assert.False(Saved(door).isOpen);
    }

    [Fact]
    public void LockedDoorsOpenOnlyFromButtonsAllowedToAndLockAgainOnClose()
    {
        Door door = NewDoor("Door", false);
        Door open = NewDoor("Open", true);
        // The lock fields are written after NewDoor has already streamed the door in, and the door
        // is then streamed in once more before use.
        Set(door, "doorLocked", true);
        Set(door, "lockDoorOnClose", true);
        door.OnStreamableEnable(null);
        var button = NewButton<DoorButton>(b =>
        {
            b.doors = new List<Door> { open, door };
            Set(b, "canOpenLockedDoors", true);
        });

        // A plain toggle on the locked door; after 100 frames it must still be closed.
        door.ToggleDoor();
        UnityPlayer.Step(100);
        Assert.False(door.IsOpen);

        button.OnClick(); // overrides the lock; the door that is already open stays open
        Assert.True(UnityPlayer.StepUntil(() => door.IsOpen, 200));
        Assert.True(open.IsOpen);
        Assert.False(door.isLocked);
        Assert.False(Saved(door).isLocked);

        // Closing relocks at once: isLocked is already true before the panels finish, and the
        // saved lock reads true afterwards.
        button.OnClick();
        Assert.True(door.isLocked);
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));
        Assert.False(door.IsOpen);
        Assert.True(Saved(door).isLocked);

        door.OnStreamableEnable(null); // streamed back in, it keeps its saved state
        Assert.True(door.isLocked);
        Assert.False(door.IsOpen);
    }

    [Fact]
    public void AirlockButtonAndLeverSetTheirDoors()
    {
        Door left = NewDoor("Left", false);
        Door right = NewDoor("Right", true);
        var airlock = NewButton<AirlockButton>(b =>
        {
            b.leftDoor = left;
            b.rightDoor = right;
        });
        UnityPlayer.Step(60); // the button reads which side is open after a second

        airlock.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => !left.switchingStates && !right.switchingStates, 200));
        Assert.True(left.IsOpen);
        Assert.False(right.IsOpen);

        var lever = NewButton<DoorLever>(l =>
        {
            Set(l, "_targetDoors", new List<Door> { left, right });
            Set(l, "_handle", new GameObject("Handle").transform);
            Set(l, "_sound", new GALRANIA.Audio.SoundEventData());
            Set(l, "_currentState", LeverState.open);
        });
        lever.OnStreamableEnable(null);
        lever.OnClick(); // to closed: both doors close
        Assert.True(UnityPlayer.StepUntil(() => !left.switchingStates && !right.switchingStates, 200));
        Assert.False(left.IsOpen);
        Assert.False(right.IsOpen);
        lever.OnClick(); // to open: both doors open
        Assert.True(UnityPlayer.StepUntil(() => left.IsOpen && right.IsOpen, 200));
    }

    [Fact]
    public void ALeverStreamedInAgainMovesItsDoorOncePerPull()
    {
        Door door = NewDoor("Door", false);
        var lever = NewButton<DoorLever>(l =>
        {
            Set(l, "_targetDoors", new List<Door> { door });
            Set(l, "_handle", new GameObject("Handle").transform);
            Set(l, "_sound", new GALRANIA.Audio.SoundEventData());
            Set(l, "_currentState", LeverState.closed);
        });
        // Three enable and disable cycles come before the final enable; one pull must still give
        // exactly one end broadcast, counted over 100 more frames after the door settles.
        for (int i = 0; i < 3; i++)
        {
            lever.OnStreamableEnable(null);
            lever.OnStreamableDisable();
        }
        lever.OnStreamableEnable(null);
        int ends = 0;
        Messenger.AddListener<Door>(GameEvents.DoorStateChangeEnd, d => ends++);

        lever.OnClick(); // to open
        Assert.True(UnityPlayer.StepUntil(() => door.IsOpen && !door.switchingStates, 200));
        UnityPlayer.Step(100);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void AStreamedDoorOpensInstantlyWithoutSoundAndWorksAgainAfterStreamingOutMidMove()
    {
        Door door = NewDoor("Door", false);
        Set(door, "playSound", true);
        // Both sounds get an event path, so a sound can start; the instant open must still leave
        // no live FMOD instances.
        Set(door, "openSound", Set(new GALRANIA.Audio.SoundEventData(), "eventPath", "event:/door"));
        Set(door, "closeSound", Set(new GALRANIA.Audio.SoundEventData(), "eventPath", "event:/door"));
        var button = NewButton<DoorButton>(b => b.doors = new List<Door> { door });

        door.InstantOpenViaScript(); // as an airlock opens on its chunk's load
        Assert.True(door.IsOpen);
        Assert.Empty(FMODUnity.RuntimeManager.liveInstances);

        button.OnClick();
        UnityPlayer.Step(10);
        Assert.NotEmpty(FMODUnity.RuntimeManager.liveInstances);
        // Streaming out while the panels close and back in leaves the door open, as it was before
        // the click, and the next click starts a full close.
        door.OnStreamableDisable(); // streamed out mid-move and in again
        door.OnStreamableEnable(null);
        Assert.True(door.IsOpen);
        button.OnClick();
        Assert.True(door.switchingStates);
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));
        Assert.False(door.IsOpen);
    }

    [Fact]
    public void AScriptOpeningADoorAlreadyOpeningLeavesItOpenAndClosableAgain()
    {
        Door door = NewDoor("Door", false);
        var button = NewButton<DoorButton>(b => b.doors = new List<Door> { door });

        door.OpenViaScript();
        UnityPlayer.Step(10);
        door.OpenViaScript(); // forced while the panels still move
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));
        // Ten more frames after the move ends, so any late motion would show up in the panel
        // position.
        UnityPlayer.Step(10);
        Assert.True(door.IsOpen);
        Assert.True(Vector3.Distance(OpenPos, Panel(door).localPosition) < 0.01f);

        button.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => !door.switchingStates, 200));
        Assert.False(door.IsOpen);
        Assert.True(Panel(door).localPosition.magnitude < 0.01f);
    }

    /// <summary>
    /// A door with one sliding panel, enabled as its room streams in.
    /// </summary>
    internal static Door NewDoor(string name, bool startOpen)
    {
        return NewDoor<Door>(name, startOpen);
    }

    /// <summary>
    /// Builds a door on a new object: a serialized ID component with a new ID, and one moving panel
    /// whose mesh is its own object and whose open position is OpenPos. The panel list is then set
    /// on the door. With streamIn true, the door is enabled at once as a streamed-in door would be;
    /// with false, the caller does that.
    /// </summary>
    internal static T NewDoor<T>(string name, bool startOpen, bool streamIn = true) where T : Door
    {
        var doorObject = new GameObject(name);
        var id = doorObject.AddComponent<SerializedIDComponent>();
        Set(id, "_id", new SerializedID());
        var panel = new MovingDoorPanel();
        Set(panel, "mesh", new GameObject(name + " panel"));
        Set(panel, "openPos", OpenPos);
        var door = doorObject.AddComponent<T>();
        Set(door, "_serializedId", id);
        Set(door, "panels", new List<DoorPanel> { panel });
        door.startOpen = startOpen;
        if (streamIn)
        {
            door.OnStreamableEnable(null);
        }
        return door;
    }

    /// <summary>
    /// A button (or lever, knob) set up before it wakes, as its prefab would be; clicked directly, so without a collider.
    /// </summary>
    internal static T NewButton<T>(System.Action<T> setup) where T : InteractableObject
    {
        var buttonObject = new GameObject(typeof(T).Name);
        buttonObject.SetActive(false);
        T button = buttonObject.AddComponent<T>();
        if (button is Button)
        {
            Set(button, "buttonSound", new GALRANIA.Audio.SoundEventData());
        }
        setup(button);
        buttonObject.SetActive(true);
        return button;
    }

    /// <summary>
    /// Reaches the first panel's mesh transform through the door's private panel list.
    /// </summary>
    private static Transform Panel(Door door)
    {
        return ((GameObject)Get(((List<DoorPanel>)Get(door, "panels"))[0], "mesh")).transform;
    }

    /// <summary>
    /// The save key is "Door_" followed by the door's serialized ID.
    /// </summary>
    private static DoorSaveData Saved(Door door)
    {
        return GameServices.gameSaver.cachedFile.Load<DoorSaveData>("Door_" + door.GetComponent<SerializedIDComponent>().id);
    }
}
