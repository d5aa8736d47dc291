/*
 * Condition that yields success when no active location in the current map is a room prefab with
 * targetRoom's serialized id. OnEnable checks at once and subscribes to ActiveLocationsChanged
 * only if the room is still present. OnCheck is always false.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion.Design;
using Pathfinding;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class RoomIsUnloaded : ConditionTask
   {
      public BBParameter<RoomIdReference> targetRoom;

      private Boolean listenerAdded;

      private List<ILocation> activeLocations
      {
         get { return Engine.world.currentMap.GetActiveLocations(); }
      }

      protected override void OnEnable()
      {
         if (!TargetRoomIsUnloaded())
         {
            Messenger.AddListener(LoadEvents.ActiveLocationsChanged, OnActiveLocationsChanged);
            listenerAdded = true;
         }
      }

      void OnActiveLocationsChanged()
      {
         TargetRoomIsUnloaded();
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

      private Boolean TargetRoomIsUnloaded()
      {
         // Entries that are not RoomPrefab instances are skipped. For example, an empty list, or
         // one holding only other rooms, reaches the yield below.
         for(int i = 0; i < activeLocations.Count; i++)
         {
            RoomPrefab room = activeLocations[i] as RoomPrefab;
            if(room != null && room.roomInstance.roomData.id.Equals(targetRoom.value.serializedRoomId))
            {
               // One match is enough to report the room as still loaded, without yielding.
               return false;
            }
         }


         YieldReturn(true);
         return true;
      }
   }
}
