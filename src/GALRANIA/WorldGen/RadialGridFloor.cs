using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/RadialGridFloor")]
    public class RadialGridFloor : SerializedScriptableObject
    {
        [SerializeField] private List<RadialGridCluster> _clusters;
        [SerializeField] private GridSizeData _gridSize;
        [SerializeField, Tooltip("The height at which this floor generates")] private float _floorHeight;
        [SerializeField, Tooltip("The ceiling at which this floor stops")] private float _floorCeiling;
        [SerializeField] private AdditionalFloorBounds _additionalBounds;
        [SerializeField] private FloorGridData _floorGridData;
        [SerializeField] private RoomConnectorAsset _coreRoomAirlockDoor;
        [Tooltip("The floor can generate these directions"), SerializeField] private FloorGenerationDirections _allowedDirections;
        [SerializeField, Tooltip("The doors to use for the core room hallway connections")] private List<RoomConnectorAsset> _airlockDoors;
        [SerializeField, Tooltip("The doors to use when there's no cluster for an airlock to connect to")] private List<RoomConnectorAsset> _fakeAirlockDoors;
        
        
        public List<RadialGridCluster> clusters { get { return _clusters; } }
        public GridSizeData gridSize { get { return _gridSize; } }
        public float floorHeight { get { return _floorHeight; } }
        public float floorCeiling { get { return _floorCeiling; } }
        public AdditionalFloorBounds additionalBounds { get { return _additionalBounds; } }
        public FloorGridData floorGridData { get { return _floorGridData; } }
        public RoomConnectorAsset coreRoomAirlockDoor { get { return _coreRoomAirlockDoor; } }
        public FloorGenerationDirections allowedDirections { get { return _allowedDirections; } }
        public List<RoomConnectorAsset> airlockDoors { get { return _airlockDoors; } }
        public List<RoomConnectorAsset> fakeAirlockDoors { get { return _fakeAirlockDoors; } }

        private string clusterValidationMessage = ""; 
        
        #if UNITY_EDITOR
        [Button("Validate Clusters")]
        void RunValidationOnClusters()
        {
            clusterValidationMessage = "";
            if (RadialGridMapValidate.ValidateRadialGridFloor(this))
            {
                clusterValidationMessage = "PASSED";
                return;
            }
            
            clusterValidationMessage = "FAILED: Check console";
        }
#endif
        
    }
}
