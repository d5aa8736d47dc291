/*
 * Tests seeded facility generation by building a two-floor radial grid map entirely in code.
 * Rooms, clusters, floors and connectors are made in code and their private fields are set to
 * stand for map assets. The map generator is obtained through a MapData and wired to the LCZ
 * services. The test then runs generation over frames and places each floor's rooms under one
 * root. It then checks room placement, hallway links, cluster lookup and room lookup. Finally it
 * checks that the same seed reproduces the layout and another seed changes it. Generate refills
 * prefabCreator, uniqueRooms and services on every call, so these fields always describe the
 * latest map.
 */
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.Streaming.RadialGridMap;
using GALRANIA.World;
using GALRANIA.WorldGen;
using UnityEngine;
using Xunit;

/// <summary>
/// The facility is generated from the game's seed by the map's copy of its RadialMapGenerator, which keeps the LCZ
/// services: it runs a floor generator per floor asset, the cluster generators lay rooms and hallways on their tile
/// maps, and the floors place them through the cluster builders.
/// </summary>
public class WorldGenTests : GameTest
{
    private RoomPrefabCreator prefabCreator;
    private readonly List<RoomData> uniqueRooms = new List<RoomData>();
    private List<IMapService> services;
    /// <summary>
    /// Index order matters: Generate assigns these to the LCZMapServices fields in the same order.
    /// </summary>
    private readonly IMapService[] lczServices =
    {
        new RoomStreamer(), new RadialGridMapLocationService(), new RadialGridMapGridService(), new EnvironmentalAudioService(),
        new AmbientMusicControllerLCZ(), new RoomSignService(), new PatreonOfficeService(), new CoreRoomDiscoveryEventService()
    };

    [Fact]
    public void GeneratesTheFacilityFromASeed()
    {
        GeneratedRadialGridMap map = Generate(1234);
        string layout = Describe(map);
        GeneratedRGFloor floor = map.floors[0];
        Transform root = new GameObject("Map").transform;
        foreach (GeneratedRGFloor f in map.floors)
        {
            // Each floor is placed with its own generator seeded like the map, under the same
            // root.
            f.PlaceFloorPrefabs(prefabCreator, new System.Random(1234), root);
        }

        // The generator's service instances must match the configured services type for type and
        // in order; a null entry would show up as a null type.
        Assert.Equal(lczServices.Select(s => s.GetType()), services.Select(s => s?.GetType()));
        Assert.Equal(2, map.floors.Count);
        Assert.NotNull(floor.rightCluster);
        Assert.NotNull(floor.upCluster);
        // Only up and right directions are allowed on each floor, so no cluster lies below the
        // core room.
        Assert.Null(floor.downCluster);
        Assert.Equal(2, floor.coreRoomConnectors.Count);
        Transform floorRoot = root.GetChild(0);
        // The first floor's placed root holds four objects whose names start with "Airlock".
        Assert.Equal(4, Enumerable.Range(0, floorRoot.childCount).Count(i => floorRoot.GetChild(i).name.StartsWith("Airlock")));

        foreach (RadialGridClusterBuilder cluster in map.floors.SelectMany(f => f.clusters))
        {
            List<RoomInstance> inserted = cluster.clusterData.rooms.Select(r => r.room).ToList();
            List<RoomPrefab> placedRooms = cluster.allClusterRooms.Where(r => r.roomInstance.roomData.roomType == RoomType.unique).ToList();
            Assert.NotEmpty(inserted);
            // Every unique room inserted into the cluster's data was placed exactly once; both
            // sides are sorted by seeded ID, so placement order doesn't matter.
            Assert.Equal(inserted.OrderBy(r => r.seededId), placedRooms.Select(r => r.roomInstance).OrderBy(r => r.seededId));
            // A cluster's placed rooms are its unique rooms plus one hallway for each hallway
            // point.
            Assert.Equal(inserted.Count + cluster.clusterData.connectorData.hallwayPoints.Count, cluster.allClusterRooms.Count);
            foreach (RoomPrefab room in placedRooms)
            {
                // Each unique room is reached through at least one neighbouring hallway.
                Assert.Contains(cluster.GetNeighborPrefabs(room.roomInstance), n => n.roomInstance.roomData.roomType == RoomType.hallway);
                // The room is searched on the first floor and, if not found there, on the second;
                // it must belong to the cluster being checked.
                Assert.Same(cluster, floor.GetClusterContainingRoom(room) ?? map.floors[1].GetClusterContainingRoom(room));
            }
            Assert.NotNull(cluster.clusterEntranceHallway);
            foreach (RoomPrefab room in cluster.allClusterRooms)
            {
                // The room's location spans its cell, to a metre from its edges.
                Assert.True(room.locationBounds.Contains(room.transform.position + new Vector3(9f, 1f, -9f)), room.name);
            }
        }

        Transform entrance = floor.rightCluster.clusterEntranceHallway.transform;
        Assert.True(floor.ContainsTransform(entrance));
        // The entrance hallway belongs to the first floor only, so ContainsTransform does not
        // report it for the second floor.
        Assert.False(map.floors[1].ContainsTransform(entrance));

        // Room 0 is one of the two must-spawn rooms, so the first floor is expected to contain it.
        RoomPrefab first = floor.GetFirstInstanceOfRoom(uniqueRooms[0]);
        Assert.Equal("Room 0", first.roomInstance.roomData.roomName);
        Assert.Same(first, floor.GetRoomByDeterministicId(first.roomInstance.seededId));

        // The scene is cleared before each regeneration so the new map is built from scratch.
        UnityPlayer.Reset();
        Assert.Equal(layout, Describe(Generate(1234)));
        UnityPlayer.Reset();
        Assert.NotEqual(layout, Describe(Generate(99)));
    }

