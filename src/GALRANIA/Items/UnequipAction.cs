/*
 * Inventory menu action that asks the UI to unequip the chosen item, passing null as the second
 * argument; EquippableItem offers it while the item is equipped.
 */
namespace GALRANIA.Items
{
	public class UnequipAction : ItemOption
	{
		public override string ActionName
		{
			get
			{
				return "Unequip Item";
			}
		}

		public override string ActionHint
		{
			get
			{
				return "Hint: You can double click to UNEQUIP this item";
			}
		}

		public override void OnUse(InventoryItem parentItem, ItemInventoryUI parentUI)
		{
			base.OnUse(parentItem, parentUI);
			parentUI.OnUnequipItem(parentItem, null);
		}
	}
}
