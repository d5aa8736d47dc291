/*
 * Drives the map-viewer tool end to end through a stepped player. An inactive Engine object gets
 * its Discord controller and input child before it wakes, and the menu loads. The tools button
 * then swaps the menu for the MapViewer scene, and input values fed each step move and turn a
 * MapNavigator until UnloadMapViewer brings the menu back.
 */
using GALRANIA.Integration.Discord;
using GALRANIA.Movement;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The job "tools: map viewer": the tools screen's button swaps the menu scenes for the MapViewer scene, whose
/// MapNavigator flies its camera from the keyboard and mouse, and closing the viewer brings the menu back.
/// </summary>
public class MapViewerTests : GameTest
{
    /// <summary>
    /// The three scenes that make up the menu: opening the viewer must unload every one of them,
    /// and closing it must load them all again.
    /// </summary>
    private static readonly string[] menuScenes = { SceneLoader.MENU_SCENE, SceneLoader.GAME_SCENE, SceneLoader.OPTIONS_SCENE };

    private static bool Loaded(string scene)
    {
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    [Fact]
    public void TheMapViewerReplacesTheMenuAndFliesItsCameraUntilClosed()
    {
        var engineObject = new GameObject("Engine");
        // Kept inactive so Engine wakes only after the Discord controller and the input child are
        // attached.
        engineObject.SetActive(false);
        var engine = engineObject.AddComponent<Engine>();
        Set(engine, "discordController", engineObject.AddComponent<DiscordController>());
        new GameObject("InputController").AddComponent<InputController>().transform.SetParent(engineObject.transform);
        BindConsoleKey();
        engineObject.SetActive(true);
        // Allows up to 100 steps for the engine to reach the game scene before the tools button is
        // pressed.
        Assert.True(UnityPlayer.StepUntil(() => SceneManager.GetActiveScene().name == SceneLoader.GAME_SCENE, 100));

        new GameObject("ToolsScreen").AddComponent<ToolsScreen>().MapViewerButton();

        Assert.True(UnityPlayer.StepUntil(() => Loaded("MapViewer"), 10));
        // The predicate form passes only when none of the menu scenes is still loaded.
        Assert.DoesNotContain(menuScenes, Loaded);

        // The MapViewer scene's objects: an event system and the navigator flying a camera.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("MapViewer"));
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var navigator = new GameObject("MapNavigator").AddComponent<MapNavigator>();
        navigator.cam = new GameObject("Camera").AddComponent<Camera>();
        navigator.cam.transform.SetParent(navigator.transform);
        navigator.camLook = new MouseLook();
        // One step so the new objects run their start-up before any input arrives.
        UnityPlayer.Step();

        Input.SetAxis("Horizontal", 1f);
        Input.SetAxis("Vertical", -1f);
        Input.SetKey(KeyCode.Q, true);
        UnityPlayer.Step(5);
        // Five steps with +1 horizontal, -1 vertical and Q held are expected to end at (5, 5, -5),
        // one unit per axis per step.
        Assert.Equal(new Vector3(5f, 5f, -5f), navigator.transform.position);

        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        Input.SetKey(KeyCode.Q, false);
        Input.SetKey(KeyCode.Space, true);
        Input.SetKey(KeyCode.Mouse1, true);
        ReInput.players.GetPlayer(0).SetAxis("Look Horizontal", 50f, ControllerType.Mouse);
        ReInput.players.GetPlayer(0).SetAxis("Look Vertical", 20f, ControllerType.Mouse);
        UnityPlayer.Step();
        // With Space held, the navigator is expected back at the origin within this single step.
        Assert.Equal(Vector3.zero, navigator.transform.position);
        // The navigator turns; the camera pitches on it, without roll.
        Assert.Equal(0f, Vector3.Distance(new Vector3(0f, 10f, 0f), navigator.transform.eulerAngles), 3);
        // A pitch of -4 reads back as 356 because localEulerAngles wraps into 0–360, and precision
        // 3 compares the distance to three decimals.
        Assert.Equal(0f, Vector3.Distance(new Vector3(356f, 0f, 0f), navigator.cam.transform.localEulerAngles), 3);

        Engine.UnloadMapViewer();

        Assert.True(UnityPlayer.StepUntil(() => System.Array.TrueForAll(menuScenes, Loaded), 100));
        Assert.False(Loaded("MapViewer"));
        // Unity's overloaded == reports a destroyed object as null, so this checks that the
        // navigator went away with its scene.
        Assert.True(navigator == null);
        Assert.Equal(GameState.menu, Engine.GameState);
    }
}
