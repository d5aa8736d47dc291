/*
 * Describes one grid tile of a map by its type and which of its four sides are open, and derives
 * hallway shape data from those openings. MapTile holds a TileType and a TileExits. TileExits
 * stores four side flags and can list them, test one side, pick one at random or produce a rotated
 * set. GeneratedMapTile adds a room reference, four connector slots, and a hallway type and
 * rotation that SetHallwayType computes from the exits list through the shared utilities. Those
 * stored results reflect the exits at the time of the call and do not follow later changes to
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	using Utils = GALRANIA.Utils.Utilities;
	[System.Serializable]
    public class MapTile
    {
	    [SerializeField] protected TileType _type;
	    public TileType type
	    {
		    get => _type;
		    set => _type = value;
	    }

	    public TileExits exits => _exits;
		[SerializeField]
		protected TileExits _exits = new TileExits();
		
		/// <summary>
		/// new MapTile() binds to this constructor rather than the one with the optional argument,
		/// so _type keeps TileType's zero value.
		/// </summary>
		public MapTile()
		{
			
		}
		
		public MapTile(TileType tileType = TileType.empty)
		{
			this._type = tileType;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public MapTile(MapTile original)
		{
			this._type = original._type;
			// The exits are copied into a new TileExits, so changing the copy's flags leaves the
			// original tile untouched.
			this._exits = new TileExits(original._exits);
		}

		/// <summary>
		/// Rotate the treExits so that they can be used to rotate a hallway.
		/// </summary>
		public void Rotate(RotateAngle angle)
		{
			// Replaces the exits with the rotated result instead of changing flags in place; at
			// deg0 the same object is kept.
			this._exits = TileExits.Rotate(_exits, angle);
		}
	}

	[System.Serializable]
	public class TileExits
	{
		public bool up;
		public bool right;
		public bool down;
		public bool left;
		/// <summary>
		/// False only when all four flags are false, which is the case GetRandomExit cannot handle.
		/// </summary>
		public bool hasAnyExits => up || down || left || right;

		public TileExits(bool up, bool right, bool down, bool left)
		{
			this.up = up;
			this.right = right;
			this.down = down;
			this.left = left;
		}
		
		public TileExits()
		{
			
		}
		
		public TileExits(TileExits original)
		{
			up = original.up;
			right = original.right;
			down = original.down;
			left = original.left;
		}

		public GridDirection GetRandomExit()
		{
			var exitDirections = GetAllExitDirections();
			// Random.Range with int arguments excludes the upper bound, so each listed exit is
			// equally likely; with no exits the list is empty and indexing it throws, so callers
			// should check hasAnyExits first.
			return exitDirections[Random.Range(0, exitDirections.Count)];
		}


		public bool ConnectsInDirection(GridDirection direction)
		{
			if (direction == GridDirection.up)
			{
				return up;
			}
			if (direction == GridDirection.down)
			{
				return down;
			}
			if (direction == GridDirection.left)
			{
				return left;
			}
			if (direction == GridDirection.right)
			{
				return right;
			}
			// Any direction value other than the four sides counts as not connected.
			return false;
		}
		
		public List<GridDirection> GetAllExitDirections()
		{
			// Directions are added in the order up, left, right, down, which differs from the
			// constructor's up, right, down, left order; callers reading by index get this order.
			var exitGridDirections = new List<GridDirection>();
			if (up)
			{
				exitGridDirections.Add(GridDirection.up);
			}
			if (left)
			{
				exitGridDirections.Add(GridDirection.left);
			}
			if (right)
			{
				exitGridDirections.Add(GridDirection.right);
			}
			if (down)
			{
				exitGridDirections.Add(GridDirection.down);
			}
			return exitGridDirections;
		}
		
		/// <summary>
		/// If you have a tile with exits, and you want to rotate it, you need to alter its exits to fit the rotated version.
		/// This method does this for you. We want to return a different TileExits, since the object's tile exits are
		/// still going to represent the original orientation of the hallway, and may be used to compare that way.
		/// </summary>
		public static TileExits Rotate(TileExits old, RotateAngle angle)
		{
			
			TileExits newTileExits = null;
			// Each case turns the tile clockwise: for deg90 the new up is the old left and the new
			// right is the old up, so a tile open only upward becomes open only to the right;
			// deg180 swaps opposite sides, and deg270 turns an up-only tile into a left-only one.
			switch (angle)
			{
				case RotateAngle.deg90:
					newTileExits = new TileExits(old.left, old.up, old.right, old.down);
					break;
				case RotateAngle.deg180:
					newTileExits = new TileExits(old.down, old.left, old.up, old.right);
					break;
				case RotateAngle.deg270:
					newTileExits = new TileExits(old.right, old.down, old.left, old.up);
					break;
				case RotateAngle.deg0:
				default:
					// deg0 and any unlisted angle return the passed object itself, not a copy, so
					// later changes to either are shared.
					newTileExits = old;
					break;
			}
			return newTileExits;
		}

		public override string ToString()
		{
			return $"Up? {up} Right? {right} Down? {down} Left? {left}";
		}
	}
	
	public class GeneratedMapTile : MapTile
	{
		protected RoomInstance _room;
		protected ConnectedTilesData upConnector;
		protected ConnectedTilesData rightConnector;
		protected ConnectedTilesData downConnector;
		protected ConnectedTilesData leftConnector;
		private HallwayType _hallwayType;
		private RotateAngle _hallwayRotateAngle;

		public RoomInstance roomInstance => _room;
		public HallwayType hallwayType => _hallwayType;
		public RotateAngle hallwayRotateAngle => _hallwayRotateAngle;

		public GeneratedMapTile(MapTile tile)
		{
			// A null exits object is replaced with an empty one, so exits is never null on a
			// GeneratedMapTile; otherwise the source tile's TileExits object is used as is, not
			// copied.
			this._exits = tile.exits == null ? new TileExits() : tile.exits;
			this._type = tile.type;
		}

		public GeneratedMapTile()
		{
			_exits = new TileExits();
		}
		
		public GeneratedMapTile(TileType type, TileExits exits) : base(type)
		{
			this._exits = exits == null ? new TileExits() : exits;
		}

		public void SetRoom(RoomInstance room)
		{
			this._room = room;
		}

		public void SetHallwayType()
		{
			List<GridDirection> exitDirectionsList = exits.GetAllExitDirections();
			// Passes the exit count and the same directions as nullable values; the rotation is
			// then derived from the list and the type just found, so the type must be set first.
			this._hallwayType = Utils.GetHallwayType(exitDirectionsList.Count,
				exitDirectionsList.Cast<GridDirection?>().ToList());
			this._hallwayRotateAngle = Utils.GetHallwayRotation(exitDirectionsList, _hallwayType);
		}
	}
}
