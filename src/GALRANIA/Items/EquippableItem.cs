/*
 * Inventory item that can be equipped and unequipped. Equipping either defers to a complex effect
 * fetched from the player by reference, or runs the item's own effect lists: one-shot actions on
 * equip and on unequip, and looping actions run as coroutines while equipped. Each instance gets
 * its own copies of those action assets, both when it is first instantiated and when it is
 * reloaded from a database template. The equipped flag survives saving through a save data
 * subclass. Equipping can be switched off from outside, which hides both the equip and unequip
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace GALRANIA.Items
{
	public class EquippableItem : InventoryItem
	{
		[SerializeField, FormerlySerializedAs("equipmentType")]
		private EquipmentType _equipmentType;
		public EquipmentType equipmentType => _equipmentType;
		public bool isEquipped { get; private set; }
		/// <summary>
		/// DisableEquipping and EnableEquipping flip this; while it is false the item offers only
		/// Drop and has no default option.
		/// </summary>
		private bool _canEquip = true;
		public bool canEquip => _canEquip;
		public Sprite overlaySprite;
		Audio.SoundEventData equipSound;

		[SerializeField]
		private List<EffectAction> actionsOnEquip;
		[SerializeField]
		private List<LoopingEffectAction> actionsWhileEquipped;
		[SerializeField]
		private List<EffectAction> actionsOnUnequip;

		//stuff used if it's a complex equippable, typically for more complex stuff using player systems
		[SerializeField]
		private bool isComplex;
		[SerializeField]
		private ComplexEquippableReference complexEffect;

		private bool _isEquipped = false;

		/// <summary>
		/// Handles of the while-equipped loops, kept so that unequipping can stop them.
		/// </summary>
		private List<Coroutine> loopingCoroutines = new List<Coroutine>();

		/// <summary>
		/// Builds a new action on each call from the current state and also stores it in the base
		/// field, e.g. an equipped item gets an UnequipAction.
		/// </summary>
		public override ItemOption defaultItemOption
		{
			get
			{
				if (!canEquip)
				{
					return null;
				}

				if (!isEquipped)
				{
					_defaultItemOption = new EquipAction();
				}
				else
				{
					_defaultItemOption = new UnequipAction();
				}
				return _defaultItemOption;
			}
		}



		public override List<ItemOption> InventoryUseActions
		{
			get
			{
				// Not equipped gives [Equip, Drop], equipped gives [Unequip, Drop], and equipping
				// disabled gives [Drop].
				var options = new List<ItemOption>();
				{
					if (canEquip)
					{
						if (!isEquipped)
						{
							options.Add(new EquipAction());
						}
						else
						{
							options.Add(new UnequipAction());
						}
					}	
					options.Add(new DropAction());
					return options;
				}
			}
		}

		public void OnEquip()
		{
			Debug.Log("Equipping " + name);
			// The flag is set before the effects run, and the event is broadcast after them with
			// this item as its argument.
			isEquipped = true;
			if (isComplex)
			{
				Engine.player.playerComplexEffects.GetEquippableEffect(complexEffect).OnEquip();
			}
			else
			{
				SimpleEquipHandler();
			}
			
			
			Messages.Messenger.Broadcast(Messages.GameEvents.PlayerEquippedItem, this);
		}
		
		private void SimpleEquipHandler()
		{
			//fire all actions on equip
			for (int i = 0; i < actionsOnEquip.Count; i++)
			{
				actionsOnEquip[i].Do();
			}
			
			//start all the looping coroutines
			for (int i = 0; i < actionsWhileEquipped.Count; i++)
			{
				// The coroutines run on Engine.world because a ScriptableObject cannot start
				// coroutines itself.
				loopingCoroutines.Add(Engine.world.StartCoroutine(actionsWhileEquipped[i].Loop()));
			}
		}

		public void OnUnequip()
		{
			Debug.Log("Unequipped " + name);
			
			isEquipped = false;
			if (isComplex)
			{
				Engine.player.playerComplexEffects.GetEquippableEffect(complexEffect).OnUnequip();
			}
			else
			{
				SimpleUnequipHandler();
			}
			
		
			Messages.Messenger.Broadcast(Messages.GameEvents.PlayerUnequippedItem, this);
		}
		
		/// <summary>
		/// Just gets a string of which type of item it is, different from the actual equipment type enum
		/// </summary>
		/// <returns></returns>
		public override string ItemTypeLabel()
		{
			// Any EquipmentType value without a case falls through to the error label.
			switch (equipmentType)
			{
				case EquipmentType.head:
					return "Head";
					
				case EquipmentType.face:
					return "Face";
					
				case EquipmentType.torso:
					return "Chest";
					
				case EquipmentType.mainHand:
					return "Weapon";
					
				case EquipmentType.trinket:
					return "Trinket";
					
				default:
					return "ERROR: Item Type is unknown";
			}
		}

		private void SimpleUnequipHandler()
		{
			//fire all actions on unequip
			for (int i = 0; i < actionsOnUnequip.Count; i++)
			{
				actionsOnUnequip[i].Do();
			}
			
			//stop all the looping coroutines
			for (int i = 0; i < loopingCoroutines.Count; i++)
			{
				if (loopingCoroutines[i] != null)
				{
					Engine.world.StopCoroutine(loopingCoroutines[i]);
				}
			}
			// Clearing the handles leaves the list empty for the next equip.
			loopingCoroutines.Clear();
		}
		
		public override void OnInstantiate()
		{
			// The base call assigns a new GUID instance ID before the action lists are copied;
			// complex items skip the copy.
			base.OnInstantiate();
			//Copy the scriptableobjects for each action so that their values are instance specific
			if (!isComplex)
			{
				actionsOnEquip = CopyScriptableObjectList(actionsOnEquip.Cast<ScriptableObject>().ToList()).Cast<EffectAction>().ToList();
				actionsWhileEquipped = CopyScriptableObjectList(actionsWhileEquipped.Cast<ScriptableObject>().ToList()).Cast<LoopingEffectAction>().ToList();
				actionsOnUnequip = CopyScriptableObjectList(actionsOnUnequip.Cast<ScriptableObject>().ToList()).Cast<EffectAction>().ToList();
			}

		}

		/// <summary>
		/// Works on ScriptableObject lists, so callers cast each typed list in and cast the result
		/// back out.
		/// </summary>
		private List<ScriptableObject> CopyScriptableObjectList(List<ScriptableObject> original)
		{
			var copiedList = new List<ScriptableObject>();
			for (int i = 0; i < original.Count; i++)
			{
				copiedList.Add(ScriptableObject.Instantiate(original[i]));
			}

			return copiedList;
		}

		/// <summary>
		/// Rebuilds template-held data from defaultItem, which Item.OnLoad fetches from the item
		/// database by base ID; isEquipped is left untouched here and comes from the save data
		/// instead.
		/// </summary>
		protected override void HandleLoad(Item defaultItem)
		{
			base.HandleLoad(defaultItem);
			var equippable = defaultItem as EquippableItem;
			
			isComplex = equippable.isComplex;
			
			if (isComplex)
			{
				complexEffect = equippable.complexEffect;
			}
			else
			{
				// OnInstantiate runs before this copy, so the template's actions are copied here too.
				actionsOnEquip = CopyScriptableObjectList(equippable.actionsOnEquip.Cast<ScriptableObject>().ToList()).Cast<EffectAction>().ToList();
				actionsWhileEquipped = CopyScriptableObjectList(equippable.actionsWhileEquipped.Cast<ScriptableObject>().ToList()).Cast<LoopingEffectAction>().ToList();
				actionsOnUnequip = CopyScriptableObjectList(equippable.actionsOnUnequip.Cast<ScriptableObject>().ToList()).Cast<EffectAction>().ToList();
			}
			
			_equipmentType = equippable._equipmentType;
			overlaySprite = equippable.overlaySprite;
		}

		public void DisableEquipping()
		{
			_canEquip = false;
		}
		
		public void EnableEquipping()
		{
			_canEquip = true;
		}

		public override Item.SaveData GetSaveData()
		{
			return new EquippableSaveData(this);
		}
		
		public class EquippableSaveData : Item.SaveData
		{
			public bool isEquipped;

			/// <summary>
			/// Empty constructor for building the object before its fields are filled.
			/// </summary>
			public EquippableSaveData() { }

			public EquippableSaveData(Item item) : base(item)
			{
				var equippable = item as EquippableItem;
				isEquipped = equippable.isEquipped;
			}

			/// <summary>
			/// The base creates the item from the saved runtime type name, so for data saved from
			/// an EquippableItem the cast gives an EquippableItem.
			/// </summary>
			public override Item CreateInstance(){
				var instance = base.CreateInstance();
				var equippable = instance as EquippableItem;
				equippable.isEquipped = isEquipped;
				return instance;
			}
		}
	}
}
