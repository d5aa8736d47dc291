/*
 * Tests the map layout code. It covers GeneratedTileMap growing and shrinking, MapRoomConnector
 * joining points and room exits and then baking connector data, and the sign directions of a
 * generated cluster. Helpers place one-tile rooms with an up exit, search the baked connector
 * pairs breadth-first, and check every hallway tile's exits against its pairs. Others build the
 * cluster, room data and room prefab. The cluster test seeds both UnityEngine.Random and
 * System.Random with 7, so the layout is the same on every run.
 */
using System.Collections.Generic;
using System.Linq;
using GALRANIA.WorldGen;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules a cluster's layout rests on: the tile map grows and shrinks at its far edges, the
/// connector lays joined hallways between points and room exits, and the signs of a placed
/// cluster know the way to every named room and back to the core room.
/// </summary>
public class TileMapTests : GameTest
{
    [Fact]
    public void GrowingAndShrinkingKeepsTilesAtTheirCells()
    {
        // The room goes at (1,1) in a 3 by 2 map whose other cells are left null.
        var room = new GeneratedMapTile(TileType.room, null);
        var tiles = new GeneratedMapTile[3, 2];
        tiles[1, 1] = room;
        var map = new GeneratedTileMap(tiles);

        // Growing by 2 and 1 takes the map from 3 by 2 to 5 by 3. The room stays at (1,1) and the
        // new corner (4,2) reads as empty. As the only room, it is both the min and the max room
        // tile.
        map.GrowMap(2, 1);
        Assert.Equal(5, map.width);
        Assert.Equal(3, map.height);
        Assert.Same(room, map.tiles[1, 1]);
        Assert.True(map.TileIsType(new VectorXZ(4, 2), TileType.empty));
        Assert.Equal(new VectorXZ(1, 1), map.minRoomTile);
        Assert.Equal(new VectorXZ(1, 1), map.maxRoomTile);

        // Shrinking by 3 and 2 leaves 5 - 3 = 2 by 3 - 2 = 1. The row z = 1 is gone, so (1,1) no
        // longer reads as a room, and the kept cell (1,0) is empty.
        map.ShrinkMap(3, 2);
        Assert.Equal(2, map.width);
        Assert.Equal(1, map.height);
        Assert.False(map.TileIsType(new VectorXZ(1, 1), TileType.room));
        Assert.True(map.TileIsType(new VectorXZ(1, 0), TileType.empty));
    }

    [Fact]
    public void TwoPointsAreJoinedByAHallwayAroundRooms()
    {
        // A wall of room tiles at x = 2 leaves only the top row free.
        var tiles = new GeneratedMapTile[5, 5];
        // Column x = 2 is filled with room tiles at z = 0 to 3, leaving (2,4) as its only free
        // cell. Any hallway from (0,0) to (4,0) therefore has to cross there.
        for (int z = 0; z < 4; z++)
        {
            tiles[2, z] = new GeneratedMapTile(TileType.room, null);
        }

        var map = new GeneratedTileMap(tiles);
        var connector = new MapRoomConnector(map);
        connector.ConnectTwoPoints(new VectorXZ(0, 0), new VectorXZ(4, 0));
        MapConnectorData data = connector.BakeNeighborMapFromConnectedTiles();

        Assert.Contains(new VectorXZ(2, 4), data.hallwayPoints);
        Assert.Contains(new VectorXZ(4, 0), Reachable(data, new VectorXZ(0, 0)));
        // A single path through n points has n - 1 links, so this count allows no extra links
        // between the hallway points.
        Assert.Equal(data.hallwayPoints.Count - 1, data.connectors.Count);
        Assert.All(Enumerable.Range(0, 4), z => Assert.Equal(TileType.room, map.tiles[2, z].type));
        AssertExitsMatchConnectors(map, data);
        // The path's end at (0,0) has one exit and is a hallway1. (2,4) is entered from the left
        // and left to the right, and is a hallway2.
        Assert.Equal(HallwayType.hallway1, map.tiles[0, 0].hallwayType);
        Assert.Equal(HallwayType.hallway2, map.tiles[2, 4].hallwayType);
    }

