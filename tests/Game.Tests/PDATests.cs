/*
 * Drives the PDA overlay and its item inventory screen during active play. Each test builds the
 * GameObjects by hand, wires private fields through Set and advances frames with UnityPlayer.Step.
 * The first test presses the PDA and menu buttons. It checks the open state, the opened and closed
 * broadcasts, and that pausing waits until the PDA is shut. The second fills an inventory with
 * three items and works the screen through Click and Choose, which press slot and option buttons
 * the way a pointer would; InventoryScreen and Item build what those helpers act on.
 */
using System.Collections.Generic;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PDA overlay and its inventory screen, during active play.
/// </summary>
public class PDATests : GameTest
{
    public PDATests()
    {
        SetGameState(GameState.active);
    }

    [Fact]
    public void PDAOpensAndClosesOnItsButtonAndKeepsThePauseMenuShutMeanwhile()
    {
        var broadcasts = new List<string>();
        Messenger.AddListener(UIEvents.PDAOpened, () => broadcasts.Add("opened"));
        Messenger.AddListener(UIEvents.PDAClosed, () => broadcasts.Add("closed"));
        var root = new GameObject("GameUI");
        // Kept inactive while components are added, so Unity wakes them only at SetActive(true),
        // once every private field is wired.
        root.SetActive(false);
        PDAController pda = WithCanvas(root.AddComponent<PDAController>());
        WithCanvas(root.AddComponent<PauseScreen>());
        Set(root.AddComponent<GameUI>(), "_pdaController", pda);
        root.SetActive(true);
        UnityPlayer.Step();

        Press("PDAToggle");
        Assert.True(pda.isOpen);
        // While the PDA is open the menu button must not pause; after it closes, the same button
        // does.
        Press("MenuToggle");
        Assert.False(Engine.GamePaused);
        Press("PDAToggle");
        Assert.False(pda.isOpen);
        Assert.Equal(new[] { "opened", "closed" }, broadcasts);
        Press("MenuToggle");
        Assert.True(Engine.GamePaused);
    }

    [Fact]
    public void InventoryScreenEquipsConsumesAndDropsItems()
    {
        var inventories = new GameObject("Inventories");
        ItemInventory items = inventories.AddComponent<ItemInventory>();
        EquipmentInventory equipment = inventories.AddComponent<EquipmentInventory>();
        GameServices.pickupFactory = inventories.AddComponent<PickupFactory>();
        var playerObject = new GameObject("Player");
        playerObject.SetActive(false); // the screen reads only the player's inventories
        Engine.player = Set(Set(playerObject.AddComponent<Player>(), "_items", items), "_equipment", equipment);
        GameObject dropped = null;
        Messenger.AddListener<GameObject>(GameEvents.ItemSpawned, actor => dropped = actor);

        // Slots follow insertion order: the helmet at 0, the pill at 1 and the card at 2.
        var helmet = Set(Item<EquippableItem>("Helmet"), "_equipmentType", EquipmentType.head);
        var pill = Item<ConsumableItem>("Pill");
        var card = Item<ConsumableItem>("Card");
        items.TryAddItem(helmet);
        items.TryAddItem(pill);
        items.TryAddItem(card);
        ItemInventoryUI screen = InventoryScreen();

        // Each removal shifts the remaining items down, so slot 0 is used throughout: first the
        // helmet is equipped, then the pill is consumed by a double click, then the card is
        // dropped.
        Click(screen, 0);
        Choose(screen, "Equip Item");
        Click(screen, 0);
        Click(screen, 0); // a double click runs the pill's default option, consuming it
        Click(screen, 0);
        Choose(screen, "Drop Item");

        Assert.Empty(items.GetAllItems());
        Assert.Equal(new[] { helmet }, equipment.GetAllItems());
        Assert.True(helmet.isEquipped);
        // The drop spawns an actor, broadcast through ItemSpawned, that holds the card itself.
        Assert.Same(card, dropped.GetComponent<ItemActor>().item);
        // After the last choice, no options panel is left under the screen.
        Assert.Null(screen.GetComponentInChildren<ItemOptionsPanel>());
    }

    private static T WithCanvas<T>(T controller) where T : CanvasController
    {
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.transform.SetParent(controller.transform);
        return Set(controller, "_thisCanvas", canvas);
    }

    /// <summary>
    /// An item instance as the item database hands it out: a template copy with its own instance id.
    /// </summary>
    private static T Item<T>(string name) where T : InventoryItem
    {
        T item = Set(Set(ScriptableObject.CreateInstance<T>(), "_itemName", name), "_pickupModel", new GameObject(name + " model"));
        item.OnInstantiate();
        return item;
    }

    /// <summary>
    /// The screen with its slot and options panel prefabs, as the PDA prefab holds it.
    /// </summary>
    private static ItemInventoryUI InventoryScreen()
    {
        // The option prefab needs a TextMeshProUGUI child, because Choose finds each option by its
        // TMP_Text label.
        var option = new GameObject("Option", typeof(Image), typeof(Button));
        new GameObject("Label", typeof(TextMeshProUGUI)).transform.SetParent(option.transform);
        var panel = new GameObject("Options", typeof(RectTransform)).AddComponent<ItemOptionsPanel>();
        panel.optionPrefab = option;
        panel.fillWithActions = Child<RectTransform>(panel, "Actions");
        Set(Set(panel, "actionHintText", Child<TextMeshProUGUI>(panel, "Hint")), "actionHintBox", Child<Image>(panel, "Hint box"));

        var screen = new GameObject("Inventory screen", typeof(RectTransform));
        // Inactive until every field is set, for the same reason as the GameUI root in the first
        // test.
        screen.SetActive(false);
        var ui = screen.AddComponent<ItemInventoryUI>();
        var details = screen.AddComponent<ItemDetailPanel>();
        details.title = Child<Text>(ui, "Title");
        details.itemImage = Child<Image>(ui, "Image");
        details.description = Child<Text>(ui, "Description");
        Set(ui, "_slotPrefab", new GameObject("Slot", typeof(Image), typeof(Button)).GetComponent<Button>());
        Set(ui, "_itemSlots", Child<RectTransform>(ui, "Item slots"));
        Set(ui, "_equipmentSlots", Child<RectTransform>(ui, "Equipment slots"));
        Set(Set(ui, "_optionsPanelPrefab", panel), "_detailPanel", details);
        screen.SetActive(true);
        return ui;
    }

    private static T Child<T>(Component parent, string name) where T : Component
    {
        var child = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Clicks the item inventory's slot at index, then runs a frame.
    /// </summary>
    private static void Click(ItemInventoryUI screen, int index)
    {
        var slots = (List<Button>)Get(screen, "itemSlots");
        // itemSlots is private, so it is read through Get; the frame step after the click lets the
        // screen react before the next click or choice.
        slots[index].OnPointerClick(null);
        UnityPlayer.Step();
    }

    private static void Choose(ItemInventoryUI screen, string option)
    {
        foreach (Button button in screen.GetComponentInChildren<ItemOptionsPanel>().fillWithActions.GetComponentsInChildren<Button>())
        {
            // Every button whose label matches is pressed; if none matches, nothing is pressed and
            // only the frame runs.
            if (button.GetComponentInChildren<TMP_Text>().text == option)
            {
                button.OnPointerClick(null);
            }
        }
        UnityPlayer.Step();
    }
}
