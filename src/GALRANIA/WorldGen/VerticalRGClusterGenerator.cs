/*
 * Lays out a cluster of rooms as a vertical strip: column width/2 is kept free between a left and
 * a right side, rooms are stacked in horizontal bands called chunks on either side of it, and a
 * connector hallway joins the strip to a core room at its bottom or top row. PlaceRooms first
 * precomputes, for each room, its tiles rotated for every side it could occupy and whether those
 * fit the left and right halves, then SetupChunks groups rooms into chunks, groups pinned to a
 * chunk number first. CreateVerticalChunk stacks each chunk above the previous one, growing the
 * map toward higher rows as needed. PlaceHallways works on the filled map, linking the placed
 * rooms and then scanning for hallway cells to attach the core room connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

#pragma warning disable 0162

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Per-room placement facts computed once before chunking. Each connects*At value is the first
    /// rotation listed for that side, so a room must offer at least one rotation for each of the
    /// four sides or the constructor throws. The side flags compare the width of the hallway-facing
    /// rotation with each half's width, and the four corner flags just copy them; the per-corner
    /// width check happens later in the CanFit methods.
    /// </summary>
    public struct VerticalPlacementData
    {
        public UniqueRoomSpawnData roomToSpawn { get; private set; }
        public int leftChunkSectionWidth { get; private set; }
        public int rightChunkSectionWidth { get; private set; }
        
        public bool canPlaceTopLeft { get; private set; }
        public bool canPlaceBottomLeft { get; private set; }
        public bool canPlaceTopRight { get; private set; }
        public bool canPlaceBottomRight { get; private set; }
        
        public bool canPlaceLeftOfHallway { get; private set; }
        public bool canPlaceRightOfHallway { get; private set; }
        
        public RotateAngle connectsLeftAt { get; private set; }
        public RotateAngle connectsRightAt { get; private set; }
        public RotateAngle connectsUpAt { get; private set; }
        public RotateAngle connectsDownAt { get; private set; }
        
        public RoomTiles leftHallwayTiles { get; private set; }
        public RoomTiles connectsUpTiles { get; private set; }
        public RoomTiles rightHallwayTiles { get; private set; }
        public RoomTiles connectsDownTiles { get; private set; }

        public VerticalPlacementData(UniqueRoomSpawnData roomToSpawn, int leftChunkSectionWidth, int rightChunkSectionWidth)
        {
            this.roomToSpawn = roomToSpawn;
            this.leftChunkSectionWidth = leftChunkSectionWidth;
            this.rightChunkSectionWidth = rightChunkSectionWidth;
            connectsLeftAt = roomToSpawn.room.roomTiles.ConnectsLeftAt()[0];
            connectsRightAt = roomToSpawn.room.roomTiles.ConnectsRightAt()[0];
            connectsUpAt = roomToSpawn.room.roomTiles.ConnectsUpAt()[0];
            connectsDownAt = roomToSpawn.room.roomTiles.ConnectsDownAt()[0];

            // Rooms left of the hallway use the connects-right rotation and rooms right of it use
            // the connects-left rotation, turning their connecting side toward the central column;
            // the up and down rotations serve the top and bottom corners.
            connectsUpTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsUpAt);
            leftHallwayTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsRightAt);
            
            connectsDownTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsDownAt);
            rightHallwayTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsLeftAt);
            
            canPlaceLeftOfHallway = leftHallwayTiles.RoomTileWidth() <= leftChunkSectionWidth;
            canPlaceRightOfHallway = rightHallwayTiles.RoomTileWidth() <= rightChunkSectionWidth;
            
            canPlaceTopLeft = canPlaceLeftOfHallway;
            canPlaceBottomLeft = canPlaceLeftOfHallway;
            canPlaceTopRight = canPlaceRightOfHallway;
            canPlaceBottomRight = canPlaceRightOfHallway;
        }
    }

    public class VerticalRGClusterGenerator : RGClusterGenerator
    {
        /// <summary>
        /// Filled by GeneratePlacementData on each PlaceRooms call and read by SetupChunks.
        /// </summary>
        private List<VerticalPlacementData> verticalPlacementData;
        
        /// <summary>
        /// The free column between the two sides is width/2, so both a 21-wide and a 20-wide map
        /// use column 10.
        /// </summary>
        protected override int GetCentralHallwayPoint()
        {
            return clusterMap.tiles.GetLength(0) / 2;
        }
        
        /// <summary>
        /// Starts only ten rows taller than the connector length; InsertRoomVertically and the top
        /// connection grow the height as rooms are added.
        /// </summary>
        protected override GeneratedMapTile[,] GetInitialMap()
        {
            return new GeneratedMapTile[GetMaxClusterWidth(),
                coreRoomConnectorLength + 10];
        }
        
        /// <summary>
        /// Without an explicit width, the map spans the core room plus one connector length on each
        /// side; e.g. core size 5 and connector length 8 give 21 columns.
        /// </summary>
        protected int GetMaxClusterWidth()
        {
            if (!generationParams.specifyClusterWidth)
            {
                return generationParams.coreRoomSize + (coreRoomConnectorLength*2);
            }
            return generationParams.clusterWidth;
        }

        /// <summary>
        /// The connector is stored in the field before AddCoreRoomHallway runs, because both
        /// core-connection paths call into it to lay the extra hallway.
        /// </summary>
        protected override void PlaceHallways()
        {
           
            connector = new MapRoomConnector(clusterMap);
            connector.ConnectRoomsOnMap(placedRooms);
            AddCoreRoomHallway(generationParams);
        }

        /// <summary>
        /// A cluster generated upward from the core room is joined at its bottom row; every other
        /// direction joins at the top row.
        /// </summary>
        private void AddCoreRoomHallway(RGClusterGenerationParams generationParams)
        {
            if (generationParams.generationDirectionFromCoreRoom == GridDirection.up)
            {
                ConnectClusterAtBottom();
                return;
            }
            ConnectClusterAtTop();
        }
        
        protected override void PlaceRooms(List<UniqueRoomSpawnData> roomsToSpawn)
        {
            // Placement data must exist before SetupChunks, which reads it instead of the room
            // list.
            GeneratePlacementData(roomsToSpawn);
            SetupChunks();
        }

        /// <summary>
        /// Both half widths depend only on the current map width, so they are computed once and
        /// shared by every room.
        /// </summary>
        private void GeneratePlacementData(List<UniqueRoomSpawnData> roomsToSpawn)
        {
            int leftChunkWidth = GetLeftChunkWidth();
            int rightChunkWidth = GetRightChunkWidth();
            verticalPlacementData = new List<VerticalPlacementData>();
            for (int i = 0; i < roomsToSpawn.Count; i++)
            {
                verticalPlacementData.Add(new VerticalPlacementData(roomsToSpawn[i], leftChunkWidth, rightChunkWidth));
            }
        }

        /// <summary>
        /// Works on a copy so verticalPlacementData keeps every room. Rooms that name a chunk are
        /// pulled out first, grouped by chunk number, and each group becomes a chunk topped up from
        /// the remaining rooms; the leftovers are then packed in list order into chunks of random
        /// size. Chunk numbers only group rooms: groups are built in the dictionary's key order,
        /// not at the position their number names.
        /// </summary>
        protected override void SetupChunks()
        {
            chunks = new List<ClusterChunk>();
            List<VerticalPlacementData> placementData = new List<VerticalPlacementData>();
            placementData.AddRange(verticalPlacementData);
            Dictionary<int, List<VerticalPlacementData>> uniqueRoomsChunks = new Dictionary<int, List<VerticalPlacementData>>();

            for (int i = 0; i < placementData.Count; i++)
            {
                if (placementData[i].roomToSpawn.specifyChunk)
                {
                    int chunkToInsert = placementData[i].roomToSpawn.chunk;
                    if (!uniqueRoomsChunks.ContainsKey(chunkToInsert))
                    {
                        uniqueRoomsChunks.Add(chunkToInsert, new List<VerticalPlacementData>());
                    }

                    uniqueRoomsChunks[chunkToInsert].Add(placementData[i]);
                    // Removing at i and stepping i back keeps the next room, which shifts into
                    // slot i, from being skipped.
                    placementData.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < uniqueRoomsChunks.Keys.Count; i++)
            {
                List<VerticalPlacementData> uniqueRooms = uniqueRoomsChunks[uniqueRoomsChunks.Keys.ElementAt(i)];
                CreateUniqueVerticalChunk(uniqueRooms, ref placementData);
            }

            if (placementData.Count > 0)
            {
                while (placementData.Count > 0)
                {
                    // Unity's integer Random.Range excludes the upper bound, so roomsPerChunk x =
                    // 2, z = 5 yields 2 to 4 rooms, then capped at how many are left.
                    int numberOfRooms = Random.Range(generationParams.roomsPerChunk.x,
                        generationParams.roomsPerChunk.z);
                    numberOfRooms = Mathf.Min(placementData.Count, numberOfRooms);
                    List<VerticalPlacementData> vertChunk = new List<VerticalPlacementData>();
                    for (; numberOfRooms > 0; numberOfRooms--)
                    {
                        vertChunk.Add(placementData[0]);
                        placementData.RemoveAt(0);
                    }

                    CreateVerticalChunk(vertChunk);
                }
            }
        }

        /// <summary>
        /// Adds rooms from the front of the remaining list until the group reaches a random target;
        /// a group already at or above the target gets nothing extra. Example: two pinned rooms and
        /// a target of 4 take two more rooms.
        /// </summary>
        private void CreateUniqueVerticalChunk(List<VerticalPlacementData> uniqueRooms, ref List<VerticalPlacementData> remainingRooms)
        {
            int maxAddRooms = Random.Range(generationParams.roomsPerChunk.x, generationParams.roomsPerChunk.z);
            int numberOfRoomsToAdd = uniqueRooms.Count;
            while (numberOfRoomsToAdd < maxAddRooms)
            {
                if (remainingRooms.Count <= 0)
                {
                    break;
                }
                uniqueRooms.Add(remainingRooms[0]);
                remainingRooms.RemoveAt(0);
                numberOfRoomsToAdd++;
            }

            CreateVerticalChunk(uniqueRooms);
        }
        
        /// <summary>
        /// Lays a chunk out in three bands starting one row above the previous chunk's end, or just
        /// past the connector rows for the first chunk: bottom-corner rooms side by side, then
        /// rooms stacked beside the hallway, then top-corner rooms side by side. Each band starts
        /// where the taller side of the band below stopped. Example: connector length 5 gives
        /// startY 6; bottom corners of height 3 and 4 end that band at 10; a right stack of 2+3
        /// reaches 15 and a left stack of 4 reaches 14, so top corners start at 15; a top height of
        /// 2 gives 17 and the chunk ends at 18.
        /// </summary>
        private void CreateVerticalChunk(List<VerticalPlacementData> roomPlacementData)
        {
            int startY = chunks.Count == 0 ? coreRoomConnectorLength + 1 : chunks[chunks.Count - 1].chunkEnd + 1;
            int lowestPoint = startY;
            
            int levelHeight = startY;
            int shortestLeftHallwayY = startY;

            List<VerticalPlacementData> cornerTopLeft = new List<VerticalPlacementData>();
            List<VerticalPlacementData> cornerBottomLeft = new List<VerticalPlacementData>();
            List<VerticalPlacementData> cornerTopRight = new List<VerticalPlacementData>();
            List<VerticalPlacementData> cornerBottomRight = new List<VerticalPlacementData>();
            List<VerticalPlacementData> rightOfHallway = new List<VerticalPlacementData>();
            List<VerticalPlacementData> leftOfHallway = new List<VerticalPlacementData>();
            
            List<InsertedRoom> insertedRooms = new List<InsertedRoom>();

            // Index modulo 6 picks a slot: 0 bottom-left, 1 top-right, 4 top-left, 5 bottom-right,
            // 2 and 3 beside the hallway. A room whose corner lacks width falls back to a random
            // side of the hallway, so no room is dropped.
            for (int i = 0; i < roomPlacementData.Count; i++)
            {
                if (i % 6 == 4)
                {
                    if (roomPlacementData[i].canPlaceTopLeft && CanFitUpperLeft(roomPlacementData[i], cornerTopLeft))
                    {
                        cornerTopLeft.Add(roomPlacementData[i]);
                    }
                    else
                    {
                        ChooseRandomPositionAroundHallway(roomPlacementData[i], ref rightOfHallway, ref leftOfHallway);
                    }
                }
                else if (i % 6 == 1)
                {
                    if (roomPlacementData[i].canPlaceTopRight && CanFitUpperRight(roomPlacementData[i], cornerTopRight))
                    {
                        cornerTopRight.Add(roomPlacementData[i]);
                    }
                    else
                    {
                        ChooseRandomPositionAroundHallway(roomPlacementData[i], ref rightOfHallway, ref leftOfHallway);
                    }
                }
                else if (i % 6 == 0)
                {
                    if (roomPlacementData[i].canPlaceBottomLeft && CanFitBottomLeft(roomPlacementData[i], cornerBottomLeft))
                    {
                        cornerBottomLeft.Add(roomPlacementData[i]);
                    }
                    else
                    {
                        ChooseRandomPositionAroundHallway(roomPlacementData[i], ref rightOfHallway, ref leftOfHallway);
                    }
                }
                else if (i % 6 == 5)
                {
                    if (roomPlacementData[i].canPlaceBottomRight && CanFitBottomRight(roomPlacementData[i], cornerBottomRight))
                    {
                        cornerBottomRight.Add(roomPlacementData[i]);
                    }
                    else
                    {
                        ChooseRandomPositionAroundHallway(roomPlacementData[i], ref rightOfHallway, ref leftOfHallway);
                    }
                }
                else
                {
                    ChooseRandomPositionAroundHallway(roomPlacementData[i], ref rightOfHallway, ref leftOfHallway);
                }
            } 

            // insert bottom rooms
            int counter = GetCentralHallwayPoint() + 1;
                
            // left
            int left = 0;
            // Left-side rooms are packed from column 0 rightward and right-side rooms from the
            // column after the hallway; only the taller side's height raises the band.
            int tallestRoomLeft = 0;
            for (int i = 0; i < cornerBottomLeft.Count; i++)
            {
                VerticalPlacementData roomData = cornerBottomLeft[i];
                RoomTiles tiles = roomData.connectsDownTiles;
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsDownAt, new VectorXZ(left, startY)));
                left += tiles.RoomTileWidth();
                int height = tiles.RoomTileHeight();
                if (height > tallestRoomLeft)
                {
                    tallestRoomLeft = height;
                }
            }

            // right
            int tallestRoomRight = 0;
            for (int i = 0; i < cornerBottomRight.Count; i++)
            {
                VerticalPlacementData roomData = cornerBottomRight[i];
                RoomTiles tiles = roomData.connectsDownTiles;
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsDownAt, new VectorXZ(counter, startY)));
                counter += tiles.RoomTileWidth();  
                int height = tiles.RoomTileHeight();
                if (height > tallestRoomRight)
                {
                    tallestRoomRight = height;
                }
            }
            lowestPoint += tallestRoomLeft > tallestRoomRight
                    ? tallestRoomLeft
                    : tallestRoomRight;

            // Both hallway stacks start on top of the bottom band; the right stack advances
            // levelHeight and the left advances shortestLeftHallwayY independently.
            levelHeight = lowestPoint;
            shortestLeftHallwayY = lowestPoint;
            
            // right of hallway
            for (int i = 0; i < rightOfHallway.Count; i++)
            {
                VerticalPlacementData roomData = rightOfHallway[i];
                RoomTiles tiles = roomData.rightHallwayTiles;
                // Each room sits directly above the previous one in the column after the hallway,
                // so the stack's height is the sum of its room heights.
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsLeftAt, new VectorXZ(GetCentralHallwayPoint() + 1, levelHeight)));
                int height = tiles.RoomTileHeight();
                levelHeight += height;
            }
            
            // left of hallway
            for (int i = 0; i < leftOfHallway.Count; i++)
            {
                VerticalPlacementData roomData = leftOfHallway[i];
                RoomTiles tiles = roomData.leftHallwayTiles;
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsRightAt, new VectorXZ(0, shortestLeftHallwayY)));
                int height = tiles.RoomTileHeight();
                shortestLeftHallwayY += height;
            }

            // The top band starts above the taller of the two stacks so it overlaps neither.
            lowestPoint = levelHeight > shortestLeftHallwayY ? levelHeight : shortestLeftHallwayY;
            // insert upper rooms
            
            // left
            left = 0;
            int tallestCornerRoomLeft = 0;
            for (int i = 0; i < cornerTopLeft.Count; i++)
            {
                VerticalPlacementData roomData = cornerTopLeft[i];
                RoomTiles tiles = roomData.connectsUpTiles;
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsUpAt, new VectorXZ(left, lowestPoint)));
                left += tiles.RoomTileWidth();
                int height = tiles.RoomTileHeight();
                if (height > tallestCornerRoomLeft)
                {
                    tallestCornerRoomLeft = height;
                }
            }
            
            // right
            int tallestCornerRoomRight = 0;
            // counter is reset because it still holds the right edge reached by the bottom-right
            // rooms.
            counter = GetCentralHallwayPoint() + 1;
            for (int i = 0; i < cornerTopRight.Count; i++)
            {
                VerticalPlacementData roomData = cornerTopRight[i];
                RoomTiles tiles = roomData.connectsUpTiles;
                insertedRooms.Add(InsertRoomVertically(roomData.roomToSpawn.room, tiles, roomData.connectsUpAt, new VectorXZ(counter, lowestPoint)));
                counter += tiles.RoomTileWidth();
                int height = tiles.RoomTileHeight();
                if (height > tallestCornerRoomRight)
                {
                    tallestCornerRoomRight = height;
                }
            }

            lowestPoint += tallestCornerRoomRight > tallestCornerRoomLeft
                    ? tallestCornerRoomRight
                    : tallestCornerRoomLeft;
            // The chunk's end is one row past the top band, and the next chunk starts one row
            // after that end.
            int fillerRoom = 1;
            int end = lowestPoint + fillerRoom; // filler room to make chunks dynamically fit walls

            chunks.Add(new ClusterChunk(insertedRooms, startY, end));
        }

        /// <summary>
        /// A corner accepts the room only if the widths it already holds plus the new width do not
        /// exceed the side's width. Example: a left side 10 wide holding rooms 4 and 3 wide accepts
        /// a 3-wide room (0 left) but not a 4-wide one (-1). The other three checks do the same
        /// with their own side and rotation.
        /// </summary>
        private bool CanFitUpperLeft(VerticalPlacementData newRoom, List<VerticalPlacementData> currentRoomStack)
        {
            int leftSideWidth = GetLeftChunkWidth();
            int accumulateWidth = 0;
            for (int i = 0; i < currentRoomStack.Count; i++)
            {
                accumulateWidth += currentRoomStack[i].connectsUpTiles.RoomTileWidth();
            }
            int remainingSpace = leftSideWidth - accumulateWidth - newRoom.connectsUpTiles.RoomTileWidth();
            return remainingSpace >= 0;
        }
        
        /// <summary>
        /// Top corners measure the connects-up rotation, the same tiles later inserted in the top
        /// band.
        /// </summary>
        private bool CanFitUpperRight(VerticalPlacementData newRoom, List<VerticalPlacementData> currentRoomStack)
        {
            int rightSideWidth = GetRightChunkWidth();
            int accumulateWidth = 0;
            for (int i = 0; i < currentRoomStack.Count; i++)
            {
                accumulateWidth += currentRoomStack[i].connectsUpTiles.RoomTileWidth();
            }
            int remainingSpace = rightSideWidth - accumulateWidth - newRoom.connectsUpTiles.RoomTileWidth();
            return remainingSpace >= 0;
        }
        
        /// <summary>
        /// Bottom corners measure the connects-down rotation used for the bottom band.
        /// </summary>
        private bool CanFitBottomLeft(VerticalPlacementData newRoom, List<VerticalPlacementData> currentRoomStack)
        {
            int leftSideWidth = GetLeftChunkWidth();
            int accumulateWidth = 0;
            for (int i = 0; i < currentRoomStack.Count; i++)
            {
                accumulateWidth += currentRoomStack[i].connectsDownTiles.RoomTileWidth();
            }
            int remainingSpace = leftSideWidth - accumulateWidth - newRoom.connectsDownTiles.RoomTileWidth();
            return remainingSpace >= 0;
        }
        
        private bool CanFitBottomRight(VerticalPlacementData newRoom, List<VerticalPlacementData> currentRoomStack)
        {
            int rightSideWidth = GetRightChunkWidth();
            int accumulateWidth = 0;
            for (int i = 0; i < currentRoomStack.Count; i++)
            {
                accumulateWidth += currentRoomStack[i].connectsDownTiles.RoomTileWidth();
            }
            int remainingSpace = rightSideWidth - accumulateWidth - newRoom.connectsDownTiles.RoomTileWidth();
            return remainingSpace >= 0;
        }

        /// <summary>
        /// Left width is what remains after the right side and the one hallway column; e.g. width
        /// 20 gives right 9 and left 10, width 21 gives 10 and 10.
        /// </summary>
        private int GetLeftChunkWidth()
        {
            int lengthOfOfHallwayWall = 1;
            int mapWidth = clusterMap.tiles.GetLength(0);
            return mapWidth - GetRightChunkWidth() - lengthOfOfHallwayWall;
        }

        /// <summary>
        /// Columns after the hallway column: width - width/2 - 1.
        /// </summary>
        private int GetRightChunkWidth()
        {
            int lengthOfOfHallwayWall = 1;
            int mapWidth = clusterMap.tiles.GetLength(0);
            return mapWidth - GetCentralHallwayPoint() - lengthOfOfHallwayWall;
        }

        /// <summary>
        /// A coin flip picks the preferred side; a room too wide for it goes to the other side
        /// regardless of that side's width, so every room lands in one of the two lists.
        /// </summary>
        private void ChooseRandomPositionAroundHallway(VerticalPlacementData room,
                                      ref List<VerticalPlacementData> rightHallwayRooms,
                                      ref List<VerticalPlacementData> leftHallwayRooms)
        {
            if (Random.Range(0, 2) == 0)
            {
                if (room.canPlaceLeftOfHallway)
                {
                    leftHallwayRooms.Add(room);
                }
                else
                {
                    rightHallwayRooms.Add(room);
                }
            }
            else
            {
                if (room.canPlaceRightOfHallway)
                {
                    rightHallwayRooms.Add(room);
                }
                else
                {
                    leftHallwayRooms.Add(room);
                }
            }
        }

        /// <summary>
        /// Grows the map's height until the rotated tiles fit at insertAt, while a width overflow
        /// is logged and thrown, since nothing here widens the map.
        /// </summary>
        private InsertedRoom InsertRoomVertically(RoomData room, RoomTiles roomTiles, RotateAngle angle, VectorXZ insertAt)
        {
            // Height overflow is handled by growing 10 rows at a time until the room fits.
            while (insertAt.z + roomTiles.tiles.GetLength(1) > clusterMap.height)
            {
                // Example: a room 6 rows tall at z 25 in a 28-row map needs 31 rows, so one step
                // to 38 rows suffices.
                clusterMap.GrowMap(0, 10);
            }

            if (insertAt.x + roomTiles.RoomTileWidth() > clusterMap.width)
            {
                Debug.LogError($"Room {room} is too wide for the cluster. Room width: {insertAt.x + roomTiles.RoomTileWidth()}; cluster width: {clusterMap.width}");
                throw new Exception();
            }
            return InsertRoom(room, roomTiles, angle, insertAt);
        }

        /// <summary>
        /// Attaches the core room above the strip: finds the highest row holding a room or hallway
        /// tile, grows the map when fewer than a connector length of rows lie above it and shrinks
        /// it when the surplus exceeds a connector length, marks the top-middle cell as a hallway
        /// and sets offsets from that cell. It then lays a hallway down the middle to one connector
        /// length below the top and joins that to the highest hallway found.
        /// </summary>
        private void ConnectClusterAtTop()
        {
            Debug.Log("Connecting cluster at top");
            int highestPoint = 0;
            for (int i = 0; i < clusterMap.tiles.GetLength(0); i++)
            {
                for (int j=0; j<clusterMap.tiles.GetLength(1); j++)
                {
                    MapTile tile = clusterMap.tiles[i,j];
                    if (tile != null)
                    {
                        if (tile.type == TileType.room || tile.type == TileType.hallway)
                        {
                            if (j > highestPoint)
                            {
                                highestPoint = j;
                            }
                        }
                    }
                }
            }
            
            Debug.Log("Highest room cell: " + highestPoint);
            
            // clusterTop counts rows from the highest occupied row to the top edge. Example:
            // height 40, highest row 33 and connector 5 give 7, so difference is -2 and delta 2
            // and nothing changes; highest row 28 gives 12 and delta 7, which exceeds 5, so
            // ShrinkMap is called with 7.
            int clusterTop = clusterMap.tiles.GetLength(1) - highestPoint;
            int difference = coreRoomConnectorLength - clusterTop;
            
            int delta = clusterTop - coreRoomConnectorLength;
            if (difference > 0)
            {
                clusterMap.GrowMap(0, difference);
            } else if (delta > coreRoomConnectorLength)
            {
                clusterMap.ShrinkMap(0, delta);
            }

            // Dimensions are read again after any grow or shrink so the top row is the map's
            // current last row.
            int middlePoint = clusterMap.tiles.GetLength(0) / 2;
            int finalRow = clusterMap.tiles.GetLength(1) - 1;
            VectorXZ pointAtTop = new VectorXZ(middlePoint, finalRow);
            // Offsets negate the top-middle cell so it becomes the cluster origin, shifted further
            // by coreRoomOffset along z.
            offsets = new ClusterOffsets(-1 * pointAtTop.x, -1 * pointAtTop.z - generationParams.coreRoomOffset);
            clusterMap.tiles[pointAtTop.x, pointAtTop.z] = new GeneratedMapTile(TileType.hallway, new TileExits(true, false, false, false));
            VectorXZ lowestHallway = GetClosestHallwayToTop(highestPoint);
            VectorXZ newTransformPoint = new VectorXZ(middlePoint, clusterMap.tiles.GetLength(1) - coreRoomConnectorLength - 1);
            connector.InsertNewHallwayAndConnect(pointAtTop, newTransformPoint);
            
            connector.ConnectTwoPoints(newTransformPoint, lowestHallway);
        }
        
        /// <summary>
        /// Scans rows from highestPoint downward and columns left to right, so on a tie the
        /// leftmost hallway in the highest row wins; with no hallway it logs an error and returns
        /// VectorXZ.Zero.
        /// </summary>
        private VectorXZ GetClosestHallwayToTop(int highestPoint)
        {
            for (int i = highestPoint; i >= 0; i--)
            {
               for (int j = 0; j < clusterMap.tiles.GetLength(0); j++)
               {
                   if (clusterMap.tiles[j, i] != null && clusterMap.tiles[j, i].type == TileType.hallway)
                   {
                       return new VectorXZ(j, i);
                   }
               }
            }

            Debug.LogError("Error, could not find hallway.");
            return VectorXZ.Zero;
        }

        /// <summary>
        /// Attaches the core room below the strip: the middle cell of row 0 becomes the entry
        /// hallway, offsets put it at the origin with z moved by coreRoomOffset, and a hallway runs
        /// up to row coreRoomConnectorLength before joining the lowest other hallway. Rows up to
        /// coreRoomConnectorLength hold no rooms because the first chunk starts one row above them.
        /// </summary>
        private void ConnectClusterAtBottom()
        {
            VectorXZ middlePoint = new VectorXZ(clusterMap.tiles.GetLength(0) / 2, 0);
            offsets = new ClusterOffsets(-1 * middlePoint.x, generationParams.coreRoomOffset);
            clusterMap.tiles[middlePoint.x, middlePoint.z] = new GeneratedMapTile(TileType.hallway, new TileExits(false, false, true, false));
            // The entry cell just written is itself a hallway in row 0, so it is passed as the
            // point to ignore; otherwise the search would return it at once.
            VectorXZ lowestHallway = GetClosestHallwayToBottom(0, middlePoint);
            VectorXZ newTransformPoint = new VectorXZ(clusterMap.tiles.GetLength(0) / 2, coreRoomConnectorLength);
            Debug.Log("Closest hallway to bottom is at: " + lowestHallway);
            
            connector.InsertNewHallwayAndConnect(middlePoint, newTransformPoint);
            connector.ConnectTwoPoints(newTransformPoint, lowestHallway);
        }
        
        private VectorXZ GetClosestHallwayToBottom(int bottomPoint, VectorXZ ignoreVector)
        {
            for (int i = bottomPoint; i < clusterMap.tiles.GetLength(1); i++)
            {
                for (int j = 0; j < clusterMap.tiles.GetLength(0); j++)
                {
                    if (clusterMap.tiles[j, i] != null && clusterMap.tiles[j, i].type == TileType.hallway && new VectorXZ(j,i) != ignoreVector)
                    {
                        return new VectorXZ(j, i);
                    }
                }
            }

            Debug.LogError("Error, could not find hallway.");
            return VectorXZ.Zero;
        }
    }
}