    /// <summary>
    /// The rooms of each cluster with their cells and turns, and the hallway cells.
    /// </summary>
    private static string Describe(GeneratedRadialGridMap map)
    {
        // Hallway points are sorted by x and then z so the text depends only on which cells hold
        // hallways. Rooms are listed in their cluster's order, with their insertion cell and
        // angle.
        return string.Join("\n", map.floors.SelectMany(f => f.clusters).Select(c =>
            c.clusterData.generationParams.generationDirectionFromCoreRoom + ": " +
            string.Join(" ", c.clusterData.rooms.Select(r => $"{r.room.roomData.roomName}@{r.insertAt}/{r.angle}")) + " | " +
            string.Join(" ", c.clusterData.connectorData.hallwayPoints.OrderBy(p => p.x).ThenBy(p => p.z))));
    }

    /// <summary>
    /// Two floors, each with a horizontal cluster to the right and a vertical one above the core
    /// room, built in code as the map assets would hold them.
    /// </summary>
    private GeneratedRadialGridMap Generate(int seed)
    {
        var gridSize = ScriptableObject.CreateInstance<GridSizeData>();
        var roomPrefab = new GameObject("Room");
        roomPrefab.AddComponent<RoomPrefab>();
        roomPrefab.AddComponent<PrecombineLoader>();
        roomPrefab.AddComponent<PlayerRoomTrigger>();
        // Every placed room is built from this one prefab with its room, loader and trigger
        // components.
        prefabCreator = Set(ScriptableObject.CreateInstance<RoomPrefabCreator>(), "roomPrefab", roomPrefab);

        uniqueRooms.Clear();
        for (int i = 0; i < 5; i++)
        {
            // All five rooms are unique rooms of the first hallway type and are shared by every
            // cluster.
            uniqueRooms.Add(Room("Room " + i, RoomType.unique, HallwayType.hallway1, gridSize));
        }

        var floors = new RadialGridFloor[2];
        for (int f = 0; f < floors.Length; f++)
        {
            // The IDs 0 and 5 on the first floor and 10 and 15 on the second give each cluster a
            // distinct name.
            RadialGridCluster[] clusters = { Cluster(gridSize, f * 10), Cluster(gridSize, f * 10 + 5) };
            var directions = new FloorGenerationDirections();
            Set(directions, "_allowUp", true);
            Set(directions, "_allowRight", true);

            floors[f] = ScriptableObject.CreateInstance<RadialGridFloor>();
            floors[f].name = "Floor " + f;
            Set(floors[f], "_clusters", clusters.ToList());
            Set(floors[f], "_gridSize", gridSize);
            // The first floor spans 0 to 8 and the second 10 to 18, so the two floors never
            // overlap in height.
            Set(floors[f], "_floorHeight", f * 10f);
            Set(floors[f], "_floorCeiling", f * 10f + 8f);
            Set(floors[f], "_additionalBounds", new AdditionalFloorBounds());
            Set(floors[f], "_allowedDirections", directions);
            Set(floors[f], "_airlockDoors", new List<RoomConnectorAsset> { Connector("Airlock", RoomConnectorType.door) });
            Set(floors[f], "_fakeAirlockDoors", new List<RoomConnectorAsset> { Connector("Fake airlock", RoomConnectorType.door) });
        }

        var generationParams = new RGClusterGenerationParams
        {
            coreRoomSize = 3,
            coreRoomConnectorLength = 2,
            roomsPerChunk = new VectorXZ(1, 4)
        };
        var generator = ScriptableObject.CreateInstance<RadialMapGenerator>();
        Set(generator, "_floors", floors);
        Set(generator, "_coreRoomData", new CoreRoomData());
        Set(generator, "_data", gridSize);
        Set(generator, "_prefabCreator", prefabCreator);
        Set(generator, "_generationParams", generationParams);
        var mapServices = new LCZMapServices();
        string[] fields = { "_roomStreamer", "_locationService", "_gridService", "_envAudioService", "_ambMusicService", "_roomSignService", "_patreonOfficeService", "_coreRoomEventService" };
        for (int i = 0; i < fields.Length; i++)
        {
            Set(mapServices, fields[i], lczServices[i]);
        }
        Set(generator, "_mapServices", mapServices);

        // Generation runs on the instance from GetMapGeneratorInstance, not on the generator asset
        // itself.
        MapGenerator instance = Set(ScriptableObject.CreateInstance<MapData>(), "_mapGenerator", generator).GetMapGeneratorInstance();
        instance.Generate(seed);
        // Generation finishes over later frames; the test fails if it is not done within 10 steps.
        Assert.True(UnityPlayer.StepUntil(() => instance.isGenerated, 10));
        // Services are read only once generation is done.
        services = instance.GetServiceInstances();
        return (GeneratedRadialGridMap)instance.generatedMap;
    }

