/*
 * Inventory item with default behaviour, labelled as miscellaneous.
 */
namespace GALRANIA.Items
{
	public class PassiveItemData : InventoryItem
	{
		public override string ItemTypeLabel()
		{
			return "Miscellaneous";
		}
	}
}
