/*
 * Plain serializable records that the cluster generator passes around: a tile with its grid
 * position, a link between two such tiles with the connector asset, rotation and direction used to
 * build it, a link from a core room out to a cluster's entrance hallway, and the core room's
 * inspector settings. ConnectedTilesData answers grid questions about its two ends, such as which
 * end is opposite a given cell and which half-cell step points from the first end toward the
 * second. CoreRoomConnector is the only type here that acts on the scene, joining two sectors
 * through the connector component found on its prefab.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using ch.sycoforge.Decal;
using GALRANIA.Streaming;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

#pragma warning disable 0162

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Pairs a generated tile with the grid cell it sits in, so links can be matched by position
    /// rather than by tile object.
    /// </summary>
    [Serializable]
    public class MapTileConnectorData
    {
        public GeneratedMapTile tile;
        public VectorXZ pos;

        public MapTileConnectorData(GeneratedMapTile tile, VectorXZ pos)
        {
            this.tile = tile;
            this.pos = pos;
        }
    }

    /// <summary>
    /// Fields are private with read-only getters, and only SetAsset changes one after construction,
    /// so the connector asset can be replaced without rebuilding the link.
    /// </summary>
    [Serializable]
    public class ConnectedTilesData
    {
        [SerializeField] private RoomConnectorAsset _connectorAsset;

        [SerializeField] private MapTileConnectorData _from;
        [SerializeField] private MapTileConnectorData _to;
        [SerializeField] private RotateAngle _connectorAngle;
        [SerializeField] private GridDirection directionFromRoomToNeighbor;
        
        public RoomConnectorAsset connectorAsset => _connectorAsset;

        public MapTileConnectorData from => _from;

        public MapTileConnectorData to => _to;

        public RotateAngle connectorAngle => _connectorAngle;
        
        public string GetLabel()
        {
            return $"From {_from.pos.ToString()} to {_to.pos.ToString()}";
        }

        public ConnectedTilesData(RoomConnectorAsset asset, MapTileConnectorData from, MapTileConnectorData to, RotateAngle connectorAngle, GridDirection directionFromRoomToNeighbor)
        {
            _connectorAsset = asset;
            _from = from;
            _to = to;
            _connectorAngle = connectorAngle;
            this.directionFromRoomToNeighbor = directionFromRoomToNeighbor;
        }

        public bool ConnectsTile(VectorXZ tilePos)
        {
            return _from.pos == tilePos || _to.pos == tilePos;
        }

        /// <summary>
        /// Returns the end opposite pos; when pos matches neither end it logs an error and returns
        /// default(VectorXZ) instead of throwing.
        /// </summary>
        public VectorXZ GetOtherPoint(VectorXZ pos)
        {
            if (pos == _from.pos)
            {
                return _to.pos;
            }

            if (pos == _to.pos)
            {
                return _from.pos;
            }

            Debug.LogError($"Point {pos} is not connected.");
            return default(VectorXZ);
        }

        public void SetAsset(RoomConnectorAsset asset)
        {
            _connectorAsset = asset;
        }

        /// <summary>
        /// Half-cell step from the first end toward the second, with x and z held in a Vector2; x
        /// is tested before z, and two equal positions fall through to (0, 0.5). Example: from
        /// (3,5) to (4,5) gives (0.5, 0), and from (3,5) to (3,4) gives (0, -0.5).
        /// </summary>
        public Vector2 GetPlacementOffset()
        {
            if (to.pos.x < from.pos.x)
            {
                return new Vector2(-0.5f, 0);
            }
            
            if (to.pos.x > from.pos.x)
            {
                return new Vector2(0.5f, 0f);
            }
            
            if (to.pos.z < from.pos.z)
            {
                return new Vector2(0, -0.5f);
            }

            return new Vector2(0, 0.5f);
        }

        /// <summary>
        /// Same half-cell step as a Vector3 chosen by direction, with up along +z; an unhandled
        /// direction logs an error and yields zero, since Vector2.zero converts to a zero Vector3.
        /// </summary>
        public static Vector3 GetPlacementOffset(GridDirection generationDirection)
        {
            switch (generationDirection)
            {
                case GridDirection.up:
                    return new Vector3(0f, 0f, 0.5f);
                case GridDirection.right:
                    return new Vector3(0.5f, 0f, 0f);
                case GridDirection.down:
                    return new Vector3(0f, 0f, -0.5f);
                case GridDirection.left:
                    return new Vector3(-0.5f, 0f, 0f);
                default:
                    Debug.LogError("no handler for " + generationDirection);
                    return Vector2.zero;
            }
        }
    }

    [Serializable]
    public class CoreRoomConnector
    {
        public RadialGridClusterBuilder cluster { get; private set; }
        public MapTileConnectorData connectedTile { get; private set; }
        public GridDirection clusterDirection { get; private set; }
        public ILocationConnector connectorPrefab { get; private set; }

        public CoreRoomConnector(RadialGridClusterBuilder cluster, MapTileConnectorData connectedTile,
            GridDirection clusterDirection, ILocationConnector connectorPrefab)
        {
            this.cluster = cluster;
            this.connectedTile = connectedTile;
            this.clusterDirection = clusterDirection;
            this.connectorPrefab = connectorPrefab;
        }

        /// <summary>
        /// Looks up the ISectorConnector on the prefab's GameObject and joins the given core room
        /// sector to the sector of the cluster's entrance hallway, so that hallway and its sector
        /// must already exist on the cluster.
        /// </summary>
        public void ConnectSectors(SECTR_Sector coreRoomSector)
        {
            ISectorConnector connector = connectorPrefab.gameObject.GetComponent<ISectorConnector>();
            SECTR_Sector clusterAttatchSector = cluster.clusterEntranceHallway.roomSector.sector;
            connector.Connect(coreRoomSector, clusterAttatchSector);
        }
    }

    [Serializable]
    public class CoreRoomData
    {
        [SerializeField] private PrecombineData _coreRoomPrecombine;
        /// <summary>
        /// The Range attribute limits inspector edits to 1–99 cells; values assigned from code are
        /// not clamped by it.
        /// </summary>
        [SerializeField, Range(1, 99), Tooltip("The number of cells that the core room takes up")] private int _coreRoomSize;

        public PrecombineData coreRoomPrecombine => _coreRoomPrecombine;
        public int coreRoomSize => _coreRoomSize;
    }
}
