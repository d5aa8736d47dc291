/*
 * The location trigger for the core room, whose volume is the fixed coreRoomBounds box.
 */
using GALRANIA.Streaming.RadialGridMap;
using UnityEngine;

namespace GALRANIA.WorldGen.RadialGridMap {

    public class CoreRoomTrigger : LocationTrigger {

        /// <summary>
        /// Centre (0,40,0) and size 122×160×122, so it spans −61 to 61 on X and Z and −40 to 120 on
        /// Y.
        /// </summary>
        readonly Bounds coreRoomBounds = new Bounds(new Vector3(0, 40, 0), new Vector3(122, 160, 122));

        public void Initialize(CoreRoomPrefab prefab, Bounds bounds) {
            _location = prefab;
            AddTrigger();
            SetTriggerBounds(coreRoomBounds);
            RegisterListeners();
        }
    }
}
