using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Settings;
using GALRANIA.UI;
using Tayx.Graphy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The in-game HUD during play: its bars follow the player, it shows the blink bar while the blink
/// system runs, hides on death, and shows the crosshair as the settings and zone titles say.
/// </summary>
public class HudTests : GameTest
{
    private readonly GameObject hud;

    public HudTests()
    {
        SetGameState(GameState.active);
        hud = new GameObject("HUD", typeof(RectTransform));
        hud.SetActive(false);
    }

    public override void Dispose()
    {
        Engine.settings = null;
        base.Dispose();
    }

    private T Child<T>(string name) where T : Component
    {
        var child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(hud.transform);
        return child.AddComponent<T>();
    }

    private T Bar<T>(string name, params Graphic[] graphics) where T : StatBar
    {
        T bar = Child<T>(name);
        Set(bar, "statBarSlider", bar.gameObject.AddComponent<Slider>());
        return Set(bar, "_childrenGraphics", graphics);
    }

    private static float Fill(StatBar bar)
    {
        return ((Slider)Get(bar, "statBarSlider")).value;
    }

    [Fact]
    public void TheBarsAndTheStanceIconFollowThePlayer()
    {
        Player player = PlayerTests.NewPlayer();
        HealthBar health = Bar<HealthBar>("HealthBar");
        health.healthText = Child<TextMeshProUGUI>("HealthText");
        health.flashOnDamage = Child<Image>("Flash");
        health.healthBarRectTransform = (RectTransform)health.transform;
        SprintMeter sprint = Bar<SprintMeter>("SprintMeter");
        var icons = Child<PlayerStatusIcons>("StatusIcons");
        icons.crouchImage = Child<Image>("CrouchIcon").gameObject;
        hud.SetActive(true);
        Assert.Equal("<b><alpha=#FF>100</b><alpha=#99>/100", health.healthText.text);
        Assert.False(icons.crouchImage.activeSelf);

        player.Attack(30f, null);
        Assert.Equal("<b><alpha=#FF>70</b><alpha=#99>/100", health.healthText.text);
        player.BuffHealth(20f);
        player.Mover.runIntent = true;
        player.Mover.MoveDirection = Vector3.forward;
        player.Mover.ChangeStance();
        UnityPlayer.Step(100);

        Assert.Equal("<b><alpha=#FF>70</b><alpha=#99>/120", health.healthText.text);
        Assert.Equal(70f / 120f, Fill(health), 3);
        Assert.Equal(32f + 120f * 3.52f, health.healthBarRectTransform.sizeDelta.x, 2);
        Assert.True(icons.crouchImage.activeSelf);
        Assert.Equal(1f, Fill(sprint), 3); // no running while crouched
        player.Mover.ChangeStance();
        UnityPlayer.Step(100);
        Assert.False(icons.crouchImage.activeSelf);
        Assert.Equal(player.sprintTimer / player.maxSprintTime, Fill(sprint), 2);
        Assert.InRange(Fill(sprint), 0.6f, 0.75f);
    }

    [Fact]
    public void TheBlinkBarShowsWhileTheBlinkSystemRunsAndTheHUDHidesOnDeath()
    {
        Player player = PlayerTests.NewPlayer();
        Set(player.playerBlink, "_blinkSystemDuration", 1f);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Image blinkFill = Child<Image>("BlinkFill");
        blinkFill.enabled = false;
        var canvas = Child<Canvas>("HUDCanvas");
        var hints = Child<Canvas>("HintCanvas");
        var graphy = Child<GraphyManager>("Graphy");
        var playerHUD = Child<PlayerHUD>("PlayerHUD");
        BlinkBar blinkBar = Bar<BlinkBar>("BlinkBar", blinkFill);
        Set(playerHUD, "_thisCanvas", canvas);
        Set(playerHUD, "_hintCanvas", hints);
        Set(playerHUD, "_graphyManager", graphy);
        Set(playerHUD, "_blinkBar", blinkBar);
        hud.SetActive(true);

        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        UnityPlayer.Step(50);
        Assert.True(blinkFill.enabled);
        Assert.Equal(1f, blinkFill.color.a);
        Assert.Equal(player.playerBlink.timeUntilBlink / 8f, Fill(blinkBar), 2);
        Assert.True(UnityPlayer.StepUntil(() => !player.playerBlink.blinkSystemActive, 600));
        UnityPlayer.Step(30);
        Assert.False(blinkFill.enabled);
        Assert.True(canvas.gameObject.activeSelf);

        player.InstaKill(null);

        Assert.False(canvas.gameObject.activeSelf);
        Assert.False(hints.gameObject.activeSelf);
    }

    [Fact]
    public void TheCrosshairFollowsTheSettingAndStaysHiddenWhileAZoneTitlePlays()
    {
        var settings = new GameObject("Settings");
        settings.SetActive(false);
        Engine.settings = settings.AddComponent<SettingsLoader>();
        Engine.settings.generalSettings = new GeneralSettings(null);
        var zone = Child<ZoneTransition>("ZoneTransition");
        Set(zone, "_transitionSound", new SoundEventData());
        Set(zone, "_zoneText", Child<TextMeshProUGUI>("ZoneText"));
        Set(zone, "_areaText", Child<TextMeshProUGUI>("AreaText"));
        Set(zone, "_animations", new List<Animancer.ClipState.Transition>());
        TextMeshProUGUI mark = Child<TextMeshProUGUI>("Crosshair");
        var crosshair = Child<InGameCrosshair>("InGameCrosshair");
        Set(crosshair, "_crosshair", mark.gameObject);
        Set(crosshair, "_zonetransition", zone);
        var playerHUD = Child<PlayerHUD>("PlayerHUD");
        Set(playerHUD, "_thisCanvas", Child<Canvas>("HUDCanvas"));
        Set(playerHUD, "_inGameCrosshair", crosshair);
        Set(hud.AddComponent<GameUI>(), "_hud", playerHUD);
        hud.SetActive(true);
        Assert.True(mark.gameObject.activeSelf);

        Engine.settings.generalSettings.crosshairColorRed = 0.5f;
        Assert.Equal(new Color(0.5f, 1f, 1f, 1f), mark.color);

        Engine.settings.generalSettings.crosshairIsToggled = false;
        Assert.False(mark.gameObject.activeSelf);
        zone.PlayWithDelay(0.5f, "Light Containment Zone", "Storage");
        UnityPlayer.Step();
        Engine.settings.generalSettings.crosshairIsToggled = true;
        Assert.False(mark.gameObject.activeSelf); // wanted again, but the zone title is playing
        UnityPlayer.Step(60);
        Assert.Equal("Light Containment Zone", ((TMP_Text)Get(zone, "_zoneText")).text);
        Assert.True(mark.gameObject.activeSelf);

        zone.PlayWithDelay(0.5f, "Heavy Containment Zone", "");
        UnityPlayer.Step(2);
        Assert.False(mark.gameObject.activeSelf);
        UnityPlayer.Step(60);
        Assert.True(mark.gameObject.activeSelf);
    }
}
