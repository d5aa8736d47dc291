/*
 * Inventory state that blocks equipping its item while an event sequence runs. Entering or loading
 * into the inventory subscribes to the sequence begin and end events, and leaving the inventory
 * unsubscribes from them.
 */
using GALRANIA.Messages;

namespace GALRANIA.Items
{
	[System.Serializable]
	public class SCP1499State : IInventoryItemState
	{
		private EquippableItem parentItem;

		public void OnInventoryEnter(InventoryItem parentItem)
		{
			Initialize(parentItem);
		}

		private void Initialize(InventoryItem parentItem)
		{
			this.parentItem = parentItem as EquippableItem;
			
			Messenger.AddListener(GameEvents.EventSequenceBegin ,OnEventSequenceBegin);
			Messenger.AddListener(GameEvents.EventSequenceEnd ,OnEventSequenceEnd);

			// This covers an item added mid-sequence, after the begin event has already fired.
			if (GameServices.cutsceneManager.eventSequenceActive)
			{
				this.parentItem.DisableEquipping();
			}
		}

		public void OnInventoryExit()
		{
			// Removes the same two handlers that Initialize added.
			Messenger.RemoveListener(GameEvents.EventSequenceBegin ,OnEventSequenceBegin);
			Messenger.RemoveListener(GameEvents.EventSequenceEnd ,OnEventSequenceEnd);		}


		public void OnInventoryLoad(InventoryItem parentItem)
		{
			Initialize(parentItem);
		}

		private void OnEventSequenceBegin()
		{
			parentItem.DisableEquipping();
		}

		private void OnEventSequenceEnd()
		{
			parentItem.EnableEquipping();
		}
	}
}
