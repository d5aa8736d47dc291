/*
 * Levels an entity's view by easing its pitch back to zero while keeping its yaw and roll. When
 * the pitch is within 0.1 degree of level, Finish snaps it to exactly zero and ends the action.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class NormalizeLookDirection : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<float> normalizeSpeed;

        Vector3 targetRot;
        Quaternion startRot;

        float moveTime;

        protected override void OnExecute()
        {
            if(IsNormalized())
            {
                Finish();
            }

            // Only the pitch is zeroed, so the heading and roll at the start are kept as the
            // target.
            targetRot = thisTransform.value.rotation.eulerAngles;
            targetRot.x = 0f;

            moveTime = 0f;
            startRot = thisTransform.value.rotation;
        }

        protected override void OnUpdate()
        {
            if(!IsNormalized())
            {
                // moveTime is the Slerp fraction. With normalizeSpeed 2 it reaches 1 after half a
                // second, and the rotation then equals the level target.
                moveTime += Time.deltaTime * normalizeSpeed.value;
                thisTransform.value.rotation = Quaternion.Slerp(startRot, Quaternion.Euler(targetRot), moveTime);
            }
            else
            {
                Finish();
            }
        }

        bool IsNormalized()
        {
            // Euler x lies in 0..360, so a slight upward tilt reads as just under 360.
            float x = thisTransform.value.rotation.eulerAngles.x;
            return x <= 0.1f || x >= 359.9f;
        }

        /// <summary>
        /// Snapping to exact zero removes the remainder of up to 0.1 degree that the tolerance
        /// allows.
        /// </summary>
        void Finish()
        {
            var euler = thisTransform.value.rotation.eulerAngles;
            euler.x = 0f;
            thisTransform.value.rotation = Quaternion.Euler(euler);
            EndAction();
        }       
    }
}
