/*
 * Turns a room's renderers into a grid of MapTiles, then pads such grids with a ring of buffer
 * tiles. AutoPopulateTiles moves the room to the origin and merges all child renderer bounds. It
 * converts that box to cell indices and marks each cell as room if any renderer overlaps it,
 * otherwise empty. The layout is returned with its starting cell index. GetBufferedTiles copies a
 * layout into a larger array and fills the border cells with TileType.buffer.
 */
using GALRANIA.WorldGen;

using UnityEngine;

namespace GALRANIA.Utils
{
    public static class MapTileHelpers
    {
        public static RoomTiles AutoPopulateTiles(GameObject room, GridSizeData sizeData)
        {
            // reset position
            if (room.transform.position != Vector3.zero)
                room.transform.position = Vector3.zero;

            // A default Bounds is centered at the origin with zero size, so after encapsulating,
            // the union always contains the origin.
            var roomBounds = new Bounds();
            foreach (var renderer in room.GetComponentsInChildren<Renderer>())
            {
                roomBounds.Encapsulate(renderer.bounds);
            }

            Debug.Log(roomBounds.ToString());

            // get the start indexes
            int minX = (int)roomBounds.center.x - (int)roomBounds.extents.x;
            int maxX = (int)roomBounds.center.x + (int)roomBounds.extents.x;

            int minZ = (int)roomBounds.center.z - (int)roomBounds.extents.z;
            int maxZ = (int)roomBounds.center.z + (int)roomBounds.extents.z;
            
            // Integer division also truncates toward zero, so minX -3 with cellSize 2 gives -1.
            // The swaps below keep start at or below end.
            var startIndexX = minX / sizeData.cellSize;
            var startIndexZ = minZ / sizeData.cellSize;
            var endIndexX = maxX / sizeData.cellSize;
            var endIndexZ = maxZ / sizeData.cellSize;

            if (startIndexX > endIndexX)
            {
                var tmp = startIndexX;
                startIndexX = endIndexX;
                endIndexX = tmp;
            }

            if (startIndexZ > endIndexZ)
            {
                var tmp = startIndexZ;
                startIndexZ = endIndexZ;
                endIndexZ = tmp;
            }

            // create layout array 
            int width = Mathf.Abs(endIndexX - startIndexX) + 1;
            int height = Mathf.Abs(endIndexZ - startIndexZ) + 1;

            var layout = new MapTile[width, height];

            // populate
            for (int x = startIndexX; x <= endIndexX; x++)
            {
                for (int z = startIndexZ; z <= endIndexZ; z++)
                {
                    // tile position

                    var arrayX = x - startIndexX;
                    var arrayZ = z - startIndexZ;

                    // Cell corners are measured from minX, not from startIndexX * cellSize. The
                    // cellSize / 2 offset is integer division, so a cellSize of 3 puts the center
                    // 1 unit in.
                    var xStart = minX + (sizeData.cellSize * arrayX);
                    var zStart = minZ + (sizeData.cellSize * arrayZ);

                    var xPosition = xStart + (sizeData.cellSize / 2);
                    var yPosition = roomBounds.center.y;
                    var zPosition = zStart + (sizeData.cellSize / 2);
                    var tilePosition = new Vector3(xPosition, yPosition, zPosition);
    
                    // box size
                    var xSize = sizeData.cellSize;
                    // The box spans the room's full height, so horizontal overlap alone decides
                    // the tile type.
                    var ySize = roomBounds.size.y;
                    var zSize = sizeData.cellSize;
                    var boxSize = new Vector3(xSize, ySize, zSize);

                    // get the bounds of a small box around the current grid position
                    var tileBounds = new Bounds(tilePosition, boxSize);

                    var type = TileType.empty;
                    foreach (var renderer in room.GetComponentsInChildren<Renderer>())
                    {
                        if (tileBounds.Intersects(renderer.bounds))
                        {
                            type = TileType.room;
                            break;
                        }
                    }

                    // create the tile
                    var newTile = new MapTile(type);
                    layout[arrayX, arrayZ] = newTile;
                }
            }

            // The start indices are stored with the layout so it can be placed back on the cell
            // grid.
            var tiles = new RoomTiles(layout, new VectorXZ(startIndexX, startIndexZ));
            return tiles;
        }
        public static MapTile[,] GetBufferedTiles(this MapTile[,] baseTiles, int buffer = 1)
        {
            // A 3x2 base with buffer 1 becomes 5x4. The interior holds the six base tiles and the
            // other 14 cells become buffer tiles.
            var newWidth = baseTiles.GetLength(0) + buffer * 2;
            var newHeight = baseTiles.GetLength(1) + buffer * 2;

            var bufferedTiles = new MapTile[newWidth, newHeight];

            // copy base tiles into buffered tiles
            bufferedTiles.CopyArrayFrom(baseTiles, new VectorXZ(buffer, buffer));

            // create edge tiles
            for (int x = 0; x < bufferedTiles.GetLength(0); x++)
            {
                for (int z = 0; z < bufferedTiles.GetLength(1); z++)
                {
                    // Cells inside the buffer ring are skipped so the copied base tiles are not
                    // overwritten.
                    if (x >= buffer && x < bufferedTiles.GetLength(0) - buffer && z >= buffer && z < bufferedTiles.GetLength(1) - buffer) continue;

                    // With buffer 0 no cell lies outside the interior, so nothing is written here
                    // and the result keeps the base size.
                    bufferedTiles[x, z] = new MapTile(TileType.buffer);
                    baseTiles.GetLength(0);
                    baseTiles.GetLength(1);
                }
            }

            return bufferedTiles;
        }
    }
}
