/*
 * Inventory item that carries a resource name and an amount.
 */
using UnityEngine;
using GALRANIA.Messages;

namespace GALRANIA.Items
{
	public class ResourcePickup : InventoryItem
	{
		public string resourceName;
		public int resourceAmount;

		/// <summary>
		/// Adds resource to the player's items. 
		/// </summary>
		public override bool OnPickup()
		{
			Debug.Log("Trying to pick up resource!");
			// Unlike InventoryItem.OnPickup, this shows no pickup message or full-inventory hint
			// and only returns TryAddItem's result.
			return Engine.player.items.TryAddItem(this);
		}

		public override string ItemTypeLabel()
		{
			return "I don't even know";
		}
	}
}
