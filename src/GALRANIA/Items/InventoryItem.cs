using System.Collections.Generic;
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Items
{
	[System.Serializable]
	public abstract class InventoryItem : Item
	{
		[HideInInspector]
		private IInventory<InventoryItem> inventory;
		
		//Used to provide a consistent interface for InventoryItem
		protected ItemOption _defaultItemOption;

		[SerializeField]
		private IInventoryItemState _itemState;
		
		private HintMessageData hint;
		
		public virtual List<ItemOption> InventoryUseActions
		{
			get
			{
				return new List<ItemOption>() {new DropAction()};
			}
		}
		
		//What the default is when you double click on an empty slot in the inventory
		public virtual ItemOption defaultItemOption
		{
			get
			{
				return _defaultItemOption;
			}
		}

	

		/// <summary>
		/// Tries to add the item to the player's items when it is picked up,
		/// showing a hint if the inventory is full.
		/// </summary>
		public override bool OnPickup()
		{
			Debug.Log("Trying to pick up item!");
			// On success the pickup message is shown; on failure a hint is shown instead and false
			// is returned.
			var canPickup = Engine.player.items.TryAddItem(this);

			if (canPickup)
			{
				GameServices.ui.hud.itemDisplay.CreateItemMessage(itemName, MessageIcon());
				return canPickup;
			}

			hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessageByName("InventoryFullHint");
			GameServices.ui.hud.hintDisplay.DisplayMessage(hint);
			return canPickup;
		}

		public void OnInventoryAdd()
		{
			if (_itemState != null)
			{
				_itemState.OnInventoryEnter(this);
			}
		}

		public void OnInventoryRemove()
		{
			if (_itemState != null)
			{
				_itemState.OnInventoryExit();
			}
		}

		protected override void HandleLoad(Item defaultItem)
		{
			base.HandleLoad(defaultItem);
			// The state object is taken from the template item, so every loaded instance of one
			// base item gets the same state object.
			_itemState = (defaultItem as InventoryItem)._itemState;
			if (_itemState != null)
			{
				_itemState.OnInventoryLoad(this);
			}
		}
	}
}
