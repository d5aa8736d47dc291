/*
 * Loads a room's precombine asset on demand, instantiates it under a PrecombineRoot child and
 * hands it to a PrecombineHandler. The loader also acts as the IStreamableParent from which the
 * precombine's parts read the room's rotation, sector and save key. Load requests the asset
 * through the PrecombineData reference. The success callback builds the instance, wires the
 * handler's events to the RoomPrefab, runs OnFirstLoad on the streamables, places the probes,
 * activates the root and announces the load. isLoading and isLoaded track the cycle: Load needs
 * data and nothing loaded, Unload needs a loaded instance, and CancelLoading needs a pending load.
 */
using MEC;
using System;
using GALRANIA.Messages;
using GALRANIA.SaveLoad;
using GALRANIA.WorldGen;
using Rewired;
using UnityEngine;

#pragma warning disable 649

namespace GALRANIA.Streaming
{
    public class PrecombineLoader : MonoBehaviour, IStreamableParent
    {
        [SerializeField]
        private PrecombineData _data;

        /// <summary>
        /// loadedPrecombineAsset is the asset from the reference; precombineRef is its scene
        /// instance, which is destroyed on Unload or cancel.
        /// </summary>
        private GameObject loadedPrecombineAsset;
        private GameObject precombineRef;
        private bool initialized;

        public PrecombineEnabledEvent onPrecombineEnabled;
        

        private RoomPrefab __thisRoom;

        private Precombine streamedPrecombine;
        private GameObject precombineRoot;
        public PrecombineLoadEvent onPrecombineLoaded;

        public PrecombineData data => _data;

        public bool isLoaded { get; private set; }
        public bool isLoading { get; private set; }

        public RoomPrefab thisRoom
        {
            get
            {
                // Unity's overloaded null check also refetches the RoomPrefab if the cached
                // component has been destroyed.
                if (!__thisRoom)
                    __thisRoom = GetComponent<RoomPrefab>();
                return __thisRoom;
            }
        }

        public RotateAngle parentAngle => thisRoom.rotateAngle;

        public Transform worldPosition => thisRoom.transform;

        public SECTR_Sector parentSector => thisRoom.roomSector.sector;

        public bool isPlaced => thisRoom.isPlaced;

        public PrecombineHandler precombineHandler { get; private set; }

        public string deterministicSaveKey => thisRoom.roomInstance.seededId;


        #region MonoBehaviour


        private void Awake()
        {
            // Creating the root in Awake gives the load callback a parent ready before any
            // precombine arrives.
            precombineRoot = new GameObject("PrecombineRoot");
            precombineRoot.transform.SetParent(transform);
        }

        #endregion

        public void Initialize(GALRANIA.WorldGen.RoomInstance roomInstance)
        {
            // Replaces any serialized data with the room instance's precombine data; call it
            // before Load.
            _data = roomInstance.roomData.precombineData;
        }


