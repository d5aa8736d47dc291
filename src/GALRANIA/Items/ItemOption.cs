/*
 * Base for inventory menu actions: a name and a hint for display, a UI stored by Initiate, and an
 * OnUse that does nothing by default.
 */
using System;

namespace GALRANIA.Items
{
	[Serializable]
	public abstract class ItemOption
	{
		protected ItemInventoryUI inventoryUI;
		public abstract string ActionName { get; }
		public abstract string ActionHint { get; }
        
		public void Initiate(ItemInventoryUI inventoryUI)
		{
			this.inventoryUI = inventoryUI;
		}

		public virtual void OnUse(InventoryItem parentItem, ItemInventoryUI parentUI)
		{
		}
	}
}
