using System.Collections.Generic;
using GALRANIA.Utils;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class RoomTiles
    {
        [OdinSerialize]
        private MapTile[,] _tiles;

        public MapTile[,] tiles => _tiles;

        [SerializeField]
        [FormerlySerializedAs("_tileOffset")]
        private VectorXZ _prefabOffset;

        public VectorXZ prefabOffset => _prefabOffset;

        /// <summary>
        /// The room tiles are initialized relatively top left of the room, as if all your doors were facing down. 
        /// </summary>
        public RoomTiles(MapTile[,] tiles, VectorXZ offset)
        {
            this._tiles = tiles;
            this._prefabOffset = offset;
        }

        public RoomTiles() {}

        /// <summary>
        /// The pivot cell is the grid cell where the prefab origin sits, found by negating the
        /// offset.
        /// </summary>
        VectorXZ pivotCell => new VectorXZ(-_prefabOffset.x, -prefabOffset.z);

        /// <summary>
        /// Rotates the room tiles.
        /// </summary>
        public void RotateTiles(RotateAngle angle)
        {
            // Captured before rotating so the same tile can be found again in the rotated grid;
            // the pivot cell is the negated prefab offset, e.g. offset (-2,-1) gives cell (2,1).
            MapTile oldPivotTile = _tiles[pivotCell.x, pivotCell.z];
            switch (angle)
            {
                case RotateAngle.deg90:
                    _tiles = _tiles.Rotate90();
                    break;
                case RotateAngle.deg180:
                    _tiles = _tiles.Rotate180();
                    break;
                case RotateAngle.deg270:
                    _tiles = _tiles.Rotate270();
                    break;
                case RotateAngle.deg0:
                    break;
            }

            //When all tiles are rotated, tile offset stays relative to top left, but we want to translate it to the new pivot
            for (int i = 0; i < _tiles.GetLength(0); i++) {
                for (int j = 0; j < tiles.GetLength(1); j++) {
                    if (tiles[i, j] == oldPivotTile) {
                        // Compared by reference, so this relies on the pivot tile being a distinct
                        // object; if the same instance appears more than once, the last match
                        // found wins. Example: a pivot landing at (3,0) sets the offset to (-3,0).
                        _prefabOffset = new VectorXZ(-i, -j);
                    }
                }
            }


            // Still, we rotate all faces of exit tiles to make sure everything's pointing the right way
            for (int i = 0; i < _tiles.GetLength(0); i++) {
                for (int j = 0; j < _tiles.GetLength(1); j++) {
                    _tiles[i, j].Rotate(angle);
                }
            }
        }

        /// <summary>
        /// Returns a copy of the tile structure, rotated.
        /// </summary>
        public RoomTiles RotateAndCopyTiles(RotateAngle angle)
        {
            // Tiles are copied one by one so rotating the copy never changes this instance's
            // tiles; null cells stay null in the copy.
            int xLength = tiles.GetLength(0);
            int zLength = tiles.GetLength(1);

            MapTile[,] newTileData = new MapTile[xLength, zLength];

            for (int i = 0; i < xLength; i++) {
                for (int j = 0; j < zLength; j++) {
                    if (tiles[i, j] != null) {
                        newTileData[i, j] = new MapTile(tiles[i, j]);
                    }
                }
            }

            // The copy starts from the unrotated offset, which RotateTiles then moves to the
            // pivot's new cell.
            RoomTiles newRoomTiles = new RoomTiles(newTileData, prefabOffset);
            newRoomTiles.RotateTiles(angle);

            return newRoomTiles;
        }

        /// <summary>
        /// Returns the angles at which this room connect upward
        /// </summary>
        public List<RotateAngle> ConnectsUpAt()
        {
            // The else-if chain stops at the first rotation that works, so the list holds at most
            // one angle, checked in order 0, 90, 180, 270.
            List<RotateAngle> anglesOfConnection = new List<RotateAngle>();
            if (ConnectsAboveAtRotation(RotateAngle.deg0)) {
                anglesOfConnection.Add(RotateAngle.deg0);
            }
            else if (ConnectsAboveAtRotation(RotateAngle.deg90)) {
                anglesOfConnection.Add(RotateAngle.deg90);
            }
            else if (ConnectsAboveAtRotation(RotateAngle.deg180)) {
                anglesOfConnection.Add(RotateAngle.deg180);
            }
            else if (ConnectsAboveAtRotation(RotateAngle.deg270)) {
                anglesOfConnection.Add(RotateAngle.deg270);
            }
            return anglesOfConnection;
        }

        /// <summary>
        /// Determines whether the room tile data can connect upward at the provided rotation
        /// </summary>
        private bool ConnectsAboveAtRotation(RotateAngle angle)
        {
            // Each check rotates a full copy of the grid, so a single call can copy the grid up to
            // four times.
            List<MapTile> topRoomTiles = GetTopEdgeRoomTiles(RotateAndCopyTiles(angle).tiles);

            return TilesConnectInDirection(topRoomTiles, GridDirection.up);
        }

        /// <summary>
        /// Returns the angles at which this room connect to the right
        /// </summary>
        public List<RotateAngle> ConnectsRightAt()
        {
            // At most one angle is returned; the first matching rotation wins.
            List<RotateAngle> anglesOfConnection = new List<RotateAngle>();
            if (ConnectsRightAtRotation(RotateAngle.deg0)) {
                anglesOfConnection.Add(RotateAngle.deg0);
            }
            else if (ConnectsRightAtRotation(RotateAngle.deg90)) {
                anglesOfConnection.Add(RotateAngle.deg90);
            }
            else if (ConnectsRightAtRotation(RotateAngle.deg180)) {
                anglesOfConnection.Add(RotateAngle.deg180);
            }
            else if (ConnectsRightAtRotation(RotateAngle.deg270)) {
                anglesOfConnection.Add(RotateAngle.deg270);
            }
            return anglesOfConnection;
        }

        /// <summary>
        /// Determines whether the room tile data can connect to the right at the provided rotation
        /// </summary>
        private bool ConnectsRightAtRotation(RotateAngle angle)
        {
            List<MapTile> rightRoomTiles = GetRightEdgeRoomTiles(RotateAndCopyTiles(angle).tiles);

            return TilesConnectInDirection(rightRoomTiles, GridDirection.right);
        }

        /// <summary>
        /// Returns the angles at which this room connect downward
        /// </summary>
        public List<RotateAngle> ConnectsDownAt()
        {
            // At most one angle is returned; the first matching rotation wins.
            List<RotateAngle> anglesOfConnection = new List<RotateAngle>();
            if (ConnectsBelowAtRotation(RotateAngle.deg0)) {
                anglesOfConnection.Add(RotateAngle.deg0);
            }
            else if (ConnectsBelowAtRotation(RotateAngle.deg90)) {
                anglesOfConnection.Add(RotateAngle.deg90);
            }
            else if (ConnectsBelowAtRotation(RotateAngle.deg180)) {
                anglesOfConnection.Add(RotateAngle.deg180);
            }
            else if (ConnectsBelowAtRotation(RotateAngle.deg270)) {
                anglesOfConnection.Add(RotateAngle.deg270);
            }
            return anglesOfConnection;
        }

        /// <summary>
        /// Determines whether the room tile data can connect downward at the provided rotation
        /// </summary>
        private bool ConnectsBelowAtRotation(RotateAngle angle)
        {
            List<MapTile> bottomRoomTiles = GetBottomEdgeRoomTiles(RotateAndCopyTiles(angle).tiles);

            return TilesConnectInDirection(bottomRoomTiles, GridDirection.down);
        }

        /// <summary>
        /// Returns the angles at which this room connect left
        /// </summary>
        public List<RotateAngle> ConnectsLeftAt()
        {
            // At most one angle is returned; the first matching rotation wins.
            List<RotateAngle> anglesOfConnection = new List<RotateAngle>();
            if (ConnectsLeftAtRotation(RotateAngle.deg0)) {
                anglesOfConnection.Add(RotateAngle.deg0);
            }
            else if (ConnectsLeftAtRotation(RotateAngle.deg90)) {
                anglesOfConnection.Add(RotateAngle.deg90);
            }
            else if (ConnectsLeftAtRotation(RotateAngle.deg180)) {
                anglesOfConnection.Add(RotateAngle.deg180);
            }
            else if (ConnectsLeftAtRotation(RotateAngle.deg270)) {
                anglesOfConnection.Add(RotateAngle.deg270);
            }
            return anglesOfConnection;
        }

        /// <summary>
        /// Determines whether the room tile data can connect to the left at the provided rotation
        /// </summary>
        private bool ConnectsLeftAtRotation(RotateAngle angle)
        {
            List<MapTile> leftRoomTiles = GetLeftEdgeRoomTiles(RotateAndCopyTiles(angle).tiles);

            return TilesConnectInDirection(leftRoomTiles, GridDirection.left);
        }

        /// <summary>
        /// Get the tiles of the uppermost room tiles
        /// </summary>
        public List<MapTile> GetTopEdgeRoomTiles(MapTile[,] tiles)
        {
            // Rows are scanned from the highest z index down; only room tiles with at least one
            // exit count. Every cell is read, so a null cell throws. Returns an empty list if no
            // tile qualifies.
            List<MapTile> topTiles = new List<MapTile>();

            bool topRowFound = false;

            //Start from the top
            for (int j = tiles.GetLength(1) - 1; j >= 0; j--) {
                //Go through every tile
                for (int i = 0; i < tiles.GetLength(0); i++) {
                    //Check to see if we found room tiles on this row
                    if (tiles[i, j].type == TileType.room && tiles[i, j].exits.hasAnyExits) {
                        topRowFound = true;
                        topTiles.Add(tiles[i, j]);
                    }
                }

                //Stop once we find the first non-empty row
                if (topRowFound)
                    break;
            }

            return topTiles;
        }

        /// <summary>
        /// Get the tiles of the rightmost room tiles
        /// </summary>
        public List<MapTile> GetRightEdgeRoomTiles(MapTile[,] tiles)
        {
            // Columns are scanned from the highest x index down; the result is empty if no room
            // tile has an exit.
            List<MapTile> rightTiles = new List<MapTile>();

            bool rightColumnFound = false;

            //Start from the right
            for (int i = tiles.GetLength(0) - 1; i >= 0; i--) {
                //Go through every tile
                for (int j = 0; j < tiles.GetLength(1); j++) {
                    //Check to see if we found room tiles on this column
                    if (tiles[i, j].type == TileType.room && tiles[i, j].exits.hasAnyExits) {
                        rightColumnFound = true;
                        rightTiles.Add(tiles[i, j]);
                    }
                }

                //Stop once we find the first non-empty column
                if (rightColumnFound)
                    break;
            }

            return rightTiles;
        }


        /// <summary>
        /// Get the tiles of the bottommost room tiles
        /// </summary>
        public List<MapTile> GetBottomEdgeRoomTiles(MapTile[,] tiles)
        {
            // Rows are scanned from z 0 upward; the first row with a room tile that has an exit is
            // the one returned.
            List<MapTile> bottomTiles = new List<MapTile>();

            bool bottomRowFound = false;

            //Start from the bottom
            for (int j = 0; j < tiles.GetLength(1); j++) {
                //Going through every tile
                for (int i = 0; i < tiles.GetLength(0); i++) {
                    //Check to see if we found room tiles on this row
                    if (tiles[i, j].type == TileType.room && tiles[i, j].exits.hasAnyExits) {
                        bottomRowFound = true;
                        bottomTiles.Add(tiles[i, j]);
                    }
                }

                //Stop once we find the first non-empty row
                if (bottomRowFound)
                    break;
            }

            return bottomTiles;
        }

        /// <summary>
        /// Get the tiles of the leftmost room tiles
        /// </summary>
        public List<MapTile> GetLeftEdgeRoomTiles(MapTile[,] tiles)
        {
            // Columns are scanned from x 0 upward; the first column with a room tile that has an
            // exit is the one returned.
            List<MapTile> leftTiles = new List<MapTile>();

            bool leftColumnFound = false;

            //Start from the left
            for (int i = 0; i < tiles.GetLength(0); i++) {
                //Go through every tile
                for (int j = 0; j < tiles.GetLength(1); j++) {
                    //Check to see if we found room tiles on this row
                    if (tiles[i, j].type == TileType.room && tiles[i, j].exits.hasAnyExits) {
                        leftColumnFound = true;
                        leftTiles.Add(tiles[i, j]);
                    }
                }

                //Stop once we find a connecting room tile's column
                if (leftColumnFound)
                    break;
            }

            return leftTiles;
        }

        /// <summary>
        /// Checks to see if a list of tiles has any exit in the specified direction
        /// </summary>
        private bool TilesConnectInDirection(List<MapTile> tiles, GridDirection direction)
        {
            // True if any one tile has an exit that way; an empty list gives false.
            for (int i = 0; i < tiles.Count; i++) {
                switch (direction) {
                    case GridDirection.up:
                        if (tiles[i].exits.up)
                            return true;
                        break;
                    case GridDirection.right:
                        if (tiles[i].exits.right)
                            return true;
                        break;
                    case GridDirection.down:
                        if (tiles[i].exits.down)
                            return true;
                        break;
                    case GridDirection.left:
                        if (tiles[i].exits.left)
                            return true;
                        break;
                }
            }

            return false;
        }

        //Returns the width of the room tiles
        public int RoomTileWidth()
        {
            // Gives one past the highest column holding a room tile, not a count of room columns.
            // For example, room tiles only in column 3 give a width of 4.
            int largestX = 0;

            //Start from the left
            for (int i = 0; i < tiles.GetLength(0); i++) {
                //Go through every tile
                for (int j = 0; j < tiles.GetLength(1); j++) {
                    //Check to see if we found room tiles on this row
                    if (tiles[i, j].type == TileType.room) {   //Only care about non-edge tiles
                        largestX = i + 1;
                        // The break only leaves the row scan; later columns still replace the
                        // value.
                        break;
                    }
                }
            }
            return largestX;
        }

        //Returns the height of the room tiles
        public int RoomTileHeight()
        {
            // Gives one past the highest row holding a room tile; for example, room tiles only in
            // row 2 give a height of 3.
            int largestZ = 0;

            //Start from the top
            for (int j = 0; j < tiles.GetLength(1); j++) {
                //Going through every tile
                for (int i = 0; i < tiles.GetLength(0); i++) {
                    //Check to see if we found room tiles on this row
                    if (tiles[i, j].type == TileType.room) {   //Only care about non-edge tiles
                        largestZ = j + 1;
                        break;
                    }
                }
            }
            return largestZ;
        }

        //Gets the upper bounds of the tile array
        public VectorXZ GetUpperBounds()
        {
            // Gives the highest valid indices; a 4x3 grid gives (3,2).
            return new VectorXZ(tiles.GetLength(0) - 1, tiles.GetLength(1) - 1);
        }
    }
}
