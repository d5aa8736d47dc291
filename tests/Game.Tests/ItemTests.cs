using System.Collections.Generic;
using System.Linq;
using GALRANIA.Audio;
using GALRANIA.GameData;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using GALRANIA.UI;
using GALRANIA.WorldGen;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A game in play as its load leaves it, built in code: the content databases (items, hints, game-state variables)
/// in the asset caches, the engine's services, the player's inventories and the HUD's item and hint displays.
/// </summary>
public abstract class ItemsInPlayTest : GameTest
{
    protected readonly ItemDatabase database;
    protected readonly HintMessageDatabase hints;
    protected readonly GameStateVariableDatabase variables;
    protected readonly Player player;
    protected readonly ItemInventory items;
    protected readonly KeyInventory keys;
    protected readonly Codex codex;
    protected readonly ItemMessageDisplay itemDisplay;
    protected readonly HintMessageDisplay hintDisplay;
    protected readonly TMP_Text hintField;
    protected readonly Transform assets;

    protected ItemsInPlayTest()
    {
        SetGameState(GameState.active);
        assets = new GameObject("Assets").transform; // prefabs live here, never in the scene
        assets.gameObject.SetActive(false);

        database = ScriptableObject.CreateInstance<ItemDatabase>();
        hints = ScriptableObject.CreateInstance<HintMessageDatabase>();
        hints.hintMessages = new List<HintMessageData> { new HintMessageData("hint_full", "InventoryFullHint", "Your inventory is full.", null) };
        variables = ScriptableObject.CreateInstance<GameStateVariableDatabase>();
        var store = ScriptableObject.CreateInstance<DatabaseStore>();
        Set(store, "_itemDatabase", database);
        Set(store, "_hintMessageDatabase", hints);
        Set(store, "_gameStateDatabase", variables);
        var caches = new GameObject("Caches");
        caches.SetActive(false); // the bundles it would load are replaced by the store above
        GameServices.assetCaches = Set(caches.AddComponent<AssetCaches>(), "<databaseStore>k__BackingField", store);

        var engine = new GameObject("Engine");
        GameServices.timerController = engine.AddComponent<TimerController>();
        GameServices.pickupFactory = engine.AddComponent<PickupFactory>();
        GameServices.stateStore = engine.AddComponent<GameStateStore>();
        GameServices.gameSaver = Set(engine.AddComponent<GameSaver>(), "<cachedFile>k__BackingField", new ES3File());

        var inventories = new GameObject("Inventories");
        items = inventories.AddComponent<ItemInventory>();
        keys = inventories.AddComponent<KeyInventory>();
        codex = inventories.AddComponent<Codex>();
        var playerObject = new GameObject("Player");
        playerObject.SetActive(false); // only its inventories and health are used
        player = Set(playerObject.AddComponent<Player>(), "_items", items);
        Set(player, "_playerComplexEffects", inventories.AddComponent<PlayerComplexEffects>());
        Set(player, "<codex>k__BackingField", codex);
        Set(player, "<keyInventory>k__BackingField", keys);
        Set(player, "_maxHealth", 100f);
        Set(player, "_health", 50f);
        Engine.player = player;

        var ui = new GameObject("GameUI");
        ui.SetActive(false);
        var messagePrefab = new GameObject("ItemMessage");
        messagePrefab.transform.SetParent(assets);
        var message = messagePrefab.AddComponent<ItemMessage>();
        Set(message, "itemMessageTransform", messagePrefab.AddComponent<RectTransform>());
        message.icon = new GameObject("Icon").AddComponent<Image>();
        message.icon.transform.SetParent(messagePrefab.transform);
        message.textField = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        message.textField.transform.SetParent(messagePrefab.transform);
        itemDisplay = Set(ui.AddComponent<ItemMessageDisplay>(), "messagePrefab", messagePrefab);
        Set(itemDisplay, "messageArea", new GameObject("MessageArea").AddComponent<RectTransform>());
        hintField = new GameObject("HintText").AddComponent<TextMeshProUGUI>();
        hintDisplay = Set(ui.AddComponent<HintMessageDisplay>(), "_displayField", hintField);
        Set(hintDisplay, "_displayIcon", new GameObject("HintIcon").AddComponent<Image>());
        Set(hintDisplay, "_hintContainer", new GameObject("HintBox").AddComponent<Image>());
        var hud = Set(ui.AddComponent<PlayerHUD>(), "_itemDisplay", itemDisplay);
        Set(hud, "_hintDisplay", hintDisplay);
        Set(ui.AddComponent<GameUI>(), "_hud", hud);
        ui.SetActive(true);
    }

