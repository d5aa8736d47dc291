using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/RoomData")]
    public class RoomData : SerializedScriptableObject
    {
        #region Private Variables

        [SerializeField]
        private SerializedID _id;

        public string id => _id.id;

        [SerializeField]
        private string _name;

        [SerializeField]
        [Tooltip("Use this name for discord, signs, etc - basically a better looking (but longer) room name")]
        private string _displayName;

        [SerializeField]
        private string _description;

        [SerializeField]
        private RoomType _roomType;

        [SerializeField]
        private HallwayType _hallwayType;

        [SerializeField] 
        private PrecombineData _precombineData;

        [SerializeField]
        private GridSizeData _gridSizeData;

        [OdinSerialize]
        private RoomTiles _roomTiles;

        [SerializeField]
        private float _hallwaySectorOffset;

        [SerializeField]
        private float _hallwaySectorHeight = 3;

        [SerializeField]
        private TriggerBoundsOffset _triggerBoundsOffset = new TriggerBoundsOffset();

        [SerializeField]
        [FormerlySerializedAs("_roomBounds")]
        private Bounds _roomSectorBounds;

        [SerializeField]
        private List<Bounds> _additionalBounds;

        [SerializeField]
        private Vector3 _teleportPos;

        [SerializeField]
        [Tooltip("Is the room considered safe")]
        private bool _isSafe;

        [SerializeField]
        private SoundscapeData _roomSoundscape;
        #endregion Private Variables

        #region Getters
        public string roomName => _name;

        //Used for discord/signs
        public string displayName => !string.IsNullOrEmpty(_displayName) ? _displayName : _name;

        public string description => _description;

        public RoomType roomType => _roomType;

        public HallwayType hallwayType => _hallwayType;

        public PrecombineData precombineData => _precombineData;

        public GridSizeData gridSizeData => _gridSizeData;

        public RoomTiles roomTiles => _roomTiles;

        /// <summary>
        /// Gets the override, which is the size of the occluder geo
        /// </summary>
        public Bounds roomSectorBounds {
            get {
                // Any room type other than the enum default gets computed uniform bounds; only the
                // default type uses the stored bounds set through UpdateSectorBounds. Example:
                // cellSize 10, gutter 2, height 3, offset 0 gives center y 3 and size (12, 6, 12).
                if (roomType != default(RoomType)) {
                    //Rooms do not have uniform bounds, we do sector updates for hallways. Events are raised by the room controller when hallways make
                    //adjacency changes, and we refresh the sector bounds when raised - they are the only set of rooms with uniform bounds
                    return new Bounds(new Vector3(0, _hallwaySectorHeight + _hallwaySectorOffset, 0),
                                                    new Vector3(gridSizeData.cellSize + gridSizeData.gutterSize, _hallwaySectorHeight * 2, gridSizeData.cellSize + gridSizeData.gutterSize));
                }
                else {
                    return _roomSectorBounds;
                }
            }
        }

        /// <summary>
        /// The trigger bounds offset
        /// </summary>
        public TriggerBoundsOffset triggerBoundsOffset => _triggerBoundsOffset;

        /// <summary>
        /// The bounds of the large sub-rooms that comprise of the room, provided they aren't covered by roomSectorBounds.
        /// If so, they are never rendered
        /// </summary>
        public List<Bounds> additionalBounds => _additionalBounds;

        /// <summary>
        /// The local position we will teleport players to (unique hallways only)
        /// </summary>
        public Vector3 teleportPos => _teleportPos;

        /// <summary>
        /// Is the room considered safe
        /// </summary>
        public bool isSafe => _isSafe;

        /// <summary>
        /// The soundscape associated with the room. Rooms can have unique configurations!
        /// </summary>
        public SoundscapeData roomSoundscape => _roomSoundscape;
        #endregion Getters

        #region Helper Properties
        private bool roomIsUnique => _roomType == RoomType.unique;

        private bool isHallway => _roomType == RoomType.hallway;
        #endregion Helper properties

        public void InitializeInEditor(string roomName)
        {
            this._name = roomName;
        }

        /// <summary>
        /// Only has an effect on roomSectorBounds for rooms of the default room type.
        /// </summary>
        public void UpdateSectorBounds(Bounds bounds)
        {
            _roomSectorBounds = bounds;
        }
    }
}
