/*
 * Yields success when GameCleanedUp is broadcast while the task is enabled; polling through
 * OnCheck never succeeds.
 */
using GALRANIA.Messages;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class OnGameOverCondition : ConditionTask
   {
      protected override bool OnCheck()
      {
         return false;
      }

      protected override void OnEnable()
      {
         Messenger.AddListener(LoadEvents.GameCleanedUp, OnGameCleanedUp);
      }

      protected override void OnDisable()
      {
         // Removing the listener keeps a disabled task from yielding on a later cleanup.
         Messenger.RemoveListener(LoadEvents.GameCleanedUp, OnGameCleanedUp);
      }

      private void OnGameCleanedUp()
      {
         YieldReturn(true);
      }
   }
}
