/*
 * Condition that yields success when a room prefab with targetRoom's serialized id is among the
 * current map's active locations. OnEnable checks at once and subscribes to ActiveLocationsChanged
 * only if the room is absent. Each change after that rescans the list. OnCheck is always false.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using Pathfinding;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class RoomIsLoaded : ConditionTask
   {
      public BBParameter<RoomIdReference> targetRoom;

      private Boolean listenerAdded;


      /// <summary>
      /// Each access calls GetActiveLocations again, so the loop below fetches the list for every
      /// bound check and every index.
      /// </summary>
      private List<ILocation> activeLocations
      {
         get { return Engine.world.currentMap.GetActiveLocations(); }
      }

      protected override void OnEnable()
      {
         if (!TargetRoomIsLoaded())
         {
            Messenger.AddListener(LoadEvents.ActiveLocationsChanged, OnActiveLocationsChanged);
            listenerAdded = true;
         }
      }

      void OnActiveLocationsChanged()
      {
         TargetRoomIsLoaded();
      }

      protected override void OnDisable()
      {
         if (listenerAdded)
         {
            Messenger.RemoveListener(LoadEvents.ActiveLocationsChanged, OnActiveLocationsChanged);
            listenerAdded = false;
         }
      }

      protected override bool OnCheck()
      {
         return false;
      }

      private Boolean TargetRoomIsLoaded()
      {
         // Stops at the first match. An empty list, or one with no matching RoomPrefab, returns
         // false without yielding.
         for(int i = 0; i < activeLocations.Count; i++)
         {
            RoomPrefab room = activeLocations[i] as RoomPrefab;
            if(room != null && room.roomInstance.roomData.id.Equals(targetRoom.value.serializedRoomId))
            {
               YieldReturn(true);
               return true;
            }
         }

         return false;
      }
   }
}
