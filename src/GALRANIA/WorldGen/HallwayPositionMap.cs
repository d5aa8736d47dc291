/*
 * Keeps a two-way lookup between grid positions and hallway room instances, so a hallway can be
 * found from its cell and a cell from its hallway. ConnectedPoints holds a pair of positions that
 * matches in either order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	public class ConnectedPoints
	{
		public VectorXZ point1;
		public VectorXZ point2;

		public ConnectedPoints(VectorXZ point1, VectorXZ point2)
		{
			this.point1 = point1;
			this.point2 = point2;
		}

		public bool ConnectsPoints(VectorXZ point1, VectorXZ point2)
		{
			// (a, b) and (b, a) count as the same connection.
			return (this.point1 == point1 && this.point2 == point2) || (this.point2 == point1 && this.point1 == point2);
		}
	}

	[System.Serializable]
	public class HallwayPositionMap
	{
		[SerializeField]
		Dictionary<VectorXZ, RoomInstance> hallwaysAtPositions;
		[SerializeField]
		Dictionary<RoomInstance, VectorXZ> positionsOfHallways;

		public HallwayPositionMap()
		{
			hallwaysAtPositions = new Dictionary<VectorXZ, RoomInstance>();
			positionsOfHallways = new Dictionary<RoomInstance, VectorXZ>();
		}

		/// <summary>
		/// Both dictionaries are filled together. Dictionary.Add throws on a duplicate key, so each
		/// position maps to one hallway and each hallway to one position.
		/// </summary>
		public void Add(VectorXZ pos, RoomInstance hallway)
		{
			hallwaysAtPositions.Add(pos, hallway);
			positionsOfHallways.Add(hallway, pos);
		}

		public RoomInstance GetHallwayAt(VectorXZ pos)
		{
			RoomInstance returnRoom = null;
			if (hallwaysAtPositions.TryGetValue(pos, out returnRoom))
			{
				return returnRoom;
			}

			Debug.LogWarning(string.Format("No room at pos {0}", pos));
			return null;
		}

		/// <summary>
		/// On a miss this logs a warning and returns a default-constructed VectorXZ rather than
		/// failing.
		/// </summary>
		public VectorXZ GetPositionOfHallway(RoomInstance hallway)
		{
			VectorXZ position = new VectorXZ();
			if (!positionsOfHallways.TryGetValue(hallway, out position))
			{
				Debug.LogWarning(string.Format("No position data for hallway {0}", hallway.roomData.name));
			}

			return position;
		}
	}
}
