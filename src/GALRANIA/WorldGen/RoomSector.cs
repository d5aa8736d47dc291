using System.Collections.Generic;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen {
    public class RoomSector : MonoBehaviour {

        private StreamedSECTR_Member[] sectrMembers;

        [SerializeField]
        private SECTR_Sector _roomSector;

        private List<SECTR_Sector> childSectors;
        public SECTR_Sector sector => _roomSector;
        private bool isRefreshing = false;

        private RoomPrefab thisRoom;
        private PrecombineLoader thisStreamedRoom;

        public List<Bounds> childSectorBounds {
            get {
                // Reads RenderBounds, so overridden child bounds are not used here.
                var bounds = new List<Bounds>(childSectors.Count);
                for (int i = 0; i < childSectors.Count; i++) {
                    bounds.Add(childSectors[i].RenderBounds);
                }

                return bounds;
            }
        }

        public bool hasChildSectors => childSectors.Count > 0;

        void Awake() {
            // Freezing here acts only on the main sector, because the child list is still empty at
            // this point.
            _roomSector = Utilities.FindOrCreateComponent<SECTR_Sector>(gameObject);
            childSectors = new List<SECTR_Sector>();
            FreezeSectors();
        }

        private void Start() {
            thisRoom = GetComponent<RoomPrefab>();
            thisStreamedRoom = GetComponent<PrecombineLoader>();
            // Subscribing in Start relies on RoomPrefab and PrecombineLoader being on the same
            // object and having been initialized by this time.
            thisStreamedRoom.onPrecombineLoaded += OnPrecombineLoaded;
            thisRoom.onPrecombineEnabled += OnPrecombineEnabled;
            // Bounds are set from the room data straight away, before any precombine content
            // arrives.
            OnPlacementComplete();
        }

        //When a room is finished streaming, get its content
        private void GetChildren() {
            sectrMembers = GetComponentsInChildren<StreamedSECTR_Member>();

            childSectors = new List<SECTR_Sector>();
            SECTR_Sector[] foundRoomSectors = GetComponentsInChildren<SECTR_Sector>();
            for (int i = 0; i < foundRoomSectors.Length; i++) {
                if (foundRoomSectors[i] != _roomSector) {
                    childSectors.Add(foundRoomSectors[i]);
                }
            }
        }

        private void BakeChildSectors() {
            for (int i = 0; i < childSectors.Count; i++) {
                if (childSectors[i].OverrideBounds) {
                    // Only overridden bounds are transformed; other children keep the bounds SECTR
                    // calculates for them.
                    childSectors[i].BoundsOverride = Utilities.UpdateSectorBounds(childSectors[i].BoundsOverride, thisRoom.rotateAngle, transform.position);
                }

                childSectors[i].ForceUpdate(true);
            }
        }

        //If a child sector's geometry moves around, it can cause a fireworks effect during recursion - make sure they're updated first!
        private void UpdateChildSectors(bool updateChildren) {
            for (int i = 0; i < childSectors.Count; i++) {
                childSectors[i].ForceUpdate(updateChildren);
            }
        }

        private void UpdateStreamedChildrenPosition() {
            for (int i = 0; i < sectrMembers.Length; i++) {
                sectrMembers[i].UpdateBounds(transform.position, thisRoom.rotateAngle, true);
            }
        }

        private void UpdateStreamedSectrMembers() {
            for (int i = 0; i < sectrMembers.Length; i++) {
                sectrMembers[i].ForceUpdate();
            }
        }

        /// <summary>
        /// Bake a sector after streaming compeltes
        /// </summary>
        public void BakeSector() {
            // Order matters: gather children, freeze them, move streamed members into place, fix
            // child bounds, then refresh. Refreshing before the bounds are moved would use stale
            // positions.
            GetChildren();
            FreezeSectors();
            UpdateStreamedChildrenPosition();
            BakeChildSectors();
            RefreshSector();
        }

        /// <summary>
        /// Refreshes sector information to be up to date with sector events - should be called any time we update sector bounds (e.g. hallway
        /// sectors after adjacencies) or gameobjects within them (e.g. SPU machines)
        /// </summary>
        public void RefreshSector() {
            // Guards against the refresh calling back into itself; a nested call logs an error and
            // does nothing.
            if (isRefreshing) {
                Debug.LogError("Already refreshing sector for " + thisRoom.name);
                return;
            }

            isRefreshing = true;
            //Update sector children
            UpdateChildSectors(true);
            //Update the overarching sector
            _roomSector.ForceUpdate(true);
            //Update the precombine sector
            UpdateStreamedSectrMembers();

            isRefreshing = false;
        }

        //Do not call on any sector that has not been initialized! Toggling it on enables it
        public void DisableSectors() {
            _roomSector.enabled = false;
            for (int i = 0; i < childSectors.Count; i++) {
                childSectors[i].enabled = false;
            }
        }

        public void EnableSectors() {
            _roomSector.enabled = true;
            for (int i = 0; i < childSectors.Count; i++) {
                childSectors[i].enabled = true;
            }
        }

        /// <summary>
        /// Sets the sector's bounds to be equal to the bounds of the room data. SECTR will automatically base sector membership by the source submesh, but since we explicitly define the
        /// bounds based on tile count when generating the room, override it to make sure everything fits
        /// </summary>
        private void OnPlacementComplete() {
            //Set the bounds of the room
            _roomSector.OverrideBounds = true;
            // The room-data bounds are local to an unrotated room, so they are rotated by the
            // room's angle and offset by its position.
            _roomSector.BoundsOverride = Utilities.UpdateSectorBounds(
                new Bounds(thisRoom.roomInstance.roomData.roomSectorBounds.center, thisRoom.roomInstance.roomData.roomSectorBounds.size),
                thisRoom.rotateAngle, transform.position);
        }

        private void OnPrecombineLoaded(Precombine precombine) {
            BakeSector();
        }

        private void OnPrecombineEnabled() {
            RefreshSector();
        }

        //Remove their ability to move to avoid sector recursion and bad bounds
        public void FreezeSectors() {
            // Static bounds stop SECTR from recalculating these sectors as objects move.
            _roomSector.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
            for (int i = 0; i < childSectors.Count; i++) {
                childSectors[i].BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
            }
        }

        private void TestSectorRotation() {
            // Sets up its own references, so the placement bounds can be recomputed without going
            // through Awake or Start.
            _roomSector = GetComponent<SECTR_Sector>();
            thisRoom = GetComponent<RoomPrefab>();
            OnPlacementComplete();
        }
    }
}
