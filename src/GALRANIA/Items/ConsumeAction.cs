/*
 * Inventory menu action that consumes a ConsumableItem: it asks the item to consume itself, and
 * only when that call returns true does it tell the UI about a depleted item and play the item's
 * consume sound.
 */
namespace GALRANIA.Items
{
	public class ConsumeAction : ItemOption
	{
		public override string ActionName
		{
			get
			{
				return "Use Item";
			}
		}

		public override string ActionHint
		{
			get
			{
				return "Hint: You can double click to CONSUME this item";
			}
		}

		public override void OnUse(InventoryItem parentItem, ItemInventoryUI parentUI)
		{
			if (parentUI == null)
			{
				UnityEngine.Debug.LogError("InventoryUI parentUI is null");
			}
			
			base.OnUse(parentItem, parentUI);
			var consumableItem = parentItem as ConsumableItem;
			var playConsumeSound = consumableItem.ConsumeItem();
			var cantConsumeMessage = consumableItem.cantConsumeMessage;
			
			if (playConsumeSound)
			{
				// A depleted item is passed to OnConsumeItem before the sound plays, while an item
				// with uses left only plays the sound.
				if (consumableItem.isDepleted)
				{
					parentUI.OnConsumeItem(parentItem);
				}

				consumableItem.consumeSound.Play();
			}
		}
	}
}