        #region Loading
        private void OnPrecombineLoaded(GameObject loadedPrecombineAsset)
        {

            this.loadedPrecombineAsset = loadedPrecombineAsset;

            // Reserves extra child-transform capacity on the root, by the amount set in
            // PrecombineData, before the large hierarchy is instantiated under it.
            precombineRoot.transform.hierarchyCapacity += data.additionalHierarchyCapacityToAllocate;

            // worldPositionStays false keeps the prefab's local transform relative to the root.
            precombineRef = Instantiate(loadedPrecombineAsset, precombineRoot.transform, false);

            // An instance that is not at the root's origin is logged and snapped to it.
            if (precombineRef.transform.localPosition != Vector3.zero)
            {
                Debug.LogError("Error, precombine is not in the correct starting position");
                precombineRef.transform.localPosition = Vector3.zero;
            }

            precombineHandler = new PrecombineHandler(precombineRef, precombineRoot.transform, this);

            // Enabling the handler notifies the room and broadcasts RoomPrecombineStreamed;
            // disabling it runs the room's unload hooks, BeforePrecombineUnload first.
            precombineHandler.onPrecombineEnabled += (precombineHandler) =>
            {
                thisRoom.OnPrecombineEnabled(precombineHandler.precombine);
                Messenger.Broadcast(LoadEvents.RoomPrecombineStreamed, thisRoom);
            };
            
            precombineHandler.onPrecombineDisabled += (precombineHandler) =>
            {
                thisRoom.BeforePrecombineUnload();
                thisRoom.OnPrecombineDisabled();
            };

            streamedPrecombine = precombineRef.GetComponent<Precombine>();

            // An exception from one streamable is logged and ends the loop, so later streamables
            // miss OnFirstLoad, but loading still completes.
            try
            {
                for (int i = 0; i < streamedPrecombine.streamables.Length; i++)
                {
                    streamedPrecombine.streamables[i].OnFirstLoad(this);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }


            // Uses the loader's world position and the room's rotation.
            streamedPrecombine.StreamProbes(transform.position, parentAngle);
            // The root is activated here; ClusterRoomLoader deactivates it again once its whole
            // cluster is in.
            precombineRoot.SetActive(true);

            onPrecombineLoaded?.Invoke(streamedPrecombine);

            GameServices.console.LogMessage($"Precombine for {name} loaded");

            isLoaded = true;
            isLoading = false;
            if (!initialized)
                initialized = true;

            // Sent last, after the flags are set, so listeners already see isLoaded true.
            Messenger.Broadcast(LoadEvents.PrecombineAssetStreamed, precombineHandler, thisRoom.transform);
        }

        public void DisablePrecombineRootOnClusterLoad()
        {
            precombineRoot.SetActive(false);
        }


        /// <summary>
        /// Clears isLoading but leaves isLoaded false, so Load can be called again.
        /// </summary>
        private void OnPrecombineLoadFailed()
        {
            Debug.LogError($"Error, fail to load precombine for room {thisRoom.name}");
            isLoading = false;
        }

        public void Load()
        {
            // Without data, nothing is requested and isLoading stays as it was.
            if (data == null)
            {
                Debug.LogError($"The PrecombineData for {transform.name} is null, and the room will not stream.");
                return;
            }

            if (isLoaded)
            {
                Debug.LogError($"Error, precombine for {name} is already loaded");
                return;
            }

            // isLoading is set before the request so that CancelLoading can act while the request
            // is pending.
            isLoading = true;
            data.precombineReference.Load(OnPrecombineLoaded, OnPrecombineLoadFailed);
        }
        #endregion

        #region Unloading
        public void Unload()
        {
            if (!isLoaded)
            {
                Debug.LogError($"Error, precombine for room {name} is not currently loaded.");
                return;
            }

            // The handler is disabled and cleared when it is enabled; in any other state except
            // unloading it is cancelled and cleared.
            if (precombineHandler.currentState == LoadedPrecombineState.enabled)
            {
                Debug.LogError($"On Unload: Removing Precombine Handler for {name}");
                precombineHandler.Disable();
                precombineHandler = null;
            }
            else if (precombineHandler != null && precombineHandler.currentState != LoadedPrecombineState.unloading)
            {
                precombineHandler.Cancel();
                precombineHandler = null;
            }

            // The scene instance is destroyed before the asset reference is released; clearing
            // isLoaded then lets Load run again.
            Destroy(precombineRef);
            data.precombineReference.Unload();
            isLoaded = false;
        }

        public void CancelLoading()
        {
            if (!isLoading)
            {
                Debug.LogError("StreamedRoom: Cannot cancel if not loading.");
                return;
            }
            // A handler that is already unloading is left alone; any other handler is cancelled
            // and dropped.
            if (precombineHandler != null && precombineHandler.currentState != LoadedPrecombineState.unloading)
            {
                Debug.LogError($"On cancel: Removing Precombine Handler for {name}");
                precombineHandler.Cancel();
                precombineHandler = null;
            }

            // The instance exists only if the load callback has already run.
            if (precombineRef != null)
                Destroy(precombineRef);

            // Cancels the asset request only while it is still in flight.
            if (data.precombineReference.isLoading)
                data.precombineReference.Cancel();

            isLoading = false;
        }
        #endregion
        
        
    }
}
