/*
 * Hooks a developer console into the game and registers cheat and debug commands for it once a
 * game has finished loading. Initialize resets the toggle flags and starts an async load of the
 * console resource. When that load completes, it binds the console's open key, builds the sprint
 * effect and relays the console's open state through Messenger. Initialize also subscribes
 * AddGameCommands to the game-load event. The commands act on the shared Engine.player and
 * GameServices objects; the noclip, god and sprint toggles keep flags here that the public Enable
 * methods also set, so other code can switch them on. CleanupAndReset removes every registered
 * command and then repeats the same setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALRANIA;
using GALRANIA.AI;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.UI;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using Rewired;
using SickDev.CommandSystem;
using SickDev.DevConsole;
using UnityEngine;
using EntryOptions = SickDev.DevConsole.EntryOptions;

public class SCPConsole : MonoBehaviour
{
    // Values
    private GameObject devConsole;
    /// <summary>
    /// Each access reads the console singleton again rather than caching a reference.
    /// </summary>
    private DevConsole console => DevConsole.singleton;

    /// <summary>
    /// The EnableNoClip and DisableNoClip guards check this flag, and TeleportToRoom reads it to
    /// decide whether it needs to wait for the room.
    /// </summary>
    private bool noclip = false;
    public bool noclipActive => noclip;

    private bool godMode = false;
    /// <summary>
    /// Nothing is stored here: the getter reads the player's flag and returns false when no game is
    /// running, and the setter drops the value in that case.
    /// </summary>
    private bool sanicMode
    {
        get => Engine.GameInProgress && Engine.player.sanicMode;
        set
        {
            if (Engine.GameInProgress) Engine.player.sanicMode = value;
        }
    }

    private bool debug = false;

    /// <summary>
    /// True while ToggleFog has fog switched off and the camera on its debug view distance.
    /// </summary>
    private bool debugViewToggled = false;

    private Light debugLight = null;

    /// <summary>
    /// Created only in the console-load callback, so it stays null until the DevConsole resource
    /// has loaded; Sanic and EnableSanic call it directly.
    /// </summary>
    private ModifyStatEffect sanicAction = null;

    /// <summary>
    /// Holds the Mover gravity captured by EnableNoClip, which DisableNoClip puts back.
    /// </summary>
    private float prevGavity;

    /// <summary>
    /// Rewired action id that UpdateConsoleKey matches to choose the keyboard binding that opens
    /// the console.
    /// </summary>
    private const int ConsoleActionId = 17;

    private void Awake()
    {
        Initialize();
    }

    private void Start()
    {
        AddConsoleCommands();
    }

    /// <summary>
    /// Order matters: commands are removed first, Initialize then re-subscribes AddGameCommands to
    /// the next game load, and only the two intro lines are logged right away.
    /// </summary>
    public void CleanupAndReset()
    {
        RemoveGameCommands();
        Initialize();
        AddConsoleCommands();
    }

    /// <summary>
    /// The flag resets affect the player's sprint flag only when a game is running, because of how
    /// the sanicMode setter works. The resource load runs only while devConsole is unset, but the
    /// GameLoadComplete listener is added on every call.
    /// </summary>
    private void Initialize()
    {
        noclip = false;
        godMode = false;
        sanicMode = false;

        if (devConsole == null)
        {
            // The key binding, the sprint effect and the open-state relay all depend on the
            // console, so they wait for this load to complete.
            ResourceRequest request = Resources.LoadAsync("DevConsole");
            request.completed += operation =>
            {
                devConsole = request.asset as GameObject;

                // Re-reads the binding whenever the control mapper closes, so a key rebound there
                // becomes the console key.
                Messenger.AddListener(UIEvents.ControlMapperClosed, UpdateConsoleKey);

                CreateSanicEffect();

                UpdateConsoleKey();
                
                console.onOpenStateChanged += (isOpen) =>
                {
                    Messenger.Broadcast(UIEvents.OnConsoleStateChange, isOpen);
                };
            };
        }

        Messenger.AddListener(LoadEvents.GameLoadComplete, AddGameCommands);
    }

    /// <summary>
    /// Collects player 0's keyboard button maps for the "Console" action, keeps the first whose
    /// actionId equals ConsoleActionId, and copies its keyCode into the console settings.
    /// </summary>
    private void UpdateConsoleKey()
    {
        KeyCode key = ReInput.players.GetPlayer(0).controllers.maps
            .ButtonMapsWithAction(ControllerType.Keyboard, "Console", true).ToList()
            .Find(x => x.actionId == ConsoleActionId).keyCode;

        DevConsole.settings.openKey = key;
        Debug.Log(key);
    }

    /// <summary>
    /// Only prints two cyan intro lines; the commands themselves are registered by AddGameCommands.
    /// </summary>
    public void AddConsoleCommands()
    {
        var options = new EntryOptions();
        options.color = Color.cyan;

        console.Log("SCP: Containment Breach - Unity. Copyright (c) 2019 by Contoso Interactive.", options);
        console.Log("Click the button to the left of the input bar to see a scrollable list of all the commands.", options);
    }

    /// <summary>
    /// Runs on GameLoadComplete. Each ActionCommand wraps a method group, and the console uses that
    /// method to build the command's name and parameter list.
    /// </summary>
    private void AddGameCommands()
    {
        console.AddCommand(new ActionCommand(GodMode));

        console.AddCommand(new ActionCommand(Sanic));

        console.AddCommand(new ActionCommand(NoClip));

        console.AddCommand(new ActionCommand(ListEntities));

        console.AddCommand(new ActionCommand<string>(SpawnRoamingEntity));

        console.AddCommand(new ActionCommand<string, bool>(SpawnRoamingEntityHere));

        console.AddCommand(new ActionCommand<string>(DespawnRoamingEntity));

        console.AddCommand(new ActionCommand(DebugMode));

        console.AddCommand(new ActionCommand(GameStats));

        console.AddCommand(new ActionCommand<string>(DoObjective));

        console.AddCommand(new ActionCommand(ListRooms));

        console.AddCommand(new ActionCommand<string>(TeleportToRoom));

        console.AddCommand(new ActionCommand(ToggleFog));

        console.AddCommand(new ActionCommand(EnableHud));

        console.AddCommand(new ActionCommand(DisableHud));

        console.AddCommand(new ActionCommand(Help));

        console.AddCommand(new ActionCommand(ActivateAnniversaryMode));

        console.AddCommand(new ActionCommand<string>(SpawnItem));

        console.AddCommand(new ActionCommand<string, int>(SpawnItems));

        console.AddCommand(new ActionCommand(ListGamestateFlags));

        console.AddCommand(new ActionCommand<string, bool>(SetGamestateFlag));

        console.AddCommand(new ActionCommand(ListItems));

        console.AddCommand(new ActionCommand(Kill));

        console.AddCommand(new ActionCommand<int>(Heal));

        console.AddCommand(new ActionCommand(EnableCutscenes));

        console.AddCommand(new ActionCommand(DisableCutscenes));

        console.AddCommand(new ActionCommand(EnableDebugLight));

        console.AddCommand(new ActionCommand(DisableDebugLight));

        console.AddCommand(new ActionCommand<string>(DisableRoamer));

        console.AddCommand(new ActionCommand<string>(EnableRoamer));

        console.AddCommand(new ActionCommand(ListRoamers));

        console.AddCommand(new ActionCommand(EnableAllRoamers));

        console.AddCommand(new ActionCommand(DisableAllRoamers));

        // The shader listing is offered only in development builds.
        if (Debug.isDebugBuild)
        {
            console.AddCommand(new ActionCommand(ListShaders));
        }
    }

    private void RemoveGameCommands()
    {
        // Removes every command the console reports, not just the ones AddGameCommands registered.
        console.RemoveCommands(console.GetCommands());
    }

    /// <summary>
    /// A count below 1 is rejected before the name lookup. Otherwise each copy is created and
    /// placed by its own GetSpotToSpawnAt call near the player, so amount 3 creates three separate
    /// pickups.
    /// </summary>
    private void SpawnItems(string name, int amount)
    {
        if (amount < 1)
        {
            console.LogWarning("Nice try ;)");
            return;
        }

        if (GameServices.pickupFactory.DoesPickupExist(name))
        {
            console.Log("Giving " + amount + " of item " + name);
            for (int i = 0; i < amount; i++)
            {
                GameServices.pickupFactory.CreateInstanceByName(name).transform.position =
                    Utilities.GetSpotToSpawnAt(Engine.player.transform);
            }
        }
        else
        {
            console.LogError("Error, pickup " + name + " not found in database.");
        }
    }

    /// <summary>
    /// Same lookup and placement as SpawnItems, for exactly one pickup.
    /// </summary>
    private void SpawnItem(string name)
    {
        if (GameServices.pickupFactory.DoesPickupExist(name))
        {
            console.Log("Giving 1 of item " + name);
            GameServices.pickupFactory.CreateInstanceByName(name).transform.position =
                Utilities.GetSpotToSpawnAt(Engine.player.transform);
        }
        else
        {
            console.LogError("Error, pickup " + name + " not found in database.");
        }
    }

    private void ListItems()
    {
        string[] items = GameServices.pickupFactory.GetPickupNames();
        for (int i = 0; i < items.Length; i++)
        {
            console.Log(items[i]);
        }
    }

    /// <summary>
    /// Flips the local godMode flag and the player's flag together; it does nothing when there is
    /// no player.
    /// </summary>
    private void GodMode()
    {
        if (Engine.player != null)
        {
            if (!godMode)
            {
                EnableGodMode();
            }
            else
            {
                console.Log("God mode disabled");
                Engine.player.godMode = false;
                godMode = false;
            }
        }
    }

    /// <summary>
    /// Assumes Engine.player is set and, unlike EnableNoClip, repeats its work even when god mode
    /// is already on.
    /// </summary>
    public void EnableGodMode()
    {
        console.Log("God mode enabled");
        Engine.player.godMode = true;
        godMode = true;
    }

    private void NoClip()
    {
        if (Engine.player != null)
        {
            if (!noclip)
            {
                EnableNoClip();
            }
            else
            {
                DisableNoClip();
            }
        }
    }

    /// <summary>
    /// The guard makes repeated calls harmless. Gravity is saved before it is zeroed, and
    /// MoveDirection is cleared so that any motion already in progress stops.
    /// </summary>
    public void EnableNoClip()
    {
        if (!noclip)
        {
            console.Log("Noclip enabled.");
            Engine.player.Mover.NoClip = true;
            Engine.player.gameObject.layer = LayerMask.NameToLayer("NoClip");
            prevGavity = Engine.player.Mover.gravity;
            Engine.player.Mover.gravity = 0;
            Engine.player.Mover.MoveDirection = Vector3.zero;
            noclip = true;
        }
    }

    /// <summary>
    /// Undoes EnableNoClip: it switches collision detection back on, returns the object to the
    /// "Player" layer and restores the saved gravity.
    /// </summary>
    public void DisableNoClip()
    {
        if (noclip)
        {
            console.Log("Noclip disabled.");
            Engine.player.Mover.NoClip = false;
            Engine.player.GetComponent<CharacterController>().detectCollisions = true;
            Engine.player.gameObject.layer = LayerMask.NameToLayer("Player");
            Engine.player.Mover.gravity = prevGavity;
            noclip = false;
        }
    }


    /// <summary>
    /// Spawn runs only when a game is in progress and the named entity exists, has a RoamingEntity
    /// component and is active in the hierarchy; each failed check only logs a warning.
    /// </summary>
    private void SpawnRoamingEntity(string entityName)
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }

        GameObject tempEntity = GameServices.entityGenerator.GetEntity(entityName);
        if (tempEntity == null)
        {
            console.LogWarning("Sorry, can't find entity " + entityName);
            return;
        }

        RoamingEntity tempRoamingEntity = tempEntity.GetComponent<RoamingEntity>();

        if (tempRoamingEntity != null)
        {
            if (tempRoamingEntity.gameObject.activeInHierarchy)
            {
                tempRoamingEntity.Spawn();
                console.Log("Spawning " + entityName);
            }
            else
            {
                console.LogWarning("Warning, entity " + entityName + " is not active. " +
                                   "Please enable that entity before trying to spawn it.");
            }
        }
        else
        {
            console.LogWarning("Sorry, can't find entity " + entityName);
        }
    }

    /// <summary>
    /// Spawn is called only when callSpawnFunc is set; otherwise the entity is only moved.
    /// </summary>
    private void SpawnRoamingEntityHere(string entityName, bool callSpawnFunc = false)
    {
        // Unlike SpawnRoamingEntity, there is no game-in-progress check here; the placement uses
        // the active A* graph and the player's transform.
        GameObject tempEntity = GameServices.entityGenerator.GetEntity(entityName);
        RoamingEntity tempRoamingEntity = tempEntity != null ? tempEntity.GetComponent<RoamingEntity>() : null;
        if (tempRoamingEntity != null)
        {
            if (tempRoamingEntity.gameObject.activeInHierarchy)
            {
                if (callSpawnFunc) tempRoamingEntity.GetComponent<RoamingEntity>().Spawn();
                // Moved after Spawn, so this position replaces wherever Spawn placed the entity.
                // The target is a random point on the walkable node nearest to one unit in
                // front of the player.
                tempRoamingEntity.transform.position =
                    AstarPath.active.GetNearest(Engine.player.transform.position + Engine.player.transform.forward, Pathfinding.NNConstraint.Default).node
                        .RandomPointOnSurface();
                console.Log("Spawning " + entityName);
            }
            else
            {
                console.LogWarning("Warning, entity " + entityName + " is not active. " +
                                   "Please enable that entity before trying to spawn it.");
            }
        }
        else
        {
            console.LogWarning("Sorry, can't find entity " + entityName);
        }
    }

    /// <summary>
    /// Uses the same lookup chain as SpawnRoamingEntityHere, and Despawn runs only on an entity
    /// whose object is active.
    /// </summary>
    private void DespawnRoamingEntity(string entityName)
    {
        GameObject tempEntity = GameServices.entityGenerator.GetEntity(entityName);
        RoamingEntity tempRoamingEntity = tempEntity != null ? tempEntity.GetComponent<RoamingEntity>() : null;
        if (tempRoamingEntity != null)
        {
            if (tempRoamingEntity.gameObject.activeInHierarchy)
            {
                tempRoamingEntity.Despawn();
                console.Log(string.Format("Despawning {0}", entityName));
            }
            else
            {
                console.LogWarning(string.Format("Warning, entity {0} is on an inactive gameobject. " +
                                                 "Please enable that entity's gameObject before trying to despawn it.",
                    entityName));
            }
        }
        else
        {
            console.LogWarning(string.Format("Sorry, can't find entity {0}", entityName));
        }
    }

    /// <summary>
    /// Prints every name the entity generator reports, and only while a game is running.
    /// </summary>
    private void ListEntities()
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }

        List<string> entityNames = GameServices.entityGenerator.GetEntityNames();
        for (int i = 0; i < entityNames.Count; i++)
        {
            console.Log(entityNames[i]);
        }
    }

    /// <summary>
    /// Builds the sprint effect once: an additive modifier of 100 on the stat named "SprintSpeed",
    /// which Start applies and Stop removes.
    /// </summary>
    private void CreateSanicEffect()
    {
        sanicAction = ScriptableObject.CreateInstance<ModifyStatEffect>();
        sanicAction.statModifier = new FloatModifier(100, ModifierType.add);
        sanicAction.statName = nameof(ICharacter.SprintSpeed);
    }

    /// <summary>
    /// Reads sanicMode from the player, so the toggle follows the player's flag even if other code
    /// changed it.
    /// </summary>
    private void Sanic()
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }
        
        if (Engine.player != null)
        {
            if (!sanicMode)
            {
                EnableSanic();
            }
            else
            {
                console.Log("Sloooooooooooooooooow down");
                sanicAction.Stop();
                sanicMode = false;
            }
        }
    }

    /// <summary>
    /// Needs CreateSanicEffect to have run first. The guard keeps Start from being applied twice
    /// while sprint mode is already on.
    /// </summary>
    public void EnableSanic()
    {
        if (!sanicMode)
        {
            console.Log("Gotta go fast.");
            sanicAction.Start();
            sanicMode = true;
        }
    }

    /// <summary>
    /// Toggles each mode on its own, so the two can end up opposite: with noclip on and sprint off,
    /// one call turns noclip off and sprint on.
    /// </summary>
    private void DebugMode()
    {
        Sanic();
        NoClip();
        debug = !debug;
    }

    /// <summary>
    /// The first call turns fog off and extends the view distance, and the second restores both; it
    /// assumes a player exists.
    /// </summary>
    private void ToggleFog()
    {
        if (debugViewToggled)
        {
            RenderSettings.fog = true;
            Engine.player.PlayerCamera.DisableDebugView();
        }
        else
        {
            RenderSettings.fog = false;
            Engine.player.PlayerCamera.SetDebugViewDistance();
        }
        debugViewToggled = !debugViewToggled;
    }

    /// <summary>
    /// Prints the player name and world seed from the current game parameters.
    /// </summary>
    private void GameStats()
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }
        
        console.Log("Player name: " + GameServices.gameLoader.GameParams.playerName);
        console.Log("Game seed: " + GameServices.gameLoader.GameParams.gameSeed);
    }

    /// <summary>
    /// Broadcasts the completion with the typed name as is; no check is made that such an objective
    /// exists.
    /// </summary>
    private void DoObjective(string objectiveName)
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }
        
        console.Log("Doing objective: " + objectiveName);
        Messenger.Broadcast(QuestEvents.ObjectiveCompleted, objectiveName);
    }

    /// <summary>
    /// Works only on radial grid maps, and casts every room in the map to RoomPrefab to read its
    /// name.
    /// </summary>
    private void ListRooms()
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }
        
        GeneratedRadialGridMap grgm = Engine.world.currentMap.generatedMap as GeneratedRadialGridMap;
        if (grgm == null)
        {
            console.Log("Error; player not currently in a GeneratedRadialGridMap");
            return;
        }

        List<string> rooms = grgm.allRooms.Select(x => ((RoomPrefab) x).roomInstance.roomData.roomName).ToList();

        console.Log("Current map rooms:");
        for (int i = 0; i < rooms.Count; i++)
        {
            console.Log(rooms[i]);
        }
    }

    /// <summary>
    /// Teleports the player to the first room whose name matches. The room's local teleport point
    /// is rotated by the room's angle and moved to the room's world position. It is then raised by
    /// half the player height plus 0.05, so with a Height of 2 the y value rises by 1.05.
    /// </summary>
    private void TeleportToRoom(string roomName)
    {
        if (!Engine.GameInProgress)
        {
            console.LogWarning("Game is not in progress");
            return;
        }
        
        GeneratedRadialGridMap grgm = Engine.world.currentMap.generatedMap as GeneratedRadialGridMap;

        if (grgm == null)
        {
            console.Log("Error; player not currently in a GeneratedRadialGridMap");
            return;
        }

        List<RoomPrefab> roomsMatchingName = grgm.GetInstancesOfRoomMatchingName(roomName);
        if (roomsMatchingName.Count == 0)
        {
            console.LogError("Error, room with name '" + roomName + "' does not exist.");
            return;
        }

        RoomPrefab room = roomsMatchingName[0];

        Vector3 teleportPos = room.roomInstance.roomData.teleportPos;
        teleportPos = Utilities.RotateObjectAroundRoom(teleportPos, room.rotateAngle);
        teleportPos += room.transform.position;
        teleportPos.y += Engine.player.Mover.Height / 2 + .05f;

        Engine.player.transform.position = teleportPos;

        // If noclip is enabled or precombine is already generated, we don't have to bother with the wait.
        if (noclip || room.precombineEnabled)
            return;

        // Otherwise, enable noclip until the precombine generates.
        Timing.RunCoroutine(_WaitForRoomToLoadAfterTeleport(room));
    }

    /// <summary>
    /// Waits one frame, then keeps noclip on and checks the room's precombine flag once per frame.
    /// Noclip is released when the flag is set, so gravity and collisions stay off while the room
    /// is not ready.
    /// </summary>
    private IEnumerator<float> _WaitForRoomToLoadAfterTeleport(RoomPrefab room)
    {
        yield return Timing.WaitForOneFrame;

        EnableNoClip();

        while (!room.precombineEnabled)
        {
            yield return Timing.WaitForOneFrame;
        }

        // If noclip was already switched off by hand during the wait, the guard in DisableNoClip
        // makes this do nothing.
        DisableNoClip();
    }

    /// <summary>
    /// Silently does nothing when no game is running; DisableHud behaves the same way.
    /// </summary>
    private void EnableHud()
    {
        if (!Engine.GameInProgress)
        {
            return;
        }
        
        GameServices.ui.hud.Show(true);
    }

    private void DisableHud()
    {
        if (!Engine.GameInProgress)
        {
            return;
        }
        
        GameServices.ui.hud.Hide();
    }

    /// <summary>
    /// Prints the signature of every registered command, including those the console itself
    /// provides.
    /// </summary>
    private void Help()
    {
        Command[] commands = console.GetCommands();
        for (int i = 0; i < commands.Length; i++)
        {
            console.Log(commands[i].signature.ToString());
        }
    }

    /// <summary>
    /// Only broadcasts the event; whatever reacts to it lives with its listeners.
    /// </summary>
    private void ActivateAnniversaryMode()
    {
        Messenger.Broadcast(SCPEvents.anniversaryWeekActivated);
    }

    private void ListGamestateFlags()
    {
        var flags = GameServices.stateStore.GetBoolFlagNames();
        for (int i = 0; i < flags.Count; i++)
        {
            console.Log(flags[i]);
        }
    }

    /// <summary>
    /// The name is passed straight to the store without being checked against the names
    /// ListGamestateFlags shows.
    /// </summary>
    private void SetGamestateFlag(string flag, bool value)
    {
        console.Log("Setting " + flag + " to " + value, new EntryOptions() {color = Color.cyan});
        GameServices.stateStore.SetBool(flag, value);
    }

    private void ListShaders()
    {
        var shaders = Resources.FindObjectsOfTypeAll<Shader>();
        for (int i = 0; i < shaders.Length; i++)
        {
            console.Log(shaders[i].name);
        }
    }

    public void LogMessage(string message)
    {
        console.Log(message);
    }

    public void LogDebug(string message)
    {
        // Orange text (255, 165, 0) sets debug lines apart from normal log entries.
        var options = new EntryOptions {color = new Color32(255, 165, 0, 255)};
        console.Log(message, options);
    }

    private void Kill()
    {
        // Kills the player at once, passing freshly constructed data to InstaKill.
        Engine.player.InstaKill(new AttackerData());
    }

    /// <summary>
    /// Passes the amount straight to the player's Heal, with 100 as the default.
    /// </summary>
    private void Heal(int amount = 100)
    {
        Engine.player.Heal(amount);
    }

    private void EnableCutscenes()
    {
        GameServices.cutsceneManager.EnableCutscenes();
        LogMessage("Cutscenes enabled.");
    }

    private void DisableCutscenes()
    {
        GameServices.cutsceneManager.DisableCutscenes();
        LogMessage("Cutscenes disabled.");
    }

    /// <summary>
    /// The field check stops a second Light from being added to the player.
    /// </summary>
    private void EnableDebugLight()
    {
        if (debugLight == null)
        {
            debugLight = Engine.player.gameObject.AddComponent<Light>();
        }
    }

    private void DisableDebugLight()
    {
        if (debugLight != null)
        {
            // Once Unity has destroyed the component, the field compares equal to null, so
            // EnableDebugLight can add a new light later.
            Destroy(debugLight);
        }
    }

    #region Roamer Command Functions
    
    /// <summary>
    /// Simply prints all roaming entities currently loaded in the game.
    /// </summary>
    private void ListRoamers()
    {
        console.Log("Listing currently spawned roamers:", new EntryOptions
        {
            color = Color.cyan
        });
        
        foreach (RoamingEntity roamer in GameServices.entityGenerator.roamingEntities)
        {
            console.Log($"{roamer.roamerName} | Active: {roamer.roamerIsEnabled}");
        }
    }

    /// <summary>
    /// Enables the roamer with the given name.
    /// </summary>
    private void EnableRoamer(string roamerName)
    {
        if (ToggleRoamer(roamerName, true))
        {
            console.Log($"{roamerName} has been enabled and will begin to spawn as a roamer.");
        }
    }

    /// <summary>
    /// Disables the roamer with the given name.
    /// </summary>
    private void DisableRoamer(string roamerName)
    {
        if (ToggleRoamer(roamerName, false))
        {
            console.Log($"{roamerName} has been disabled and despawned and will no longer spawn automatically.");
        }
    }

    /// <summary>
    /// Enables or disables the roamer with the given name. Returns false if no such roamer exists.
    /// </summary>
    private bool ToggleRoamer(string roamerName, bool canRoam)
    {
        // The first roamer whose name matches exactly, using ordinal and case-sensitive
        // comparison, is the one that changes.
        RoamingEntity roamer = GameServices.entityGenerator.roamingEntities.FirstOrDefault(x => x.roamerName.Equals(roamerName));

        if (roamer == null)
        {
            console.LogError($"Cannot find a roaming entity with name {roamerName}");
            return false;
        }

        if (canRoam)
        {
            roamer.Enable();
        }
        else
        {
            roamer.Disable();
        }
        return true;
    }

    /// <summary>
    /// Disables every roaming entity.
    /// </summary>
    private void DisableAllRoamers()
    {
        foreach (RoamingEntity roamer in GameServices.entityGenerator.roamingEntities)
        {
            roamer.Disable();
        }
    }
    
    /// <summary>
    /// Enables every roaming entity.
    /// </summary>
    private void EnableAllRoamers()
    {
        foreach (RoamingEntity roamer in GameServices.entityGenerator.roamingEntities)
        {
            roamer.Enable();
        }
    }
    
    #endregion
}
