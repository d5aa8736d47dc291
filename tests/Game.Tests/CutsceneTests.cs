/*
 * Builds a game scene in code: a loader marked as a new game, a cutscene manager, settings, and
 * cutscene and HUD canvases wired into the UI components by field name. Each test then starts the
 * game and watches which canvas is active and the order of the cutscene begin and end broadcasts.
 * One test plays the intro to its end before the HUD appears. The other disables cutscenes first
 * and expects the HUD at once with nothing broadcast.
 */
using System.Collections.Generic;
using GALRANIA.Cutscenes;
using GALRANIA.Messages;
using GALRANIA.SaveLoad;
using GALRANIA.Settings;
using GALRANIA.UI;
using Tayx.Graphy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The intro: a new game that starts playing with cutscenes enabled wakes the player behind the
/// cutscene canvas, broadcasting the cutscene's begin and end, and only then shows the HUD.
/// </summary>
public class CutsceneTests : GameTest
{
    /// <summary>
    /// Collects "begin" and "end" in the order the cutscene events arrive, so the tests can compare
    /// the exact sequence.
    /// </summary>
    private readonly List<string> broadcasts = new List<string>();
    private readonly CutsceneManager manager;
    private readonly Canvas cutsceneCanvas;
    private readonly Canvas hudCanvas;

    public CutsceneTests()
    {
        var engine = new GameObject("Engine");
        // Writes true into the loader's new-game property through its field, since the intro test
        // depends on a new game.
        GameServices.gameLoader = Set(engine.AddComponent<GameLoader>(), "<isNewGame>k__BackingField", true);
        GameServices.cutsceneManager = manager = engine.AddComponent<CutsceneManager>();
        var settings = new GameObject("Settings");
        settings.SetActive(false);
        Engine.settings = settings.AddComponent<SettingsLoader>();
        Engine.settings.generalSettings = new GeneralSettings(null);

        // The game scene's UI, inactive until its fields are filled, as a scene loads it.
        var ui = new GameObject("GameUI");
        ui.SetActive(false);
        cutsceneCanvas = NewCanvas("CutsceneCanvas");
        var eyes = Set(ui.AddComponent<CutsceneEyesOverlay>(), "_overlayImage", ui.AddComponent<Image>());
        var cutscene = Set(ui.AddComponent<CutsceneCanvas>(), "_canvas", cutsceneCanvas);
        Set(cutscene, "_eyesOverlay", eyes);
        var blinkBar = new GameObject("BlinkBar");
        blinkBar.SetActive(false);
        hudCanvas = NewCanvas("HUDCanvas");
        var hud = Set(ui.AddComponent<PlayerHUD>(), "_thisCanvas", hudCanvas);
        Set(hud, "_hintCanvas", NewCanvas("HintCanvas"));
        Set(hud, "_graphyManager", ui.AddComponent<GraphyManager>());
        Set(hud, "_blinkBar", Set(blinkBar.AddComponent<BlinkBar>(), "_childrenGraphics", new Graphic[0]));
        var gameUI = Set(ui.AddComponent<GameUI>(), "_hud", hud);
        Set(gameUI, "_cutsceneCanvas", cutscene);
        // Activated only after every field is filled, so the components wake with their references
        // already in place.
        ui.SetActive(true);

        Messenger.AddListener(GameEvents.OnCutsceneBegin, () => broadcasts.Add("begin"));
        Messenger.AddListener(GameEvents.OnCutsceneEnd, () => broadcasts.Add("end"));
    }

    /// <summary>
    /// Each canvas starts inactive, so the asserts can tell which ones the game switched on.
    /// </summary>
    private static Canvas NewCanvas(string name)
    {
        var canvas = new GameObject(name).AddComponent<Canvas>();
        canvas.gameObject.SetActive(false);
        return canvas;
    }

    [Fact]
    public void NewGameWithCutscenesEnabledPlaysTheIntroThenShowsTheHUD()
    {
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        // Five frames are enough for the cutscene to begin but far short of its end, so only
        // "begin" is expected and the HUD is still hidden.
        UnityPlayer.Step(5);

        Assert.Equal(new[] { "begin" }, broadcasts);
        Assert.True(cutsceneCanvas.gameObject.activeSelf);
        Assert.False(hudCanvas.gameObject.activeSelf);

        // Steps up to 1000 frames until the end broadcast arrives; the time check after it pins
        // the cutscene's total length.
        Assert.True(UnityPlayer.StepUntil(() => broadcasts.Count == 2, 1000));
        Assert.Equal(new[] { "begin", "end" }, broadcasts);
        Assert.InRange(Time.time, 8.8f, 8.9f); // the eyes half open, shut, stay shut and open, each over its time
        Assert.False(cutsceneCanvas.gameObject.activeSelf);
        Assert.True(hudCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void WithCutscenesDisabledNoIntroPlaysAndTheHUDShowsAtOnce()
    {
        manager.DisableCutscenes();

        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        // Runs 500 frames, so any intro that had started would have broadcast its begin by now.
        UnityPlayer.Step(500);

        Assert.False(manager.cutscenesEnabled);
        Assert.Empty(broadcasts);
        Assert.False(cutsceneCanvas.gameObject.activeSelf);
        Assert.True(hudCanvas.gameObject.activeSelf);
    }
}
