using System;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	using Utils = GALRANIA.Utils.Utilities;

	/// <summary>
	/// The tile grid of one cluster, indexed [x, z]. A null cell is empty. The map only grows or
	/// shrinks at its far edges, so the cell of every tile already placed keeps its coordinates.
	/// </summary>
	[Serializable]
	public class GeneratedTileMap
	{
		[SerializeField]
		private GeneratedMapTile[,] _tiles;

		public GeneratedMapTile[,] tiles => _tiles;

		public int width => _tiles.GetLength(0);
		public int height => _tiles.GetLength(1);

		/// <summary>
		/// The lowest x and z of any room or hallway tile; the map's own size when there is none.
		/// </summary>
		public VectorXZ minRoomTile
		{
			get
			{
				VectorXZ min = new VectorXZ(width, height);
				for (int x = 0; x < width; x++)
				{
					for (int z = 0; z < height; z++)
					{
						if (IsPlaced(x, z))
						{
							min.x = Mathf.Min(min.x, x);
							min.z = Mathf.Min(min.z, z);
						}
					}
				}

				return min;
			}
		}

		/// <summary>
		/// The highest x and z of any room or hallway tile; (-1, -1) when there is none.
		/// </summary>
		public VectorXZ maxRoomTile
		{
			get
			{
				VectorXZ max = new VectorXZ(-1, -1);
				for (int x = 0; x < width; x++)
				{
					for (int z = 0; z < height; z++)
					{
						if (IsPlaced(x, z))
						{
							max.x = Mathf.Max(max.x, x);
							max.z = Mathf.Max(max.z, z);
						}
					}
				}

				return max;
			}
		}

		public GeneratedTileMap(GeneratedMapTile[,] tiles)
		{
			_tiles = tiles;
		}

		/// <summary>
		/// A cell outside the map is of no type; a null cell counts as empty.
		/// </summary>
		public bool TileIsType(VectorXZ pos, TileType type)
		{
			if (pos.x < 0 || pos.z < 0 || pos.x >= width || pos.z >= height)
			{
				return false;
			}

			GeneratedMapTile tile = _tiles[pos.x, pos.z];
			return tile == null ? type == TileType.empty : tile.type == type;
		}

		/// <summary>
		/// Adds empty columns after the last x and rows after the last z.
		/// </summary>
		public void GrowMap(int addX, int addZ)
		{
			_tiles = Utils.Grow2DArray(_tiles, addX, addZ);
		}

		/// <summary>
		/// Drops the last columns and rows, with whatever they hold.
		/// </summary>
		public void ShrinkMap(int removeX, int removeZ)
		{
			_tiles = Utils.Shrink2DArray(_tiles, removeX, removeZ);
		}

		private bool IsPlaced(int x, int z)
		{
			GeneratedMapTile tile = _tiles[x, z];
			return tile != null && (tile.type == TileType.room || tile.type == TileType.hallway);
		}
	}
}