    /// <summary>An item template as the item database asset holds it, with a pickup model prefab.</summary>
    protected T Template<T>(string name) where T : Item
    {
        var model = new GameObject(name + "Model");
        model.transform.SetParent(assets);
        model.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        T item = ScriptableObject.CreateInstance<T>();
        Set(item, "_editorName", name);
        Set(item, "_itemName", name);
        Set(item, "_pickupModel", model);
        database.AddPickup(item);
        return item;
    }

    /// <summary>The player's camera, where effects add their filters.</summary>
    protected PlayerCamera PlayerView()
    {
        var view = new GameObject("PlayerView");
        view.transform.SetParent(player.transform);
        return Set(player, "playerCamera", view.AddComponent<PlayerCamera>()).PlayerCamera;
    }

    protected static ItemReference Reference(Item template)
    {
        return new ItemReference(template.BaseID, template.editorName);
    }

    /// <summary>A game-state variable as the game-state database asset declares it.</summary>
    protected static StateVariable<T> Variable<T>(string name, T value)
    {
        var variable = new StateVariable<T>();
        Set(variable, "_id", new SerializedID());
        Set(variable, "_name", name);
        Set(variable, "_value", value);
        return variable;
    }

    /// <summary>Declares the variables and sends the broadcast the asset caches send once the databases are loaded.</summary>
    protected void LoadVariables(List<StateVariable<bool>> bools, List<StateVariable<int>> ints)
    {
        Set(variables, "_boolVariables", bools);
        Set(variables, "_intVariables", ints);
        Set(variables, "_stringVariables", new List<StateVariable<string>>());
        Set(variables, "_floatVariables", new List<StateVariable<float>>());
        Messenger.Broadcast(LoadEvents.AssetsLoaded);
    }

    protected static bool Click(GameObject actor)
    {
        actor.GetComponent<ItemActor>().OnClick();
        return actor == null;
    }
}

/// <summary>
/// Items: picking them up from the world, their effects, reading documents in the codex, and the world's item
/// spawners, containers and saved item positions.
/// </summary>
public class ItemTests : ItemsInPlayTest
{
    [Fact]
    public void ClickingAWorldPickupPutsTheItemInTheInventoryAndRemovesTheActor()
    {
        Template<ConsumableItem>("Medkit");
        ItemActor pickedUp = null;
        Messenger.AddListener<ItemActor>(GameEvents.ItemPickedUp, actor => pickedUp = actor);
        GameObject actorObject = GameServices.pickupFactory.CreateInstanceByName("Medkit");
        ItemActor actor = actorObject.GetComponent<ItemActor>();

        Assert.True(Click(actorObject));

        Assert.Equal(1, items.GetItemCount());
        Assert.Equal("Medkit", items.GetItem(0).itemName);
        Assert.True(items.GetItem(0).isInstance);
        Assert.Same(actor, pickedUp);
        Assert.Equal("+ Medkit", itemDisplay.itemMessageList[0].textField.text);
    }

