/*
 * Keeps a core-room airlock door shut while a cluster loads and unlocks it once room streaming
 * settles. Initialize links the button, finds the map's RoomStreamer and subscribes to
 * cluster-load messages, and OnDestroy unsubscribes only if that happened. The start of any
 * cluster load closes the door, but locks it only when this door's own cluster is loading. On load
 * completion a coroutine waits at least one frame and polls until the streamer stops streaming
 * rooms. It then unlocks the door and clears isLoading.
 */
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.Streaming.RadialGridMap;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen.RadialGridMap {
    public class CoreRoomAirlockDoor : MonoBehaviour {

        [SerializeField] private CoreRoomDoorButton _clusterLoadButton;
        [SerializeField] private Door door;

        public bool isLoading { get; private set; }

        RadialGridClusterBuilder thisCluster;
        CoroutineHandle waitForStreamingComplete;
        RoomStreamer roomStreamer;

        bool isInitialized;
        public void Initialize(RadialGridClusterBuilder cluster) {
            thisCluster = cluster;
            _clusterLoadButton.SetCluster(this, cluster);
            roomStreamer = Engine.world.currentMap.GetMapService<RoomStreamer>();
            Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnClusterLoadBegin);
            Messenger.AddListener(LoadEvents.ClusterLoadComplete, OnClusterLoadComplete);
            isInitialized = true;
        }

        private void OnDestroy() {
            if (isInitialized) {
                Messenger.RemoveListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnClusterLoadBegin);
                Messenger.RemoveListener(LoadEvents.ClusterLoadComplete, OnClusterLoadComplete);
            }
        }

        void OnClusterLoadBegin(RadialGridClusterBuilder loadingCluster) {
            isLoading = true;
            door.InstantCloseViaScript();
            if(loadingCluster == thisCluster) {
                door.LockDoor();
            }
            // Stops any wait left from an earlier load so that its coroutine cannot unlock the
            // door during this one.
            waitForStreamingComplete.IsRunning = false;
        }

        void OnClusterLoadComplete() {
            // Only a door that saw a load begin starts waiting.
            if (isLoading) {
                waitForStreamingComplete = Timing.RunCoroutine(_WaitForRoomsToStream());
            }
        }

        IEnumerator<float> _WaitForRoomsToStream() {
            // Yielding float.NegativeInfinity resumes on the next frame, so the streamer gets at
            // least one frame to begin before the first check.
            yield return float.NegativeInfinity;
            while (roomStreamer.isStreamingRooms) {
                yield return float.NegativeInfinity;
            }
            door.UnlockDoor();
            isLoading = false;
        }
    }
}
