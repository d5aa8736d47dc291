/*
 * Snapshot of a placed item actor for saving: its transform, the item's own save data, its event
 * ID and the ID of the map it belongs to.
 */
using GALRANIA.Items;
using GALRANIA.WorldGen;
using UnityEngine;

namespace GALRANIA.Items
{
	public struct SavedItemActor
	{
		public string owningDimensionId;
		public Item.SaveData itemData;
		public Vector3 position;
		public Quaternion rotation;
		public  string itemEventId;


		public SavedItemActor(GameObject actorObject,  Map owningMap)
		{
			this.position = actorObject.transform.position;
			this.rotation = actorObject.transform.rotation;
			var actor = actorObject.GetComponent<ItemActor>();
			// GetSaveData is virtual, so subclasses such as EquippableItem add their own fields.
			this.itemData = actor.item.GetSaveData();
			this.itemEventId = actor.itemEventId;
			this.owningDimensionId = owningMap.mapData.id;
			
		}
	}

}