    [Fact]
    public void RoomExitsAreJoinedThroughHallways()
    {
        // A 5 by 3 map with one-tile rooms at its two bottom corners, each with an up exit.
        var tiles = new GeneratedMapTile[5, 3];
        var map = new GeneratedTileMap(tiles);
        InsertedRoom left = PlaceOneTileRoom(map, new VectorXZ(0, 0));
        InsertedRoom right = PlaceOneTileRoom(map, new VectorXZ(4, 0));

        var connector = new MapRoomConnector(map);
        connector.ConnectRoomsOnMap(new List<InsertedRoom> { left, right });
        MapConnectorData data = connector.BakeNeighborMapFromConnectedTiles();

        // The left room has exactly one connector, running from its tile to (0,1) above it, which
        // shows that its up exit points toward +z.
        ConnectedTilesData door = data.connectors.Single(c => c.ConnectsTile(new VectorXZ(0, 0)));
        Assert.Equal(new VectorXZ(0, 0), door.from.pos);
        Assert.Equal(new VectorXZ(0, 1), door.to.pos);
        Assert.Contains(new VectorXZ(4, 0), Reachable(data, new VectorXZ(0, 0)));
        Assert.DoesNotContain(data.connectors, c => c.connectorAsset != null);
        AssertExitsMatchConnectors(map, data);
    }

    [Fact]
    public void SignsOfASmallClusterLeadToEveryRoomAndBackToTheCoreRoom()
    {
        UnityEngine.Random.InitState(7);
        var generator = new HorizontalRGClusterGenerator();
        generator.Generate(CreateCluster("Lab", "Office", "Storage"), new RGClusterGenerationParams
        {
            generationDirectionFromCoreRoom = GridDirection.right,
            coreRoomSize = 3,
            coreRoomConnectorLength = 2,
            roomsPerChunk = new VectorXZ(2, 3),
        });
        RadialGridClusterBuilder cluster = generator.generatedCluster;
        var creator = ScriptableObject.CreateInstance<RoomPrefabCreator>();
        creator.roomPrefab = CreateRoomPrefab();
        cluster.PlaceClusterPrefabs(creator, new System.Random(7), new GameObject("Map").transform, 0f, 4f, new AdditionalFloorBounds());

        var named = cluster.allClusterRooms.Where(r => r.roomInstance.roomData.roomType == RoomType.unique).ToList();
        // ToDictionary throws on a duplicate key, so each named room may appear only once among
        // the paths from the entrance.
        Dictionary<string, int> fromEntrance = cluster.GetPathsFromClusterEntrance().GetAllConnectedRooms().ToDictionary(p => p.roomName, p => p.pathLength);
        Assert.Equal(new[] { "Lab", "Office", "Storage" }, fromEntrance.Keys.OrderBy(n => n));

        foreach (RoomPrefab room in named)
        {
            List<PathToRoom> paths = cluster.directionsMap.roomMap[room.roomInstance].GetAllConnectedRooms();
            string name = room.roomInstance.roomData.displayName;
            // Each named room's signs cover every other named room and the Core Room, but never
            // the room itself.
            Assert.Equal(new[] { "Core Room", "Lab", "Office", "Storage" }.Where(n => n != name), paths.Select(p => p.roomName).OrderBy(n => n));
            // Among a room's signs, the one pointing to the Core Room has the highest priority.
            Assert.Equal("Core Room", paths.OrderByDescending(p => p.priority).First().roomName);
            // The way back to the core from a room is as long as the way in to that room from the
            // cluster entrance.
            Assert.Equal(fromEntrance[name], paths.Single(p => p.roomName == "Core Room").pathLength);

            foreach (PathToRoom path in paths.Where(p => p.roomName != "Core Room"))
            {
                RoomPrefab other = named.Single(r => r.roomInstance.roomData.displayName == path.roomName);
                // Path lengths are checked to be symmetric: the way from one room to another is as
                // long as the way back.
                Assert.Equal(path.pathLength, cluster.directionsMap.roomMap[other.roomInstance].GetAllConnectedRooms().Single(p => p.roomName == name).pathLength);
            }
        }
    }

    /// <summary>A room of one tile with an exit up, written into the map as the generators do.</summary>
    private static InsertedRoom PlaceOneTileRoom(GeneratedTileMap map, VectorXZ at)
    {
        RoomTiles roomTiles = OneTileRoomTiles();
        var instance = new RoomInstance(ScriptableObject.CreateInstance<RoomData>());
        // The map tile is built from the room's single tile, which carries the up exit. SetRoom
        // then ties that tile to the new instance.
        map.tiles[at.x, at.z] = new GeneratedMapTile(roomTiles.tiles[0, 0]);
        map.tiles[at.x, at.z].SetRoom(instance);
        return new InsertedRoom(instance, RotateAngle.deg0, roomTiles, at, at + VectorXZ.One, roomTiles);
    }

