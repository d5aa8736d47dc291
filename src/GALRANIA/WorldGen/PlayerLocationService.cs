/*
 * Shared base for map services that track which location the player is in. While a map is loaded
 * it listens for PlayerEnteredLocation and passes each location to the subclass's
 * OnPlayerEnterLocation. It exposes the tracked location, whether it is safe and its name, with
 * fallbacks when none is set. PlayerLocationData is the serializable name and ID pair used to save
 * the location.
 */
using GALRANIA.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	[System.Serializable]
	public class PlayerLocationData
	{
		public string locationName;
		public string locationId;

		public PlayerLocationData(string locationName, string locationId)
		{
			this.locationName = locationName;
			this.locationId = locationId;
		}

		/// <summary>
		/// Parameterless constructor lets a deserializer create an empty instance before filling
		/// its fields.
		/// </summary>
		public PlayerLocationData() { }
	}

	public abstract class PlayerLocationService : SimpleMapService, IPlayerLocationService
	{
		public ILocation playerLocation { get; protected set; }

		public ILocation lastValidPlayerLocation { get; protected set; }
		public bool playerInSafeArea
		{
			get
			{
				// No known location counts as not safe.
				if (playerLocation == null)
				{
					return false;
				}


				return playerLocation.isSafe;
			}
		}

		public abstract void OnPlayerEnterLocation(ILocation location);

		public virtual string GetPlayerLocationName()
		{
			if (playerLocation == null)
				return "Unknown Location";

			return playerLocation.locationName;
		}

		public override void OnMapLoad(Map map)
		{
			// The listener is added on map load and removed on unload, so location events reach
			// only the service of the loaded map.
			Messenger.AddListener<ILocation>(GameEvents.PlayerEnteredLocation, OnPlayerEnterLocation);
		}

		public override void OnMapUnload()
		{
			Messenger.RemoveListener<ILocation>(GameEvents.PlayerEnteredLocation, OnPlayerEnterLocation);
		}

		public abstract List<ILocation> GetNeighbors();
	}

}
