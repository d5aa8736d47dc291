/*
 * A non-player observer with a limited range and a horizontal view cone. An object counts as seen
 * when its pivot is within _maxSightRange and at least one sample point lies inside the cone with
 * a clear ray. The cone is centered on the forward vector flattened onto the horizontal plane, so
 * pitching the camera does not tilt it. The editor gizmo draws that cone.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class NPCLookCamera : LookCamera
    {
        public override bool isPlayerCamera { get { return false; } }
        [SerializeField, Range(0f, 90f)]
        private float _maxAngle = 70f; //In degrees
        [SerializeField]
        private float _maxSightRange = 10f;

        public override bool CanSeeObject(LookObject obj)
        {
            // Only the object's pivot is measured, so a large object whose pivot is out of range
            // is not seen even when its edges are within range.
            if(Vector3.Distance(transform.position, obj.transform.position) > _maxSightRange)
            {
                return false;
            }

            return ObjectIsInViewport(obj);
        }

        private bool ObjectIsInViewport(LookObject obj)
        {
            bool result = false;

            for (int i = 0; i < obj.lookColliders.Count; i++)
            {                
                // Every collider is checked even after a hit, so the result is true when any
                // collider passes.
                if(CheckPoints(obj.lookColliders[i].GetPointsToCheck()) == true)
                {
                    result = true;
                }
            }

            return result;
        }

        private bool CheckPoints(Vector3[] points)
        {
            bool result = false;

            for (int j = 0; j < points.Length; j++)
            {
                // A ray is cast only for points inside the cone, because && skips the raycast when
                // the first test fails.
                if (PointIsInViewport(points[j]) == true && RaycastBlockedTo(points[j]) == false)
                {
                    result = true;
                }
            }

            return result;
        }

        private bool PointIsInViewport(Vector3 point)
        {
            Vector3 dir = (point - transform.position).normalized;
            Vector3 forward = GetFlattenedForward();

            // The angle is measured in 3D against the flattened forward, so points far above or
            // below also fall outside. With the default of 70, a point passes at up to 35 degrees
            // off.
            return Mathf.Abs(Vector3.Angle(dir, forward)) <= _maxAngle / 2;
        }

        private void OnDrawGizmos()
        {
            Vector3 upwards = GetFlattenedForward() * _maxSightRange;
            Gizmos.color = Color.red;
            Gizmos.DrawRay(new Ray(transform.position, upwards));

            Vector3 leftAngle = Quaternion.AngleAxis(-_maxAngle / 2, Vector3.up) * upwards;
            Vector3 rightAngle = Quaternion.AngleAxis(_maxAngle / 2, Vector3.up) * upwards;

            Gizmos.color = Color.green;
            Gizmos.DrawRay(transform.position, leftAngle);
            Gizmos.DrawRay(transform.position, rightAngle);
            Gizmos.DrawRay(transform.position + leftAngle, (transform.position + upwards) - (transform.position + leftAngle));
            Gizmos.DrawRay(transform.position + rightAngle, (transform.position + upwards) - (transform.position + rightAngle));
        }

        private Vector3 GetFlattenedForward()
        {
            return Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
        }
    }
}
