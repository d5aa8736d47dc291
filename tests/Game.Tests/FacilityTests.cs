using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using UnityEngine;
using Xunit;

/// <summary>
/// The facility's machines as their rooms stream them in: the teleporting elevator, SCP-914 and
/// the sanitizing checkpoint airlock, and a radio's one-time conversation.
/// </summary>
public class FacilityTests : GameTest
{
    public FacilityTests()
    {
        BindConsoleKey();
        GameServices.Initialize(new GameObject("Engine"));
    }

    [Fact]
    public void TheElevatorCarriesWhatIsInsideToTheCalledFloor()
    {
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        ElevatorFloor top = NewFloor("Top", 10f, true);
        ElevatorFloor bottom = NewFloor("Bottom", 0f, false);
        var elevator = new GameObject("Elevator").AddComponent<TeleportElevator>();
        Set(elevator, "_id", WithId(elevator.gameObject));
        Set(elevator, "currentFloor", top);
        Set(elevator, "elevatorArrivingSound", new SoundEventData());
        elevator.floors = new List<ElevatorFloor> { top, bottom };
        elevator.teleportLayers = 1 << LayerMask.NameToLayer("Default");
        elevator.OnStreamableEnable(null);
        var crate = new GameObject("Crate").AddComponent<BoxCollider>();
        crate.transform.position = new Vector3(0.5f, 10f, 0f);
        var arrivals = new List<ElevatorFloor>();
        Messenger.AddListener<ElevatorFloor, ElevatorFloor>(WorldEvents.ElevatorArrivesAtFloor, (from, to) => arrivals.AddRange(new[] { from, to }));

        bottom.CallElevatorButtonClicked();
        Assert.True(UnityPlayer.StepUntil(() => !elevator.elevatorIsMoving, 1000));

        Assert.True(Time.time > 5f);
        Assert.Equal(new[] { top, bottom }, arrivals);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0.5f, 0f, 0f), crate.transform.position), 3);
        Assert.True(elevator.IsElevatorOnFloor(bottom));
        Assert.False(top.elevatorDoor.IsOpen);
        Assert.True(bottom.elevatorDoor.IsOpen);
        var saved = GameServices.gameSaver.cachedFile.Load<TeleportElevatorSaveData>("TeleportElevator_" + elevator.GetComponent<SerializedIDComponent>().id);
        Assert.Equal(bottom.id, saved.currentFloorId);
    }

    [Fact]
    public void SCP914RefinesWhatIsInItsInputByTheKnobSetting()
    {
        NewRefineryDatabase();
        var machine = new GameObject("SCP-914");
        machine.SetActive(false);
        var scp914 = machine.AddComponent<SCP914>();
        var knob = DoorTests.NewButton<SCP914Knob>(k =>
        {
            foreach (string part in new[] { "_knob", "_sun", "_carrier", "_ring" })
            {
                Set(k, part, new GameObject(part).transform);
            }
            Set(k, "_planets", new Transform[0]);
        });
        var key = DoorTests.NewButton<ActionDrivenButton>(b => { });
        var renderer = machine.AddComponent<MeshRenderer>();
        renderer.materials = new[] { new Material((Shader)null) { name = "914_Belts" } };
        Set(scp914, "scp914knob", knob);
        Set(scp914, "scp914key", key);
        Set(scp914, "animationController", machine.AddComponent<Animator>());
        Set(scp914, "gearsRenderer", renderer);
        Set(scp914, "inputBounds", Box("Input", new Vector3(0f, 1f, 0f)));
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.size = new Vector3(40f, 1f, 40f);
        floor.transform.position = new Vector3(0f, -0.55f, 0f);
        Set(scp914, "outputBounds", Box("Output", new Vector3(10f, 0f, 0f)));
        Set(scp914, "convertLayerMask", (LayerMask)(-1));
        foreach (string sound in new[] { "_leftDoorCloseSound", "_rightDoorCloseSound", "_leftDoorOpenSound", "_rightDoorOpenSound", "_coreRefineSound", "_keyTurnSound", "_knobTurnSound", "_knobTurnSetSound" })
        {
            Set(scp914, sound, new SoundEventData());
        }
        machine.SetActive(true);
        scp914.OnStreamableEnable(new Room());
        scp914.OnChunkLoaded();
        var spawned = new List<GameObject>();
        var converted = new List<string>();
        Messenger.AddListener<GameObject>(GameEvents.ItemSpawned, spawned.Add);
        Messenger.AddListener<GameObject>(SCPEvents.SCP914ItemConverted, item => converted.Add(item.name));
        GameObject coin = GameServices.pickupFactory.CreateInstance(new ItemReference("coin", "Coin"));
        coin.transform.position = new Vector3(0f, 0.5f, 0f); // dropped onto the input belt

        knob.OnDragBegin();
        knob.WhileDragging(new Vector2(70f, 0f)); // 35 degrees: nearer to Fine than to 1:1
        knob.OnDragEnd();
        key.OnClick();
        Assert.True(UnityPlayer.StepUntil(() => converted.Count > 0, 400));
        UnityPlayer.Step();

        Assert.Equal(SCP914RefinementLevel.Fine, scp914.currentRefinement);
        Assert.True(Time.time > 5f);
        Assert.Equal(new[] { "Coin" }, converted);
        Assert.True(coin == null);
        GameObject gem = spawned[1];
        Assert.Equal("Gem", gem.name);
        Assert.InRange(gem.transform.position.x, 7f, 13f);
        Assert.InRange(gem.transform.position.z, -1f, 1f);
    }

    [Fact]
    public void SCP914RecipesMatchTheirInputsOrGiveScrapByInputCount()
    {
        SCP914Database database = NewRefineryDatabase();
        string Refine(SCP914RefinementLevel level, params string[] items)
        {
            var inputs = new List<Item>();
            foreach (string id in items)
            {
                inputs.Add(GameServices.assetCaches.databaseStore.itemDatabase.GetItem(id));
            }
            IngredientReference[] output = database.TryRefineObjects(inputs, new List<GameObject>(), level, new System.Random(1));
            return string.Join(",", System.Array.ConvertAll(output, o => o.name));
        }

        Assert.Equal("Gem", Refine(SCP914RefinementLevel.Fine, "coin"));
        Assert.Equal("Gem,Gem", Refine(SCP914RefinementLevel.Fine, "coin", "coin"));
        Assert.Equal("Small scrap", Refine(SCP914RefinementLevel.Rough, "coin")); // the recipe has nothing for Rough
        Assert.Equal("Medium scrap", Refine(SCP914RefinementLevel.Fine, "coin", "gem"));
        Assert.Equal("Large scrap", Refine(SCP914RefinementLevel.Fine, "coin", "coin", "coin", "coin"));
    }

    [Fact]
    public void TheCheckpointSanitizesWhoeverEntersThenReopens()
    {
        SetGameState(GameState.active);
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        Door left = DoorTests.NewDoor("Left", false);
        Door right = DoorTests.NewDoor("Right", false);
        var area = new GameObject("Checkpoint area").AddComponent<EventTrigger>();
        area.triggerLayers = 1 << LayerMask.NameToLayer("Player");
        var fog = new GameObject("Fog").AddComponent<ParticleSystem>();
        var checkpoint = new GameObject("Checkpoint").AddComponent<AutoCheckpointController>();
        checkpoint.checkpointArea = area;
        Set(checkpoint, "doors", new List<Door> { left, right });
        Set(checkpoint, "fogs", new List<ParticleSystem> { fog });
        Set(checkpoint, "fans", new List<RotatingFan>());
        Set(checkpoint, "_fogSectrMember", fog.gameObject.AddComponent<SECTR_Member>());
        Set(checkpoint, "ventSound", new SoundEventData());
        area.OnStreamableEnable(null);
        checkpoint.OnStreamableEnable(null);
        checkpoint.OnChunkLoaded();
        var player = new GameObject("Player");
        player.layer = LayerMask.NameToLayer("Player");
        player.transform.position = new Vector3(0f, 0f, 10f);
        player.AddComponent<CharacterController>();
        UnityPlayer.Step(2);
        Assert.True(left.IsOpen && right.IsOpen);

        player.transform.position = Vector3.zero;
        Assert.True(UnityPlayer.StepUntil(() => fog.isPlaying, 200));
        Assert.False(left.IsOpen || right.IsOpen);
        UnityPlayer.Step(200);
        Assert.True(fog.isPlaying);
        Assert.True(UnityPlayer.StepUntil(() => left.IsOpen && right.IsOpen, 200));
        Assert.False(fog.isPlaying);
        Assert.InRange(Time.time, 5f, 8f);
    }

    [Fact]
    public void ARadioPlaysItsConversationOncePerSave()
    {
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        var area = new GameObject("Radio range").AddComponent<EventTrigger>();
        area.triggerLayers = 1 << LayerMask.NameToLayer("Player");
        area.OnStreamableEnable(null);
        var radio = new GameObject("Radio").AddComponent<Radio>();
        Set(radio, "_id", WithId(radio.gameObject));
        Set(radio, "_conversation", Set(new SoundEventData(), "eventPath", "event:/radio"));
        Set(radio, "_trigger", area);
        radio.OnStreamableEnable(null);
        var player = new GameObject("Player");
        player.layer = LayerMask.NameToLayer("Player");
        player.transform.position = new Vector3(0f, 0f, 10f);
        player.AddComponent<CharacterController>();
        UnityPlayer.Step(2);
        Assert.Empty(FMODUnity.RuntimeManager.liveInstances);

        player.transform.position = Vector3.zero;
        UnityPlayer.Step(2);
        FMOD.Studio.EventInstance conversation = Assert.Single(FMODUnity.RuntimeManager.liveInstances);
        Assert.Equal("event:/radio", conversation.path);
        Assert.True(GameServices.gameSaver.cachedFile.Load<RadioData>("Radio_ " + radio.GetComponent<SerializedIDComponent>().id).hasPlayed);

        radio.OnStreamableDisable(); // streamed out and in again: it stays quiet
        radio.OnStreamableEnable(null);
        player.transform.position = new Vector3(0f, 0f, 10f);
        UnityPlayer.Step(2);
        player.transform.position = Vector3.zero;
        UnityPlayer.Step(2);
        Assert.Equal(conversation, Assert.Single(FMODUnity.RuntimeManager.liveInstances));
    }

    /// <summary>
    /// One stop of the elevator: its bounds, its door and its call buttons.
    /// </summary>
    private static ElevatorFloor NewFloor(string name, float height, bool doorOpen)
    {
        var floorObject = new GameObject(name);
        floorObject.SetActive(false);
        floorObject.transform.position = new Vector3(0f, height, 0f);
        var floor = floorObject.AddComponent<ElevatorFloor>();
        Set(floor, "_id", WithId(floorObject));
        Set(floor, "boundsObject", Box(name + " car", floorObject.transform.position));
        Set(floor, "_elevatorDoor", DoorTests.NewDoor<ElevatorDoor>(name + " door", doorOpen));
        floor.upButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        floor.downButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        floor.interiorOpenButton = DoorTests.NewButton<ActionDrivenButton>(b => { });
        Set(floor, "_interiorCloseButton", DoorTests.NewButton<ActionDrivenButton>(b => { }));
        floorObject.SetActive(true);
        return floor;
    }

    private static SerializedIDComponent WithId(GameObject owner)
    {
        return Set(owner.GetComponent<SerializedIDComponent>() ?? owner.AddComponent<SerializedIDComponent>(), "_id", new SerializedID());
    }

    /// <summary>A 4 x 2 x 4 box (BoundsObject's extents are its full size).</summary>
    private static BoundsObject Box(string name, Vector3 center)
    {
        var box = new GameObject(name).AddComponent<BoundsObject>();
        box.transform.position = center;
        box.extents = new Vector3(4f, 2f, 4f);
        return box;
    }

    /// <summary>
    /// The item and SCP-914 databases as their assets would hold them: coins refine to a gem on
    /// Fine (two coins to two gems), and three sizes of scrap.
    /// </summary>
    private static SCP914Database NewRefineryDatabase()
    {
        var items = new List<Item>();
        var ingredients = new List<Ingredient>();
        var refs = new Dictionary<string, IngredientReference>();
        foreach (string name in new[] { "Coin", "Gem", "Small scrap", "Medium scrap", "Large scrap" })
        {
            string id = name.ToLowerInvariant();
            var model = new GameObject(name + " model").AddComponent<BoxCollider>().gameObject;
            model.transform.position = new Vector3(0f, 100f, 0f);
            var item = ScriptableObject.CreateInstance<ConsumableItem>();
            Set(Set(Set(Set(item, "baseID", id), "_editorName", name), "_itemName", name), "_pickupModel", model);
            items.Add(item);
            var ingredient = Set(Set(ScriptableObject.CreateInstance<ItemIngredient>(), "itemReference", new ItemReference(id, name)), "_ingredientName", name);
            ingredients.Add(ingredient);
            refs[id] = new IngredientReference(ingredient.ID, name);
        }
        var itemDatabase = ScriptableObject.CreateInstance<ItemDatabase>();
        Set(itemDatabase, "baseTemplates", items);
        Set(itemDatabase, "_ingredientDatabase", Set(new IngredientDatabase(), "_ingredients", ingredients));

        var database = ScriptableObject.CreateInstance<SCP914Database>();
        Set(database, "smallScrapItem", refs["small scrap"]);
        Set(database, "mediumScrapItem", refs["medium scrap"]);
        Set(database, "largeScrapItem", refs["large scrap"]);
        Set(database, "recipes", new List<SCP914Recipe>
        {
            Recipe("Coin", new[] { refs["coin"] }, new[] { refs["gem"] }),
            Recipe("Coins", new[] { refs["coin"], refs["coin"] }, new[] { refs["gem"], refs["gem"] })
        });
        Set(database, "cycledRecipes", new List<CycledRecipe>());

        var store = ScriptableObject.CreateInstance<DatabaseStore>();
        Set(store, "_itemDatabase", itemDatabase);
        Set(store, "_scp914Database", database);
        Set(GameServices.assetCaches, "<databaseStore>k__BackingField", store);
        return database;
    }

    /// <summary>A recipe with output only on Fine.</summary>
    private static SCP914Recipe Recipe(string name, IngredientReference[] inputs, IngredientReference[] fine)
    {
        var recipe = new SCP914Recipe();
        Set(recipe, "_recipeName", name);
        Set(recipe, "recipeInputs", new List<IngredientReference>(inputs));
        foreach (string level in new[] { "_roughOutputs", "_coarseOutput", "_oneToOneOutput", "_veryFineOutput" })
        {
            Set(recipe, level, new List<RecipeOutput>());
        }
        var output = Set(Set(new RecipeOutput(), "_outputIngredients", fine), "_weight", 1);
        Set(recipe, "_fineOutput", new List<RecipeOutput> { output });
        return recipe;
    }

    /// <summary>The room a streamed machine sits in, unturned.</summary>
    private class Room : IStreamableParent
    {
        public RotateAngle parentAngle => RotateAngle.deg0;
        public Transform worldPosition => null;
        public SECTR_Sector parentSector => null;
        public bool isPlaced => true;
        public string deterministicSaveKey => "room";
    }
}
