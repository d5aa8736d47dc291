using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GALRANIA.Items
{
	/// <summary>
	/// The inventory screen inside the PDA: one slot per place in the player's item inventory and equipment inventory,
	/// showing the item's icon. A click selects the item, shows its details and opens its options panel; a second click
	/// on it within the double click time runs its default option instead. The options call back here to move the item
	/// between the inventories, and every option click closes the panel and refreshes the slots.
	/// </summary>
	public class ItemInventoryUI : MonoBehaviour
	{
		[SerializeField]
		private Button _slotPrefab;

		[SerializeField]
		private RectTransform _itemSlots;

		[SerializeField]
		private RectTransform _equipmentSlots;

		[SerializeField]
		private ItemOptionsPanel _optionsPanelPrefab;

		[SerializeField]
		private ItemDetailPanel _detailPanel;

		[SerializeField]
		private float _doubleClickTime = 0.3f;

		private readonly List<Button> itemSlots = new List<Button>();
		private readonly List<Button> equipmentSlots = new List<Button>();
		private readonly Dictionary<Button, InventoryItem> shownItems = new Dictionary<Button, InventoryItem>();

		private InventoryItem selectedItem;
		private ItemOptionsPanel optionsPanel;
		private float lastClickTime;

		/// <summary>
		/// The slots are filled from the player every time the PDA shows this screen.
		/// </summary>
		private void OnEnable()
		{
			if (Engine.GameInProgress)
			{
				Refresh();
			}
		}

		private void OnDisable()
		{
			Unselect();
		}

		private void Refresh()
		{
			FillSlots(itemSlots, _itemSlots, Engine.player.items.GetAllItems(), Engine.player.items.GetMaxSize());
			FillSlots(equipmentSlots, _equipmentSlots, Engine.player.equipment.GetAllItems(), Engine.player.equipment.GetMaxSize());
		}

		/// <summary>
		/// Adds slots under the grid up to the inventory's size, then shows the items in order; empty slots cannot be
		/// clicked.
		/// </summary>
		private void FillSlots(List<Button> slots, RectTransform grid, IReadOnlyList<InventoryItem> items, int size)
		{
			while (slots.Count < size)
			{
				Button slot = Instantiate(_slotPrefab, grid, false);
				slot.onClick.AddListener(() => OnSlotClick(slot));
				slots.Add(slot);
			}

			for (int i = 0; i < slots.Count; i++)
			{
				InventoryItem item = i < items.Count ? items[i] : null;
				shownItems[slots[i]] = item;
				slots[i].GetComponent<Image>().sprite = item != null ? item.pickupIcon : null;
				slots[i].interactable = item != null;
			}
		}

		private void OnSlotClick(Button slot)
		{
			InventoryItem item = shownItems[slot];
			bool doubleClick = item == selectedItem && Time.unscaledTime - lastClickTime <= _doubleClickTime;
			lastClickTime = Time.unscaledTime;

			if (!doubleClick)
			{
				Select(item, slot.transform.position);
				return;
			}

			// Null while the item cannot be equipped, in which case a double click does nothing.
			ItemOption option = item.defaultItemOption;
			if (option != null)
			{
				option.Initiate(this);
				option.OnUse(item, this);
				OnOptionClick();
			}
		}

		private void Select(InventoryItem item, Vector2 position)
		{
			CloseOptionsPanel();
			selectedItem = item;
			_detailPanel.OnItemSelect(item);
			optionsPanel = Instantiate(_optionsPanelPrefab);
			optionsPanel.Initialize(this, item, position);
		}

		private void Unselect()
		{
			CloseOptionsPanel();
			selectedItem = null;
			_detailPanel.OnItemUnselect();
		}

		private void CloseOptionsPanel()
		{
			if (optionsPanel != null)
			{
				Destroy(optionsPanel.gameObject);
				optionsPanel = null;
			}
		}

		/// <summary>
		/// Runs after the option's own action, so the slots show the inventories as the action left them.
		/// </summary>
		public void OnOptionClick()
		{
			Unselect();
			Refresh();
		}

		/// <summary>
		/// A used up item leaves the inventory.
		/// </summary>
		public void OnConsumeItem(InventoryItem item)
		{
			Engine.player.items.RemoveItem(item);
		}

		/// <summary>
		/// The item is dropped from whichever inventory holds it, and spawned in front of the player.
		/// </summary>
		public void DropSelectedItem()
		{
			var equippable = selectedItem as EquippableItem;
			if (equippable != null && Engine.player.equipment.GetAllItems().Contains(equippable))
			{
				Engine.player.equipment.DropItem(equippable);
			}
			else
			{
				Engine.player.items.DropItem(selectedItem);
			}
		}

		/// <summary>
		/// Moves the item into the equipment slot its EquipmentType names; the slot argument is unused because the
		/// equipment inventory picks it. The item leaves the item inventory first, so its state hears the exit before
		/// the equip, and goes back when that slot is taken.
		/// </summary>
		public void OnEquipItem(InventoryItem item, Button slot)
		{
			var equippable = item as EquippableItem;
			Engine.player.items.RemoveItem(equippable);
			if (!Engine.player.equipment.TryAddItem(equippable))
			{
				Debug.Log("No free slot to equip " + item + ".");
				Engine.player.items.TryAddItem(equippable);
			}
		}

		/// <summary>
		/// Moves the item back into the item inventory; it stays equipped while that inventory is full.
		/// </summary>
		public void OnUnequipItem(InventoryItem item, Button slot)
		{
			var equippable = item as EquippableItem;
			if (Engine.player.items.GetItemCount() >= Engine.player.items.GetMaxSize())
			{
				Debug.Log("No room in the inventory to unequip " + item + ".");
				return;
			}

			if (Engine.player.equipment.RemoveItem(equippable))
			{
				equippable.OnInventoryRemove();
				Engine.player.items.TryAddItem(equippable);
			}
		}
	}
}
