/*
 * Component that builds pickup actors from item database entries found by name or by reference.
 * Every actor it builds passes through CreateActor, which generates the actor and broadcasts
 * ItemSpawned with it.
 */
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Items
{
	public class PickupFactory : MonoBehaviour
	{
		/// <summary>
		/// The database is read from GameServices on each access rather than cached.
		/// </summary>
		private ItemDatabase pickupDatabase
		{
			get
			{
				return GameServices.assetCaches.databaseStore.itemDatabase;
			}
		}

		public GameObject CreateInstanceByName(string name)
		{
			var item = pickupDatabase.GetPickupByName(name);
			if (item == null)
			{
				Debug.LogWarning("Can't find item for name: " + name);
				// An unknown name gives null, and no ItemSpawned broadcast happens.
				return null;
			}

			return CreateActor(item);
		}

		/// <summary>
		/// Returns the template from the database without building an actor.
		/// </summary>
		public Item GetItem(ItemReference itemReference)
		{
			return pickupDatabase.GetItem(itemReference); 
		}

		public GameObject CreateInstance(ItemReference itemReference, bool usePhysics = true)
		{
			var item = pickupDatabase.GetItem(itemReference);
			return CreateActor(item, null, usePhysics);
		}
		
		/// <summary>
		/// Physics stays on, which is the CreateActor default.
		/// </summary>
		public GameObject CreateInstanceWithEventId(ItemReference itemReference, string eventId)
		{
			var item = pickupDatabase.GetItem(itemReference);
			return CreateActor(item,eventId);
		}
		
		public GameObject CreateActor(Item pickup, string eventId = null, bool usePhysics = true)
		{
			var output = ItemActor.GeneratePickupActor(pickup, eventId, usePhysics);
			Messenger.Broadcast(GameEvents.ItemSpawned, output);
			return output;
		}

		public string[] GetPickupNames()
		{
			return pickupDatabase.GetPickupNames();
		}
		
		/// <summary>
		/// Exists
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool DoesPickupExist(string name)
		{
			// The database's FindByName result is returned directly as the answer.
			return pickupDatabase.FindByName(name);
		}
	}
}
