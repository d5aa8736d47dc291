/*
 * Builds the core room at runtime and acts as its location and streamable parent. Initialize
 * parents this object and creates a PrecombineRoot child carrying a static-bounds SECTR_Sector. It
 * then starts an asynchronous load of the core room precombine. When the load calls back, the room
 * is instantiated under that root. In play mode a PrecombineHandler is enabled, whose enabled
 * event refreshes the sector and adds a CoreRoomTrigger, and the floor triggers, sector
 * connections, streamed members, signs and entrance prop aligners are set up for each generated
 * floor. isLoaded is set after this in edit mode as well.
 */
using GALRANIA.Streaming;
using GALRANIA.Streaming.RadialGridMap;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALRANIA.WorldGen.RadialGridMap {
    public class CoreRoomPrefab : MonoBehaviour, IStreamableParent, ILocation {

        public const string ID = "LCZCoreRoom";
        public RotateAngle parentAngle { get { return RotateAngle.deg0; } }
        PrecombineHandler precombineHandler;
        List<CoreRoomConnector> coreRoomConnectors;
        CoreRoomData coreRoomData;
        GameObject coreRoomPrefab;
        GeneratedRadialGridMap generatedMap;
        Transform precombineRoot;
        CoreRoomTrigger roomTrigger;

        public Transform worldPosition { get { return transform; } }
        public SECTR_Sector parentSector { get; private set; }
        public bool isPlaced { get { return true; } }
        public string locationName => "LCZ Core Room";
        /// <summary>
        /// The CoreRoomTrigger reads this only after OnCoreRoomPrecombineEnabled has force-updated
        /// the sector.
        /// </summary>
        public Bounds locationBounds => parentSector.RenderBounds;
        public bool isSafe => true;
        public Transform root => transform;
        public string locationId => ID;
        public string deterministicSaveKey => "CORE_ROOM";
        public bool isLoaded { get; private set; }

        /// <summary>
        /// Each read returns a new empty list, so adding to it has no lasting effect.
        /// </summary>
        public List<ILocationConnector> connectors => new List<ILocationConnector>();
        public List<SpawnWall> spawnWalls => new List<SpawnWall>();

        public void Initialize(CoreRoomData coreRoomData, GeneratedRadialGridMap generatedMap, Transform parent = null) {
            this.coreRoomData = coreRoomData;
            this.generatedMap = generatedMap;
            coreRoomConnectors = new List<CoreRoomConnector>();

            transform.SetParent(parent);
            GameObject root = new GameObject("PrecombineRoot");
            precombineRoot = root.transform;
            precombineRoot.SetParent(transform);
            parentSector = root.AddComponent<SECTR_Sector>();
            parentSector.ExtraBounds = 2f;
            parentSector.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;

            // Called last because the load callback uses parentSector and precombineRoot, which
            // must already exist.
            LoadCoreRoom();
        }

        void LoadCoreRoom() {
            coreRoomData.coreRoomPrecombine.precombineReference.Load(OnCoreRoomLoaded);
        }

        void OnCoreRoomLoaded(GameObject coreRoom) {
            // Placed under precombineRoot so the room sits inside the object that carries the
            // sector.
            coreRoomPrefab = GameObject.Instantiate(coreRoom, precombineRoot);
            var precombine = coreRoomPrefab.GetComponent<Precombine>();
            // Outside play mode only the instance is created; the handler, triggers, sectors,
            // signs and aligners are play-mode only.
            if (Application.isPlaying) {
                precombineHandler = new PrecombineHandler(coreRoomPrefab, precombineRoot, this);
                // Subscribed before Enable so the event is still received if the handler raises it
                // during Enable.
                precombineHandler.onPrecombineEnabled += OnCoreRoomPrecombineEnabled;
                precombineHandler.Enable();
                // This setup runs right after Enable and does not wait for the enabled event.
                ConnectStreamedClusterTriggers();
                ConnectSectors();
                // Follows ConnectSectors so the forced sector update and the member refresh happen
                // after every connector is linked.
                UpdateSectors();
                InitializeClusterSigns();
                InitializeClusterEntryProps();
            }
            isLoaded = true;
        }

        private void OnCoreRoomPrecombineEnabled(PrecombineHandler precombineHandler) {
            parentSector.ForceUpdate(true);
            roomTrigger = gameObject.AddComponent<CoreRoomTrigger>();
            roomTrigger.Initialize(this, locationBounds);
        }

        void ConnectStreamedClusterTriggers() {
            var floorTriggers = coreRoomPrefab.GetComponentsInChildren<RGFloorStreamedClusterTriggers>();
            // Floors are matched to trigger components by their floor field, not by order; a floor
            // with no matching component is logged and skipped.
            for (int i = 0; i < generatedMap.floors.Count; ++i) {
                var generatedFloor = generatedMap.floors[i];
                var triggersForFloor = GetFloorTriggers(floorTriggers, i);
                if (triggersForFloor == null) {
                    Debug.LogError($"There is no floor triggers for floor {i}");
                    continue;
                }

                triggersForFloor.Initialize(generatedFloor);
            }
        }

        void InitializeClusterSigns() {
            var signs = coreRoomPrefab.GetComponentsInChildren<CoreRoomSignController>();
            for (int i = 0; i < signs.Length; i++) {
                // The sign's floor index is range-checked, so an index beyond the floor count
                // reaches the null check.
                var signFloor = signs[i].floor;
                var generatedFloor = signFloor >= 0 && signFloor < this.generatedMap.floors.Count ? this.generatedMap.floors[signFloor] : null;
                if(generatedFloor == null) {
                    Debug.LogError($"Sign's floor does not map to an existing floor");
                    continue;
                }
                
                signs[i].Initialize(generatedFloor);
            }
        }
        void InitializeClusterEntryProps() {
            var aligners = coreRoomPrefab.GetComponentsInChildren<CoreRoomEntrancePropAligner>();
            for (int i = 0; i < aligners.Length; i++) {
                // An aligner's floor index is range-checked in the same way as a sign's.
                var alignerFloor = aligners[i].floor;
                var generatedFloor = alignerFloor >= 0 && alignerFloor < this.generatedMap.floors.Count ? this.generatedMap.floors[alignerFloor] : null;
                if(generatedFloor == null) {
                    Debug.LogError($"Aligner's floor does not map to an existing floor");
                    continue;
                }

                aligners[i].Initialize(generatedFloor);
            }
        }

        RGFloorStreamedClusterTriggers GetFloorTriggers(RGFloorStreamedClusterTriggers[] triggers, int floor) {
            // Returns the first component whose floor equals the index, or null when none does; a
            // second component with the same floor is never chosen.
            return triggers.FirstOrDefault(x => x.floor == floor);
        }

        void ConnectSectors() {
            for(int i = 0; i < generatedMap.floors.Count; ++i) {
                for (int j = 0; j < generatedMap.floors[i].coreRoomConnectors.Count; ++j) {
                    // Every connector on every floor is linked to this room's single sector.
                    generatedMap.floors[i].coreRoomConnectors[j].ConnectSectors(parentSector);
                }
            }
        }

        void UpdateSectors(bool updateMembers = true) {
            parentSector.ForceUpdate(true);
            if (updateMembers) {
                UpdateStreamedSectrMembers();
            }
        }

        void UpdateStreamedSectrMembers() {
            var members = GetComponentsInChildren<StreamedSECTR_Member>();
            for(int i = 0; i < members.Length; ++i) {
                // Each member's bounds are set from this room's position and the fixed deg0 angle
                // before it is force-updated.
                members[i].UpdateBounds(transform.position, parentAngle);
                members[i].ForceUpdate();
            }
        }

        public void AddConnectors(List<CoreRoomConnector> connectors) {
            // Initialize must run first, because it creates the list this appends to.
            coreRoomConnectors.AddRange(connectors);
        }
    }
}
