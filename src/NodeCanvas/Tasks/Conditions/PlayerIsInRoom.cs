/*
 * Condition that yields success when the player's location is the room prefab whose room data id
 * equals targetRoom's serialized id. OnEnable first tests the current location. Only when that
 * fails does it subscribe to PlayerLocationChanged and test each new location. OnCheck is always
 * false, so success comes only through YieldReturn inside IsInRoom.
 */
using System;
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using Pathfinding;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
   public class PlayerIsInRoom : ConditionTask
   {
      public BBParameter<RoomIdReference> targetRoom;
      
      private Boolean listenerAdded;

      private IPlayerLocationService locationService
      {
         // Fetched from the current map on every access, so it follows map changes.
         get { return Engine.world.currentMap.GetPlayerLocationService(); }
      }

      protected override void OnEnable()
      {
         if(!IsInRoom(locationService.playerLocation))
         {
            Messenger.AddListener<ILocation>(GameEvents.PlayerLocationChanged, OnPlayerLocationChange);
            listenerAdded = true;
         }
      }



      void OnPlayerLocationChange(ILocation location)
      {
         // The result is unused here. The listener stays until OnDisable, so every later move into
         // the room yields again.
         IsInRoom(location);
      }

      protected override void OnDisable()
      {
         if(listenerAdded)
         {
            Messenger.RemoveListener<ILocation>(GameEvents.PlayerLocationChanged, OnPlayerLocationChange);
            listenerAdded = false;
         }
      }

      protected override bool OnCheck()
      {
         return false;
      }

      private Boolean IsInRoom(ILocation location)
      {
         // Locations that are not RoomPrefab instances give null and fail the test.
         RoomPrefab room = location as RoomPrefab;
         if(room != null && room.roomInstance.roomData.id.Equals(targetRoom.value.serializedRoomId))
         {
            YieldReturn(true);
            return true;
         }

         return false;
      }
   }
}
