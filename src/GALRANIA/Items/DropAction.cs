/*
 * Inventory menu action that drops whatever item the UI has selected; its hint text is empty.
 */
namespace GALRANIA.Items
{
	public class DropAction : ItemOption
	{
		public override string ActionName
		{
			get
			{
				return "Drop Item";
			}
		}

		public override string ActionHint
		{
			get
			{
				return "";
			}
		}

		public override void OnUse(InventoryItem parentItem, ItemInventoryUI parentUI)
		{
			base.OnUse(parentItem, parentUI);
			
			parentUI.DropSelectedItem();
		}
	}
}