    [Fact]
    public void KeysAndDocumentsAreKeptOnceEachAndAFullInventoryLeavesTheItemLying()
    {
        KeyPickup key = Template<KeyPickup>("Level 1 Keycard");
        Template<DocumentPickup>("SCP-173 Document");
        Template<ConsumableItem>("Battery");

        Assert.True(Click(GameServices.pickupFactory.CreateInstanceByName("Level 1 Keycard")));
        Assert.True(Click(GameServices.pickupFactory.CreateInstanceByName("Level 1 Keycard")));
        Assert.True(Click(GameServices.pickupFactory.CreateInstanceByName("SCP-173 Document")));
        Assert.True(Click(GameServices.pickupFactory.CreateInstanceByName("SCP-173 Document")));
        Assert.Equal(1, keys.Count);
        Assert.True(keys.HasKey(new KeyReference(key.BaseID, key.editorName)));
        Assert.Equal(1, codex.Count);
        Assert.Equal(0, items.GetItemCount());

        for (int i = 0; i < items.GetMaxSize(); i++)
        {
            Assert.True(Click(GameServices.pickupFactory.CreateInstanceByName("Battery")));
        }
        GameObject thirteenth = GameServices.pickupFactory.CreateInstanceByName("Battery");
        Assert.False(Click(thirteenth));
        Assert.Equal(12, items.GetItemCount());
        Assert.True(UnityPlayer.StepUntil(() => hintField.text == "Your inventory is full.", 10));
    }

    [Fact]
    public void ConsumingAnItemRunsItsEffectsOnThePlayerTheGameStateAndTheMessenger()
    {
        LoadVariables(new List<StateVariable<bool>>(), new List<StateVariable<int>> { Variable("pillsTaken", 0) });
        var heal = Set(ScriptableObject.CreateInstance<HealPlayer>(), "_amount", 30f);
        var count = Set(ScriptableObject.CreateInstance<UpdateIntVariable>(), "_variableReference", new IntVariableReference("pills", "pillsTaken"));
        Set(count, "_variableAction", IntVariableAction.add);
        Set(count, "_value", 1);
        var onlyFirst = Set(ScriptableObject.CreateInstance<IntDataConditional>(), "_variableReference", new IntVariableReference("pills", "pillsTaken"));
        Set(onlyFirst, "_comparer", IntConditionalCompare.LT);
        Set(onlyFirst, "checkValue", 1);
        Set(onlyFirst, "_action", Set(ScriptableObject.CreateInstance<BroadcastMessageEffect>(), "_messageName", "firstPill"));
        var pill = Template<ConsumableItem>("Painkiller");
        Set(pill, "multiUse", true);
        Set(pill, "maxUses", 2);
        Set(pill, "consumeEffects", new List<EffectAction> { heal, onlyFirst, count });
        int firstPill = 0;
        Messenger.AddListener("firstPill", () => firstPill++);
        var instance = (ConsumableItem)GameServices.pickupFactory.GetItem(Reference(pill));

        Assert.True(instance.ConsumeItem());
        Assert.Equal(80f, player.health);
        Assert.False(instance.isDepleted);
        Assert.True(instance.ConsumeItem());

        Assert.Equal(100f, player.health);
        Assert.Equal(2, GameServices.stateStore.GetInt("pillsTaken").Get());
        Assert.Equal(1, firstPill);
        Assert.True(instance.isDepleted);
    }

    [Fact]
    public void AComplexConsumableHealsAtOnceThenOverTimeUntilFull()
    {
        var scp500 = ScriptableObject.CreateInstance<SCP500Effect>();
        Set(database.complexEffectDatabase, "_complexEffects", new List<ComplexEffect> { scp500 });
        var pill = Template<ConsumableItem>("SCP-500");
        Set(pill, "isComplex", true);
        Set(pill, "complexEffect", new ComplexConsumableReference(scp500.ID, "SCP-500"));
        Set(player, "_health", 10f);

        ((ConsumableItem)GameServices.pickupFactory.GetItem(Reference(pill))).ConsumeItem();

        Assert.InRange(player.health, 30f, 33f);
        UnityPlayer.Step(50); // one second: a few more 3-point ticks
        Assert.InRange(player.health, 39f, 48f);
        Assert.True(UnityPlayer.StepUntil(() => player.health == 100f, 2000));
    }

