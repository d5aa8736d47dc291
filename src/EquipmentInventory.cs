/*
 * Keeps one equipped item per body slot (head, face, torso, feet, off hand, main hand) plus a list
 * of trinkets capped by maxTrinkets. TryAddItem and RemoveItem switch on the item's equipmentType
 * to pick the slot, and they fire the item's equip and inventory callbacks only when the slot
 * actually changes. GetAllItems flattens the slots into a fixed order, and GetItem and
 * GetItemCount are built on that order. Losing hands drops the hand items and every trinket as
 * pickups. Save and Load round-trip the slots through the nested InventorySaveData under one ES3
 * key.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Items;
using UnityEngine;

public class EquipmentInventory : MonoBehaviour, IInventory<EquippableItem>, ISaveable
{
	[SerializeField] private EquippableItem head;
	[SerializeField] private EquippableItem face;
	[SerializeField] private EquippableItem torso;
	[SerializeField] private EquippableItem feet;
	[SerializeField] private EquippableItem offHand;
	[SerializeField] private EquippableItem mainHand;
	[SerializeField] private List<EquippableItem> trinkets;
	/// <summary>
	/// Trinket capacity; TryAddItem checks against it, and it is saved and restored along with the
	/// items.
	/// </summary>
	private int maxTrinkets = 3;

	private void Awake()
	{
		// Replaces whatever list was serialized with an empty one, so the trinket slots start
		// empty whatever the inspector holds.
		trinkets = new List<EquippableItem>();
		GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.GameEvents.PlayerLostHands, OnPlayerLoseHands);
	}

	public void DropItem(EquippableItem item)
	{
		// A pickup is spawned only when the item was really equipped here; RemoveItem has already
		// called OnUnequip by the time OnInventoryRemove runs.
		if (RemoveItem(item))
		{
			item.OnInventoryRemove();
			GameServices.pickupFactory.CreateActor(item).transform.position = 
				GALRANIA.Utils.Utilities.GetSpotToSpawnAt(transform);
		}
	}

	/// <summary>
	/// The order is fixed: head, face, torso, feet, off hand, main hand, then trinkets in the order
	/// they were added. Empty slots are skipped, so indices shift; with only torso, main hand and
	/// one trinket filled, index 0 is torso, 1 is main hand and 2 is the trinket.
	/// </summary>
	public List<EquippableItem> GetAllItems()
	{
		List<EquippableItem> equippedItems = new List<EquippableItem>();
		if (head != null)
		{
			equippedItems.Add(head);
		}
		if (face != null)
		{
			equippedItems.Add(face);
		}
		if (torso != null)
		{
			equippedItems.Add(torso);
		}
		if (feet != null)
		{
			equippedItems.Add(feet);
		}
		if (offHand != null)
		{
			equippedItems.Add(offHand);
		}
		if (mainHand != null)
		{
			equippedItems.Add(mainHand);
		}
		equippedItems.AddRange(trinkets);

		return equippedItems;
	}

	public EquippableItem GetItem(int index)
	{
		// The list is rebuilt on every call, so indices refer to the current contents and any
		// index outside the range returns null instead of throwing.
		List<EquippableItem> equippedItems = GetAllItems();
		if (index < 0 || index >= equippedItems.Count)
		{
			return null;
		}
		return equippedItems[index];
	}

	public int GetItemCount()
	{
		return GetAllItems().Count;
	}

	public int GetMaxSize()
	{
		// Six fixed slots plus the trinket cap; with the default cap of 3 this gives 9.
		return 6 + maxTrinkets;
	}

	/// <summary>
	/// A slot is cleared only when it holds this exact item, compared by reference; on a mismatch
	/// the method logs, returns false and skips OnUnequip.
	/// </summary>
	public bool RemoveItem(EquippableItem item)
	{
		if (item == null)
		{
			Debug.LogError("Error, cannot remove a null item.");
			return false;
		}
		else
		{
			switch (item.equipmentType)
			{
				case EquipmentType.head:
					if (head == item)
					{
						head = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on head.");
						return false;
					}
					break;
				case EquipmentType.face:
					if (face == item)
					{
						face = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on face.");
						return false;
					}
					break;
				case EquipmentType.torso:
					if (torso == item)
					{
						torso = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on torso.");
						return false;
					}
					break;
				case EquipmentType.feet:
					if (feet == item)
					{
						feet = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on feet.");
						return false;
					}
					break;
				case EquipmentType.mainHand:
					if (mainHand == item)
					{
						mainHand = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on main hand.");
						return false;
					}
					break;
				case EquipmentType.offHand:
					if (offHand == item)
					{
						offHand = null;
					}
					else
					{
						Debug.Log("Player not wearing " + item + " on off hand.");
						return false;
					}
					break;
				case EquipmentType.trinket:
					// List.Remove takes out the first matching entry only.
					trinkets.Remove(item);
					break;
				default:
					Debug.LogError("Error, no handling available in equipment inventory for item of type: " + item.equipmentType);
					return false;
			}

			item.OnUnequip();
			return true;
		}

	}

	public bool TryAddItem(EquippableItem item)
	{
		// The item must not be null, because its equipmentType is read before any check. A filled
		// slot is never replaced; the call returns false and the caller keeps the item.
		switch (item.equipmentType)
		{
			case EquipmentType.head:
				if (head == null)
				{
					head = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.face:
				if (face == null)
				{
					face = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.mainHand:
				if (mainHand == null)
				{
					mainHand = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.offHand:
				if (offHand == null)
				{
					offHand = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.feet:
				if (feet == null)
				{
					feet = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.torso:
				if (torso == null)
				{
					torso = item;
				}
				else
				{
					return false;
				}
				break;
			case EquipmentType.trinket:
				// With maxTrinkets 3, a fourth trinket is refused while three are held.
				if (trinkets.Count < maxTrinkets)
				{
					trinkets.Add(item);
				}
				else
				{
					return false;
				}
				break;
			default:
				Debug.LogError("Error, no slot exists for: " + item.equipmentType);
				return false;
		}

		// OnEquip runs before OnInventoryAdd, and neither runs when the add was refused.
		item.OnEquip();
		item.OnInventoryAdd();
		return true;
	}

	private void OnPlayerLoseHands()
	{
		if (mainHand != null)
		{
			DropItem(mainHand);
		}
		if (offHand != null)
		{
			DropItem(offHand);
		}
		// DropItem removes each trinket from this same list, so the loop walks backward to keep
		// the remaining indices valid; with three trinkets it visits 2, 1, then 0.
		for (int i = trinkets.Count - 1; i >= 0; i--)
		{
			DropItem(trinkets[i]);
		}
	}

	public void Save(string saveFile)
	{
		// Load reads back the same key from the same file.
		ES3.Save("equipment.inventory", InventorySaveData.Create(this), saveFile);
	}

	public void Load(string saveFile)
	{
		ES3.Load<InventorySaveData>("equipment.inventory", saveFile).LoadInto(this);
	}

	/// <summary>
	/// Plain snapshot of the inventory; an empty slot is stored as null, and the trinkets keep
	/// their list order.
	/// </summary>
	public class InventorySaveData
	{
		public Item.SaveData head;
		public Item.SaveData face;
		public Item.SaveData torso;
		public Item.SaveData feet;
		public Item.SaveData offHand;
		public Item.SaveData mainHand;
		public List<Item.SaveData> trinkets;
		public int maxTrinkets;

		public static InventorySaveData Create(EquipmentInventory inventory)
		{
			return new InventorySaveData
			{
				head = inventory.head != null   ? inventory.head.GetSaveData()  : null,
				face = inventory.face != null   ? inventory.face.GetSaveData()  : null,
				torso = inventory.torso != null ? inventory.torso.GetSaveData() : null,
				feet = inventory.feet != null   ? inventory.feet.GetSaveData()  : null,
				offHand = inventory.offHand != null ? inventory.offHand.GetSaveData() : null,
				mainHand = inventory.mainHand != null ? inventory.mainHand.GetSaveData() : null,
				trinkets = GetDataFromTrinkets(inventory.trinkets),
				maxTrinkets = inventory.maxTrinkets
			};
		}

		private static List<Item.SaveData> GetDataFromTrinkets(List<EquippableItem> trinkets)
		{
			List<Item.SaveData> trinketsData = new List<Item.SaveData>(trinkets.Count);

			for (int i = 0; i < trinkets.Count; i++)
			{
				trinketsData.Add(trinkets[i].GetSaveData());
			}

			return trinketsData;
		}

		private List<EquippableItem> GetTrinketsFromData(List<Item.SaveData> data)
		{
			List<EquippableItem> saveData = new List<EquippableItem>(data.Count);

			for (int i = 0; i < data.Count; i++)
			{
				// The as cast yields null for any saved entry whose instance is not an
				// EquippableItem.
				saveData.Add(data[i].CreateInstance() as EquippableItem);
			}

			return saveData;
		}

		/// <summary>
		/// Every slot is overwritten with a fresh instance built from the saved data. OnEquip and
		/// OnInventoryAdd are not called; instead OnLoad runs on each restored item once all fields
		/// are assigned.
		/// </summary>
		public void LoadInto(EquipmentInventory inventory)
		{
			inventory.head = head   != null ? head.CreateInstance() as EquippableItem   : null;
			inventory.face = face   != null ? face.CreateInstance() as EquippableItem   : null;
			inventory.torso = torso != null ? torso.CreateInstance() as EquippableItem  : null;
			inventory.feet = feet   != null ? feet.CreateInstance() as EquippableItem   : null;
			inventory.offHand = offHand != null ? offHand.CreateInstance() as EquippableItem : null;
			inventory.mainHand = mainHand != null ? mainHand.CreateInstance() as EquippableItem : null;
			inventory.trinkets = GetTrinketsFromData(trinkets);
			inventory.maxTrinkets = maxTrinkets;

			if(inventory.head != null)
			{
				inventory.head.OnLoad();
			}
			if (face != null)
			{
				inventory.face.OnLoad();
			}
			if (torso != null)
			{
				inventory.torso.OnLoad();
			}
			if (feet != null)
			{
				inventory.feet.OnLoad();
			}
			if (offHand != null)
			{
				inventory.offHand.OnLoad();
			}
			if (mainHand != null)
			{
				inventory.mainHand.OnLoad();
			}
			// The count comes from the save list, which matches inventory.trinkets because that
			// list was just built from it one to one.
			for (int i = 0; i < trinkets.Count; i++)
			{
				inventory.trinkets[i].OnLoad();
			}
		}
	}
}
