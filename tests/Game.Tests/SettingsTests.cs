using System.Collections.Generic;
using System.IO;
using FMODUnity;
using GALRANIA.Movement;
using GALRANIA.Settings;
using UnityEngine;
using Xunit;

/// <summary>
/// The options: settings changed and saved go to Config/settings.ini, and the next start reads them back and applies
/// them (FMOD buses, MouseLook, video values); a file that cannot be read falls back to the defaults.
/// </summary>
public class SettingsTests : GameTest
{
    private string IniPath => Path.Combine(dataPath, "Config", "settings.ini");

    /// <summary>The engine object as the scene holds it: Engine.Awake has found its SettingsLoader and input before they wake.</summary>
    private static SettingsLoader StartEngineSettings()
    {
        QualitySettings.names = new[] { "Very Low", "Low", "Medium", "Moderate (2GB+ video memory)", "Very High", "Ultra" };
        var engine = new GameObject("Engine");
        engine.SetActive(false);
        Engine.playerInput = engine.AddComponent<InputController>();
        Engine.settings = engine.AddComponent<SettingsLoader>();
        var lowTextures = Set(Set(new TextureQualitySettings(), "_qualityLevel", QualityLevels.low), "_textureQuality", 1);
        Set(Engine.settings, "_settingsMap", Set(ScriptableObject.CreateInstance<QualitySettingsMap>(), "_textureLevels", new List<TextureQualitySettings> { lowTextures }));
        engine.SetActive(true);
        return Engine.settings;
    }

    private static float BusVolume(string path)
    {
        RuntimeManager.GetBus(path).getVolume(out float volume);
        return volume;
    }

    [Fact]
    public void SavedSettingsAreWrittenToSettingsIniAndAppliedAgainOnTheNextStart()
    {
        SettingsLoader loader = StartEngineSettings();
        Assert.True(File.Exists(IniPath));
        Assert.Equal(75, loader.videoSettings.fov);

        // What the option screens' handlers do, then OptionsUI.OnSaveButton.
        loader.audioSettings.musicVolume = 0.25f;
        loader.inputSettings.invertAxis = true;
        loader.inputSettings.mouseSensitivityX = 4.5f;
        loader.videoSettings.fov = 90;
        loader.videoSettings.qualityLevelIndex = 2;
        loader.videoSettings.textureLevel = QualityLevels.low;
        loader.SaveSettings();
        Assert.Contains("musicVolume = 0.25", File.ReadAllText(IniPath));

        // The next start: a new engine with fresh input and buses reads the file.
        UnityPlayer.Reset();
        Assert.Equal(1, BusVolume("bus:/1 - Music"));
        Assert.NotEqual(2, QualitySettings.GetQualityLevel());
        loader = StartEngineSettings();

        Assert.Equal(0.25f, BusVolume("bus:/1 - Music"));
        Assert.True(Engine.playerInput.mouseLook.invert);
        Assert.Equal(4.5f, Engine.playerInput.mouseLook.mouseSensitivity.x);
        Assert.Equal(90, loader.videoSettings.fov);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Contains("qualityLevelIndex = 2", File.ReadAllText(IniPath)); // not raised to the default preset
        Assert.Equal(1, QualitySettings.masterTextureLimit);
    }

    [Fact]
    public void AnIncompleteSettingsFileIsReplacedWithDefaults()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(IniPath));
        File.WriteAllText(IniPath, "[AUDIO]\nmusicVolume = 0.5\n");

        SettingsLoader loader = StartEngineSettings();

        Assert.Equal(1, loader.audioSettings.musicVolume);
        Assert.Equal(2, Engine.playerInput.mouseLook.mouseSensitivity.x);
        string ini = File.ReadAllText(IniPath);
        Assert.Contains("[VIDEO]", ini);
        Assert.Contains("musicVolume = 1", ini);
    }
}