    [Fact]
    public void SCP1079BleedsLongerWithEachDoseAndStepsBackDownWhenLeftAlone()
    {
        var scp1079 = ScriptableObject.CreateInstance<SCP1079>();
        var printer = new GameObject("BloodPrinter").AddComponent<LlockhamIndustries.Decals.Printer>();
        printer.transform.SetParent(assets);
        Set(scp1079, "bubbleBloodPrinterPrefab", printer);
        Set(scp1079, "lightBubbleData", new SCP1079LevelData { bleedDuration = 2f, effectDuration = 20f });
        Set(scp1079, "mediumBubbleData", new SCP1079LevelData { bleedDuration = 4f, effectDuration = 30f });
        Set(Set(scp1079, "heavyBubbleData", new SCP1079LevelData { effectDuration = 40f }), "powerfulEffectChance", 1f);
        foreach (string sound in new[] { "_buildupFirstUse", "_buildupLowEffect", "_buildupHighEffect", "_buildupLoopIntro", "_healLoop", "_foamingSoundLoop" })
        {
            Set(scp1079, sound, Set(new SoundEventData(), "eventPath", "event:/scp1079/" + sound));
        }
        Set(database.complexEffectDatabase, "_complexEffects", new List<ComplexEffect> { scp1079 });
        var drink = Template<ConsumableItem>("SCP-1079");
        var reference = new ComplexConsumableReference(scp1079.ID, "SCP-1079");
        Set(Set(drink, "isComplex", true), "complexEffect", reference);
        PlayerView();
        var effect = (SCP1079)items.GetComponent<PlayerComplexEffects>().GetConsumableEffect(reference);
        float ended = 0f;
        Messenger.AddListener(SCPEvents.end1079Effect, () => ended = Time.time);
        float Dose()
        {
            float start = Time.time;
            ((ConsumableItem)GameServices.pickupFactory.GetItem(Reference(drink))).ConsumeItem();
            Assert.True(UnityPlayer.StepUntil(() => ended > start, 1000));
            return ended - start;
        }

        // 12.25 s of build-up, then the Light stage's 2 s of bleeding; the first dose has its own build-up.
        Assert.InRange(Dose(), 14f, 15f);
        Assert.True(((SoundEventData)Get(effect, "_buildupFirstUse")).IsPlaying());
        Assert.False(((SoundEventData)Get(effect, "_buildupLowEffect")).IsPlaying());
        Assert.InRange(Dose(), 16f, 17f); // the Medium stage bleeds for its own 4 s
        Assert.Equal(SCP1079Level.Medium, Get(effect, "currentLevel"));

        // Left alone, Medium holds 30 s, then Low 20 s, then it is gone.
        UnityPlayer.Step(1450);
        Assert.Equal(SCP1079Level.Medium, Get(effect, "currentLevel"));
        UnityPlayer.Step(100);
        Assert.Equal(SCP1079Level.Low, Get(effect, "currentLevel"));
        UnityPlayer.Step(900);
        Assert.Equal(SCP1079Level.Low, Get(effect, "currentLevel"));
        UnityPlayer.Step(100);
        Assert.Equal(SCP1079Level.None, Get(effect, "currentLevel"));

        // A third dose at Medium that turns out Omega heals, and Omega too is gone 40 s later.
        Dose();
        Dose();
        player.Heal(100f);
        Dose();
        Assert.Equal(SCP1079Level.Omega, Get(effect, "currentLevel"));
        UnityPlayer.Step(2050);
        Assert.Equal(SCP1079Level.None, Get(effect, "currentLevel"));
    }

    [Fact]
    public void SCP1176HealsInTicksThenItsAuraFadesOutBeforeItGoes()
    {
        LoadVariables(new List<StateVariable<bool>> { Variable("1176active", false) }, new List<StateVariable<int>> { Variable("1176uses", 0) });
        hints.hintMessages.Add(new HintMessageData("hint_1176", "SCP1176End", "The warmth fades.", null));
        GameServices.musicController = new GameObject("Music").AddComponent<MusicController>();
        var scp1176 = ScriptableObject.CreateInstance<SCP1176Effect>();
        var printer = new GameObject("VomitPrinter").AddComponent<LlockhamIndustries.Decals.Printer>();
        printer.transform.SetParent(assets);
        Set(scp1176, "vomitPrinterPrefab", printer);
        Set(Set(Set(Set(scp1176, "_standardHealInterval", 1), "_standardHealAmount", 5), "_standardHealCount", 2), "_standardHealthIncrease", 20);
        Set(scp1176, "_firstHeal", new SoundEventData());
        Set(scp1176, "_whispering", new SoundEventData());
        Set(scp1176, "endHintMessage", new HintMessageReference("hint_1176", "SCP1176End"));
        Set(database.complexEffectDatabase, "_complexEffects", new List<ComplexEffect> { scp1176 });
        var pill = Template<ConsumableItem>("SCP-1176");
        Set(Set(pill, "isComplex", true), "complexEffect", new ComplexConsumableReference(scp1176.ID, "SCP-1176"));
        PlayerCamera camera = PlayerView();

        ((ConsumableItem)GameServices.pickupFactory.GetItem(Reference(pill))).ConsumeItem();
        Assert.Equal(65f, player.health); // max 120, 15 at once
        Assert.True(UnityPlayer.StepUntil(() => hintField.text == "The warmth fades.", 200));
        Assert.Equal(75f, player.health);

        // The aura fades out over 5 s, and only then goes.
        var aura = camera.GetComponent<CameraFilterPack_Vision_Psycho>();
        UnityPlayer.Step(125);
        Assert.True(aura != null);
        Assert.InRange(aura.HoleSmooth, 0.1f, 1.4f);
        UnityPlayer.Step(130);
        Assert.True(aura == null);
    }

