using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	/// <summary>
	/// Lays the hallways of one cluster on its tile map: a hallway tile in front of every room exit,
	/// then corridors that join them all, then the corridor to the core room. Every pair of joined
	/// tiles is remembered by position, so the map may still grow or shrink at its far edges before
	/// the pairs are baked into connector data.
	/// </summary>
	public class MapRoomConnector
	{
		private static readonly GridDirection[] directions = { GridDirection.up, GridDirection.right, GridDirection.down, GridDirection.left };

		// Stepping onto an existing hallway is cheaper than laying a new one, so corridors merge,
		// and every turn costs extra, so they run straight rather than in steps.
		private const int HALLWAY_COST = 1;
		private const int NEW_HALLWAY_COST = 2;
		private const int TURN_COST = 1;

		private GeneratedTileMap map;
		private List<ConnectedPoints> connectedTiles;
		private HashSet<VectorXZ> hallwayPoints;

		public MapRoomConnector(GeneratedTileMap map)
		{
			this.map = map;
			connectedTiles = new List<ConnectedPoints>();
			hallwayPoints = new HashSet<VectorXZ>();
		}

		/// <summary>
		/// Opens every exit of the rooms' tiles: facing exits of two rooms join directly, an exit onto
		/// a free cell gets a hallway there. Those hallways are then joined, each to the nearest part
		/// of the corridors laid so far. Exits that lead off the map or into a room or buffer tile are
		/// left unconnected.
		/// </summary>
		public void ConnectRoomsOnMap(List<InsertedRoom> rooms)
		{
			var exitHallways = new List<VectorXZ>();

			for (int i = 0; i < rooms.Count; i++)
			{
				InsertedRoom room = rooms[i];
				for (int x = room.insertAt.x; x < room.upperCorner.x; x++)
				{
					for (int z = room.insertAt.z; z < room.upperCorner.z; z++)
					{
						VectorXZ pos = new VectorXZ(x, z);
						GeneratedMapTile tile = GetTile(pos);
						if (tile == null || tile.type != TileType.room || tile.roomInstance != room.room)
						{
							continue;
						}

						List<GridDirection> exits = tile.exits.GetAllExitDirections();
						for (int e = 0; e < exits.Count; e++)
						{
							VectorXZ next = Utilities.GetVectorFromDirection(pos, exits[e]);
							GeneratedMapTile nextTile = GetTile(next);

							if (nextTile != null && nextTile.type == TileType.room)
							{
								if (nextTile.roomInstance != room.room && nextTile.exits.ConnectsInDirection(exits[e].GetOppositeDirection()))
								{
									Connect(pos, next);
								}
							}
							else if (CanLayHallway(next))
							{
								LayHallway(next);
								SetExit(next, exits[e].GetOppositeDirection());
								Connect(pos, next);
								if (!exitHallways.Contains(next))
								{
									exitHallways.Add(next);
								}
							}
						}
					}
				}
			}

			if (exitHallways.Count == 0)
			{
				return;
			}

			var network = new HashSet<VectorXZ> { exitHallways[0] };
			for (int i = 1; i < exitHallways.Count; i++)
			{
				if (network.Contains(exitHallways[i]))
				{
					continue;
				}

				List<VectorXZ> path = FindPath(exitHallways[i], network.Contains);
				if (path == null)
				{
					Debug.LogError($"No room for a hallway from {exitHallways[i]} to the other hallways.");
					continue;
				}

				LayPath(path);
				network.UnionWith(path);
			}
		}

		/// <summary>
		/// Makes newHallwayPoint a hallway, keeping a hallway tile already there with its exits, and
		/// joins it to connectTo.
		/// </summary>
		public void InsertNewHallwayAndConnect(VectorXZ newHallwayPoint, VectorXZ connectTo)
		{
			LayHallway(newHallwayPoint);
			ConnectTwoPoints(newHallwayPoint, connectTo);
		}

		/// <summary>
		/// Lays the cheapest corridor from a to b over free cells and hallways; both ends become
		/// hallways. Nothing is laid when no such corridor exists.
		/// </summary>
		public void ConnectTwoPoints(VectorXZ a, VectorXZ b)
		{
			if (a == b)
			{
				LayHallway(a);
				return;
			}

			List<VectorXZ> path = FindPath(a, point => point == b);
			if (path == null)
			{
				Debug.LogError($"No room for a hallway from {a} to {b}.");
				return;
			}

			LayPath(path);
		}

		/// <summary>
		/// One ConnectedTilesData per joined pair, "from" being the room side of a room exit, with no
		/// connector asset chosen yet, and the hallway tiles with their type and rotation set. Pairs
		/// and hallways that the map no longer holds are left out.
		/// </summary>
		public MapConnectorData BakeNeighborMapFromConnectedTiles()
		{
			var connectors = new List<ConnectedTilesData>();
			for (int i = 0; i < connectedTiles.Count; i++)
			{
				VectorXZ from = connectedTiles[i].point1;
				VectorXZ to = connectedTiles[i].point2;
				if (GetTile(from) == null || GetTile(to) == null)
				{
					continue;
				}

				GridDirection direction = Utilities.GetDirectionToNeighbor(from, to);
				connectors.Add(new ConnectedTilesData(null, new MapTileConnectorData(GetTile(from), from),
					new MapTileConnectorData(GetTile(to), to), GetAngleForDirection(direction), direction));
			}

			var bakedHallways = new HashSet<VectorXZ>();
			foreach (VectorXZ point in hallwayPoints)
			{
				GeneratedMapTile tile = GetTile(point);
				if (tile != null && tile.type == TileType.hallway && tile.exits.hasAnyExits)
				{
					tile.SetHallwayType();
					bakedHallways.Add(point);
				}
			}

			return new MapConnectorData { connectors = connectors, hallwayPoints = bakedHallways };
		}

		/// <summary>
		/// Joins each step of the path to the next.
		/// </summary>
		private void LayPath(List<VectorXZ> path)
		{
			LayHallway(path[0]);
			for (int i = 1; i < path.Count; i++)
			{
				LayHallway(path[i]);
				GridDirection direction = Utilities.GetDirectionToNeighbor(path[i - 1], path[i]);
				SetExit(path[i - 1], direction);
				SetExit(path[i], direction.GetOppositeDirection());
				Connect(path[i - 1], path[i]);
			}
		}

		/// <summary>
		/// Dijkstra over (cell, direction of arrival), so that turns can be priced. The start cell is
		/// never a goal. Returns the cells from start to the first goal reached, or null.
		/// </summary>
		private List<VectorXZ> FindPath(VectorXZ start, Func<VectorXZ, bool> isGoal)
		{
			const int noDirection = -1;
			var costs = new Dictionary<(VectorXZ, int), int>();
			var parents = new Dictionary<(VectorXZ, int), (VectorXZ, int)>();
			var open = new SortedSet<(int cost, int order, VectorXZ pos, int direction)>();
			int order = 0;

			costs[(start, noDirection)] = 0;
			open.Add((0, order++, start, noDirection));

			while (open.Count > 0)
			{
				var current = open.Min;
				open.Remove(current);
				var state = (current.pos, current.direction);

				if (current.pos != start && isGoal(current.pos))
				{
					var path = new List<VectorXZ>();
					for (var step = state; ; step = parents[step])
					{
						path.Add(step.Item1);
						if (step.Item2 == noDirection)
						{
							break;
						}
					}

					path.Reverse();
					return path;
				}

				for (int d = 0; d < directions.Length; d++)
				{
					VectorXZ next = Utilities.GetVectorFromDirection(current.pos, directions[d]);
					if (!CanLayHallway(next))
					{
						continue;
					}

					int cost = current.cost + (TileIsHallway(next) ? HALLWAY_COST : NEW_HALLWAY_COST);
					if (current.direction != noDirection && current.direction != d)
					{
						cost += TURN_COST;
					}

					var nextState = (next, d);
					if (!costs.TryGetValue(nextState, out int known) || cost < known)
					{
						costs[nextState] = cost;
						parents[nextState] = state;
						open.Add((cost, order++, next, d));
					}
				}
			}

			return null;
		}

		private void Connect(VectorXZ from, VectorXZ to)
		{
			if (!connectedTiles.Any(pair => pair.ConnectsPoints(from, to)))
			{
				connectedTiles.Add(new ConnectedPoints(from, to));
			}
		}

		private void LayHallway(VectorXZ pos)
		{
			if (!TileIsHallway(pos))
			{
				map.tiles[pos.x, pos.z] = new GeneratedMapTile(TileType.hallway, new TileExits());
			}

			hallwayPoints.Add(pos);
		}

		private void SetExit(VectorXZ pos, GridDirection direction)
		{
			TileExits exits = GetTile(pos).exits;
			switch (direction)
			{
				case GridDirection.up:
					exits.up = true;
					break;
				case GridDirection.right:
					exits.right = true;
					break;
				case GridDirection.down:
					exits.down = true;
					break;
				case GridDirection.left:
					exits.left = true;
					break;
			}
		}

		/// <summary>
		/// A hallway may go on a cell of the map that is free or already a hallway.
		/// </summary>
		private bool CanLayHallway(VectorXZ pos)
		{
			return map.TileIsType(pos, TileType.empty) || map.TileIsType(pos, TileType.hallway);
		}

		private bool TileIsHallway(VectorXZ pos)
		{
			return map.TileIsType(pos, TileType.hallway);
		}

		private GeneratedMapTile GetTile(VectorXZ pos)
		{
			if (pos.x < 0 || pos.z < 0 || pos.x >= map.width || pos.z >= map.height)
			{
				return null;
			}

			return map.tiles[pos.x, pos.z];
		}

		/// <summary>
		/// Up faces 0 degrees and each quarter turn clockwise adds 90.
		/// </summary>
		public static RotateAngle GetAngleForDirection(GridDirection direction)
		{
			switch (direction)
			{
				case GridDirection.right:
					return RotateAngle.deg90;
				case GridDirection.down:
					return RotateAngle.deg180;
				case GridDirection.left:
					return RotateAngle.deg270;
				default:
					return RotateAngle.deg0;
			}
		}
	}
}
