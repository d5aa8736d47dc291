/*
 * Event-driven condition that resolves the named bool state variable when enabled and yields
 * success on a change to targetValue. OnCheck is always false, so a flag that already holds
 * targetValue when enabled does not satisfy it until it changes again.
 */
using GALRANIA.GameData;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class OnFlagChange : ConditionTask
   {
      public BBParameter<string> flagName;
      public BBParameter<bool> targetValue;
      private StateVariable<bool> flag;


      protected override void OnEnable()
      {
         flag = GameServices.stateStore.GetBool(flagName.value);
         flag.onVariableChanged += OnFlagChangeEvent;
      }

      protected override void OnDisable()
      {
         // The variable is released on disable, and OnEnable resolves it again from the current
         // flagName.
         flag.onVariableChanged -= OnFlagChangeEvent;
         flag = null;
      }

      private void OnFlagChangeEvent(bool value)
      {
         if(value == targetValue.value)
         {
            YieldReturn(true);
         }
      }

      protected override bool OnCheck()
      {
         return false;
      }
   }
}
