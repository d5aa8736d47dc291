using System.Collections.Generic;
using GALRANIA.GameData;
using GALRANIA.Messages;
using SickDev.DevConsole;
using UnityEngine;
using Xunit;

/// <summary>
/// Game-state flags and variables: the per-game store filled from the game-state database once the assets are
/// loaded, set from the console, broadcast on change, and saved and loaded; and objectives completed from the console.
/// </summary>
public class GameStateTests : ItemsInPlayTest
{
    [Fact]
    public void TheConsoleSetsADatabaseFlagWhichIsBroadcastSavedAndLoaded()
    {
        StateVariable<bool> asset = Variable("teslaGatesTurnedOff", false);
        LoadVariables(new List<StateVariable<bool>> { asset }, new List<StateVariable<int>> { Variable("1176uses", 0) });
        var changed = new List<string>();
        Messenger.AddListener<string>(GameEvents.GameVariableChanged, changed.Add);
        var objectives = new List<string>();
        Messenger.AddListener<string>(QuestEvents.ObjectiveCompleted, objectives.Add);
        var loaderObject = new GameObject("GameLoader");
        loaderObject.SetActive(false);
        GameServices.gameLoader = Set(loaderObject.AddComponent<GALRANIA.SaveLoad.GameLoader>(), "gameParams", new GameParams());
        BindConsoleKey();
        GameServices.console = new GameObject("Console").AddComponent<SCPConsole>();
        UnityPlayer.Step(2);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        GameStateStore store = GameServices.stateStore;

        DevConsole.singleton.ExecuteCommand("SetGamestateFlag teslaGatesTurnedOff true");
        DevConsole.singleton.ExecuteCommand("SetGamestateFlag noSuchFlag true");
        DevConsole.singleton.ExecuteCommand("DoObjective ventRoom");

        Assert.True(store.GetBool("teslaGatesTurnedOff").Get());
        Assert.False(asset.Get());
        Assert.Null(store.GetBool("noSuchFlag"));
        Assert.Equal(new[] { "teslaGatesTurnedOff" }, changed);
        Assert.Equal(new[] { "ventRoom" }, objectives);

        store.Save("save.es3");
        store.SetBool("teslaGatesTurnedOff", false);
        store.SetInt("1176uses", 3);
        store.Load("save.es3");
        Assert.True(store.GetBool("teslaGatesTurnedOff").Get());
        Assert.Equal(0, store.GetInt("1176uses").Get());
    }
}
