/*
 * Inventory menu action that asks the UI to equip the chosen item, passing null as the second
 * argument.
 */
namespace GALRANIA.Items
{
	public class EquipAction : ItemOption
	{
		public override string ActionName
		{
			get
			{
				return "Equip Item";
			}
		}

		public override string ActionHint
		{
			get
			{
				return "Hint: You can double click to EQUIP this item";
			}
		}

		public override void OnUse(InventoryItem parentItem, ItemInventoryUI parentUI)
		{
			base.OnUse(parentItem, parentUI);
			parentUI.OnEquipItem(parentItem, null);
		}
	}
}
