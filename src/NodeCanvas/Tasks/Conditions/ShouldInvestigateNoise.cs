/*
 * Passes while the blackboard's noise detector reports a pending detection event.
 */
using GALRANIA.AI.Stealth;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class ShouldInvestigateNoise : ConditionTask
   {
      public BBParameter<NoiseDetector> noiseDetector;


      protected override bool OnCheck()
      {
         return noiseDetector.value.hasDetectionEvent;
      }
   }
}
