/*
 * Boots the engine through BootEngine and checks the result. The game state must be menu, the
 * menu, game and options scenes must be loaded, the audio, cutscene and console services must live
 * on the engine object, Engine must hold the child's InputController, and the console's help entry
 * must have been written.
 */
using GALRANIA.Movement;
using SickDev.DevConsole;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The job "start the game": the boot scene's objects go through Engine, GameServices and SceneLoader to the menu.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void BootReachesTheMenuWithTheScenesAndServices()
    {
        GameObject engineObject = BootEngine();
        GameObject inputObject = engineObject.GetComponentInChildren<InputController>().gameObject;

        Assert.Equal(GameState.menu, Engine.GameState);
        foreach (string scene in new[] { SceneLoader.MENU_SCENE, SceneLoader.GAME_SCENE, SceneLoader.OPTIONS_SCENE })
        {
            // The scene name is passed as the failure message, so a failing run says which scene
            // did not load.
            Assert.True(SceneManager.GetSceneByName(scene).isLoaded, scene);
        }
        Assert.Same(engineObject, GameServices.audioController.gameObject);
        Assert.Same(engineObject, GameServices.cutsceneManager.gameObject);
        Assert.Same(engineObject, GameServices.console.gameObject);
        Assert.Same(inputObject.GetComponent<InputController>(), Engine.playerInput);
        Assert.Contains(DevConsole.singleton.entries, entry => entry.text.StartsWith("Click the button to the left of the input bar"));
    }
}
