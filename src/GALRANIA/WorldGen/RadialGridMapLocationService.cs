/*
 * Tracks the player's current location on a radial grid map and broadcasts changes. On a fresh
 * game the start location is found from the player's transform; on a loaded game it comes from the
 * saved ID. Each entry first handles leaving the old location, then sends a broadcast for the room
 * type, sets the location, and announces the change and any safe-area entry. currentLocationType
 * records room versus core room, and GetNeighbors uses it to decide whether to ask the map.
 */
using System;
using GALRANIA.Messages;
using GALRANIA.WorldGen.RadialGridMap;
using System.Collections.Generic;
using GALRANIA.Utils;
using UnityEngine;
using GameEvents = GALRANIA.Messages.GameEvents;

namespace GALRANIA.WorldGen
{
    public class RadialGridMapLocationService : PlayerLocationService
    {
        /// <summary>
        /// Is null if the created geometry is not a GeneratedRadialGridMap, because it is assigned
        /// with an as cast.
        /// </summary>
        private GeneratedRadialGridMap thisMap;
        /// <summary>
        /// Holds the location the player most recently left; it is written by
        /// HandlePreviousLocation.
        /// </summary>
        private ILocation previousLocation = null;

        private RadialGridLocationType currentLocationType = RadialGridLocationType.room;

        public override void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
            base.OnMapGeometryCreated(generatedMap);
            thisMap = generatedMap as GeneratedRadialGridMap;
        }

        public override void OnPlayerPlaced()
        {
            // Saved games skip this, since LoadMapService sets the location from the file.
            if (!Engine.world.gameParams.hasBeenSaved)
            {
                SetPlayerLocation(thisMap.GetLocationContainingTransform(Engine.player.transform));
                // Anything that is not a CoreRoomPrefab, including a null lookup result, is
                // treated as an ordinary room.
                currentLocationType = playerLocation is CoreRoomPrefab ? RadialGridLocationType.coreRoom : RadialGridLocationType.room;
            }
        }

        public override void OnPlayerEnterLocation(ILocation location)
        {
            // Re-entering the current location is a no-op, so no broadcasts repeat.
            if (location == playerLocation)
            {
                return;
            }
            Debug.Log("Player entering location");
            // On the first entry, when playerLocation is still null, leave handling is skipped and
            // no OnLeaveSafeArea is sent.
            if (location != playerLocation && playerLocation != null)
            {
                HandlePreviousLocation();
            }

            if (location is RoomPrefab)
            {
                Messenger.Broadcast<RoomPrefab>(GameEvents.PlayerRoomChanged, location as RoomPrefab);
                currentLocationType = RadialGridLocationType.room;
            }
            else if (location is CoreRoomPrefab)
            {
                // This event is named by a string literal rather than a GameEvents member, so
                // listeners must use the same text.
                Messenger.Broadcast<CoreRoomPrefab>("PlayerEnteredCoreRoom", location as CoreRoomPrefab);
                currentLocationType = RadialGridLocationType.coreRoom;
            }
            else
            {
                // By the time this throws, leave handling for the old location has already run,
                // but playerLocation has not changed.
                Debug.LogError($"No handler for a location type of {location.GetType().FullName}");
                throw new ArgumentException();
            }

            // The location is set before broadcasting, so listeners that query playerLocation see
            // the new value.
            SetPlayerLocation(location);
            Messenger.Broadcast(GameEvents.PlayerLocationChanged, playerLocation);

            // Moving from one safe location to another sends OnLeaveSafeArea and then
            // OnEnterSafeArea.
            if (playerLocation.isSafe)
            {
                Messenger.Broadcast(GALRANIA.Messages.GameEvents.OnEnterSafeArea);
            }
        }

        public override void SaveMapService(string saveFileName)
        {
            // Falls back to lastValidPlayerLocation when playerLocation is null; the key must match the one in LoadMapService.
            var saveLocation = playerLocation ?? lastValidPlayerLocation;
            // Only the ID is used on load to find the location again; the name appears only in the
            // load error message.
            ES3.Save<PlayerLocationData>("playerRoom", new PlayerLocationData(saveLocation.locationName, saveLocation.locationId), saveFileName);
        }

        public override void LoadMapService(string saveFileName)
        {
            // Returns null when the file has no playerRoom key, which is logged below.
            var roomData = ES3.Load<PlayerLocationData>("playerRoom", saveFileName, null);

            if (roomData == null)
            {
                Debug.LogError("PlayerRoomService: No roomData found.");
                return;
            }

            var loadedLocation = thisMap.GetLocationById(roomData.locationId);
            if (loadedLocation != null)
            {
                SetPlayerLocation(loadedLocation);

                // Anything that is not a RoomPrefab counts as a core room here, while
                // OnPlayerPlaced tests for CoreRoomPrefab instead.
                if (loadedLocation is RoomPrefab)
                {
                    currentLocationType = RadialGridLocationType.room;
                }
                else
                {
                    currentLocationType = RadialGridLocationType.coreRoom;
                }
            }
            else
            {
                // When the lookup fails, playerLocation and currentLocationType keep their
                // previous values.
                Debug.LogError($"RadialGridMapLocationService: Could not load player location {roomData.locationName} from file; invalid id: {roomData.locationId}.");
            }
        }

        /// <summary>
        /// Only records the old location and reports leaving a safe area; the caller sets the new
        /// location afterwards.
        /// </summary>
        private void HandlePreviousLocation()
        {
            previousLocation = playerLocation;

            //If the previous location was safe, broard a message that we've left the safe area
            if (previousLocation.isSafe)
            {
                Messenger.Broadcast(GameEvents.OnLeaveSafeArea);
            }



        }

        public override List<ILocation> GetNeighbors()
        {

            // A room asks the map for the current RoomPrefab's neighbors, a core room reports
            // none, and any other type value returns null.
            switch (currentLocationType)
            {
                case RadialGridLocationType.room:
                    return thisMap.GetNeighbors(playerLocation as RoomPrefab);
                case RadialGridLocationType.coreRoom:
                    return new List<ILocation>();
                default:
                    return null;
            }
        }

        private void SetPlayerLocation(ILocation newLocation)
        {
            // if location is not null
            if (newLocation != null)
            {
                // Only non-null values reach lastValidPlayerLocation, so clearing playerLocation
                // keeps the last real location for SaveMapService.
                lastValidPlayerLocation = newLocation;
            }

            playerLocation = newLocation;
        }
    }
}