    private static RoomTiles OneTileRoomTiles()
    {
        var tile = new MapTile(TileType.room);
        tile.exits.up = true;
        return new RoomTiles(new[,] { { tile } }, VectorXZ.Zero);
    }

    /// <summary>The tiles reached from start over the connector pairs.</summary>
    private static HashSet<VectorXZ> Reachable(MapConnectorData data, VectorXZ start)
    {
        // reached serves both as the result and as the visited set. Add returns false for a tile
        // already seen, so each tile is queued once and the loop ends even when the connector
        // pairs form cycles.
        var reached = new HashSet<VectorXZ> { start };
        var queue = new Queue<VectorXZ>(reached);
        while (queue.Count > 0)
        {
            VectorXZ pos = queue.Dequeue();
            foreach (ConnectedTilesData pair in data.connectors.Where(c => c.ConnectsTile(pos)))
            {
                if (reached.Add(pair.GetOtherPoint(pos)))
                {
                    queue.Enqueue(pair.GetOtherPoint(pos));
                }
            }
        }

        return reached;
    }

    /// <summary>Every exit of a hallway tile leads to a tile it is connected to, and back.</summary>
    private static void AssertExitsMatchConnectors(GeneratedTileMap map, MapConnectorData data)
    {
        foreach (VectorXZ point in data.hallwayPoints)
        {
            var neighbors = data.connectors.Where(c => c.ConnectsTile(point)).Select(c => c.GetOtherPoint(point)).ToList();
            var exits = map.tiles[point.x, point.z].exits.GetAllExitDirections();
            // An exit with no connector makes the counts differ, and a connector with no matching
            // exit fails the direction check.
            Assert.Equal(exits.Count, neighbors.Count);
            Assert.All(neighbors, n => Assert.Contains(GALRANIA.Utils.Utilities.GetDirectionToNeighbor(point, n), exits));
        }
    }

    private RadialGridCluster CreateCluster(params string[] roomNames)
    {
        var gridSize = ScriptableObject.CreateInstance<GridSizeData>();
        // There are five hallway variants. Each is a hallway-type room data named after its type,
        // with no room tiles.
        var hallways = new[] { HallwayType.hallway1, HallwayType.hallway2, HallwayType.hallway2c, HallwayType.hallway3, HallwayType.hallway4 }
            .Select(type => Set(new HallwaySpawnData(), "_room", CreateRoomData(type.ToString(), RoomType.hallway, type, gridSize, null)))
            .ToArray();
        // Each unique room must spawn and gets a one-tile footprint with an up exit.
        var rooms = roomNames
            .Select(name => Set(Set(new UniqueRoomSpawnData(), "_mustSpawn", true), "_room", CreateRoomData(name, RoomType.unique, default, gridSize, OneTileRoomTiles())))
            .ToArray();
        var door = Set(ScriptableObject.CreateInstance<RoomConnectorAsset>(), "_prefab", new GameObject("Door"));

        var cluster = ScriptableObject.CreateInstance<RadialGridCluster>();
        cluster.name = "Test Cluster";
        Set(cluster, "_uniqueRooms", rooms);
        Set(cluster, "_hallways", hallways);
        Set(cluster, "_connectors", new[] { door });
        Set(cluster, "_caps", new RoomConnectorAsset[0]);
        // The cluster shares one GridSizeData with every room and hallway data built here.
        return Set(cluster, "_sizeData", gridSize);
    }

    private RoomData CreateRoomData(string name, RoomType type, HallwayType hallwayType, GridSizeData gridSize, RoomTiles roomTiles)
    {
        var room = ScriptableObject.CreateInstance<RoomData>();
        Set(room, "_name", name);
        Set(room, "_roomType", type);
        Set(room, "_hallwayType", hallwayType);
        Set(room, "_gridSizeData", gridSize);
        return Set(room, "_roomTiles", roomTiles);
    }

    /// <summary>The room prefab every room and hallway is instantiated from.</summary>
    private static GameObject CreateRoomPrefab()
    {
        // The trigger, sector and precombine loader sit next to RoomPrefab on this template, which
        // PlaceClusterPrefabs takes as the creator's room prefab.
        var prefab = new GameObject("Room");
        prefab.AddComponent<PlayerRoomTrigger>();
        prefab.AddComponent<RoomSector>();
        prefab.AddComponent<GALRANIA.Streaming.PrecombineLoader>();
        prefab.AddComponent<RoomPrefab>();
        return prefab;
    }
}
