/*
 * Declares the abstract GeneratedMap contract that generated maps implement for streaming,
 * location lookup and entity visibility checks. GridSizeData turns grid cell indices into world
 * positions. MapSaveData records a map's ID and name.
 */
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Utils;
using System;

namespace GALRANIA.WorldGen
{
    public abstract class GeneratedMap
    {
        /// <summary>
        /// Finish content streaming
        /// </summary>
        public abstract IEnumerator<float> _HandleStreamingContent();

        /// <summary>
        /// Get a list of all locations currently in view
        /// </summary>
        public abstract List<ILocation> GetActiveLocations();

        /// <summary>
        /// Check if a given entity is currently in view
        /// </summary>
        public abstract bool EntityIsInActiveLocation(GameObject entity);

        /// <summary>
        /// Check if an entity is in an unloaded location
        /// </summary>
        public abstract bool EntityIsInUnloadedLocation(GameObject entity);

        public abstract ILocation GetLocation(string locationId);

        /// <summary>
        /// Does nothing by default; only maps that override it place prefabs.
        /// </summary>
        public virtual void PlacePrefabs(GameParams gameParams, Transform root = null) { }

        public PlayerPlacer placer;
    }

    [CreateAssetMenu(menuName = "GALRANIA/Maps/Grid Size Data")]
    public class GridSizeData : ScriptableObject
    {
        /// <summary>
        /// The inspector limits cell size to 1 through 999.
        /// </summary>
        [SerializeField, Range(1, 999)] private int _cellSize = 20;
        [SerializeField] private float _gutterSize = 0.25f;

        public int cellSize { get { return _cellSize; } }
        public float gutterSize { get { return _gutterSize; } }

        /// <summary>
        /// Computes the plain cell position first, then Utilities shifts it by the cluster offset
        /// for the given direction; a shift of 0 is the default.
        /// </summary>
        public Vector3 CellToWorldPosition(VectorXZ cellIndex, GridDirection coreRoomGenerationDirection, float shiftClusterCells = 0f, float floorHeight = 0f)
        {
            return Utilities.ShiftPositionByClusterOffset(CellToWorldPosition(cellIndex, floorHeight), coreRoomGenerationDirection, shiftClusterCells);
        }
        /// <summary>
        /// Each cell step covers the cell plus its gutter. With a cell size of 20 and a gutter of
        /// 0.25 the step is 20.25, so cell (3, 2) maps to (60.75, floorHeight, 40.5).
        /// </summary>
        public Vector3 CellToWorldPosition(VectorXZ cellIndex, float floorHeight = 0f)
        {

            return new Vector3(
                   cellIndex.x * (cellSize + gutterSize),
                   floorHeight,
                   cellIndex.z * (cellSize + gutterSize));
        }
    }

    public class MapSaveData
    {
        public string mapId;
        public string mapName;
    }
   
    }
