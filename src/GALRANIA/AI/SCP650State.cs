/*
 * Serializable set of flags that hold the activity, despawn and teleport state of SCP650.
 */
using UnityEngine;

namespace GALRANIA.AI
{
    [System.Serializable]
    public class SCP650State
    {
        public bool highActivity;
        public bool canDespawn;
        public bool isDespawned;
        public bool hasTeleportedAtLeastOnce;
    }
}
