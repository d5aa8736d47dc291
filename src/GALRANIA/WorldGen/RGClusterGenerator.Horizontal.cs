/*
 * Lays out a cluster whose rooms run sideways along one central hallway row. PlaceRooms first
 * builds placement data for each chosen room: its rotated tile sets and the slots whose height it
 * fits. SetupChunks then builds chunks, starting with rooms that name a chunk and taking the rest
 * in random-sized batches. Each chunk is laid out left to right: left corner stacks, then rooms
 * strung above and below the hallway, then right corner stacks; its end column sets the next
 * chunk's start. PlaceHallways then links placed rooms and adds the corridor to the core room on
 * the left or right.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA;

namespace GALRANIA.WorldGen
{
	public class HorizontalRGClusterGenerator : RGClusterGenerator
	{
		/// <summary>
		/// Filled by GeneratePlacementData and read by SetupChunks; PlaceRooms runs them in that
		/// order.
		/// </summary>
		List<HorizontalPlacementData> horizontalPlacementData;

		protected override GeneratedMapTile[,] GetInitialMap()
		{
			int clusterWidth = GetClusterWidth();
			
			// The first dimension is x and starts at coreRoomConnectorLength + 10 columns;
			// InsertRoomHorizontally adds columns when a room would pass clusterMap.width. The
			// second dimension is the cluster width and sets the section heights.
			GeneratedMapTile[,] map = new GeneratedMapTile[coreRoomConnectorLength + 10, clusterWidth];
			
			return map;
		}

		protected override void PlaceRooms(List<UniqueRoomSpawnData> roomsToSpawn)
		{
			GeneratePlacementData(roomsToSpawn);
			SetupChunks();
		}

		#region Generate placement data
		void GeneratePlacementData(List<UniqueRoomSpawnData> roomsToSpawn)
		{
			// Section heights come from the map as it is now and are stored in every placement
			// record, so each room's canPlace flags are judged against these heights.
			int topChunkHeight = GetTopChunkHeight();
			int bottomChunkHeight = GetBottomChunkHeight();
			
			horizontalPlacementData = new List<HorizontalPlacementData>();
			for (int i = 0; i < roomsToSpawn.Count; i++)
			{
				horizontalPlacementData.Add(new HorizontalPlacementData(roomsToSpawn[i], topChunkHeight, bottomChunkHeight));
			}
		}
		#endregion


		#region Chunk creation
		protected override void SetupChunks()
		{
			chunks = new List<ClusterChunk>();

			List<HorizontalPlacementData> remainingRooms = new List<HorizontalPlacementData>();
			remainingRooms.AddRange(horizontalPlacementData);

			// Rooms with specifyChunk are grouped by chunk number and pulled out of
			// remainingRooms; RemoveAt(i--) keeps the index on the element that slides into the
			// removed slot.
			var specifiedChunks = new Dictionary<int, List<HorizontalPlacementData>>();

			for (int i = 0; i < remainingRooms.Count; i++)
			{
				if (remainingRooms[i].roomToSpawn.specifyChunk)
				{
					var chunkIndex = remainingRooms[i].roomToSpawn.chunk;

					if (!specifiedChunks.ContainsKey(chunkIndex))
					{
						specifiedChunks.Add(chunkIndex, new List<HorizontalPlacementData>());
					}

					specifiedChunks[chunkIndex].Add(remainingRooms[i]);
					remainingRooms.RemoveAt(i--);
				}
			}

			// Groups are built in the order the dictionary enumerates its keys; the code does not
			// sort them, so chunk numbers decide grouping only.
			foreach (var chunkIndex in System.Linq.Enumerable.Range(0, specifiedChunks.Keys.Count))
			{
				var uniqueRooms = specifiedChunks[System.Linq.Enumerable.ElementAt(specifiedChunks.Keys, chunkIndex)];

				// remainingRooms is passed by ref so the group can be topped up from it.
				CreateUniqueHorizontalChunk(uniqueRooms, ref remainingRooms);
			}

			if (remainingRooms.Count > 0)
			{
				while (remainingRooms.Count > 0)
				{
					// Unity's integer Random.Range excludes its maximum: roomsPerChunk (2, 5)
					// gives 2, 3 or 4 rooms, then the count is clamped to what is left, so the
					// last chunk may be smaller. Validation keeps the minimum at 1 or more, so the
					// outer loop always shrinks remainingRooms.
					int horizontalRoomCount = Random.Range(generationParams.roomsPerChunk.x, generationParams.roomsPerChunk.z);
					horizontalRoomCount = Mathf.Min(remainingRooms.Count, horizontalRoomCount);

					var roomsThisChunk = new List<HorizontalPlacementData>();

					while (horizontalRoomCount > 0)
					{
						roomsThisChunk.Add(remainingRooms[0]);
						remainingRooms.RemoveAt(0);
						horizontalRoomCount--;
					}

					CreateHorizontalChunk(roomsThisChunk);
				}
			}
		}

		/// <summary>
		/// Tops a fixed-chunk group up to a random target taken from the front of remainingRooms. A
		/// group already at or above the target is built unchanged, even if larger than the range.
		/// </summary>
		void CreateUniqueHorizontalChunk(List<HorizontalPlacementData> uniqueRooms, ref List<HorizontalPlacementData> remainingRooms)
		{
			int horizontalRoomCount = Random.Range(generationParams.roomsPerChunk.x, generationParams.roomsPerChunk.z);
			var roomsCount = uniqueRooms.Count;

			while (roomsCount < horizontalRoomCount)
			{
				if (remainingRooms.Count <= 0)
				{
					break;
				}

				uniqueRooms.Add(remainingRooms[0]);
				remainingRooms.RemoveAt(0);
				roomsCount++;
			}
			
			CreateHorizontalChunk(uniqueRooms);
		}

		void CreateHorizontalChunk(List<HorizontalPlacementData> roomPlacementData)
		{
			// The first chunk starts one column past the core-room connector; each later chunk
			// starts one column past the previous chunk's end.
			int startX = chunks.Count == 0 ? coreRoomConnectorLength + 1 : chunks[chunks.Count - 1].chunkEnd + 1;

			int topLeftStackBaseX = startX;
			int topRightStackBaseX = startX;

			List<HorizontalPlacementData> upperLeftRoomStack = new List<HorizontalPlacementData>();
			List<HorizontalPlacementData> bottomLeftRoomStack = new List<HorizontalPlacementData>();
			List<HorizontalPlacementData> upperRightRoomStack = new List<HorizontalPlacementData>();
			List<HorizontalPlacementData> bottomRightRoomStack = new List<HorizontalPlacementData>();

			List<HorizontalPlacementData> roomsAboveHallway = new List<HorizontalPlacementData>();
			List<HorizontalPlacementData> roomsBelowHallway = new List<HorizontalPlacementData>();

			List<InsertedRoom> insertedRooms = new List<InsertedRoom>();
			for (int i = 0; i < roomPlacementData.Count; i++)
			{
				// Rooms are dealt by index mod 6: 0 tries the upper-left stack, 1 upper-right, 4
				// bottom-left and 5 bottom-right, while 2 and 3 go straight to a hallway side.
				// Index 7 gives mod 1, so upper-right. A room not allowed in its stack, or not
				// fitting there, falls back to a hallway side.
				int mod = i % 6;

				if (mod == 0)
				{
					if (roomPlacementData[i].canPlaceTopLeft && CanFitUpperLeft(roomPlacementData[i], upperLeftRoomStack))
					{
						upperLeftRoomStack.Add(roomPlacementData[i]);
					}
					else
					{
						ChooseRandomPositionAroundHallway(roomPlacementData[i], ref roomsAboveHallway, ref roomsBelowHallway);
					}
				}
				else if (mod == 1)
				{
					if (roomPlacementData[i].canPlaceTopRight && CanFitUpperRight(roomPlacementData[i], upperRightRoomStack))
					{
						upperRightRoomStack.Add(roomPlacementData[i]);
					}
					else
					{
						ChooseRandomPositionAroundHallway(roomPlacementData[i], ref roomsAboveHallway, ref roomsBelowHallway);
					}
				}
				else if (mod == 4)
				{
					if (roomPlacementData[i].canPlaceBottomLeft && CanFitBottomLeft(roomPlacementData[i], bottomLeftRoomStack))
					{
						bottomLeftRoomStack.Add(roomPlacementData[i]);
					}
					else
					{
						ChooseRandomPositionAroundHallway(roomPlacementData[i], ref roomsAboveHallway, ref roomsBelowHallway);
					}
				}
				else if (mod == 5)
				{
					if (roomPlacementData[i].canPlaceBottomRight && CanFitBottomRight(roomPlacementData[i], bottomRightRoomStack))
					{
						bottomRightRoomStack.Add(roomPlacementData[i]);
					}
					else
					{
						ChooseRandomPositionAroundHallway(roomPlacementData[i], ref roomsAboveHallway, ref roomsBelowHallway);
					}
				}
				else
				{
					ChooseRandomPositionAroundHallway(roomPlacementData[i], ref roomsAboveHallway, ref roomsBelowHallway);
				}
			}

			// Upper stacks grow upward from the row just above the central hallway row and lower
			// stacks from row 0. Each room's height advances the next room's y.
			int topLeftCellY = GetCentralHallwayPoint() + 1;
			int bottomLeftCellY = 0;

			// Shared by both left stacks, so the widest left room sets where the middle section
			// starts.
			int roomBaseWidth = 0;
			for (int i = 0; i < upperLeftRoomStack.Count; i++)
			{
				var roomTiles = upperLeftRoomStack[i].connectsLeftTiles;
				// Left-stack rooms use the rotation that connects on their left side.
				insertedRooms.Add(InsertRoomHorizontally(upperLeftRoomStack[i].roomToSpawn.room, roomTiles, upperLeftRoomStack[i].connectsLeftAt, new VectorXZ(startX, topLeftCellY)));
				topLeftCellY += roomTiles.RoomTileHeight();

				var roomWidth = roomTiles.RoomTileWidth();
				if (roomWidth > roomBaseWidth)
					roomBaseWidth = roomWidth;
			}

			for (int i = 0; i < bottomLeftRoomStack.Count; i++)
			{
				var roomTiles = bottomLeftRoomStack[i].connectsLeftTiles;
				insertedRooms.Add(InsertRoomHorizontally(bottomLeftRoomStack[i].roomToSpawn.room, roomTiles, bottomLeftRoomStack[i].connectsLeftAt, new VectorXZ(startX, bottomLeftCellY)));
				bottomLeftCellY += roomTiles.RoomTileHeight();

				var roomWidth = roomTiles.RoomTileWidth();
				if (roomWidth > roomBaseWidth)
					roomBaseWidth = roomWidth;
			}

			topLeftStackBaseX += roomBaseWidth;

			// Above- and below-hallway rooms are laid side by side from the left stacks' right
			// edge; each row advances by its own rooms' widths.
			int topRightUniqueBaseX = topLeftStackBaseX;
			int bottomRightUniqueBaseX = topLeftStackBaseX;

			for (int i = 0; i < roomsAboveHallway.Count; i++)
			{
				var roomToPlace = roomsAboveHallway[i];
				var roomTiles = roomToPlace.aboveHallwayTiles;
				// Rooms above the hallway sit on the row just above the hallway and use the
				// rotation that connects downward.
				insertedRooms.Add(InsertRoomHorizontally(roomToPlace.roomToSpawn.room, roomTiles, roomToPlace.connectsFromAboveAt, new VectorXZ(topRightUniqueBaseX, GetCentralHallwayPoint() + 1)));
				var roomWidth = roomTiles.RoomTileWidth();
				topRightUniqueBaseX += roomWidth;
			}

			for (int i = 0; i < roomsBelowHallway.Count; i++)
			{
				var roomToPlace = roomsBelowHallway[i];
				var roomTiles = roomToPlace.belowHallwayTiles;
				// Rooms below the hallway start at row 0 and use the rotation that connects
				// upward.
				insertedRooms.Add(InsertRoomHorizontally(roomToPlace.roomToSpawn.room, roomTiles, roomToPlace.connectsFromBelowAt, new VectorXZ(bottomRightUniqueBaseX, 0)));
				var roomWidth = roomTiles.RoomTileWidth();
				bottomRightUniqueBaseX += roomWidth;
			}

			// The right stacks start at whichever row reached further right, so they clear both.
			if (topRightUniqueBaseX > bottomRightUniqueBaseX)
			{
				topLeftStackBaseX = topRightUniqueBaseX;
			}
			else
			{
				topLeftStackBaseX = bottomRightUniqueBaseX;
			}

			int topRightCellY = GetCentralHallwayPoint() + 1;
			int bottomRightCellY = 0;

			// Reset so only right-stack rooms set the chunk's far edge.
			roomBaseWidth = 0;
			for (int i = 0; i < upperRightRoomStack.Count; i++)
			{
				var roomTiles = upperRightRoomStack[i].connectsRightTiles;
				insertedRooms.Add(InsertRoomHorizontally(upperRightRoomStack[i].roomToSpawn.room, roomTiles, upperRightRoomStack[i].connectsRightAt, new VectorXZ(topLeftStackBaseX, topRightCellY)));
				topRightCellY += roomTiles.RoomTileHeight();

				var roomWidth = roomTiles.RoomTileWidth();
				if (roomWidth > roomBaseWidth)
					roomBaseWidth = roomWidth;
			}

			for (int i = 0; i < bottomRightRoomStack.Count; i++)
			{
				var roomToPlace = bottomRightRoomStack[i];
				var roomTiles = roomToPlace.connectsRightTiles;
				insertedRooms.Add(InsertRoomHorizontally(roomToPlace.roomToSpawn.room, roomTiles, roomToPlace.connectsRightAt, new VectorXZ(topLeftStackBaseX, bottomRightCellY)));
				bottomRightCellY += roomTiles.RoomTileHeight();

				var roomWidth = roomTiles.RoomTileWidth();
				if (roomWidth > roomBaseWidth)
					roomBaseWidth = roomWidth;
			}

			int buffer = 1;

			// Chunk end = right stack start + widest right room + 1. Right stacks at column 20
			// with widest room 4 give an end of 25, so the next chunk starts at 26.
			topRightStackBaseX = topLeftStackBaseX + roomBaseWidth + buffer;

			chunks.Add(new ClusterChunk(insertedRooms, startX, topRightStackBaseX));
		}

		void ChooseRandomPositionAroundHallway(HorizontalPlacementData room, ref List<HorizontalPlacementData> aboveHallwayRooms, ref List<HorizontalPlacementData> belowHallwayRooms)
		{
			// A coin flip picks the preferred side. If the room's flag rules that side out, it
			// goes to the other side without that side's flag being checked.
			if (Random.Range(0, 2) == 0)
			{
				if (room.canPlaceAboveHallway)
				{
					aboveHallwayRooms.Add(room);
				}
				else
				{
					belowHallwayRooms.Add(room);
				}
			}
			else
			{
				if (room.canPlaceBelowHallway)
				{
					belowHallwayRooms.Add(room);
				}
				else
				{
					aboveHallwayRooms.Add(room);
				}
			}
		}
		
		bool CanFitUpperLeft(HorizontalPlacementData newRoom, List<HorizontalPlacementData> currentRoomStack)
		{
			// Fits when the stack's heights plus the new room's height do not exceed the section
			// height. Section 7, stack of 3 and 2, new room 3: 7 - 5 - 3 = -1, so it does not fit.
			int remainingHeight = GetTopChunkHeight();

			int roomHeightUsed = 0;

			for (int i = 0; i < currentRoomStack.Count; i++)
			{
				roomHeightUsed += currentRoomStack[i].connectsLeftTiles.RoomTileHeight();
			}

			int placedRoomHeight = newRoom.connectsLeftTiles.RoomTileHeight();
			
			return (remainingHeight - roomHeightUsed - placedRoomHeight) >= 0;
		}

		bool CanFitUpperRight(HorizontalPlacementData newRoom, List<HorizontalPlacementData> currentRoomStack)
		{
			// Same sum test against the top section, using right-rotated tiles because upper-right
			// rooms are inserted with them.
			int remainingHeight = GetTopChunkHeight();

			int roomHeightUsed = 0;

			for (int i = 0; i < currentRoomStack.Count; i++)
			{
				roomHeightUsed += currentRoomStack[i].connectsRightTiles.RoomTileHeight();
			}

			int placedRoomHeight = newRoom.connectsRightTiles.RoomTileHeight();
			
			return (remainingHeight - roomHeightUsed - placedRoomHeight) >= 0;
		}

		bool CanFitBottomLeft(HorizontalPlacementData newRoom, List<HorizontalPlacementData> currentRoomStack)
		{
			// Same sum test against the bottom section, using left-rotated tiles because
			// bottom-left rooms are inserted with them.
			int remainingHeight = GetBottomChunkHeight();

			int roomHeightUsed = 0;

			for (int i = 0; i < currentRoomStack.Count; i++)
			{
				roomHeightUsed += currentRoomStack[i].connectsLeftTiles.RoomTileHeight();
			}

			int placedRoomHeight = newRoom.connectsLeftTiles.RoomTileHeight();
			
			return (remainingHeight - roomHeightUsed - placedRoomHeight) >= 0;
		}

		bool CanFitBottomRight(HorizontalPlacementData newRoom, List<HorizontalPlacementData> currentRoomStack)
		{
			// Same sum test against the bottom section with right-rotated tiles.
			int remainingHeight = GetBottomChunkHeight();

			int roomHeightUsed = 0;

			for (int i = 0; i < currentRoomStack.Count; i++)
			{
				roomHeightUsed += currentRoomStack[i].connectsRightTiles.RoomTileHeight();
			}

			int placedRoomHeight = newRoom.connectsRightTiles.RoomTileHeight();
			
			return (remainingHeight - roomHeightUsed - placedRoomHeight) >= 0;
		}
		#endregion


		#region Generation helpers
		int GetTopChunkHeight()
		{
			// Rows above the hallway row: height minus hallway index minus 1. With 10 rows the
			// hallway is at 5, so the top section is 10 - 5 - 1 = 4 (rows 6 to 9).
			var baseHeight = 1;
			return clusterMap.tiles.GetLength(1) - GetCentralHallwayPoint() - baseHeight;
		}

		int GetBottomChunkHeight()
		{
			// Whatever lies below the top section and the hallway row: with 10 rows this is 10 - 4
			// - 1 = 5 (rows 0 to 4).
			var baseHeight = 1;
			return clusterMap.tiles.GetLength(1) - GetTopChunkHeight() - baseHeight;
		}

		protected override int GetCentralHallwayPoint()
		{
			// Integer half of the map's second dimension, used as the hallway row.
			return clusterMap.tiles.GetLength(1) / 2;
		}

		protected override void PlaceHallways()
		{
			// Runs after rooms are placed. The connector is built over the current map and links
			// placedRooms; Generate later bakes the neighbor map from this same connector.
			connector = new MapRoomConnector(clusterMap);
			connector.ConnectRoomsOnMap(placedRooms);

			AddCoreRoomHallway(generationParams);
		}

		void AddCoreRoomHallway(RGClusterGenerationParams generationParams)
		{
			// Only GridDirection.right attaches the core room on the left edge; every other
			// direction, including up and down, uses the right edge.
			if (generationParams.generationDirectionFromCoreRoom == GridDirection.right)
			{
				ConnectClusterAtLeft(coreRoomConnectorLength);
			}
			else
			{
				ConnectClusterAtRight();
			}
		}

		void ConnectClusterAtLeft(int horizontalPadding, int offsetFromCenter = 0)
		{
			Debug.Log("Connecting cluster at left");

			// The entrance tile sits at column 0 on the center row. offsets move the cluster
			// coreRoomOffset in x and the negated center row in z.
			int centerY = clusterMap.tiles.GetLength(1) / 2;
			var hallwayPointAtEntrance = new VectorXZ(0, (int)(centerY));

			offsets = new ClusterOffsets(generationParams.coreRoomOffset, -hallwayPointAtEntrance.z);

			clusterMap.tiles[hallwayPointAtEntrance.x, hallwayPointAtEntrance.z] = new GeneratedMapTile(TileType.hallway, new TileExits(false, false, false, true));
			
			// Found before the corridor is inserted; the search starts at column 1, so it skips
			// the entrance tile at column 0.
			var closestHallwayPoint = GetClosestHallwayToLeft();
			
			var clusterEntranceHallwayPoint = new VectorXZ(coreRoomConnectorLength, clusterMap.tiles.GetLength(1) / 2);

			// A hallway runs from the entrance to column coreRoomConnectorLength, then on to the
			// nearest hallway already on the map.
			connector.InsertNewHallwayAndConnect(hallwayPointAtEntrance, clusterEntranceHallwayPoint);
			connector.ConnectTwoPoints(closestHallwayPoint, clusterEntranceHallwayPoint);
		}

		VectorXZ GetClosestHallwayToLeft(int startSearchAt = 1)
		{
			Debug.Log("Starting search at: " + startSearchAt);
			Debug.Log("Length: " + clusterMap.tiles.GetLength(0));

			// Scans columns left to right and rows bottom to top, returning the first hallway
			// tile; logs an error and returns VectorXZ.Zero when there is none.
			for (int x = startSearchAt; x < clusterMap.tiles.GetLength(0); x++)
			{
				for (int y = 0; y < clusterMap.tiles.GetLength(1); y++)
				{
					if (clusterMap.tiles[x, y] != null && clusterMap.tiles[x, y].type == TileType.hallway)
					{
						return new VectorXZ(x, y);
					}
				}
			}

			Debug.LogError("Error, could not find hallway.");
			return VectorXZ.Zero;
		}

		void ConnectClusterAtRight()
		{
			Debug.Log("Connecting cluster at right");

			var furthestCell = 0;

			// Finds the last column holding any room or hallway tile.
			for (int x = 0; x < clusterMap.tiles.GetLength(0); x++)
			{
				for (int y = 0; y < clusterMap.tiles.GetLength(1); y++)
				{
					var tile = clusterMap.tiles[x, y];

					if (tile != null && (tile.type == TileType.room || tile.type == TileType.hallway))
					{
						furthestCell = x;
					}
				}
			}

			Debug.Log("Furthest room cell: " + furthestCell);

			// Width 40, last used column 37, connector 6: existing 3, so GrowMap(3, 0). Width 50,
			// column 30: existing 20 and extra 14 > 6, so ShrinkMap(14, 0). Width 40, column 30:
			// extra 4, no change.
			var alreadyExistingSpace = clusterMap.tiles.GetLength(0) - furthestCell;
			var spaceToAdd = coreRoomConnectorLength - alreadyExistingSpace;

			var extraSpace = (alreadyExistingSpace - coreRoomConnectorLength);

			Debug.Log("Already existing space: " + alreadyExistingSpace);
			Debug.Log("Space to add: " + spaceToAdd);

			if (spaceToAdd > 0)
			{
				clusterMap.GrowMap(spaceToAdd, 0);

				Debug.Log("After growing, clusterTiles width is: " + clusterMap.tiles.GetLength(0));
			}
			else if (extraSpace > coreRoomConnectorLength)
			{
				clusterMap.ShrinkMap(extraSpace, 0);
			}
			
			// The connector tile sits in the last column on the center row, and the corridor
			// starts coreRoomConnectorLength columns to its left.
			var hallwayPointAtCoreRoom = clusterMap.tiles.GetLength(0) - 1;
			var centerY = clusterMap.tiles.GetLength(1) / 2;
			var hallwayCoreRoomConnectorPoint = new VectorXZ(hallwayPointAtCoreRoom , centerY);
			var clusterEntranceHallwayPoint = new VectorXZ(clusterMap.tiles.GetLength(0) - coreRoomConnectorLength, centerY);

			int offsetFromCenter = generationParams.coreRoomOffset;

			// offsets are the connector tile's negated position, with coreRoomOffset also
			// subtracted in x.
			offsets = new ClusterOffsets(-hallwayCoreRoomConnectorPoint.x - offsetFromCenter, -hallwayCoreRoomConnectorPoint.z);
			clusterMap.tiles[hallwayCoreRoomConnectorPoint.x, hallwayCoreRoomConnectorPoint.z] = new GeneratedMapTile(TileType.hallway, new TileExits(false, true, false, false));
			
			// furthestCell is the column found before any resize, so the search starts there and
			// works leftward.
			var closestHallwayPoint = GetClosestHallwayToRight(furthestCell);
			
			connector.InsertNewHallwayAndConnect(hallwayCoreRoomConnectorPoint, clusterEntranceHallwayPoint);
			connector.ConnectTwoPoints(clusterEntranceHallwayPoint, closestHallwayPoint);
		}

		VectorXZ GetClosestHallwayToRight(int startSearchAt)
		{
			// Scans columns right to left and rows bottom to top; logs an error and returns
			// VectorXZ.Zero when no hallway is found.
			for (int x = startSearchAt; x >= 0; x--)
			{
				for (int y = 0; y < clusterMap.tiles.GetLength(1); y++)
				{
					if (clusterMap.tiles[x, y] != null && clusterMap.tiles[x, y].type == TileType.hallway)
					{
						return new VectorXZ(x, y);
					}
				}
			}

			Debug.LogError("Error, could not find hallway.");
			return VectorXZ.Zero;
		}

		InsertedRoom InsertRoomHorizontally(RoomData room, RoomTiles tiles, RotateAngle angle, VectorXZ insertAt)
		{
			// Adds 10 columns once when the room's right edge would pass clusterMap.width, then
			// hands off to the shared InsertRoom.
			if (insertAt.x + tiles.tiles.GetLength(0) > clusterMap.width)
			{
				clusterMap.GrowMap(10, 0);
			}

			return InsertRoom(room, tiles, angle, insertAt);
		}
		#endregion
	}

	/// <summary>
	/// Placement data for one room: the first rotation from each connection list, the tiles rotated
	/// to it, and whether each rotated height fits the top or bottom section.
	/// </summary>
	public struct HorizontalPlacementData
	{
		public UniqueRoomSpawnData roomToSpawn {get; private set;}
		public int topChunkSectionHeight {get; private set;}
		public int bottomChunkSectionHeight {get; private set;}
		
		public bool canPlaceTopLeft {get; private set;}
		public bool canPlaceBottomLeft {get; private set;}
		public bool canPlaceTopRight {get; private set;}
		public bool canPlaceBottomRight {get; private set;}
		public bool canPlaceAboveHallway {get; private set;}
		public bool canPlaceBelowHallway {get; private set;}
		public RotateAngle connectsLeftAt {get; private set;}
		public RotateAngle connectsRightAt {get; private set;}
		public RotateAngle connectsFromBelowAt {get; private set;}
		public RotateAngle connectsFromAboveAt {get; private set;}
		public RoomTiles aboveHallwayTiles {get; private set;}
		public RoomTiles connectsRightTiles {get; private set;}
		public RoomTiles belowHallwayTiles {get; private set;}
		public RoomTiles connectsLeftTiles {get; private set;}

		public HorizontalPlacementData(UniqueRoomSpawnData roomToSpawn, int topChunkSectionHeight, int bottomChunkSectionHeight)
		{
			this.roomToSpawn = roomToSpawn;
			this.topChunkSectionHeight = topChunkSectionHeight;
			this.bottomChunkSectionHeight = bottomChunkSectionHeight;

			this.connectsLeftAt = roomToSpawn.room.roomTiles.ConnectsLeftAt()[0];
			this.connectsRightAt = roomToSpawn.room.roomTiles.ConnectsRightAt()[0];
			// The rotation that connects upward is used for rooms below the hallway, and the one
			// that connects downward for rooms above it.
			this.connectsFromBelowAt = roomToSpawn.room.roomTiles.ConnectsUpAt()[0];
			this.connectsFromAboveAt = roomToSpawn.room.roomTiles.ConnectsDownAt()[0];

			this.aboveHallwayTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsFromAboveAt);
			this.connectsRightTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsRightAt);
			this.belowHallwayTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsFromBelowAt);
			this.connectsLeftTiles = roomToSpawn.room.roomTiles.RotateAndCopyTiles(connectsLeftAt);

			// Each flag compares one rotated height with one section height; a room exactly as
			// tall as a section still fits.
			this.canPlaceAboveHallway = this.aboveHallwayTiles.RoomTileHeight() <= topChunkSectionHeight;
			this.canPlaceBelowHallway = this.belowHallwayTiles.RoomTileHeight() <= bottomChunkSectionHeight;

			this.canPlaceTopLeft = this.connectsLeftTiles.RoomTileHeight() <= topChunkSectionHeight;
			this.canPlaceBottomLeft = this.connectsLeftTiles.RoomTileHeight() <= bottomChunkSectionHeight;
			this.canPlaceTopRight = this.connectsRightTiles.RoomTileHeight() <= topChunkSectionHeight;
			this.canPlaceBottomRight = this.connectsRightTiles.RoomTileHeight() <= bottomChunkSectionHeight;
		}
	}
}
