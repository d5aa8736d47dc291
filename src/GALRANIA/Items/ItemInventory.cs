/*
 * Keeps the player's InventoryItem instances, up to maxItems. Adding and removing call each item's
 * OnInventoryAdd and OnInventoryRemove hooks, and dropping removes an item, then spawns a pickup
 * actor for it near this object. Save and Load store the inventory with ES3 under one fixed key,
 * through InventorySaveData, which turns each item into its own SaveData and later rebuilds it
 * with CreateInstance before calling OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALRANIA.Items
{
    /// <summary>
    /// An inventory class to be used by the player, restricted only to InventoryItem instances.
    /// </summary>
    public class ItemInventory : MonoBehaviour, IInventory<InventoryItem>, ISaveable
    {
        /// <summary>
        /// Replaced with an empty list in Awake and with a rebuilt list by
        /// InventorySaveData.LoadInto.
        /// </summary>
        [SerializeField]
        private List<InventoryItem> items;

        /// <summary>
        /// Capacity starts at 12 but is overwritten by the saved value on load.
        /// </summary>
        private int maxItems = 12;

        private void Awake ()
        {
            items = new List<InventoryItem>();
        }

        /// <summary>
        /// Duplicates are checked with Contains, so two separate instances of the same base item
        /// both fit. Example: with 12 of 12 slots full, 12 &lt; 12 is false and the item is
        /// rejected without calling OnInventoryAdd.
        /// </summary>
        public bool TryAddItem(InventoryItem item)
        {
            Debug.Log($"Trying to add item name:'{item.itemName}', base id: '{item.BaseID}', instance id: '{item.instanceID}'");
            if (items.Contains(item))
            {
                Debug.LogError("Error, cannot add item to inventory as it already exists!");
                return false;
            }

            if (items.Count < maxItems)
            {
                items.Add(item);
                item.OnInventoryAdd();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The remove hook runs before the list changes, and true comes back even if the item was
        /// not in the list.
        /// </summary>
        public bool RemoveItem(InventoryItem item)
        {
            if (item == null)
            {
                Debug.LogError("Error, cannot remove null item.");
                return false;
            }
            Debug.Log("Removing item. Size before removal: " + GetItemCount());
            item.OnInventoryRemove();
            items.Remove(item);
            Debug.Log("Size after removal: " + GetItemCount());
            return true;
        }

        /// <summary>
        /// Removes only the first item whose BaseID matches the reference, through RemoveItem so
        /// its hook runs.
        /// </summary>
        public bool RemoveInstanceOfItem(ItemReference itemReference)
        {
            for(int i = 0; i < items.Count; i++)
            {
                if (items[i].BaseID.Equals(itemReference.ID))
                {
                    return RemoveItem(items[i]);
                }
            }

            return false;
        }

        /// <summary>
        /// Sound and spawning only follow a successful RemoveItem, which here means a non-null
        /// item. The sound plays at the world origin, and the spawned actor is then moved to a spot
        /// chosen relative to this transform.
        /// </summary>
        public void DropItem(InventoryItem item)
        {
            if(RemoveItem(item))
            {
                FMODUnity.RuntimeManager.PlayOneShot(item.pickupAudio, Vector3.zero);
                var spawnedActor = GameServices.pickupFactory.CreateActor(item, null);
                Vector3 spawnPosition = GALRANIA.Utils.Utilities.GetSpotToSpawnAt(transform, true);
                spawnedActor.transform.position = spawnPosition;
            }
        }

        public int GetMaxSize()
        {
            return maxItems;
        }

        public int GetItemCount()
        {
            return items.Count;
        }

        /// <summary>
        /// An index at or past the end returns null instead of throwing.
        /// </summary>
        public InventoryItem GetItem(int index)
        {
            if (index < items.Count) return items[index];
            else return null;
        }

        /// <summary>
        /// Returns a new list, so callers cannot change the inventory's own list, though the items
        /// inside are the same objects.
        /// </summary>
        public List<InventoryItem> GetAllItems()
        {
            List< InventoryItem > copy = new List<InventoryItem>(items.Count);
            copy.AddRange(items);
            return copy;
        }

        /// <summary>
        /// The ES3 key must match the one in Load.
        /// </summary>
        public void Save(string saveFile)
        {
            ES3.Save("playerItemInventory", InventorySaveData.Create(this), saveFile);
        }

        public void Load(string saveFile)
        {
            var inventoryData = ES3.Load<InventorySaveData>("playerItemInventory", saveFile);
            inventoryData.LoadInto(this);
        }

        /// <summary>
        /// Returns true if the current item inventory has an item whose base id matches the provided reference id.
        /// </summary>
        public bool HasItem(ItemReference itemReference)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].BaseID.Equals(itemReference.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Plain data for ES3: the SaveData of each item in order, plus the capacity.
        /// </summary>
        public class InventorySaveData
        {
            public List<GALRANIA.Items.Item.SaveData> items;
            public int maxItems;
            public static InventorySaveData Create(ItemInventory inventory)
            {
                return new InventorySaveData
                {
                    items = GetDataForItems(inventory.items),
                    maxItems = inventory.maxItems
                };
            }

            private static List<GALRANIA.Items.Item.SaveData> GetDataForItems(List<InventoryItem> items)
            {
                List<GALRANIA.Items.Item.SaveData> bundledData = new List<GALRANIA.Items.Item.SaveData>();
                for (int i = 0; i < items.Count; i++)
                {
                    bundledData.Add(items[i].GetSaveData());
                }
                return bundledData;
            }

            private List<InventoryItem> GetItemsFromData(List<GALRANIA.Items.Item.SaveData> data)
            {
                List<InventoryItem> items = new List<InventoryItem>();
                for (int i = 0; i < data.Count; i++)
                {
                    items.Add(data[i].CreateInstance() as InventoryItem);
                }
                return items;
            }

            /// <summary>
            /// Replaces the list outright, so items present before loading are dropped without
            /// OnInventoryRemove; OnLoad runs only after the whole list and capacity are set.
            /// </summary>
            public void LoadInto(ItemInventory inventory)
            {
                inventory.items = GetItemsFromData(items);
                inventory.maxItems = maxItems;
                for (int i = 0; i < inventory.items.Count; i++)
                {
                    inventory.items[i].OnLoad();
                }
            }
        }
    }
}
