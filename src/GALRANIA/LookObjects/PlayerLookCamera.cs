/*
 * The player's observer. It sees nothing while the player is blinking, and nothing whose pivot
 * lies beyond the camera's far clip plane. Otherwise a look collider counts as seen when any of
 * its points projects inside the viewport and any of its points has a clear ray.
 */
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class PlayerLookCamera : LookCamera
    {
        public override bool isPlayerCamera { get { return true; } }
        [SerializeField]
        private Camera cam;

        public override bool CanSeeObject(LookObject obj)
        {
            if (Engine.player.IsBlinking == true)
            {
                return false;
            }

            bool result = false;

            if (Vector3.Distance(obj.transform.position, cam.transform.position) > cam.farClipPlane)
            {
                return false;
            }

            for (int i = 0; i < obj.lookColliders.Count; i++)
            {
                if (ArePointsVisible(obj.lookColliders[i].GetPointsToCheck()))
                {
                    result = true;
                }
            }

            return result;
        }

        private bool ArePointsVisible(Vector3[] points)
        {
            // The on-screen test and the ray test may pass on different points; one point on
            // screen and another unblocked point off screen still count as seen.
            if (ArePointsInViewport(cam, points) == true)
            {
                bool result = false;

                for (int j = 0; j < points.Length; j++)
                {
                    if (RaycastBlockedTo(points[j]) == false)
                    {
                        result = true;
                    }
                }

                return result;
            }

            return false;
        }

        private bool ArePointsInViewport(Camera cam, Vector3[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                if (IsPointInViewport(cam, points[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsPointInViewport(Camera cam, Vector3 point)
        {
            point = cam.WorldToViewportPoint(point);

            // z > 0 keeps points in front of the camera; viewport x and y run from 0 to 1 across
            // the view, and the edges themselves are excluded.
            return point.z > 0 && point.x > 0 && point.x < 1 && point.y > 0 && point.y < 1;
        }
    }
}
