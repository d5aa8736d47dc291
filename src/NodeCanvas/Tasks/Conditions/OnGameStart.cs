/*
 * Succeeds at once if a game is already in progress when enabled; otherwise it yields when
 * PlayerPressedStart is broadcast.
 */
using System;
using GALRANIA.Messages;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


namespace NodeCanvas.Tasks.Conditions
{
   [Description("Called once the player presses start")]
   public class OnGameStart : ConditionTask
   {
      /// <summary>
      /// The early return in OnEnable skips subscribing, so OnDisable removes the listener only
      /// when this is set.
      /// </summary>
      private Boolean addedListener;

      protected override Boolean OnCheck()
      {
         return false;
      }

      protected override void OnEnable()
      {

         if(Engine.GameInProgress)
         {
            YieldReturn(true);
            return;
         }

         Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
         addedListener = true;
      }

      protected override void OnDisable()
      {
         if(addedListener)
         {
            Messenger.RemoveListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
            addedListener = false;
         }
      }

      private void OnPlayerPressStart()
      {
         YieldReturn(true);
      }
   }
}
