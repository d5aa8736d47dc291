/*
 * Drives facility machines through the same calls their rooms make when streaming them in and out,
 * then steps the simulated player loop and checks doors, sounds, saves, flags and spawned items.
 * Each test wires a machine by hand: components are added, private fields filled through Set, and
 * the object is often kept inactive until its fields are in place. The streaming calls then follow
 * a fixed order: OnStreamableEnable first, then OnChunkLoaded, and later OnStreamableDisable. The
 * helpers at the end build shared fixtures: elevator floors, the checkpoint airlock, the player,
 * game-state flags, bounds boxes and the SCP-914 item and recipe databases, which they install on
 * GameServices.
 */
using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.GameData;
using GALRANIA.Interactables;
using GALRANIA.Interactables.Components;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.WorldGen;
using UnityEngine;
using Xunit;

/// <summary>
/// The facility's machines as their rooms stream them in: the teleporting elevator, SCP-914 and
/// the sanitizing checkpoint airlock, and a radio's one-time conversation.
/// </summary>
public class FacilityTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets a fresh console
    /// key binding and a fresh set of game services rooted on a new Engine object.
    /// </summary>
    public FacilityTests()
    {
        BindConsoleKey();
        GameServices.Initialize(new GameObject("Engine"));
    }

    /// <summary>
    /// The car starts at the top floor (height 10) with its door open, and the call comes from the
    /// bottom floor (height 0). The crate inside must arrive at the same offset within the lower
    /// car, the arrival event must fire once with the pair (top, bottom), and the save entry must
    /// record the new floor.
    /// </summary>
    [Fact]
    public void TheElevatorCarriesWhatIsInsideToTheCalledFloor()
    {
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        ElevatorFloor top = NewFloor("Top", 10f, true);
        ElevatorFloor bottom = NewFloor("Bottom", 0f, false);
        TeleportElevator elevator = NewElevator(top, bottom);
        // A plain collider on the Default layer, which is the layer NewElevator sets in
        // teleportLayers, so the elevator counts it as cargo.
        var crate = new GameObject("Crate").AddComponent<BoxCollider>();
        // The top car's bounds are centred at (0, 10, 0) and span x -2..2 and y 9..11, so the
        // crate sits inside them, 0.5 m off centre.
        crate.transform.position = new Vector3(0.5f, 10f, 0f);
        var arrivals = new List<ElevatorFloor>();
        // The listener adds both floors of every arrival, so a single ride shows up as exactly two
        // entries, in from/to order.
        Messenger.AddListener<ElevatorFloor, ElevatorFloor>(WorldEvents.ElevatorArrivesAtFloor, (from, to) => arrivals.AddRange(new[] { from, to }));

        bottom.CallElevatorButtonClicked();
        // Steps up to 1000 frames until the elevator reports it has stopped moving. StepUntil
        // returns false if the condition never comes true.
        Assert.True(UnityPlayer.StepUntil(() => !elevator.elevatorIsMoving, 1000));

        // The ride must take more than five seconds of game time, so it cannot be finished in a
        // single step.
        Assert.True(Time.time > 5f);
        Assert.Equal(new[] { top, bottom }, arrivals);
        // Moving 10 m down keeps the 0.5 m x offset, so the crate should end up at (0.5, 0, 0),
        // checked to 3 decimal places.
        Assert.Equal(0f, Vector3.Distance(new Vector3(0.5f, 0f, 0f), crate.transform.position), 3);
        Assert.True(elevator.IsElevatorOnFloor(bottom));
        Assert.False(top.elevatorDoor.IsOpen);
        Assert.True(bottom.elevatorDoor.IsOpen);
        // The save entry is keyed by the type name and the elevator's serialized id, so this reads
        // back the same record the elevator wrote.
        var saved = GameServices.gameSaver.cachedFile.Load<TeleportElevatorSaveData>("TeleportElevator_" + elevator.GetComponent<SerializedIDComponent>().id);
        Assert.Equal(bottom.id, saved.currentFloorId);
    }


    /// <summary>
    /// The bottom floor is turned 90 degrees relative to the floor above it. A dimension switch
    /// ends while the car is travelling, and the ride must still finish once: the car stops at the
    /// bottom with its door open, the cargo is turned a single time, and exactly one begin/end pair
    /// of event-sequence messages goes out.
    /// </summary>
    [Fact]
    public void ADimensionSwitchEndingMidRideFinishesTheRideOnceAtTheTurnedFloor()
    {
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        ElevatorFloor top = NewFloor("Top", 10f, true);
        ElevatorFloor bottom = NewFloor("Bottom", 0f, false);
        // _angleFromAbove is set before NewElevator streams the elevator in.
        Set(bottom, "_angleFromAbove", RotateAngle.deg90);
        TeleportElevator elevator = NewElevator(top, bottom);
        var crate = new GameObject("Crate").AddComponent<BoxCollider>();
        crate.transform.position = new Vector3(0.5f, 10f, 0f);
        var sequence = new List<string>();
        Messenger.AddListener(GameEvents.EventSequenceBegin, () => sequence.Add("begin"));
        Messenger.AddListener(GameEvents.EventSequenceEnd, () => sequence.Add("end"));

        bottom.CallElevatorButtonClicked();
        // The top door closing is the first sign the ride has started; the dimension switch is
        // ended only after that point.
        Assert.True(UnityPlayer.StepUntil(() => !top.elevatorDoor.IsOpen, 1000));
        Messenger.Broadcast(WorldEvents.EndDimensionSwitch); // during the ride: it ends at once
        // A fixed 1000 frames rather than StepUntil, so any second arrival or a second turn would
        // show up in the checks that follow.
        UnityPlayer.Step(1000);

        Assert.False(elevator.elevatorIsMoving);
        Assert.True(elevator.IsElevatorOnFloor(bottom));
        Assert.True(bottom.elevatorDoor.IsOpen);
        // Turned once with the floor: the offset (0.5, 0, 0) from the car's centre becomes (0, 0, -0.5).
        Assert.Equal(0f, Vector3.Distance(new Vector3(0f, 0f, -0.5f), crate.transform.position), 3);
        Assert.Equal(new[] { "begin", "end" }, sequence);
    }
    /// <summary>
    /// Turns the knob to Fine, turns the key, and expects the coin on the input belt to be
    /// converted and a gem to be spawned inside the output box. The test then streams the room out
    /// and back in and checks that a second cycle still runs.
    /// </summary>
    [Fact]
    public void SCP914RefinesWhatIsInItsInputByTheKnobSetting()
    {
        NewRefineryDatabase();
        var machine = new GameObject("SCP-914");
        // The machine stays inactive while its fields are filled, so its enable-time code only
        // runs once every reference is in place.
        machine.SetActive(false);
        var scp914 = machine.AddComponent<SCP914>();
        // The knob's moving parts are bare transforms, and _planets is an empty array.
        var knob = DoorTests.NewButton<SCP914Knob>(k =>
        {
            foreach (string part in new[] { "_knob", "_sun", "_carrier", "_ring" })
            {
                Set(k, part, new GameObject(part).transform);
            }
            Set(k, "_planets", new Transform[0]);
        });
        var key = DoorTests.NewButton<ActionDrivenButton>(b => { });
        var renderer = machine.AddComponent<MeshRenderer>();
        // A material named 914_Belts on the gears renderer, given to the machine through
        // gearsRenderer.
        renderer.materials = new[] { new Material((Shader)null) { name = "914_Belts" } };
        Set(scp914, "scp914knob", knob);
        Set(scp914, "scp914key", key);
        Set(scp914, "animationController", machine.AddComponent<Animator>());
        Set(scp914, "gearsRenderer", renderer);
        // The input box is centred at (0, 1, 0), spanning x -2..2 and y 0..2, which contains the
        // coin dropped at (0, 0.5, 0).
        Set(scp914, "inputBounds", Box("Input", new Vector3(0f, 1f, 0f)));
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.size = new Vector3(40f, 1f, 40f);
        // A 40 x 1 x 40 collider whose top face is at y = -0.05, just below the base of the input
        // box.
        floor.transform.position = new Vector3(0f, -0.55f, 0f);
        // The output box is centred at (10, 0, 0) and spans x 8..12. The x check further down
        // allows a metre of slack on each side, 7..13.
        Set(scp914, "outputBounds", Box("Output", new Vector3(10f, 0f, 0f)));
        // A mask of -1 sets every bit, so any layer can be converted.
        Set(scp914, "convertLayerMask", (LayerMask)(-1));
        // Every sound slot gets an empty SoundEventData.
        foreach (string sound in new[] { "_leftDoorCloseSound", "_rightDoorCloseSound", "_leftDoorOpenSound", "_rightDoorOpenSound", "_coreRefineSound", "_keyTurnSound", "_knobTurnSound", "_knobTurnSetSound" })
        {
            Set(scp914, sound, new SoundEventData());
        }
        machine.SetActive(true);
        // The machine is streamed in as part of an unturned Room; the Room's angle field is left
        // at its default.
        scp914.OnStreamableEnable(new Room());
        scp914.OnChunkLoaded();
        var spawned = new List<GameObject>();
        var converted = new List<string>();
        Messenger.AddListener<GameObject>(GameEvents.ItemSpawned, spawned.Add);
        Messenger.AddListener<GameObject>(SCPEvents.SCP914ItemConverted, item => converted.Add(item.name));
        // The pickup factory builds the coin from the item database that NewRefineryDatabase
        // installed.
        GameObject coin = GameServices.pickupFactory.CreateInstance(new ItemReference("coin", "Coin"));
        coin.transform.position = new Vector3(0f, 0.5f, 0f); // dropped onto the input belt

        knob.OnDragBegin();
        knob.WhileDragging(new Vector2(70f, 0f)); // 35 degrees: nearer to Fine than to 1:1
        knob.OnDragEnd();
        key.OnClick();
        // Conversion is detected through the SCP914ItemConverted message. The extra step
        // afterwards lets the spawn finish before the checks run.
        Assert.True(UnityPlayer.StepUntil(() => converted.Count > 0, 400));
        UnityPlayer.Step();

        Assert.Equal(SCP914RefinementLevel.Fine, scp914.currentRefinement);
        // Unity reports euler angles in the 0..360 range, so the ring's -45 degrees reads back as
        // 315.
        Assert.Equal(315f, ((Transform)Get(knob, "_ring")).eulerAngles.z, 2); // the ring turns against the knob to -45
        Assert.True(Time.time > 5f);
        Assert.Equal(new[] { "Coin" }, converted);
        // Unity's overloaded == reports a destroyed object as null, so the coin was consumed by
        // the conversion.
        Assert.True(coin == null);
        // Index 1 is used because the coin's own spawn is also broadcast as ItemSpawned, which
        // makes it entry 0 and leaves the gem as entry 1.
        GameObject gem = spawned[1];
        Assert.Equal("Gem", gem.name);
        Assert.InRange(gem.transform.position.x, 7f, 13f);
        Assert.InRange(gem.transform.position.z, -1f, 1f);

        // The room streams out before the cycle ends and back in: knob and key work again.
        scp914.OnStreamableDisable();
        // Streaming out in the middle of a cycle must put the knob and the key back on the
        // interactable layer.
        Assert.Equal(LayerMask.NameToLayer("InteractableObject"), knob.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("InteractableObject"), key.gameObject.layer);
        scp914.OnStreamableEnable(new Room());
        scp914.OnChunkLoaded();
        // A new coin is placed on the input belt after streaming back in. Clicking the key must
        // then start a second conversion without turning the knob again.
        GameServices.pickupFactory.CreateInstance(new ItemReference("coin", "Coin")).transform.position = new Vector3(0f, 0.5f, 0f);
        key.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => converted.Count > 1, 400));
    }

    /// <summary>
    /// Calls TryRefineObjects directly with a Random seeded at 1, so the weighted picks are the
    /// same on every run.
    /// </summary>
    [Fact]
    public void SCP914RecipesMatchTheirInputsOrGiveScrapByInputCount()
    {
        SCP914Database database = NewRefineryDatabase();
        // Looks up each item id in the installed item database, refines the list, and joins the
        // output names with commas.
        string Refine(SCP914RefinementLevel level, params string[] items)
        {
            var inputs = new List<Item>();
            foreach (string id in items)
            {
                inputs.Add(GameServices.assetCaches.databaseStore.itemDatabase.GetItem(id));
            }
            IngredientReference[] output = database.TryRefineObjects(inputs, new List<GameObject>(), level, new System.Random(1));
            return string.Join(",", System.Array.ConvertAll(output, o => o.name));
        }

        // A recipe has to match its whole input list: one coin matches "Coin" and two coins match
        // "Coins", so each gives its own Fine output.
        Assert.Equal("Gem", Refine(SCP914RefinementLevel.Fine, "coin"));
        Assert.Equal("Gem,Gem", Refine(SCP914RefinementLevel.Fine, "coin", "coin"));
        // When no recipe produces anything, the scrap size follows the input count. One input
        // gives small scrap, two give medium (see coin + gem) and four give large.
        Assert.Equal("Small scrap", Refine(SCP914RefinementLevel.Rough, "coin")); // the recipe has nothing for Rough
        Assert.Equal("Medium scrap", Refine(SCP914RefinementLevel.Fine, "coin", "gem"));
        Assert.Equal("Large scrap", Refine(SCP914RefinementLevel.Fine, "coin", "coin", "coin", "coin"));
        // The gem has no recipe, but the VeryFine cycle picks between gem and coin with equal
        // weight, and seed 1 lands on Coin.
        Assert.Equal("Coin", Refine(SCP914RefinementLevel.VeryFine, "gem")); // no recipe, but the cycle
        // The rock's baseID has no ingredient in the database, and the assert below expects small
        // scrap for it.
        var rock = Set(ScriptableObject.CreateInstance<ConsumableItem>(), "baseID", "rock"); // no ingredient
        Assert.Equal("Small scrap", database.TryRefineObjects(new List<Item> { rock }, new List<GameObject>(), SCP914RefinementLevel.VeryFine, new System.Random(1))[0].name);
    }

    /// <summary>
    /// The player starts 10 m away. Stepping onto the origin closes both doors and starts the fog;
    /// the fog is still going 200 frames later, and then the doors reopen as the fog stops, between
    /// 5 and 8 seconds into the run.
    /// </summary>
    [Fact]
    public void TheCheckpointSanitizesWhoeverEntersThenReopens()
    {
        AutoCheckpointController checkpoint = NewCheckpoint(out Door left, out Door right, out ParticleSystem fog, new List<RotatingFan>());
        var player = NewPlayer();
        // Two steps give the checkpoint time to open its doors while nobody is inside.
        UnityPlayer.Step(2);
        Assert.True(left.IsOpen && right.IsOpen);

        player.transform.position = Vector3.zero;
        Assert.True(UnityPlayer.StepUntil(() => fog.isPlaying, 200));
        Assert.False(left.IsOpen || right.IsOpen);
        UnityPlayer.Step(200);
        Assert.True(fog.isPlaying);
        Assert.True(UnityPlayer.StepUntil(() => left.IsOpen && right.IsOpen, 200));
        Assert.False(fog.isPlaying);
        // Time.time is the total game time since the test began, so the whole cycle, including the
        // approach, fits in 5 to 8 seconds.
        Assert.InRange(Time.time, 5f, 8f);
    }

    /// <summary>
    /// The fan is streamed in before the checkpoint is built and has a single blade that turns
    /// backwards about y. When the checkpoint, both doors and the fan's room are streamed out
    /// during a cycle and streamed back in, the checkpoint must open for a player who is away and
    /// then run the full cycle again.
    /// </summary>
    [Fact]
    public void TheCheckpointSanitizesAgainAfterStreamingOutMidCycleWithItsFansTurningTheirWay()
    {
        var blade = new GameObject("Blade").transform;
        var fan = new GameObject("Fan").AddComponent<RotatingFan>();
        fan.blades = new List<FanBlade> { new FanBlade { blade = blade, direction = FanDirection.reversed, axis = RotationAxis.y } };
        fan.OnStreamableEnable(null);
        AutoCheckpointController checkpoint = NewCheckpoint(out Door left, out Door right, out ParticleSystem fog, new List<RotatingFan> { fan });
        var player = NewPlayer();
        UnityPlayer.Step(2);
        player.transform.position = Vector3.zero;
        Assert.True(UnityPlayer.StepUntil(() => fog.isPlaying, 200));
        // Starting from 0, a backwards turn about y reads as a little under 360, so the blade has
        // begun spinning in its reversed direction.
        Assert.InRange(blade.localEulerAngles.y, 350f, 359.9f); // spun up backwards

        // Each streamed part is disabled and re-enabled in turn, the same as a room leaving and
        // coming back.
        foreach (IStreamableObject streamed in new IStreamableObject[] { checkpoint, left, right })
        {
            streamed.OnStreamableDisable(); // the player runs out, the room streams out and in again
            streamed.OnStreamableEnable(null);
        }
        // The player is moved away before OnChunkLoaded, so the reloaded checkpoint finds the area
        // empty.
        player.transform.position = new Vector3(0f, 0f, 10f);
        checkpoint.OnChunkLoaded();
        UnityPlayer.Step(2);
        Assert.True(left.IsOpen && right.IsOpen);
        player.transform.position = Vector3.zero;
        Assert.True(UnityPlayer.StepUntil(() => !left.IsOpen && !right.IsOpen, 200));
    }

    /// <summary>
    /// The vent room's button starts an event sequence that disables the room's exit. Streaming out
    /// partway through must re-enable the exit, restore the button and close the sequence. A second
    /// full run ends with the auxVentsOnline flag set, the exit enabled and the normal ceiling
    /// light switched on.
    /// </summary>
    [Fact]
    public void TheVentRoomSequenceFreesTheRoomWhenCutShortAndLightsItWhenDone()
    {
        SetGameState(GameState.active);
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        // auxVentsOnline is loaded as false, so the final assert shows the sequence itself set it.
        LoadFlags("auxVentsOnline");
        var exitObject = new GameObject("Exit");
        exitObject.SetActive(false);
        // _memberComponent is set while the exit's object is still inactive, so it is in place
        // before the door's enable-time code runs.
        GridDoor exit = Set(exitObject.AddComponent<GridDoor>(), "_memberComponent", exitObject.AddComponent<SECTR_Member>());
        exitObject.SetActive(true);
        var roomObject = new GameObject("Vent room");
        roomObject.SetActive(false); // only its exits are used
        Set(roomObject.AddComponent<RoomPrefab>(), "exitDoors", new List<GridDoor> { exit });
        var loader = roomObject.AddComponent<PrecombineLoader>();
        var lamp = new GameObject("Lamp");
        var hx = lamp.AddComponent<HxVolumetricLight>();
        var light = new GameObject("Ceiling light").AddComponent<DimmableLight>();
        Set(light, "mainLight", lamp.AddComponent<Light>());
        Set(light, "_hxLight", hx);
        // The ceiling light is streamed in under the same loader as the controller.
        light.OnStreamableEnable(loader);
        var button = DoorTests.NewButton<ActionDrivenButton>(b => b.gameObject.AddComponent<ToggleEmissiveComponent>());
        var vent = new GameObject("Vent room controller").AddComponent<VentRoomController>();
        vent.activateButton = button;
        // Four pipe sounds plus the _ventRoom and _bell sounds, all empty. Only the announcement
        // has a path and a playback object, so it is the one event the test can find among the
        // live instances.
        Set(vent, "_pipes", new List<SoundEventData> { new SoundEventData(), new SoundEventData(), new SoundEventData(), new SoundEventData() });
        foreach (string sound in new[] { "_ventRoom", "_bell" })
        {
            Set(vent, sound, new SoundEventData());
        }
        Set(vent, "_announcement", Set(Set(new SoundEventData(), "eventPath", "event:/announcement"), "playbackObject", vent.gameObject));
        Set(vent, "_emergencyLights", new List<DimmableLight>());
        Set(vent, "_normalLights", new List<DimmableLight> { light });
        Set(vent, "_fakeGiLights", new Light[0]);
        Set(vent, "particleBounds", new GameObject("Gas").AddComponent<StreamedSECTR_Member>());
        Set(vent, "pipeParticles", new List<ParticleSystem>());
        var sequence = new List<string>();
        Messenger.AddListener(GameEvents.EventSequenceBegin, () => sequence.Add("begin"));
        Messenger.AddListener(GameEvents.EventSequenceEnd, () => sequence.Add("end"));
        vent.OnStreamableEnable(loader);
        vent.OnChunkLoaded();
        UnityPlayer.Step(5);
        // Before the sequence, the normal lights are off.
        Assert.False(lamp.activeSelf);

        button.OnClick();
        UnityPlayer.Step(250);
        Assert.False(exit.DoorEnabled);
        // 250 frames in, the sequence is still running. The streaming-out path has to undo
        // everything it set up.
        vent.OnStreamableDisable(); // the player leaves mid-sequence: the room is freed and can start again
        Assert.True(exit.DoorEnabled);
        Assert.Equal(LayerMask.NameToLayer(InteractableObject.MAIN_INTERACTABLE_LAYER), button.gameObject.layer);
        // Cutting the sequence short still sends exactly one end message to match its begin.
        Assert.Equal(new[] { "begin", "end" }, sequence);
        vent.OnStreamableEnable(loader);
        vent.OnChunkLoaded();
        UnityPlayer.Step(2);
        button.OnClick();
        Assert.False(exit.DoorEnabled);
        // The announcement plays near the end of the sequence. Stopping it with a fade-out lets
        // the sequence move on to its final steps.
        Assert.True(UnityPlayer.StepUntil(() => FMODUnity.RuntimeManager.liveInstances.Exists(i => i.path == "event:/announcement"), 2000));
        FMODUnity.RuntimeManager.liveInstances.Find(i => i.path == "event:/announcement").stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        UnityPlayer.Step(2);

        Assert.True(GameServices.stateStore.GetBool("auxVentsOnline").Get());
        Assert.True(exit.DoorEnabled);
        Assert.True(lamp.activeSelf && hx.enabled);
        // Streaming out after the sequence has finished must not send another begin or end, which
        // the four-entry list confirms.
        vent.OnStreamableDisable(); // streamed out when done: nothing is cut short
        Assert.Equal(new[] { "begin", "end", "begin", "end" }, sequence);
    }

    /// <summary>
    /// A security camera, a flag and the SCP-131 event are each streamed in and out twice inside a
    /// room turned 90 degrees. Each load must set them up the same way: the flag's wind has the
    /// same turned value both times, the camera still sweeps around the heading it was built with,
    /// and SCP-131's freeing changes the flag exactly once.
    /// </summary>
    [Fact]
    public void RoomObjectsStreamedInAgainKeepTheirSetUp()
    {
        SetGameState(GameState.active);
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        LoadFlags("131freed");
        // A Room turned 90 degrees, passed as the streaming parent.
        var turned = new Room { angle = RotateAngle.deg90 };
        var head = new GameObject("Camera head").transform;
        // The camera head is built facing 90 degrees about y, so that is the centre its sweep
        // keeps.
        head.rotation = Quaternion.Euler(0f, 90f, 0f);
        var camera = new GameObject("Security camera").AddComponent<SecurityCamera>();
        Set(camera, "enableCameraRendering", false);
        Set(camera, "rotateTransform", head);
        Set(camera, "movementSound", new SoundEventData());
        var cloth = new GameObject("Flag").AddComponent<Cloth>();
        var flag = cloth.gameObject.AddComponent<Flag>();
        Set(flag, "_cloth", cloth);
        Set(flag, "_clothRenderer", cloth.gameObject.AddComponent<SkinnedMeshRenderer>());
        // The flag's stored wind before any turning.
        Set(flag, "_initialExternalAcceleration", new Vector3(2f, 0f, 5f));
        var unlocker = new GameObject("SCP-131 lock").AddComponent<DoorUnlocker>();
        var scp131 = new GameObject("SCP-131 event").AddComponent<SCP131Event>();
        Set(scp131, "_scp131ContainmentUnlocker", unlocker);
        Set(scp131, "_sightingCueId", WithId(scp131.gameObject));
        Set(scp131, "_freedCue", Set(new MusicCueData(), "cuePath", "event:/131freed"));
        Set(scp131, "_progressionParameter", "131 progression");
        int freed = 0;
        // Counts every change to 131freed, so a handler left subscribed from an earlier load would
        // make the count greater than one.
        GameServices.stateStore.GetBool("131freed").onVariableChanged += value => freed++;

        for (int load = 0; load < 2; load++)
        {
            foreach (SimpleStreamableObject streamed in new SimpleStreamableObject[] { camera, flag, scp131 })
            {
                streamed.OnStreamableEnable(turned);
                streamed.OnChunkLoaded();
            }
            // Both loads expect the same value, so the turn is applied to the stored initial wind
            // and not to the result of the previous load.
            Assert.Equal(new Vector3(5f, 0f, 2f), cloth.externalAcceleration); // the wind turned with the room
            UnityPlayer.Step(100); // the camera is halfway through its first sweep
            foreach (SimpleStreamableObject streamed in new SimpleStreamableObject[] { camera, flag, scp131 })
            {
                streamed.OnStreamableDisable();
            }
        }
        // A third load of the camera and SCP-131 only; the flag stays streamed out.
        camera.OnStreamableEnable(turned);
        camera.OnChunkLoaded();
        scp131.OnStreamableEnable(turned);
        UnityPlayer.Step(500); // to the left bound, a pause, and back to the right bound
        Assert.Equal(105f, head.eulerAngles.y, 1); // its sweep still centred where it was built
        // Invokes the unlocker's onDoorUnlock delegate directly.
        unlocker.onDoorUnlock(); // the key opens SCP-131's cell
        Assert.Equal(1, freed);
    }

    /// <summary>
    /// Opening the chamber lever plays SCP-1762's door music and saves that the door was opened.
    /// Pressurizing the argon box plays its pressurizing music. In both cases, the
    /// PlayerExitedLocation message for this room stops the cue.
    /// </summary>
    [Fact]
    public void SCP1762sSongsStartWithTheChamberLeverAndPressurizingAndStopWhenThePlayerLeaves()
    {
        SetGameState(GameState.active);
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        var roomObject = new GameObject("SCP-1762's room");
        roomObject.SetActive(false); // only its location is read
        var room = roomObject.AddComponent<RoomPrefab>();
        // The room needs a RoomInstance built from an empty RoomData so that it can act as the
        // ILocation the test broadcasts.
        room.roomInstance = new RoomInstance(ScriptableObject.CreateInstance<RoomData>());
        var loader = roomObject.AddComponent<PrecombineLoader>();
        Door chamberDoor = DoorTests.NewDoor("Chamber door", false);
        var lever = DoorTests.NewButton<DoorLever>(l =>
        {
            Set(l, "_targetDoors", new List<Door> { chamberDoor });
            Set(l, "_handle", new GameObject("Handle").transform);
            Set(l, "_sound", new SoundEventData());
            // The lever starts closed, so its first click opens the chamber door.
            Set(l, "_currentState", LeverState.closed);
        });
        lever.OnStreamableEnable(loader);
        var box = new GameObject("Argon box").AddComponent<GALRANIA.Dynamics.ArgonBox>();
        // The box starts ReadyToPressurize, so TryToPressurize is allowed once the door has
        // opened.
        Set(box, "__currentState", GALRANIA.Dynamics.ArgonBoxState.ReadyToPressurize);
        Set(box, "_chamberDoor", chamberDoor);
        Set(box, "_pressurizeSound", new SoundEventData());
        box.onPressureChange += pressure => { }; // as its screen follows it
        box.onPressurizationEnd += () => { };
        var scp1762 = new GameObject("SCP-1762").AddComponent<SCP1762>();
        Set(scp1762, "_flock", new GameObject("Flock"));
        Set(scp1762, "musicCuesID", "1762");
        Set(scp1762, "_doorOpenMusic", Set(new MusicCueData(), "cuePath", "event:/1762 door"));
        Set(scp1762, "_pressurizeMusic", Set(new MusicCueData(), "cuePath", "event:/1762 pressurize"));
        Set(scp1762, "_argonBox", box);
        Set(scp1762, "_chamberLever", lever);
        Set(scp1762, "_chamberDoor", chamberDoor);
        Set(scp1762, "_boxAnimator", scp1762.gameObject.AddComponent<Animator>());
        scp1762.OnStreamableEnable(loader);
        scp1762.OnChunkLoaded();

        lever.OnClick(); // to open: the chamber door opens to its music
        Assert.True(GameServices.musicController.IsCuePlaying("1762"));
        // The save is read right after the click, before any frames are stepped.
        Assert.True(GameServices.gameSaver.cachedFile.Load<SCP1762SaveData>("scp1762data").chamberDoorOpened);
        Messenger.Broadcast<ILocation>(GameEvents.PlayerExitedLocation, room);
        Assert.False(GameServices.musicController.IsCuePlaying("1762"));
        // The cue is checked before the door has finished opening. The loop is then stepped until
        // the door is fully open, so pressurizing starts from an open chamber.
        Assert.True(UnityPlayer.StepUntil(() => chamberDoor.IsOpen, 200));

        box.TryToPressurize(); // the chamber door closes to the pressurizing song
        Assert.True(GameServices.musicController.IsCuePlaying("1762"));
        Messenger.Broadcast<ILocation>(GameEvents.PlayerExitedLocation, room);
        Assert.False(GameServices.musicController.IsCuePlaying("1762"));
    }

    /// <summary>
    /// The duck's trigger area listens only to the Player layer. With the player 10 m away for 1000
    /// frames nothing plays. Once the player reaches the origin, the spook sound starts 7.5 to 8
    /// seconds later and stops after 25 to 35 seconds.
    /// </summary>
    [Fact]
    public void TheGhostDuckRisesOnlyAfterThePlayerComesNear()
    {
        SetGameState(GameState.active);
        var area = new GameObject("Duck's corner").AddComponent<EventTrigger>();
        // A layer mask with only the Player layer's bit set.
        area.triggerLayers = 1 << LayerMask.NameToLayer("Player");
        area.OnStreamableEnable(null);
        var duckObject = new GameObject("Ghost duck");
        // The duck is set up while inactive, so its trigger, body and sound are in place when
        // activation runs its enable-time code.
        duckObject.SetActive(false);
        var duck = duckObject.AddComponent<GhostDuck>();
        Set(duck, "activateTrigger", area);
        Set(duck, "_rigidbody", duckObject.AddComponent<Rigidbody>());
        Set(duck, "spookSound", Set(Set(new SoundEventData(), "eventPath", "event:/ghost duck"), "playbackObject", duckObject));
        duckObject.SetActive(true); // its room loads
        var player = NewPlayer();

        UnityPlayer.Step(1000);
        // With the player still away, no FMOD event instance exists.
        Assert.Empty(FMODUnity.RuntimeManager.liveInstances);
        player.transform.position = Vector3.zero;
        float approached = Time.time;
        Assert.True(UnityPlayer.StepUntil(() => FMODUnity.RuntimeManager.liveInstances.Count > 0, 1000));
        Assert.InRange(Time.time - approached, 7.5f, 8f); // it floats, spooking
        float rose = Time.time;
        Assert.True(UnityPlayer.StepUntil(() => FMODUnity.RuntimeManager.liveInstances.Count == 0, 2000));
        Assert.InRange(Time.time - rose, 25f, 35f); // for its whole float time
    }

    /// <summary>
    /// Entering the radio's range plays its conversation once and marks the radio as played in the
    /// save cache. After the radio is streamed out and in and the player leaves and comes back, the
    /// only live instance is still the first one.
    /// </summary>
    [Fact]
    public void ARadioPlaysItsConversationOncePerSave()
    {
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        var area = new GameObject("Radio range").AddComponent<EventTrigger>();
        area.triggerLayers = 1 << LayerMask.NameToLayer("Player");
        area.OnStreamableEnable(null);
        var radio = new GameObject("Radio").AddComponent<Radio>();
        Set(radio, "_id", WithId(radio.gameObject));
        Set(radio, "_conversation", Set(new SoundEventData(), "eventPath", "event:/radio"));
        Set(radio, "_trigger", area);
        radio.OnStreamableEnable(null);
        var player = NewPlayer();
        UnityPlayer.Step(2);
        Assert.Empty(FMODUnity.RuntimeManager.liveInstances);

        player.transform.position = Vector3.zero;
        UnityPlayer.Step(2);
        FMOD.Studio.EventInstance conversation = Assert.Single(FMODUnity.RuntimeManager.liveInstances);
        Assert.Equal("event:/radio", conversation.path);
        // The record is read under the key "Radio_ " plus the radio's serialized id, and its
        // hasPlayed must already be set.
        Assert.True(GameServices.gameSaver.cachedFile.Load<RadioData>("Radio_ " + radio.GetComponent<SerializedIDComponent>().id).hasPlayed);

        radio.OnStreamableDisable(); // streamed out and in again: it stays quiet
        radio.OnStreamableEnable(null);
        player.transform.position = new Vector3(0f, 0f, 10f);
        UnityPlayer.Step(2);
        player.transform.position = Vector3.zero;
        UnityPlayer.Step(2);
        // Assert.Single fails if a second instance was started, and the equality check shows the
        // surviving instance is the original one.
        Assert.Equal(conversation, Assert.Single(FMODUnity.RuntimeManager.liveInstances));
    }

    /// <summary>
    /// Two lever clicks, 40 frames apart. The first moves the lever to _openPosition and puts the
    /// open texture on the screen's emission map; the second moves it back to its start and
    /// restores the closed texture. This works because _canBeToggledMultipleTimes is true.
    /// </summary>
    [Fact]
    public void AControlPanelLeverOpensAndClosesItsScreen()
    {
        var panel = new GameObject("Control panel").AddComponent<ControlPanel>();
        var lever = DoorTests.NewButton<ActionDrivenClickable>(l => { });
        var renderer = panel.gameObject.AddComponent<MeshRenderer>();
        renderer.materials = new[] { new Material((Shader)null) };
        var closedScreen = new Texture2D();
        var openScreen = new Texture2D();
        Set(panel, "_lever", lever);
        Set(panel, "_screen", Set(new IndexedMaterial(), "_renderer", renderer));
        Set(panel, "_closedScreen", closedScreen);
        Set(panel, "_openScreen", openScreen);
        Set(panel, "_openPosition", new Vector3(0f, 1f, 0f));
        Set(panel, "_canBeToggledMultipleTimes", true);
        Set(panel, "_activationSound", new SoundEventData());
        panel.OnStreamableEnable(null);
        // Streaming in alone puts the closed texture on material slot 0, before any click.
        Assert.Equal(closedScreen, renderer.materials[0].GetTexture("_EmissionMap"));

        lever.OnClick();
        UnityPlayer.Step(40);
        Assert.Equal(1f, lever.transform.localPosition.y, 3);
        Assert.Equal(openScreen, renderer.materials[0].GetTexture("_EmissionMap"));
        lever.OnClick(); // pulled back: it closes
        UnityPlayer.Step(40);
        Assert.Equal(0f, lever.transform.localPosition.y, 3);
        Assert.Equal(closedScreen, renderer.materials[0].GetTexture("_EmissionMap"));
    }

    /// <summary>
    /// The sanitizing airlock between two doors, with its area, fog and fans, streamed in while a game is on.
    /// </summary>
    private static AutoCheckpointController NewCheckpoint(out Door left, out Door right, out ParticleSystem fog, List<RotatingFan> fans)
    {
        // Starts an active game session and sends the load-begin message before any door or
        // trigger is built.
        SetGameState(GameState.active);
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        left = DoorTests.NewDoor("Left", false);
        right = DoorTests.NewDoor("Right", false);
        var area = new GameObject("Checkpoint area").AddComponent<EventTrigger>();
        area.triggerLayers = 1 << LayerMask.NameToLayer("Player");
        fog = new GameObject("Fog").AddComponent<ParticleSystem>();
        var checkpoint = new GameObject("Checkpoint").AddComponent<AutoCheckpointController>();
        checkpoint.checkpointArea = area;
        Set(checkpoint, "doors", new List<Door> { left, right });
        Set(checkpoint, "fogs", new List<ParticleSystem> { fog });
        Set(checkpoint, "fans", fans);
        // The fog's SECTR_Member goes on the fog object itself.
        Set(checkpoint, "_fogSectrMember", fog.gameObject.AddComponent<SECTR_Member>());
        Set(checkpoint, "ventSound", new SoundEventData());
        // The area is streamed in before the checkpoint, and the checkpoint's OnChunkLoaded comes
        // last, after every part it refers to is live.
        area.OnStreamableEnable(null);
        checkpoint.OnStreamableEnable(null);
        checkpoint.OnChunkLoaded();
        return checkpoint;
    }

    /// <summary>The game-state database asset with these flags, all false, loaded into the store.</summary>
    private static void LoadFlags(params string[] names)
    {
        // Each flag gets a fresh SerializedID, its name, and false as its starting value.
        var flags = new List<StateVariable<bool>>();
        foreach (string name in names)
        {
            flags.Add(Set(Set(Set(new StateVariable<bool>(), "_id", new SerializedID()), "_name", name), "_value", false));
        }
        var variables = Set(ScriptableObject.CreateInstance<GameStateVariableDatabase>(), "_boolVariables", flags);
        // The int, string and float lists are given as empty lists, so every variable list in the
        // database is present.
        Set(variables, "_intVariables", new List<StateVariable<int>>());
        Set(variables, "_stringVariables", new List<StateVariable<string>>());
        Set(variables, "_floatVariables", new List<StateVariable<float>>());
        // Replaces the compiler-generated backing field of the databaseStore property on
        // GameServices.assetCaches, swapping in a store that holds only this state database.
        Set(GameServices.assetCaches, "<databaseStore>k__BackingField", Set(ScriptableObject.CreateInstance<DatabaseStore>(), "_gameStateDatabase", variables));
        // Sent after the store is in place, so anything reacting to AssetsLoaded reads these
        // flags.
        Messenger.Broadcast(LoadEvents.AssetsLoaded);
    }

    /// <summary>The player's body, 10 m away.</summary>
    private static GameObject NewPlayer()
    {
        var player = new GameObject("Player");
        // Trigger areas in these tests use a mask with only the Player layer, so this layer is
        // what lets the body set them off.
        player.layer = LayerMask.NameToLayer("Player");
        // Starts at (0, 0, 10). Tests move it to the origin to enter an area and back to z = 10 to
        // leave.
        player.transform.position = new Vector3(0f, 0f, 10f);
        // The body is a CharacterController with default settings.
        player.AddComponent<CharacterController>();
        return player;
    }

    /// <summary>
    /// An elevator standing at the top of its two floors, streamed in.
    /// </summary>
    private static TeleportElevator NewElevator(ElevatorFloor top, ElevatorFloor bottom)
    {
        var elevator = new GameObject("Elevator").AddComponent<TeleportElevator>();
        // The serialized id keys the elevator's save record.
        Set(elevator, "_id", WithId(elevator.gameObject));
        Set(elevator, "currentFloor", top);
        Set(elevator, "elevatorArrivingSound", new SoundEventData());
        elevator.floors = new List<ElevatorFloor> { top, bottom };
        // Only Default-layer objects are carried, and new GameObjects start on Default.
        elevator.teleportLayers = 1 << LayerMask.NameToLayer("Default");
        // Streamed in with no parent, after its floors and current floor are set.
        elevator.OnStreamableEnable(null);
        return elevator;
    }

    /// <summary>
    /// One stop of the elevator: its bounds, its door and its call buttons.
    /// </summary>
    private static ElevatorFloor NewFloor(string name, float height, bool doorOpen)
    {
        var floorObject = new GameObject(name);
        // Kept inactive while its id, bounds, door and buttons are assigned, then activated once
        // all of them exist.
        floorObject.SetActive(false);
        floorObject.transform.position = new Vector3(0f, height, 0f);
        var floor = floorObject.AddComponent<ElevatorFloor>();
        Set(floor, "_id", WithId(floorObject));
        // The car's bounds box is centred at the floor's own position, so cargo is placed relative
        // to each floor's height.
        Set(floor, "boundsObject", Box(name + " car", floorObject.transform.position));
        // Only the floor the car starts at is built with its door open.
        Set(floor, "_elevatorDoor", DoorTests.NewDoor<ElevatorDoor>(name + " door", doorOpen));
        floor.upButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        floor.downButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        floor.interiorOpenButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        Set(floor, "_interiorCloseButton", DoorTests.NewButton<ActionDrivenButton>(b => { }));
        floorObject.SetActive(true);
        return floor;
    }

    /// <summary>
    /// Reuses the object's SerializedIDComponent if it has one, otherwise adds a new one, and gives
    /// it a fresh SerializedID. It returns the component so callers can assign it to their _id
    /// fields.
    /// </summary>
    private static SerializedIDComponent WithId(GameObject owner)
    {
        return Set(owner.GetComponent<SerializedIDComponent>() ?? owner.AddComponent<SerializedIDComponent>(), "_id", new SerializedID());
    }

    /// <summary>A 4 x 2 x 4 box (BoundsObject's extents are its full size).</summary>
    private static BoundsObject Box(string name, Vector3 center)
    {
        var box = new GameObject(name).AddComponent<BoundsObject>();
        box.transform.position = center;
        // Per the note above, centring this box at (0, 1, 0) gives x -2..2, y 0..2, z -2..2.
        box.extents = new Vector3(4f, 2f, 4f);
        return box;
    }

    /// <summary>
    /// The item and SCP-914 databases as their assets would hold them: coins refine to a gem on
    /// Fine (two coins to two gems), gem and coin cycle on VeryFine, and three sizes of scrap.
    /// </summary>
    private static SCP914Database NewRefineryDatabase()
    {
        // The database is built for five items. Lowercasing each name gives its id, for example
        // "Small scrap" becomes "small scrap", and refs is keyed by those ids.
        var items = new List<Item>();
        var ingredients = new List<Ingredient>();
        var refs = new Dictionary<string, IngredientReference>();
        foreach (string name in new[] { "Coin", "Gem", "Small scrap", "Medium scrap", "Large scrap" })
        {
            string id = name.ToLowerInvariant();
            // Each item's pickup model is a box collider placed at y = 100.
            var model = new GameObject(name + " model").AddComponent<BoxCollider>().gameObject;
            model.transform.position = new Vector3(0f, 100f, 0f);
            var item = ScriptableObject.CreateInstance<ConsumableItem>();
            Set(Set(Set(Set(item, "baseID", id), "_editorName", name), "_itemName", name), "_pickupModel", model);
            items.Add(item);
            // Each ingredient refers to its item through an ItemReference that uses the same id
            // and name.
            var ingredient = Set(Set(ScriptableObject.CreateInstance<ItemIngredient>(), "itemReference", new ItemReference(id, name)), "_ingredientName", name);
            ingredients.Add(ingredient);
            // An IngredientReference carries the ingredient's ID and the display name, and that
            // name is what the refine test compares.
            refs[id] = new IngredientReference(ingredient.ID, name);
        }
        var itemDatabase = ScriptableObject.CreateInstance<ItemDatabase>();
        Set(itemDatabase, "baseTemplates", items);
        Set(itemDatabase, "_ingredientDatabase", Set(new IngredientDatabase(), "_ingredients", ingredients));

        var database = ScriptableObject.CreateInstance<SCP914Database>();
        Set(database, "smallScrapItem", refs["small scrap"]);
        Set(database, "mediumScrapItem", refs["medium scrap"]);
        Set(database, "largeScrapItem", refs["large scrap"]);
        // "Coin" needs exactly one coin and "Coins" needs two. TryRefineObjects picks between them
        // by the length of the input list.
        Set(database, "recipes", new List<SCP914Recipe>
        {
            Recipe("Coin", new[] { refs["coin"] }, new[] { refs["gem"] }),
            Recipe("Coins", new[] { refs["coin"], refs["coin"] }, new[] { refs["gem"], refs["gem"] })
        });
        // The cycle applies only on VeryFine and weighs gem and coin equally, so the seeded Random
        // decides which one comes out.
        var cycle = Set(new CycledRecipe(), "_refinementLevel", SCP914RefinementLevel.VeryFine);
        Set(cycle, "_items", new List<CycledRecipeItem>
        {
            Set(Set(new CycledRecipeItem(), "_itemReference", refs["gem"]), "_weight", 1),
            Set(Set(new CycledRecipeItem(), "_itemReference", refs["coin"]), "_weight", 1)
        });
        Set(database, "cycledRecipes", new List<CycledRecipe> { cycle });

        var store = ScriptableObject.CreateInstance<DatabaseStore>();
        Set(store, "_itemDatabase", itemDatabase);
        Set(store, "_scp914Database", database);
        // The store holds the item and SCP-914 databases, and is installed the same way as in
        // LoadFlags.
        Set(GameServices.assetCaches, "<databaseStore>k__BackingField", store);
        return database;
    }

    /// <summary>A recipe with output only on Fine.</summary>
    private static SCP914Recipe Recipe(string name, IngredientReference[] inputs, IngredientReference[] fine)
    {
        var recipe = new SCP914Recipe();
        Set(recipe, "_recipeName", name);
        Set(recipe, "recipeInputs", new List<IngredientReference>(inputs));
        // Every level except Fine gets an empty output list, so the refine test expects Rough to
        // fall back to scrap.
        foreach (string level in new[] { "_roughOutputs", "_coarseOutput", "_oneToOneOutput", "_veryFineOutput" })
        {
            Set(recipe, level, new List<RecipeOutput>());
        }
        // One output with weight 1, so Fine always produces the given ingredients.
        var output = Set(Set(new RecipeOutput(), "_outputIngredients", fine), "_weight", 1);
        Set(recipe, "_fineOutput", new List<RecipeOutput> { output });
        return recipe;
    }

    /// <summary>The room a streamed machine sits in, unturned unless told.</summary>
    private class Room : IStreamableParent
    {
        /// <summary>
        /// Defaults to the enum's zero value. Tests set it to turn the room, for example to deg90.
        /// </summary>
        public RotateAngle angle;
        public RotateAngle parentAngle => angle;
        /// <summary>
        /// Reports no world transform, no sector, placed as true, and the constant save key "room".
        /// </summary>
        public Transform worldPosition => null;
        public SECTR_Sector parentSector => null;
        public bool isPlaced => true;
        public string deterministicSaveKey => "room";
    }
}
