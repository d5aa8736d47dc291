using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Items
{
	[System.Serializable]
	public abstract class Item : SerializedScriptableObject
	{
		public const string BaseInstanceID = "-1";
		[SerializeField, HideInInspector]
		protected string baseID;
		[SerializeField, HideInInspector]
		private bool baseIdSet = false;
		[SerializeField, HideInInspector]
		protected string _instanceID;
		
		[SerializeField, FormerlySerializedAs("_pickupName"), Tooltip("The name the item has in the editor (and console)")]
		protected string _editorName;
		[SerializeField, Tooltip("Shows up as the name in the inventory UI and when hovering over an item")]
		protected string _itemName;
		
		[SerializeField, FormerlySerializedAs("pickupDescription"), TextArea()]
		protected string _pickupDescription;
		
		[SerializeField, FormerlySerializedAs("pickupIcon")]
		protected Sprite _pickupIcon;
		[SerializeField, FormerlySerializedAs("pickupSprite")]
		protected Sprite _pickupSprite;
		
		[SerializeField, FormerlySerializedAs("pickupModel")]
		protected GameObject _pickupModel;
		
		[SerializeField, FormerlySerializedAs("pickupAudio"), FMODUnity.EventRef]
		protected string _pickupAudio;
		[SerializeField]
		private List<EffectAction> _pickupEffects;
		[SerializeField]
		private List<EffectAction> _dropEffects;
		
		
		/// <summary>
		/// Called by other scripts when this item is picked up and added to the player's items
		/// </summary>
		/// <returns></returns>
		public abstract bool OnPickup();

		public abstract string ItemTypeLabel();

		/// <summary>
		/// The setter succeeds only once per object; later writes are ignored and logged.
		/// </summary>
		public string BaseID
		{
			get { return baseID; }
			set
			{
				if (!baseIdSet)
				{
					baseID = value;
					baseIdSet = true;
				}
				else
				{
					Debug.LogError("Error: Can only assign base ID once.");
				}
			}
		}

		public string instanceID => _instanceID;
		
		/// <summary>
		/// An item counts as an instance once it has a non-empty instance ID; templates have none.
		/// </summary>
		public bool isInstance => !string.IsNullOrEmpty(_instanceID);

		public string editorName => _editorName;

		public string itemName => _itemName;
		
		public string pickupDescription => _pickupDescription;

		public Sprite pickupIcon => _pickupIcon;
		
		public Sprite pickupSprite => _pickupSprite;

		public GameObject pickupModel => _pickupModel;

		public string pickupAudio => _pickupAudio;
		
		/// <summary>
		/// Returns pickup icon; if pickup icon is null returns pickup sprite.
		/// </summary>
		/// <returns></returns>
		public Sprite MessageIcon()
		{
			if (_pickupIcon == null)
			{
				return _pickupSprite;
			}
			else
			{
				return _pickupIcon;
			}
		}

		/// <summary>
		/// Called by the factory to fully setup the base item
		/// </summary>
		public virtual void OnCreate()
		{
			Debug.Log("Pickup initialization done.");
			// Every created item gets this fixed pickup audio name, replacing any inspector value.
			_pickupAudio = "PickItem2";
		}

		/// <summary>
		/// Assigns an instance ID
		/// </summary>
		/// <param name="instanceId"></param>
		public void SetInstanceID(string instanceId)
		{
			// Only items that already have an instance ID may receive a new one.
			if (isInstance)
			{
				_instanceID = instanceId;
			}
			else
			{
				Debug.LogError("Cannot set an instance id on a base item template");
			}
		}

		/// <summary>
		/// Gets called by base item after being instantiated for the player's inventory. These instance ID cannot be the same as the base ID
		/// And they have to be unique. You could have multiple potions and each of them have different properties.
		/// </summary>
		public virtual void OnInstantiate()
		{
			// A new GUID per call, so two instances of the same base item never compare equal.
			_instanceID = Guid.NewGuid().ToString();
		}

		public virtual void Initialize() { }
		/// <summary>
		/// Items with the same base ID should be the same item so subclasses of item can use this as a base
		/// if it is all they want to check for. Instance ID can then be used for differentiating between instances
		/// of the same base item, such as in an inventory.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public override bool Equals(object other)
		{
			var otherItem = other as Item;
			if (otherItem == null)
			{
				return false;
			}

			return this.baseID == otherItem.baseID && this._instanceID == otherItem._instanceID;
		}

		/// <summary>
		/// The base ID must resolve in the item database, since HandleLoad reads fields from the
		/// result without a null check.
		/// </summary>
		public void OnLoad()
		{
			var defaultItem = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(baseID);
			HandleLoad(defaultItem);
		}

		protected virtual void HandleLoad(Item defaultItem)
		{
			_pickupIcon = defaultItem._pickupIcon;
			_pickupSprite = defaultItem._pickupSprite;
			_pickupAudio = defaultItem._pickupAudio;
			_pickupDescription = defaultItem._pickupDescription;
			_pickupModel = defaultItem._pickupModel;
			_editorName = defaultItem._editorName;
			_itemName = defaultItem._itemName;
		}

		public virtual SaveData GetSaveData()
		{
			return new SaveData(this);
		}

		[Serializable]
		public class SaveData
		{
			public string baseId;
			public string instanceId;
			public string typeName;
			
			public SaveData()
			{
				
			}

			public SaveData(Item item)
			{
				this.baseId = item.baseID;
				this.instanceId = item.instanceID;
				this.typeName = item.GetType().FullName;
			}

			/// <summary>
			/// The type is found by full name, so renaming or moving an item class breaks loading
			/// of older saves.
			/// </summary>
			public virtual Item CreateInstance()
			{
				var instance = ScriptableObject.CreateInstance(Type.GetType(typeName)) as Item;
				instance.baseID = this.baseId;
				instance._instanceID = this.instanceId;
				return instance;
			}
		}
	}
}