    /// <summary>
    /// A cluster of the five rooms (the first two always spawn, the others half the time), one
    /// hallway of each type, a door, a doorframe and a cap.
    /// </summary>
    private RadialGridCluster Cluster(GridSizeData gridSize, int id)
    {
        var rooms = uniqueRooms.Select((room, i) =>
        {
            var spawn = new UniqueRoomSpawnData();
            Set(spawn, "_room", room);
            Set(spawn, "_mustSpawn", i < 2);
            Set(spawn, "_spawnChance", 50);
            return spawn;
        }).ToArray();
        var hallwayTypes = new[] { HallwayType.hallway1, HallwayType.hallway2, HallwayType.hallway2c, HallwayType.hallway3, HallwayType.hallway4 };
        var hallways = hallwayTypes.Select(type =>
        {
            var spawn = new HallwaySpawnData();
            // Each cluster makes its own hallway rooms, one per hallway type, each with the same
            // spawn weight.
            Set(spawn, "_room", Room("Hallway " + type, RoomType.hallway, type, gridSize));
            Set(spawn, "_spawnWeight", 1);
            return spawn;
        }).ToArray();

        var cluster = ScriptableObject.CreateInstance<RadialGridCluster>();
        cluster.name = "Cluster " + id;
        // Each cluster gets a new ID, so no two clusters share one.
        Set(cluster, "_id", new SerializedID());
        Set(cluster, "_uniqueRooms", rooms);
        Set(cluster, "_hallways", hallways);
        Set(cluster, "_connectors", new[] { Connector("Door", RoomConnectorType.door), Connector("Doorframe", RoomConnectorType.doorframe) });
        Set(cluster, "_caps", new[] { Connector("Cap", RoomConnectorType.door) });
        Set(cluster, "_sizeData", gridSize);
        return cluster;
    }

    /// <summary>
    /// A one-cell room whose only exit faces down, as room tiles are drawn, its sector filling the cell.
    /// </summary>
    private static RoomData Room(string name, RoomType type, HallwayType hallwayType, GridSizeData gridSize)
    {
        var tile = new MapTile(TileType.room);
        tile.exits.down = true;
        var room = ScriptableObject.CreateInstance<RoomData>();
        Set(room, "_id", new SerializedID());
        Set(room, "_name", name);
        Set(room, "_roomType", type);
        Set(room, "_hallwayType", hallwayType);
        Set(room, "_gridSizeData", gridSize);
        Set(room, "_roomTiles", new RoomTiles(new MapTile[,] { { tile } }, VectorXZ.Zero));
        // The cell size includes the gutter; the sector's bounds are centred 3 up and 6 tall, so
        // the sector spans heights 0 to 6.
        float cell = gridSize.cellSize + gridSize.gutterSize;
        room.UpdateSectorBounds(new Bounds(new Vector3(0f, 3f, 0f), new Vector3(cell, 6f, cell)));
        return room;
    }

    private static RoomConnectorAsset Connector(string name, RoomConnectorType type)
    {
        var asset = ScriptableObject.CreateInstance<RoomConnectorAsset>();
        Set(asset, "_prefab", new GameObject(name));
        Set(asset, "_connectorType", type);
        return asset;
    }
}
