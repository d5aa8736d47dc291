/*
 * Passes while the blackboard's proximity detector reports a pending detection event.
 */
using GALRANIA.AI.Stealth;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class ProximityEventDetected : ConditionTask
   {
      public BBParameter<ProximityDetector> proximityDetector;

      protected override bool OnCheck()
      {
         return proximityDetector.value.hasDetectionEvent;
      }
   }
}
