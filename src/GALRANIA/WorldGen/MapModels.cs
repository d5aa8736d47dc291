using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	using Utils = GALRANIA.Utils.Utilities;
	[Serializable]
	public struct ClusterOffsets
	{
		public int x;
		public int z;

		public ClusterOffsets(int x, int z)
		{
			this.x = x;
			this.z = z;
		}
	}

	/// <summary>
	/// Cluster area as a main box plus connector and extra-area boxes; a point inside any of them
	/// counts as inside.
	/// </summary>
	[Serializable]
	public class ClusterBounds
	{
		[SerializeField]
		private List<Bounds> _connectorBounds;
		[SerializeField]
		private Bounds _mainBounds;
		[SerializeField]
		private List<Bounds> _additionalAreaBounds;
		public List<Bounds> connectorBounds => _connectorBounds;
		public Bounds mainBounds => _mainBounds;
		public List<Bounds> additionalAreaBounds => _additionalAreaBounds;

		/// <summary>
		/// Encapsulate only grows the box, so the result always contains mainBounds and every other
		/// box.
		/// </summary>
		public Bounds gridBounds
		{
			get
			{
				Bounds bounds = mainBounds;
				for (int i = 0; i < _connectorBounds.Count; i++)
				{
					bounds.Encapsulate(_connectorBounds[i]);
				}

				for (int i = 0; i < _additionalAreaBounds.Count; i++)
				{
					bounds.Encapsulate(_additionalAreaBounds[i]);
				}

				return bounds;
			}
		}
		
		public ClusterBounds()
		{
			_connectorBounds = new List<Bounds>();
			_additionalAreaBounds = new List<Bounds>();
		}

		public bool ContainsTransform(Transform transform)
		{
			// Checks the main box first, then connectors, then extra areas, and returns on the
			// first hit.
			if (mainBounds.Contains(transform.position))
			{
				return true;
			}
			
			for (int i = 0; i < _connectorBounds.Count; i++)
			{
				if (_connectorBounds[i].Contains(transform.position))
				{
					return true;
				}
			}
			
			for (int i = 0; i < _additionalAreaBounds.Count; i++)
			{
				if (_additionalAreaBounds[i].Contains(transform.position))
				{
					return true;
				}
			}

			return false;
		}

		public void AddAreaBounds(Bounds areaBounds)
		{
			_additionalAreaBounds.Add(areaBounds);
		}

		/// <summary>
		/// This method can secretly be called whenever we generate the clusterMap because the clusterMap will always have the right bounds.
		/// </summary>
		public void Generate(GeneratedRadialGridCluster clusterData, float clusterFloorHeight, float clusterCeilingHeight, AdditionalFloorBounds additionalFloorBounds)
		{
			// First generate the core room connector bounds.
			VectorXZ mainMinTile = clusterData.clusterMap.minRoomTile;
			VectorXZ mainMaxTile = clusterData.clusterMap.maxRoomTile;
			GridDirection startDirection = clusterData.generationParams.generationDirectionFromCoreRoom;
			switch (startDirection)
			{
				case GridDirection.up:
					
					//Up
					//Width is forward length of hallway (+ the width of core room)
					//Height is width of the cluster
					for (int z = 0; z < clusterData.coreRoomConnectorLength; z++)
					{
						int xStart = -1;
						int xEnd = 0;
						//Add each tile offset until we find something, this is once because all these tiles so far have been core connector tiles
						for (int x = 0; x < clusterData.clusterMap.width; x++)
						{
							VectorXZ loc = new VectorXZ(x, z);
							if (clusterData.clusterMap.TileIsType(loc, TileType.room) ||
							    clusterData.clusterMap.TileIsType(loc, TileType.hallway))
							{
								xStart = xStart == -1 ? x : xStart;
								xEnd = x;
							}
						}
						connectorBounds.Add(GenerateBounds(new VectorXZ(xStart, z), new VectorXZ(xEnd, z), clusterData, clusterFloorHeight, clusterCeilingHeight, additionalFloorBounds));
					}

					//Move main bounds to start after connector
					mainMinTile.z += clusterData.coreRoomConnectorLength;
					break;
				
				
				
				case GridDirection.right:
					//Right
					//Width is forward length of hallway
					//Height is width of the cluster
					for (int x = 0; x < clusterData.coreRoomConnectorLength; x++)
					{
						int zStart = -1;
						int zEnd = 0;
						//Add each tile offset until we find something, this is once because all these tiles so far have been core connector tiles
						for (int z = 0; z < clusterData.clusterMap.height; z++)
						{
							VectorXZ loc = new VectorXZ(x, z);
							if (clusterData.clusterMap.TileIsType(loc, TileType.room) ||
							    clusterData.clusterMap.TileIsType(loc, TileType.hallway))
							{
								zStart = zStart == -1 ? z : zStart;
								zEnd = z;
							}
						}
						connectorBounds.Add(GenerateBounds(new VectorXZ(x, zStart), new VectorXZ(x, zEnd), clusterData, clusterFloorHeight, clusterCeilingHeight, additionalFloorBounds));
					}
					//Move main bounds to start after connector
					mainMinTile.x += clusterData.coreRoomConnectorLength;
					break;
				
				
				
				case GridDirection.down:
					
					//Down
					//Width is forward length of hallway
					//Height is width of the cluster
					for (int z = clusterData.clusterMap.height - 1; z > clusterData.clusterMap.height - 1 - clusterData.coreRoomConnectorLength; z--)
					{
						int xStart = -1;
						int xEnd = 0;
						//Add each tile offset until we find something, this is once because all these tiles so far have been core connector tiles
						for (int x = 0; x < clusterData.clusterMap.width; x++)
						{
							VectorXZ loc = new VectorXZ(x, z);
							if (clusterData.clusterMap.TileIsType(loc, TileType.room) ||
							    clusterData.clusterMap.TileIsType(loc, TileType.hallway))
							{
								xStart = xStart == -1 ? x : xStart;
								xEnd = x;
							}
						}
						connectorBounds.Add(GenerateBounds(new VectorXZ(xStart, z), new VectorXZ(xEnd, z), clusterData, clusterFloorHeight, clusterCeilingHeight, additionalFloorBounds));
					}
					//Move main bounds to start after connector
					mainMaxTile.z -= clusterData.coreRoomConnectorLength;
					break;
				
				
				
				case GridDirection.left:
					//Left
					//Width is forward length of hallway
					//Height is width of the cluster
					for (int x = clusterData.clusterMap.width - 1; x > clusterData.clusterMap.width - 1 - clusterData.coreRoomConnectorLength; x--)
					{
						int zStart = -1;
						int zEnd = 0;
						//Add each tile offset until we find something, this is once because all these tiles so far have been core connector tiles
						for (int z = 0; z < clusterData.clusterMap.height; z++)
						{
							VectorXZ loc = new VectorXZ(x, z);
							if (clusterData.clusterMap.TileIsType(loc, TileType.room) ||
							    clusterData.clusterMap.TileIsType(loc, TileType.hallway))
							{
								zStart = zStart == -1 ? z : zStart;
								zEnd = z;
							}
						}
						connectorBounds.Add(GenerateBounds(new VectorXZ(x, zStart), new VectorXZ(x, zEnd), clusterData, clusterFloorHeight, clusterCeilingHeight, additionalFloorBounds));
					}
					//Move main bounds to start after connector
					mainMaxTile.x -= clusterData.coreRoomConnectorLength;
					break;
			}
			_mainBounds = GenerateBounds(mainMinTile, mainMaxTile, clusterData, clusterFloorHeight, clusterCeilingHeight, additionalFloorBounds);
		}

		/// <summary>
		/// Takes grid parts and gets the encapsulated dimensional bounds that the grid parts take up.
		/// The parts are defined by tile coords.
		/// </summary>
		private Bounds GenerateBounds(VectorXZ startPoint, VectorXZ endPoint, GeneratedRadialGridCluster clusterData,
			float clusterFloorHeight, float clusterCeilingHeight, AdditionalFloorBounds additionalFloorBounds)
		{
			// Turns the tile span into world space, then limits it between floor and ceiling
			// height.
			Bounds centerBounds = RadialGridClusterBuilder.GetBoundsFromMapTiles(startPoint, endPoint, clusterData,
				clusterFloorHeight);
			return Utils.ConstrainBoundsBetweenFloorAndCeiling(clusterFloorHeight, clusterCeilingHeight,
				additionalFloorBounds, centerBounds);
		}
	}


	[Serializable]
	public class GeneratedRadialGridCluster
	{
		[SerializeField]
		private RadialGridCluster _cluster;
		[SerializeField]
		private List<InsertedRoom> _roomsToInsert;
		[SerializeField]
		private GeneratedTileMap _generatedMap;
		[SerializeField]
		private RGClusterGenerationParams _generationParams;
		[SerializeField]
		private MapConnectorData _connectorData;
		[SerializeField]
		private ClusterOffsets _clusterOffsets;
		public RadialGridCluster cluster => _cluster;
		public List<InsertedRoom> rooms => _roomsToInsert;
		public GeneratedTileMap clusterMap => _generatedMap;
		public RGClusterGenerationParams generationParams => _generationParams;
		public MapConnectorData connectorData => _connectorData;
		public ClusterOffsets clusterOffsets => _clusterOffsets;

		public GeneratedRadialGridCluster(RadialGridCluster cluster, GeneratedTileMap clusterMap,
			RGClusterGenerationParams generationParams, MapConnectorData connectorData, List<InsertedRoom> rooms,
			ClusterOffsets clusterOffsets)
		{
			this._cluster = cluster;
			this._generatedMap = clusterMap;
			this._generationParams = generationParams;
			this._connectorData = connectorData;
			this._roomsToInsert = rooms;
			this._clusterOffsets = clusterOffsets;
		}

		/// <summary>
		/// The larger of the cluster's minimum core room distance, when that setting is on, and the
		/// generated connector length; for example min 4 with generated 2 gives 4.
		/// </summary>
		public int coreRoomConnectorLength
		{
			get
			{
				if (cluster.specifyMinCoreRoomDistance)
				{
					if (cluster.minDistanceFromCoreRoom > generationParams.coreRoomConnectorLength)
					{
						return cluster.minDistanceFromCoreRoom;
					}
					else
					{
						return generationParams.coreRoomConnectorLength;
					}
				}
				else
				{
					return generationParams.coreRoomConnectorLength;
				}
			}
		}
	}
}
