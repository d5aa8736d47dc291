/*
 * Behaviour-tree condition that passes only when two checks both succeed. The target's receiver
 * transform must lie within attackRange of attackFromPoint. A ray from checkBlockedFromPoint
 * toward that transform must also first hit the target's own object among the blocking layers.
 * Both checks are computed before they are combined.
 */
using System;
using GALRANIA.AI;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class CanAttackTarget : ConditionTask
   {
      public BBParameter<IDamageReceiver> attackTarget;
      public BBParameter<Transform> attackFromPoint;
      public BBParameter<Transform> checkBlockedFromPoint;
      public BBParameter<LayerMask> blockingLayers;
      public BBParameter<float> attackRange;


      protected override bool OnCheck()
      {
         // Inclusive test: with a range of 2, a target exactly 2 units away passes and one 2.1
         // away fails.
         Boolean distanceCheck = Vector3.Distance(attackTarget.value.receiverTransform.position, attackFromPoint.value.position) <= attackRange.value;
         Boolean raycastCheck = CheckRaycastToTarget();

         return distanceCheck && raycastCheck;
      }

      private Boolean CheckRaycastToTarget()
      {
         Vector3 myOrigin = checkBlockedFromPoint.value.position;
         Vector3 theirTarget = attackTarget.value.receiverTransform.position;
         RaycastHit rayResult;

         // The ray is unbounded in length, meets only the blocking layers and ignores triggers.
         if (Physics.Raycast(new Ray(myOrigin, theirTarget - myOrigin), out rayResult, Mathf.Infinity, blockingLayers.value, QueryTriggerInteraction.Ignore))
         {
            // RaycastHit.transform is the hit Rigidbody's transform, or the collider's if it has
            // none. It must be the receiver's own GameObject, so the target needs a collider on a
            // blocking layer. Any other object hit first blocks the attack.
            if (rayResult.transform.gameObject == attackTarget.value.receiverTransform.gameObject)
            {
               return true;
            }
            return false;
         }

         return false;
      }
   }
}
