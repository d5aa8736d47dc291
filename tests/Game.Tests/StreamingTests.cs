/*
 * Tests room tracking and streaming. NewRoom builds a room object from RoomData and RoomInstance,
 * with a PlayerRoomTrigger over its footprint. The first test loads the location service after
 * both rooms exist, moves a Player-layer object with a CharacterController between them, and
 * records the room and safe-area broadcasts. The second test wires a precombine holding a door and
 * its unlocker by hand, saves the door's state under its room key, and drives a PrecombineHandler
 * through enable and disable.
 */
using System.Collections.Generic;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.SaveLoad;
using GALRANIA.Streaming;
using GALRANIA.WorldGen;
using UnityEngine;
using Xunit;

/// <summary>
/// The rooms around the player: which room the player is in (and whether it is safe), and a
/// room's objects streaming in and out with its precombine.
/// </summary>
public class StreamingTests : GameTest
{
    public StreamingTests()
    {
        // xUnit creates a new instance for each test. Every test therefore gets its own console
        // key binding, freshly initialised services on a new engine object, and a load-begin
        // broadcast before its rooms are made.
        BindConsoleKey();
        GameServices.Initialize(new GameObject("Engine"));
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
    }

    [Fact]
    public void WalkingIntoRoomsTracksThePlayersLocationAndSafeAreas()
    {
        RoomPrefab office = NewRoom("Office", true, Vector3.zero);
        RoomPrefab hallway = NewRoom("Hallway", false, new Vector3(20f, 0f, 0f));
        var service = new RadialGridMapLocationService();
        service.OnMapLoad(null);
        var broadcasts = new List<string>();
        Messenger.AddListener<RoomPrefab>(GameEvents.PlayerRoomChanged, room => broadcasts.Add("room " + room.locationName));
        Messenger.AddListener(GameEvents.OnEnterSafeArea, () => broadcasts.Add("safe"));
        Messenger.AddListener(GameEvents.OnLeaveSafeArea, () => broadcasts.Add("unsafe"));
        var player = new GameObject("Player");
        player.layer = LayerMask.NameToLayer("Player");
        // The office spans -10 to 10 in x and z, and the hallway spans 10 to 30 in x. At z = 40
        // the player is in neither room, so the location stays unknown.
        player.transform.position = new Vector3(0f, 1f, 40f);
        player.AddComponent<CharacterController>();
        UnityPlayer.Step(2);
        Assert.Equal("Unknown Location", service.GetPlayerLocationName());

        // Near the office's corner, then just over into the hallway.
        player.transform.position = new Vector3(8f, 1f, 8f);
        UnityPlayer.Step(2);
        Assert.Same(office, service.playerLocation);
        Assert.True(service.playerInSafeArea);
        // At x = 12 the player is past the office's edge at 10 and inside the hallway. The
        // recorded order has unsafe before the hallway's room change.
        player.transform.position = new Vector3(12f, 1f, 0f);
        UnityPlayer.Step(2);

        Assert.Equal(new[] { "room Office", "safe", "unsafe", "room Hallway" }, broadcasts);
        Assert.Equal("Hallway", service.GetPlayerLocationName());
        Assert.False(service.playerInSafeArea);
        service.SaveMapService("save.es3");
        // The save stores the hallway's id under the key playerRoom in save.es3. It is read back
        // with a null default.
        Assert.Equal(hallway.locationId, ES3.Load<PlayerLocationData>("playerRoom", "save.es3", null).locationId);
    }

    [Fact]
    public void ARoomsObjectsStreamInWithItsPrecombineAndOutAgain()
    {
        RoomPrefab room = NewRoom("Office", false, Vector3.zero);
        var loader = room.gameObject.AddComponent<PrecombineLoader>();
        var precombineRoot = new GameObject("PrecombineRoot");
        // The root starts inactive and is expected to be active once the handler reaches enabled.
        precombineRoot.SetActive(false);
        var precombineObject = new GameObject("Office precombine");
        precombineObject.transform.SetParent(precombineRoot.transform);
        Door door = DoorTests.NewDoor<Door>("Door", false, false);
        door.transform.SetParent(precombineObject.transform);
        var handle = DoorTests.NewButton<ClickableObject>(h => { });
        var unlocker = new GameObject("Lock").AddComponent<DoorUnlocker>();
        Set(unlocker, "door", door);
        Set(unlocker, "_clickHandle", handle);
        var precombine = precombineObject.AddComponent<Precombine>();
        Set(precombine, "_streamables", new IStreamableObject[] { door, unlocker });
        Set(precombine, "_dependents", new IStreamableDependent[] { unlocker });
        Set(precombine, "_componentsNeedingKey", new INeedsDeterministicSaveKey[] { door.GetComponent<SerializedIDComponent>() });
        Set(precombine, "_systemsToActivate", new ParticleSystem[0]);
        Set(precombine, "_particleBounds", new StreamedSECTR_Member[0]);
        Set(precombine, "_streamedLights", new StreamedLight[0]);
        Set(precombine, "_spawnWalls", new List<SpawnWall>());
        // The key joins Door_, the door's serialized id and the room instance's seeded id. Saving
        // isOpen = true under it before enabling shows that the streamed-in door reads its state
        // through its room's key.
        string savedAs = "Door_" + ((SerializedID)Get(door.GetComponent<SerializedIDComponent>(), "_id")).id + "_" + room.roomInstance.seededId;
        GameServices.gameSaver.cachedFile.Save(savedAs, new DoorSaveData { isOpen = true });

        var handler = new PrecombineHandler(precombineObject, precombineRoot.transform, loader);
        handler.Enable();
        // Enabling takes frames, so up to 20 steps are allowed for the state to reach enabled.
        Assert.True(UnityPlayer.StepUntil(() => handler.currentState == LoadedPrecombineState.enabled, 20));

        Assert.True(precombineRoot.activeSelf);
        Assert.True(door.IsOpen); // its saved state, under the room's key
        // While streamed in, a click on the handle locks the door through the unlocker.
        handle.OnClick();
        Assert.True(door.isLocked);

        // Disable takes effect with no frame stepped: the state is disabled and the root inactive
        // straight away.
        handler.Disable();
        handle.OnClick();
        Assert.True(door.isLocked);
        Assert.False(precombineRoot.activeSelf);
        Assert.Equal(LoadedPrecombineState.disabled, handler.currentState);
    }

    /// <summary>
    /// A placed room: its data, its instance and its player trigger over a 20 x 8 x 20 footprint.
    /// </summary>
    private static RoomPrefab NewRoom(string name, bool safe, Vector3 center)
    {
        var data = ScriptableObject.CreateInstance<RoomData>();
        Set(data, "_displayName", name);
        Set(data, "_isSafe", safe);
        var instance = new RoomInstance(data);
        var roomObject = new GameObject(name);
        roomObject.transform.position = center;
        var room = roomObject.AddComponent<RoomPrefab>();
        room.Initialize(instance, null);
        roomObject.GetComponent<PlayerRoomTrigger>().Initialize(instance, room, new Bounds(center, new Vector3(20f, 8f, 20f)));
        return room;
    }
}
