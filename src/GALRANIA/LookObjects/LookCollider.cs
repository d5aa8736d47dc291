/*
 * Wraps a BoxCollider whose points are sampled for visibility tests. Initialize sizes a reusable
 * point buffer, marks the box as a trigger and moves it to the Ignore Raycast layer.
 * GetPointsToCheck refills that same buffer in world space on each call.
 */
using System;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    [Serializable]
    public class LookCollider
    {
        [Range(0, 8)]
        public int subdivisions;
        public BoxCollider collider;
        private Vector3[] pointsToCheck;

        public void Initialize()
        {
            if (subdivisions < 0)
            {
                subdivisions = 0;
            }

            // Ten fixed points plus four per subdivision; for example, 3 subdivisions give 10 + 12
            // = 22. Initialize must run before GetPointsToCheck, or the buffer is null.
            int arraySize = LookObjectController.BaseColliderSize + (subdivisions * 4);
            pointsToCheck = new Vector3[arraySize];
            collider.isTrigger = true;
            collider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }

        public Vector3[] GetPointsToCheck()
        {            
            LookObjectController.GetColliderBoundsNoAlloc(collider, subdivisions, pointsToCheck);
            return pointsToCheck;
        }
    }
}
