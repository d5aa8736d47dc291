/*
 * Registry that pairs every enabled LookObject with every enabled LookCamera. CheckObjects runs in
 * each unpaused frame and whenever the player opens their eyes. It has each object test each
 * camera, so detectingCameras reflects the latest pass. A camera that leaves the registry is also
 * removed from every object. The static GetColliderBoundsNoAlloc fills a caller's array with
 * world-space sample points of a box, which both camera types test for visibility.
 */
using GALRANIA.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class LookObjectController : MonoBehaviour
    {
        /// <summary>
        /// Static scratch holding the transform of the collider being sampled; each call overwrites
        /// it.
        /// </summary>
        private static Transform collTransform;

        /// <summary>
        /// The fixed points ahead of the subdivision rings: eight corners plus the centers of the
        /// two Z faces.
        /// </summary>
        public const int BaseColliderSize = 10;
        /// <summary>
        /// This gate applies only to Update; the eyes-open message and RequestUpdate run checks
        /// even while paused.
        /// </summary>
        public bool isActive { get { return Engine.GamePaused == false; } }
        private List<LookObject> lookObjects;
        private List<LookCamera> lookCameras;
        
        private void Awake()
        {
            lookObjects = new List<LookObject>();
            lookCameras = new List<LookCamera>();
            AddListeners();
        }

        private void Update()
        {
            if (isActive == false)
            {
                return;
            }

            CheckObjects();
        }

        public void AddLookObject(LookObject obj)
        {
            lookObjects.Add(obj);
        }

        public void RemoveLookObject(LookObject obj)
        {
            lookObjects.Remove(obj);
        }

        public void AddLookCamera(LookCamera camera)
        {
            lookCameras.Add(camera);
        }

        public void RemoveLookCamera(LookCamera camera)
        {
            // Each object that listed this camera drops it, and any object left with no camera
            // raises onBecomeHidden.
            lookCameras.Remove(camera);

            for (int i = 0; i < lookObjects.Count; i++)
            {
                lookObjects[i].OnCameraDisabled(camera);
            }
        }

        private void AddListeners()
        {
            Messenger.AddListener(GameEvents.PLAYER_OPENED_EYES, CheckObjects);
        }

        /// <summary>
        /// Clears only the objects; registered cameras stay, and the eyes-open listener is added
        /// again.
        /// </summary>
        public void CleanupAndReset()
        {
            lookObjects.Clear();
            AddListeners();
        }

        public void CheckObjects()
        {
            // With no cameras or no objects there is nothing to pair, so the pass ends at once.
            if (lookCameras.Count == 0 || lookObjects.Count == 0)
            {
                return;
            }

            // The work is objects times cameras, and each pair can cast up to one ray per sample
            // point of each look collider.
            for (int i = 0; i < lookObjects.Count; i++)
            {
                for (int j = 0; j < lookCameras.Count; j++)
                {
                    lookObjects[i].CheckCamera(lookCameras[j]);
                }
            }
        }

        public void CheckObject(LookObject lookObject)
        {
            for (int i = 0; i < lookCameras.Count; i++)
            {
                lookObject.CheckCamera(lookCameras[i]);
            }
        }

        /// <summary>
        /// Writes indices 0 to 9 and then four more per subdivision; any extra entries are left as
        /// they were. If the array is null or too short, or the collider is null, it logs an error
        /// and returns without writing anything.
        /// </summary>
        public static void GetColliderBoundsNoAlloc(BoxCollider coll, int subdivisions, Vector3[] points)
        {
            int arrayStart = BaseColliderSize;

            if (points == null || points.Length < arrayStart + subdivisions * 4)
            {
                Debug.LogError("Array not long enough inside GetBoundsPointsNoAlloc");
                return;
            }
            else if (coll == null)
            {
                Debug.LogError("error, collider to be checked is null.");
                return;
            }            

            Vector3 center = coll.center;
            Vector3 halfSize = coll.size * 0.5f;

            collTransform = coll.transform;


            // Points 0 to 3 are the top corners and 4 to 7 the bottom ones, with x alternating and
            // z going from + to -. Each offset is taken from the local center and then
            // transformed, so the object's position, rotation and scale apply.
            points[0] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                            +halfSize.y,
                                                                           +halfSize.z));
            points[1] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                +halfSize.y,
                                                                                   +halfSize.z));
            points[2] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                                   +halfSize.y,
                                                                                 -halfSize.z));
            points[3] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                   +halfSize.y,
                                                                                   -halfSize.z));
            points[4] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                                   -halfSize.y,
                                                                                   +halfSize.z));
            points[5] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                   -halfSize.y,
                                                                                   +halfSize.z));
            points[6] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                                   -halfSize.y,
                                                                                   -halfSize.z));
            points[7] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                   -halfSize.y,
                                                                                   -halfSize.z));
            // Points 8 and 9 are the centers of the +Z and -Z faces.
            points[8] = collTransform.TransformPoint(center + new Vector3(0, 0,
                                                                                   +halfSize.z));
            points[9] = collTransform.TransformPoint(center + new Vector3(0, 0,
                                                                                   -halfSize.z));

            // Splitting the height into subdivisions + 1 bands puts every ring strictly between
            // the bottom and top faces.
            int subDivs = subdivisions + 1;
            float height = coll.size.y;
            float coordinateOffset = halfSize.y;

            for (int i = arrayStart; i < arrayStart + (subdivisions * 4); i += 4)
            {
                // Ring k, with k = (i - 10) / 4, sits at local y = height * (k + 1) /
                // (subdivisions + 1) - halfSize.y. For a box 2 units high with 3 subdivisions, k =
                // 0, 1 and 2 give y = -0.5, 0 and 0.5.
                float ySubValue = ((height / subDivs) * ((i - arrayStart) / 4 + 1)) - coordinateOffset;
                // Each ring puts one point on each of the four vertical edges of the box.
                points[i+0] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                                        ySubValue,
                                                                                        +halfSize.z));
                points[i + 1] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                        ySubValue,
                                                                                        +halfSize.z));
                points[i + 2] = collTransform.TransformPoint(center + new Vector3(-halfSize.x,
                                                                                        ySubValue,
                                                                                        -halfSize.z));
                points[i + 3] = collTransform.TransformPoint(center + new Vector3(+halfSize.x,
                                                                                        ySubValue,
                                                                                        -halfSize.z));
            }
        }

        /// <summary>
        /// Answers from the lists left by the latest checks; no new visibility test is made.
        /// </summary>
        public bool CameraSeesAnObject(LookCamera camera)
        {
            for(int i = 0; i < lookObjects.Count; i++)
            {
                if(lookObjects[i].detectingCameras.Contains(camera))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Allocates a new list on every call; it is empty when the camera sees nothing.
        /// </summary>
        public List<LookObject> ObjectsSeenByCamera(LookCamera camera)
        {
            List<LookObject> seenObjects = new List<LookObject>();

            for(int i = 0; i < lookObjects.Count; i++)
            {
                if(lookObjects[i].detectingCameras.Contains(camera))
                {
                    seenObjects.Add(lookObjects[i]);
                }
            }

            return seenObjects;
        }
    }
}
