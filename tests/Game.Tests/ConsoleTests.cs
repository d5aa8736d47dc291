/*
 * Drives the developer console the way a player would, through a console-key helper that presses
 * and releases the key across frames. One test checks that a command is refused until the game
 * load completes and then toggles god mode. The others check that opening the console pauses an
 * active game and closing it resumes play, while a game already paused before opening stays
 * paused.
 */
using System.Linq;
using GALRANIA.Messages;
using SickDev.DevConsole;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer console: commands typed once a game has loaded run on the game, and opening the console pauses a
/// running game until it closes.
/// </summary>
public class ConsoleTests : GameTest
{
    /// <summary>
    /// Text of the newest console entry, which is where each command's reply lands.
    /// </summary>
    private static string LastEntry => DevConsole.singleton.entries.Last().text;

    /// <summary>
    /// Holds the back-quote key down for one step and releases it on the next, so the console sees
    /// a whole press and release.
    /// </summary>
    private static void PressConsoleKey()
    {
        Input.SetKey(KeyCode.BackQuote, true);
        UnityPlayer.Step();
        Input.SetKey(KeyCode.BackQuote, false);
        UnityPlayer.Step();
    }

    [Fact]
    public void TypedCommandsRunOnTheGameOnceItHasLoaded()
    {
        BindConsoleKey();
        new GameObject("Engine").AddComponent<SCPConsole>();
        var playerObject = new GameObject("Player");
        playerObject.SetActive(false);
        Engine.player = playerObject.AddComponent<Player>();
        UnityPlayer.Step();

        // Before GameLoadComplete the command is not available, so the console reports it as not
        // found.
        DevConsole.singleton.ExecuteCommand("GodMode");
        Assert.Equal("Command \"GodMode\" not found", LastEntry);

        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        // The lower-case name still runs the command, so command names match regardless of case.
        DevConsole.singleton.ExecuteCommand("godmode");
        Assert.True(Engine.player.godMode);
        Assert.Equal("God mode enabled", LastEntry);

        DevConsole.singleton.ExecuteCommand("GodMode");
        Assert.False(Engine.player.godMode);
        Assert.Equal("God mode disabled", LastEntry);
    }

    [Fact]
    public void OpeningTheConsolePausesTheGameAndClosingItResumes()
    {
        BootEngine();
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);

        PressConsoleKey();
        Assert.True(DevConsole.singleton.isOpen);
        Assert.True(Engine.consoleActivated);
        Assert.True(Engine.GamePaused);
        Assert.Equal(0, Time.timeScale);

        PressConsoleKey();
        Assert.False(Engine.consoleActivated);
        Assert.Equal(GameState.active, Engine.GameState);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AGamePausedBeforeTheConsoleOpenedStaysPausedWhenItCloses()
    {
        BootEngine();
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        // Paused by the game before the console opens; opening and closing the console must leave
        // that pause in place.
        Engine.PauseGame();

        PressConsoleKey();
        PressConsoleKey();

        Assert.False(Engine.consoleActivated);
        Assert.True(Engine.GamePaused);
        Assert.Equal(0, Time.timeScale);
    }
}
