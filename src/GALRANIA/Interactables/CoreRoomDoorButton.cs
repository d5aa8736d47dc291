/*
 * A door button that, when clicked, first asks for a cluster to be streamed in and opens its doors
 * only once the airlock stops reporting a load. While enabled it follows cluster loading through
 * messenger events and ignores clicks during a load. SetCluster must supply the airlock and
 * cluster before a click, because the coroutine uses both.
 */
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using GALRANIA.WorldGen.RadialGridMap;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class CoreRoomDoorButton : DoorButton
    {
        private CoreRoomAirlockDoor airlock;
        private RadialGridClusterBuilder clusterToLoad;
        private bool clusterIsLoading;

        public void SetCluster(CoreRoomAirlockDoor airlock, RadialGridClusterBuilder clusterToLoad)
        {
            this.airlock = airlock;
            this.clusterToLoad = clusterToLoad;
        }

        private void OnEnable()
        {
            Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnLoadBegin);
            Messenger.AddListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        }

        private void OnLoadComplete()
        {
            clusterIsLoading = false;
        }

        private void OnLoadBegin(RadialGridClusterBuilder arg1)
        {
            clusterIsLoading = true;
        }

        private void OnDisable()
        {
            Messenger.RemoveListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnLoadBegin);
            Messenger.RemoveListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        }

        public override void OnClick()
        {
            // base.OnClick is not called here; the button sound and door routine run later through
            // TriggerClickExternally, which ignores _openOnClick.
            if (clusterIsLoading)
                return;
            Timing.RunCoroutine(_WaitForClusterLoad(), Segment.RealtimeUpdate);
        }

        /// <summary>
        /// Each yield of negative infinity waits one frame on the realtime segment. One frame
        /// passes after the broadcast before airlock.isLoading is first checked, and one more
        /// passes after loading ends before the doors are triggered.
        /// </summary>
        private IEnumerator<float> _WaitForClusterLoad()
        {
            Messenger.Broadcast(GameEvents.PlayerEnteredStreamedClusterTrigger, clusterToLoad);
            yield return float.NegativeInfinity;
            while (airlock.isLoading)
                yield return float.NegativeInfinity;

            yield return float.NegativeInfinity;
            TriggerClickExternally();

        }
    }
}
