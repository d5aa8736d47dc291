/*
 * Component that holds the player's keys apart from the main item inventory. Keys are held once
 * per base ID, and HasKey compares a key reference's ID against those base IDs. Saving writes base
 * item save data for each key under one fixed key; loading rebuilds each key from that data and
 * then has it copy its display fields from the database template.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Items
{
	public class KeyInventory : MonoBehaviour, ISaveable 
	{
		private List<KeyPickup> keyPickups;
		public const string saveKey = "playerKeyInventory";
		/// <summary>
		/// The list is created here, so no key can be added before Awake has run.
		/// </summary>
		private void Awake()
		{
			keyPickups = new List<KeyPickup>();
		}

		public int Count
		{
			get { return keyPickups.Count; }
		}

		/// <summary>
		/// Duplicates are checked by base ID; Find returns a Unity object, which tests true when a
		/// matching key is already held.
		/// </summary>
		public void AddKey(KeyPickup key)
		{
			//Don't allow picking up duplicate keys
			if (keyPickups.Find(x => x.BaseID.Equals(key.BaseID)))
			{
				Debug.LogWarning("Player already has key, discarding.");
				return;
			}
			
			Debug.Log("Giving player key : " + key.editorName);
			keyPickups.Add(key);
		}

		public bool HasKey(KeyReference keyReference)
		{
			//Cycle through all keys and see if any of them contain the id we're looking for
			for (int i = 0; i < keyPickups.Count; i++)
			{
				if (keyPickups[i].BaseID.Equals(keyReference.ID))
				{
					return true;
				}
			}

			return false;
		}

		public KeyPickup GetKey(int index)
		{
			// An index outside 0 to Count−1 matches nothing and gives null, e.g. index 3 when two
			// keys are held.
			var selectedKey = keyPickups.Find(x => keyPickups.IndexOf(x) == index);
			if (selectedKey != null)
			{
				return selectedKey;
			}
			else
			{
				return null;
			}
		}

		public void Save(string  saveFile)
		{
			ES3.Save(saveKey, KeyInventoryData.Create(this), saveFile);
		}

		public void Load(string saveFile)
		{
			// With no saved entry the default null comes back, and the keys currently held are
			// kept.
			var data = ES3.Load(saveKey, saveFile, default(KeyInventoryData));
			
			if (data != null)
			{
				data.LoadInto(this);
			}
		}

		public class KeyInventoryData
		{
			public List<Item.SaveData> keys;

			public static KeyInventoryData Create(KeyInventory keyInventory)
			{
				return new KeyInventoryData
				{
					keys = GetDataFromInventory(keyInventory.keyPickups)
				};
			}

			private static List<Item.SaveData> GetDataFromInventory(List<KeyPickup> keys)
			{
				var data = new List<Item.SaveData>(keys.Count);

				for (int i = 0; i < keys.Count; i++)
				{
					data.Add(new Item.SaveData(keys[i]));
				}

				return data;
			}

			private List<KeyPickup> GetKeysFromData(List<Item.SaveData> data)
			{
				var keys = new List<KeyPickup>(data.Count);

				for (int i = 0; i < data.Count; i++)
				{
					keys.Add(data[i].CreateInstance() as KeyPickup);
				}

				return keys;
			}

			public void LoadInto(KeyInventory keyInventory)
			{
				keyInventory.keyPickups = GetKeysFromData(keys);
				for (int i = 0; i < keyInventory.keyPickups.Count; i++)
				{
					keyInventory.keyPickups[i].OnLoad();
				}
			}
		}
	}
}
