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

		public RoomInstance room => _room;
		public RotateAngle angle => _angle;
		public RoomTiles placedTiles => _placedTiles;
		public VectorXZ insertAt => _insertAt;
		public VectorXZ upperCorner => _upperCorner;

		/// <summary>
		/// originalTiles, the room data's unrotated tiles that the generators pass, is not kept:
		/// nothing reads it.
		/// </summary>
		public InsertedRoom(RoomInstance room, RotateAngle angle, RoomTiles placedTiles, VectorXZ insertAt, VectorXZ upperCorner, RoomTiles originalTiles)
		{
			_room = room;
			_angle = angle;
			_placedTiles = placedTiles;
			_insertAt = insertAt;
			_upperCorner = upperCorner;
		}
	}
}