    [Fact]
    public void AMemoryAccessViolationEffectPausesBehindAFullPageErrorThatQuitsOnClick()
    {
        var canvasObject = new GameObject("MAVCanvas");
        canvasObject.SetActive(false);
        var page = new GameObject("ErrorPage").AddComponent<Canvas>();
        var mav = Set(canvasObject.AddComponent<MAVCanvas>(), "_thisCanvas", page);
        canvasObject.SetActive(true);
        var pill = Template<ConsumableItem>("Strange Pill");
        Set(pill, "consumeEffects", new List<EffectAction> { ScriptableObject.CreateInstance<MemoryAccessViolation>() });
        Assert.False(page.gameObject.activeSelf);

        ((ConsumableItem)GameServices.pickupFactory.GetItem(Reference(pill))).ConsumeItem();

        Assert.True(Engine.GamePaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(page.gameObject.activeSelf);
        mav.OnPointerClick(null);
        Assert.True(UnityPlayer.quitRequested);
    }

    [Fact]
    public void TheCodexListsCollectedDocumentsByTypeAndShowsTheChosenOnesText()
    {
        var scpDoc = Template<DocumentPickup>("SCP-173");
        Set(scpDoc, "_noteTitle", "SCP-173 Containment Procedures");
        Set(scpDoc, "_noteType", NoteType.scp);
        Set(scpDoc, "_documentText", new TextAsset("Item #: SCP-173"));
        var memo = Template<DocumentPickup>("Memo");
        Set(memo, "_noteType", NoteType.general);
        Click(GameServices.pickupFactory.CreateInstanceByName("SCP-173"));
        Click(GameServices.pickupFactory.CreateInstanceByName("Memo"));

        CodexUI screen = CodexScreen();
        screen.gameObject.SetActive(true); // the PDA's codex button
        UnityPlayer.Step();

        Assert.Equal(1, screen.scpDocuments.count);
        Assert.Equal(1, screen.otherDocuments.count);
        Assert.True(screen.scpDocsButton.interactable);
        var label = screen.scpDocuments.labelSpace.GetComponentInChildren<DocumentLabel>();
        Assert.Equal("SCP-173 Containment Procedures", label.title.text);

        label.OnButtonClick();
        screen.ShowDocumentTextReader();

        Assert.True(screen.currentDocImage.enabled);
        Assert.True(screen.documentTextReader.gameObject.activeSelf);
        Assert.Equal("SCP-173 Containment Procedures", screen.documentTextReader.titleText.text);
        Assert.Equal("Item #: SCP-173", screen.documentTextReader.bodyText.text);
    }

    [Fact]
    public void SavedDocumentsAreRebuiltFromTheirDatabaseTemplatesOnLoad()
    {
        var doc = Template<DocumentPickup>("Memo");
        Set(doc, "_noteTitle", "Memo to staff");
        Set(doc, "_documentText", new TextAsset("Report to the surface."));
        Click(GameServices.pickupFactory.CreateInstanceByName("Memo"));

        codex.Save("save.es3");
        Set(codex, "collectedNotes", new List<DocumentPickup>());
        codex.Load("save.es3");

        Assert.Equal(1, codex.Count);
        Assert.Equal(doc.BaseID, codex.GetNote(0).BaseID);
        Assert.Equal("Memo to staff", codex.GetNote(0).noteTitle);
        Assert.Equal("Report to the surface.", codex.GetNote(0).noteText);
    }

    /// <summary>The codex page of the PDA, inactive until opened, with its label prefab.</summary>
    private CodexUI CodexScreen()
    {
        var labelPrefab = new GameObject("DocumentLabel");
        labelPrefab.transform.SetParent(assets);
        labelPrefab.AddComponent<Image>();
        labelPrefab.AddComponent<LayoutElement>();
        labelPrefab.AddComponent<DocumentLabel>().title = labelPrefab.AddComponent<TextMeshProUGUI>();

        var page = new GameObject("Codex");
        page.SetActive(false);
        var screen = page.AddComponent<CodexUI>();
        screen.documentLabelPrefab = labelPrefab;
        screen.scpDocuments = new DocumentLabelList { labelSpace = new GameObject("SCPLabels").AddComponent<RectTransform>() };
        screen.otherDocuments = new DocumentLabelList { labelSpace = new GameObject("OtherLabels").AddComponent<RectTransform>() };
        screen.scpDocsButton = new GameObject("SCPDocs").AddComponent<Button>();
        screen.otherDocsButton = new GameObject("OtherDocs").AddComponent<Button>();
        screen.currentDocImage = new GameObject("Document").AddComponent<Image>();
        screen.textDisplayButton = new GameObject("ReadText").AddComponent<Button>();
        Set(screen, "expandDocumentButton", new GameObject("Expand").AddComponent<Button>());
        Set(screen, "expandedDocumentImage", new GameObject("Expanded").AddComponent<Image>());
        var reader = new GameObject("TextReader").AddComponent<TextReader>();
        reader.titleText = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        reader.bodyText = new GameObject("Body").AddComponent<TextMeshProUGUI>();
        reader.bodyText.fontSize = 16;
        screen.documentTextReader = reader;
        return screen;
    }

    [Fact]
    public void ARoomsRandomSpawnerFillsItsZoneOnceAndTheMapSavesTheItemsLeftLying()
    {
        var battery = Template<ConsumableItem>("Battery");
        var radio = Template<ConsumableItem>("Radio");
        Physics.gravity = Vector3.zero; // the items lie still, as on the room's floor
        var mapData = ScriptableObject.CreateInstance<GALRANIA.World.MapData>();
        Set(mapData, "_id", new SerializedID());
        var world = new GameObject("World").AddComponent<World>();
        Engine.world = world;
        var map = new Map();
        map.Initialize(mapData);
        Set(map, "_services", new List<IMapService>());
        Set(world, "_currentMap", map);

        // A placed room holding a spawner with a 1 x 2 slot zone, a radio at 99 % and two batteries that
        // must spawn, the second without physics.
        var room = new GameObject("Room");
        room.transform.position = new Vector3(10f, 0f, 0f);
        room.AddComponent<RoomPrefab>().OnPlacementComplete();
        var loader = room.AddComponent<PrecombineLoader>();
        var zoneObject = new GameObject("Zone");
        zoneObject.transform.SetParent(room.transform, false);
        var zone = zoneObject.AddComponent<SpawnZone>();
        zone.xNum = 2;
        zone.spawnBlockSize = new Vector3(0.5f, 0.5f, 0.5f);
        var spawner = room.AddComponent<RandomItemSpawner>(); // brings its SerializedIDComponent
        Set(spawner, "_id", room.GetComponent<SerializedIDComponent>());
        spawner._spawnZones = new List<SpawnZone> { zone };
        spawner._items = new List<ItemSpawnData> { Set(new ItemSpawnData(), "_itemReference", Reference(radio)) };
        spawner._items[0].SpawnChance = 99;
        for (int i = 0; i < 2; i++)
        {
            var spawn = Set(new ItemSpawnData(), "_itemReference", Reference(battery));
            spawn.mustSpawn = true;
            spawn.usePhysics = i == 0;
            spawner._items.Add(spawn);
        }

        int seed = 0;
        do
        {
            Random.InitState(++seed);
        }
        while (Random.Range(0, 100) != 99);
        Random.InitState(seed); // the radio's roll is 99: the 1 % it misses
        spawner.OnStreamableEnable(loader);
        UnityPlayer.Step(2);
        spawner.OnStreamableEnable(loader); // streamed in again: nothing more spawns
        UnityPlayer.Step(2);

        Assert.Equal(new[] { "Battery", "Battery" }, map.spawnedItems.Select(item => item.name));
        Assert.Equal(new[] { true, false }, map.spawnedItems.Select(item => item.GetComponent<Rigidbody>() != null));
        Assert.Equal(new[] { 10f, 10.5f }, map.spawnedItems.Select(item => item.transform.position.x).OrderBy(x => x));
        Vector3 left = map.spawnedItems[1].transform.position;
        Click(map.spawnedItems[0]);
        Assert.Single(map.spawnedItems);

        Timing.RunCoroutine(world._SaveAsync("save.es3"));
        UnityPlayer.Step(2);
        Object.DestroyImmediate(map.spawnedItems[0]);
        var loaded = new Map();
        loaded.Initialize(mapData);
        Set(loaded, "_services", new List<IMapService>());
        Set(world, "_currentMap", loaded);
        Timing.RunCoroutine(loaded._LoadAsync("save.es3"));
        UnityPlayer.Step(2);

        Assert.Single(loaded.spawnedItems);
        Assert.Equal(left, loaded.spawnedItems[0].transform.position);
        Assert.Equal("Battery", loaded.spawnedItems[0].GetComponent<ItemActor>().item.itemName);
    }

    [Fact]
    public void AContainerHandsOutOneItemPerClickUntilEmptyAndKeepsWhatAFullInventoryRefuses()
    {
        var battery = Template<ConsumableItem>("Battery");
        var crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();
        var container = Set(crate.AddComponent<ItemContainer>(), "_containerItem", Reference(battery));
        Set(container, "containerCount", 2);
        Set(items, "maxItems", 1);

        container.OnClick();
        container.OnClick();
        Assert.Equal(1, items.GetItemCount());
        Assert.Equal(LayerMask.NameToLayer("InteractableObject"), crate.layer);

        Set(items, "maxItems", 12);
        container.OnClick();
        container.OnClick();
        Assert.Equal(2, items.GetItemCount());
        Assert.Equal(LayerMask.NameToLayer("Default"), crate.layer);
    }

    [Fact]
    public void ASwapperGivesItsOldItemThenTakesTheNewOneOnlyFromTheInventory()
    {
        var burnt = Template<ConsumableItem>("Burnt Fuse");
        var fuse = Template<ConsumableItem>("Fuse");
        hints.hintMessages.Add(new HintMessageData("hint_fuse", "NeedFuse", "You need a fuse.", null));
        var box = new GameObject("FuseBox");
        box.AddComponent<BoxCollider>();
        var swapper = Set(box.AddComponent<GALRANIA.Interactables.ItemSwapper>(), "_oldItem", Reference(burnt));
        Set(swapper, "_newItem", Reference(fuse));
        Set(swapper, "_missingItemHint", new HintMessageReference("hint_fuse", "NeedFuse"));
        int inserted = 0;
        swapper.onOldItemRemoved += () => { };
        swapper.onNewItemInserted += () => inserted++;

        swapper.OnClick();
        UnityPlayer.Step();
        Assert.Equal(GALRANIA.Interactables.ItemSwapperState.Empty, swapper.currentState);
        Assert.Equal("Burnt Fuse", items.GetItem(0).itemName);

        swapper.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => hintField.text == "You need a fuse.", 10));
        Assert.Equal(0, inserted);

        Click(GameServices.pickupFactory.CreateInstanceByName("Fuse"));
        swapper.OnClick();
        Assert.Equal(1, inserted);
        Assert.Equal(1, items.GetItemCount());
        Assert.Equal("Burnt Fuse", items.GetItem(0).itemName);
        Assert.Equal(LayerMask.NameToLayer("Default"), box.layer);
    }
}
