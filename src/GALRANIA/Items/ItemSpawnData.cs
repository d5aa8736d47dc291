/*
 * Inspector data for one spawnable item: which item it is, whether it must spawn, its spawn chance
 * and its physics flag. SpawnInstance hands the item and physics flag to the pickup factory.
 */
using System;
using UnityEngine;

namespace GALRANIA.Items
{
	[Serializable]
	public class ItemSpawnData
	{
		
		[SerializeField]
		private ItemReference _itemReference;

		public ItemReference itemReference
		{
			get
			{
				return _itemReference;
			}
		}
		public bool mustSpawn;
		public bool usePhysics = true;
		
		/// <summary>
		/// The range limits the inspector slider for this int field to 1–100.
		/// </summary>
		[SerializeField,Range(1f,100f)]
		private int spawnChance;

		public int SpawnChance
		{
			get { return spawnChance; }

			set
			{
				spawnChance = value;
			}
		}

		public void Initialize(String pickupID, String name)
		{
			Debug.Log("Creating new pickup spawner for " + name + " with ID: " + pickupID);

			if (_itemReference == null)
			{
				Debug.LogError("Error, no item reference");
			}

			// Initialize always turns physics back on, whatever value was set before.
			usePhysics = true;
		}
        
		

		public GameObject SpawnInstance()
		{
			return GameServices.pickupFactory.CreateInstance(_itemReference,usePhysics);
		}

		public static ItemSpawnData Create(String pickupId, String name)
		{
			var data = new ItemSpawnData();
			data.Initialize(pickupId, name);
			return data;
		}
	}
}
