using System;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	/// <summary>
	/// One room placed on a cluster's tile map: the room instance, its rotation, its rotated tiles
	/// and the cells it covers, from insertAt up to but not including upperCorner.
	/// </summary>
	[Serializable]
	public class InsertedRoom
	{
		[SerializeField]
		private RoomInstance _room;
		[SerializeField]
		private RotateAngle _angle;
		[SerializeField]
		private RoomTiles _placedTiles;
		[SerializeField]
		private VectorXZ _insertAt;
		[SerializeField]
		private VectorXZ _upperCorner;
		[SerializeField]
		private RoomTiles _originalTiles;

		public RoomInstance room => _room;
		public RotateAngle angle => _angle;
		public RoomTiles placedTiles => _placedTiles;
		public VectorXZ insertAt => _insertAt;
		public VectorXZ upperCorner => _upperCorner;
		public RoomTiles originalTiles => _originalTiles;

		public InsertedRoom(RoomInstance room, RotateAngle angle, RoomTiles placedTiles, VectorXZ insertAt, VectorXZ upperCorner, RoomTiles originalTiles)
		{
			_room = room;
			_angle = angle;
			_placedTiles = placedTiles;
			_insertAt = insertAt;
			_upperCorner = upperCorner;
			_originalTiles = originalTiles;
		}
	}
}
