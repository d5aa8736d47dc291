/*
 * Generates one cluster in a fixed order: check params, pick rooms, let the subclass build the
 * initial map, place rooms, lay hallways, bake neighbor data, wrap the result in a builder and
 * fire onClusterGenerated. Subclasses supply map shape, chunking and hallway layout through the
 * abstract members and share state through protected fields. InsertRoom is the common step that
 * stamps a room's tiles into clusterMap and records it in placedRooms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GALRANIA;

namespace GALRANIA.WorldGen
{
	[Serializable]
	public abstract class RGClusterGenerator
	{
		#region Exposed
		public bool isGenerating {get; private set;}
		public bool isGenerated {get; private set;}
		public ClusterGeneratedEvent onClusterGenerated;

		public RadialGridClusterBuilder generatedCluster;
		#endregion

		#region Generation values
		protected RGClusterGenerationParams generationParams;
		protected RadialGridCluster cluster;

		protected GeneratedTileMap clusterMap;
		protected List<InsertedRoom> placedRooms;

		protected List<ClusterChunk> chunks;

		protected int coreRoomConnectorLength
		{
			get
			{
				if (cluster.specifyMinCoreRoomDistance)
				{
					// The larger of the two lengths when the cluster sets a minimum: params 4 and
					// minimum 6 give 6.
					return (cluster.minDistanceFromCoreRoom > generationParams.coreRoomConnectorLength) ? cluster.minDistanceFromCoreRoom : generationParams.coreRoomConnectorLength;
				}
				else
				{
					return generationParams.coreRoomConnectorLength;
				}
			}
		}

		protected ClusterOffsets offsets;

		protected MapRoomConnector connector;
		#endregion

		public void Generate(RadialGridCluster cluster, RGClusterGenerationParams generationParams)
		{
			if (!ValidateClusterParams(generationParams))
			{
				Debug.LogError("Rooms per chunk for generation params are not valid.");
				throw new Exception();
			}
			
			isGenerating = true;
			
			this.cluster = cluster;
			this.generationParams = generationParams;

			placedRooms = new List<InsertedRoom>();
			clusterMap = new GeneratedTileMap(GetInitialMap());

			PlaceRooms(ChooseRoomsToGenerate());

			PlaceHallways();

			// connector is created by the subclass in PlaceHallways, so hallways must be placed
			// before this bake.
			var neighborBakedMap = connector.BakeNeighborMapFromConnectedTiles();

			generatedCluster = new RadialGridClusterBuilder(new GeneratedRadialGridCluster(cluster, clusterMap, generationParams, neighborBakedMap, placedRooms, offsets));

			isGenerating = false;
			isGenerated = true;

			if(onClusterGenerated != null)
				onClusterGenerated.Invoke(generatedCluster);
		}

		bool ValidateClusterParams(RGClusterGenerationParams generationParams)
		{
			// Requires 0 < x < z, matching subclass calls of Random.Range(x, z) whose maximum is
			// excluded; (3, 3) is rejected.
			if (generationParams.roomsPerChunk.x >= generationParams.roomsPerChunk.z || generationParams.roomsPerChunk.x <= 0 || generationParams.roomsPerChunk.z <= 0)
			{
				return false;
			}
			
			return true;
		}

		List<UniqueRoomSpawnData> ChooseRoomsToGenerate()
		{
			List<UniqueRoomSpawnData> roomsToSpawn = new List<UniqueRoomSpawnData>();
			// Keeps uniqueRooms order. mustSpawn rooms are always taken; others only when
			// Random.Range(0, 100) is below spawnChance, so 25 gives values 0 to 24, a 25 percent
			// chance.
			for (int i = 0; i < cluster.uniqueRooms.Length; i++)
			{
				if (cluster.uniqueRooms[i].mustSpawn)
				{
					roomsToSpawn.Add(cluster.uniqueRooms[i]);
				}
				else if (UnityEngine.Random.Range(0, 100) < cluster.uniqueRooms[i].spawnChance)
				{
					roomsToSpawn.Add(cluster.uniqueRooms[i]);
				}
			}
			
			return roomsToSpawn;
		}

		bool Intersects(MapTile[,] roomTiles, MapTile[,] clusterTiles, int startX, int startZ)
		{
			for (int x = startX; x < startX + roomTiles.GetLength(0); x++)
			{
				for (int z = startZ; z < startZ + roomTiles.GetLength(1); z++)
				{
					// Reports overlap only where the cluster cell is already set and either tile
					// is a room or buffer tile.
					if (clusterTiles[x, z] != null)
					{
						if (!CanOverwriteTile(roomTiles[x - startX, z - startZ]) || !CanOverwriteTile(clusterTiles[x, z]))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected bool CanOverwriteTile(MapTile tile)
		{
			// Room and buffer tiles cannot be overwritten; any other tile type can.
			return tile.type != TileType.room && tile.type != TileType.buffer;
		}

		public void SetCluster(RadialGridCluster cluster)
		{
			// Ignored with an error while generating; otherwise the previous result is marked
			// stale.
			if (isGenerating)
			{
				Debug.LogError("Error, cluster is already generating.");
				return;
			}
			
			this.cluster = cluster;
			isGenerated = false;
		}

		public VectorXZ GetClusterEntryPoint()
		{
			// Half-width comes from GetClusterWidth, while far edges come from the map's current
			// dimensions.
			switch (generationParams.generationDirectionFromCoreRoom)
			{
				case GridDirection.up:
					return new VectorXZ(GetClusterWidth() / 2, clusterMap.tiles.GetLength(1) - 1);
				case GridDirection.right:
					return new VectorXZ(0, GetClusterWidth() / 2);
				case GridDirection.down:
					return new VectorXZ(GetClusterWidth() / 2, 0);
				case GridDirection.left:
					return new VectorXZ(clusterMap.tiles.GetLength(0) - 1, GetClusterWidth() / 2);
				default:
					return VectorXZ.Zero;
			}
		}

		protected abstract GeneratedMapTile[,] GetInitialMap();
		protected abstract void SetupChunks();
		protected abstract void PlaceRooms(List<UniqueRoomSpawnData> roomsToSpawn);
		protected abstract void PlaceHallways();
		protected abstract int GetCentralHallwayPoint();

		protected int GetClusterWidth()
		{
			if (generationParams.specifyClusterWidth)
			{
				return generationParams.clusterWidth;
			}
			else
			{
				// A connector on each side of the core room: size 5 and connector 6 give 17.
				return generationParams.coreRoomSize + (coreRoomConnectorLength * 2);
			}
		}

		protected InsertedRoom InsertRoom(RoomData roomData, RoomTiles roomTiles, RotateAngle angle, VectorXZ insertAt)
		{
			// Holds the exclusive far corner (insertAt plus the tile dimensions), not a size.
			var size = new VectorXZ(insertAt.x + roomTiles.tiles.GetLength(0), insertAt.z + roomTiles.tiles.GetLength(1));

			var rt = roomData.roomTiles;

			// Each placement gets its own instantiated copy of the RoomData.
			var room = new RoomInstance(UnityEngine.Object.Instantiate(roomData));
			var roomPlaced = new InsertedRoom(room, angle, roomTiles, insertAt, size, rt);

			placedRooms.Add(roomPlaced);

			for (int x = insertAt.x; x < size.x; x++)
			{
				for (int z = insertAt.z; z < size.z; z++)
				{
					int roomTileX = x - insertAt.x;
					int roomTileZ = z - insertAt.z;

					// Empty tiles leave the cluster cell as it was; others replace it, and room
					// tiles are tied to the new instance.
					if (roomTiles.tiles[roomTileX, roomTileZ].type != TileType.empty)
					{
						clusterMap.tiles[x, z] = new GeneratedMapTile(roomTiles.tiles[roomTileX, roomTileZ]);

						if (clusterMap.tiles[x, z].type == TileType.room)
						{
							clusterMap.tiles[x, z].SetRoom(room);
						}
					}
				}
			}

			return roomPlaced;
		}
	}
}
