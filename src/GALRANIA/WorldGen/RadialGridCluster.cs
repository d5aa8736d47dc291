/*
 * Asset describing one radial grid cluster: the unique rooms, hallways, connectors and caps it may
 * spawn, its grid size, an optional entrance hallway and an optional minimum distance from the
 * core room. HasAllRequiredHallways checks whether a hallway set covers every shape a cluster
 * needs.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace GALRANIA.WorldGen
{
	[CreateAssetMenu(menuName = "GALRANIA/Maps/RadialGridCluster")]
	public class RadialGridCluster : SerializedScriptableObject
	{
		#region Serialized
		[SerializeField]
		SerializedID _id;
		public string id => _id.id;

		[SerializeField]
		[TextArea]
		string _description;

		[SerializeField]
		UniqueRoomSpawnData[] _uniqueRooms;
		public UniqueRoomSpawnData[] uniqueRooms => _uniqueRooms;

		[SerializeField]
		HallwaySpawnData[] _hallways;
		public HallwaySpawnData[] hallways => _hallways;

		[SerializeField]
		RoomConnectorAsset[] _connectors;
		public RoomConnectorAsset[] connectors => _connectors;

		[SerializeField]
		[Tooltip("Connectors that are used to cap a room, not connect it")]
		RoomConnectorAsset[] _caps;
		public RoomConnectorAsset[] caps => _caps;

		[SerializeField]
		GridSizeData _sizeData;
		public GridSizeData gridSize => _sizeData;

		[SerializeField]
		bool _specifyClusterEntranceHallway;
		public bool specifyClusterEntranceHallway => _specifyClusterEntranceHallway;

		[SerializeField]
		HallwaySpawnData _clusterEntranceHallway;
		public HallwaySpawnData clusterEntranceHallway => _clusterEntranceHallway;

		[SerializeField]
		bool _specifyMinCoreRoomDistance;
		public bool specifyMinCoreRoomDistance => _specifyMinCoreRoomDistance;

		/// <summary>
		/// Used only when specifyMinCoreRoomDistance is set, and then only if it is larger than the
		/// generation parameters' connector length.
		/// </summary>
		[SerializeField]
		[Range(0, 99)]
		int _minDistanceFromCoreRoom;
		public int minDistanceFromCoreRoom => _minDistanceFromCoreRoom;
		#endregion

		public static bool HasAllRequiredHallways(HallwaySpawnData[] hallways)
		{
			bool hallway2 = false;
			bool hallway2c = false;
			bool hallway3 = false;
			bool hallway4 = false;

			for (int i = 0; i < hallways.Length; i++)
			{
				// Empty slots and entries without a room are skipped instead of causing an error.
				if (hallways[i] == null || hallways[i].room == null)
					continue;

				switch(hallways[i].room.hallwayType)
				{
					// Dead-end hallways are allowed but not required.
					case HallwayType.hallway1:
						break;
					case HallwayType.hallway2:
						hallway2 = true;
						break;
					case HallwayType.hallway2c:
						hallway2c = true;
						break;
					case HallwayType.hallway3:
						hallway3 = true;
						break;
					case HallwayType.hallway4:
						hallway4 = true;
						break;
					default:
						break;
				}
			}

			// All four of hallway2, hallway2c, hallway3 and hallway4 are needed; for example, a
			// set with 2, 3 and 4 but no 2c returns false, and an empty array returns false.
			return hallway2 && hallway3 && hallway2c && hallway4;
		}

		string hallwayErrorMessage = "You need at least one of each hallway type from 2 to 4 to spawn a valid cluster.";
	}
}
