/*
 * Tracks an entity being watched and tests whether the player's look camera can see any of its
 * LookObject children.
 */
using GALRANIA.LookObjects;
using System;
using UnityEngine;

namespace GALRANIA.AI
{
    [Serializable]
    public class WatchedEntity
    {
        public GameObject entity;
        private LookObject[] _lookObjects;

        public WatchedEntity(GameObject entity)
        {
            this.entity = entity;
        }

        public bool IsSpottedByPlayer()
        {
            // The child look objects are found on the first check and cached; any added later
            // aren't included.
            if (_lookObjects == null)
            {
                _lookObjects = entity.GetComponentsInChildren<LookObject>();
            }

            for (int i = 0; i < _lookObjects.Length; i++)
            {
                var lookObject = _lookObjects[i];
                if (Engine.player.LookCamera.CanSeeObject(lookObject))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
