/*
 * Key item whose pickup shows an item message, hands the key to the key inventory and always
 * returns true.
 */
using GALRANIA.Messages;

namespace GALRANIA.Items
{
	public class KeyPickup : Item
	{
		public override string ItemTypeLabel()
		{
			return "Key";
		}
		
		public override bool OnPickup()
		{
			GameServices.ui.hud.itemDisplay.CreateItemMessage(itemName, MessageIcon());
			Engine.player.keyInventory.AddKey(this);
			return true;
		}
	}
}
