/*
 * Passes while the blackboard's damage receiver reports IsDead as false.
 */
using System;
using GALRANIA.AI;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class CheckTargetAlive : ConditionTask
   {
      public BBParameter<IDamageReceiver> attackTarget;


      protected override Boolean OnCheck()
      {
         return !attackTarget.value.IsDead;
      }
   }
}
