/*
 * Connects the video options page to the shared videoSettings object. GetOptionValues loads stored
 * values into the toggles, sliders and enum-backed dropdowns, then rebuilds the resolution and
 * quality dropdowns from what the engine reports and selects the current entries; each control's
 * listener writes changes back into videoSettings. Dropdown indices are cast straight to and from
 * the settings enums, so each dropdown's option order has to match its enum's order. Resolution
 * selection stores the entry of Screen.resolutions at the dropdown index, which lines up only
 * while the dropdown was built from that same array in the same order.
 */
using System.Collections.Generic;
using GALRANIA.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsOptionScreen : OptionsScreen
{
    public OptionsSlider brightnessSlider;
    public TMP_Dropdown aaDropdown;
    public Toggle aoToggle;
    public Toggle bloomToggle;
    public Toggle blurToggle;
    public Toggle highlightToggle;
    public OptionsSlider fovSlider;
    public TMP_Dropdown resolutionDropdown;

    [SerializeField]
    private TMP_Dropdown _qualitySettingDropdown;
    public TMP_Dropdown windowModeDropdown;
    [SerializeField]
    private TMP_Dropdown _textureDropdown;
    [SerializeField]
    private TMP_Dropdown _shadowDropdown;
    public Toggle vsyncToggle;
    [SerializeField]
    private Toggle _volumetricToggle;
    [SerializeField]
    private Toggle _subsurfaceToggle;
    [SerializeField]
    private Toggle _filmGrainToggle;
    [SerializeField]
    private OptionsSlider _roomStreamingDistanceSlider;

    protected override void GetOptionValues()
    {
        brightnessSlider.slider.value = videoSettings.brightness;
        aoToggle.isOn = videoSettings.ambientOcclusion;
        highlightToggle.isOn = videoSettings.highlightOption;
        bloomToggle.isOn = videoSettings.bloomEnabled;
        blurToggle.isOn = videoSettings.motionBlurEnabled;
        fovSlider.slider.value = videoSettings.fov;
        // The enum value is used as the option index, e.g. the enum member with value 2 selects
        // the third option.
        aaDropdown.value = (int)videoSettings.antialiasing;
        vsyncToggle.isOn = videoSettings.vsyncEnabled;
        _volumetricToggle.isOn = videoSettings.volumetricLighting;
        _subsurfaceToggle.isOn = videoSettings.subsurfaceScattering;
        _textureDropdown.value = (int)videoSettings.textureLevel;
        _shadowDropdown.value = (int)videoSettings.shadowLevel;
        _filmGrainToggle.isOn = videoSettings.filmGrain;
        _roomStreamingDistanceSlider.slider.value = videoSettings.roomStreamDistance;

        // Runs after the plain values, so the option lists are rebuilt from current engine data
        // every time values are reloaded, including when the base class reloads them on disable.
        AddResolutions();
        AddQualityLevels();
        SetWindowMode();
    }

    protected override void AddOptionListeners()
    {
        brightnessSlider.slider.onValueChanged.AddListener(OnBrightnessChange);
        aoToggle.onValueChanged.AddListener(OnAOChange);
        highlightToggle.onValueChanged.AddListener(OnHighlightChange);
        bloomToggle.onValueChanged.AddListener(OnBloomChange);
        blurToggle.onValueChanged.AddListener(OnBlurChange);
        fovSlider.slider.onValueChanged.AddListener(OnFOVChange);
        aaDropdown.onValueChanged.AddListener(OnAAChange);
        resolutionDropdown.onValueChanged.AddListener(OnResolutionChange);
        _qualitySettingDropdown.onValueChanged.AddListener(OnQualitySettingChange);
        windowModeDropdown.onValueChanged.AddListener(OnWindowModeChange);
        vsyncToggle.onValueChanged.AddListener(OnVsyncChange);
        _textureDropdown.onValueChanged.AddListener(OnTextureChange);
        _shadowDropdown.onValueChanged.AddListener(OnShadowChange);
        _volumetricToggle.onValueChanged.AddListener(OnVolumetricChange);
        _subsurfaceToggle.onValueChanged.AddListener(OnSubsurfaceChange);
        _filmGrainToggle.onValueChanged.AddListener(OnFilmGrainChange);
        _roomStreamingDistanceSlider.slider.onValueChanged.AddListener(OnRoomStreamingDistanceChange);
    }

    private void OnResolutionChange(int arg0)
    {
        // Indexes the live array with the dropdown position; AddResolutions fills the dropdown
        // from this same array, one option per entry, so positions correspond.
        Resolution[] allResolutions = Screen.resolutions;
        videoSettings.currentResolution = allResolutions[arg0];
    }

    private void OnQualitySettingChange(int index)
    {
        videoSettings.qualityLevelIndex = index;
    }

    private void OnAAChange(int option)
    {
        videoSettings.antialiasing = (AA_Options)option;
    }

    private void OnTextureChange(int quality)
    {
        videoSettings.textureLevel = (QualityLevels)quality;
    }

    private void OnShadowChange(int quality)
    {
        videoSettings.shadowLevel = (QualityLevels)quality;
    }

    private void OnBrightnessChange(float value)
    {
        videoSettings.brightness = value;
    }

    private void OnAOChange(bool value)
    {
        videoSettings.ambientOcclusion = value;
    }

    private void OnHighlightChange(bool value)
    {
        videoSettings.highlightOption = value;
    }

    private void OnBloomChange(bool value)
    {
        videoSettings.bloomEnabled = value;
    }

    private void OnBlurChange(bool value)
    {
        videoSettings.motionBlurEnabled = value;
    }

    private void OnFOVChange(float value)
    {
        videoSettings.fov = value;
    }

    private void OnRoomStreamingDistanceChange(float value)
    {
        // The slider's float is truncated, so 3.7 is stored as 3.
        videoSettings.roomStreamDistance = (int)value;
    }

    /// <summary>
    /// Replaces the options with one label per supported resolution, e.g. "1920x1080, 60hz", then
    /// selects the entry whose width, height and refresh rate all equal the current resolution. The
    /// loop does not stop at a match, so if several entries match the last one is selected; with no
    /// match the selection is left as the dropdown has it after the options are replaced.
    /// </summary>
    private void AddResolutions()
    {
        Resolution[] allResolutions = Screen.resolutions;
        List<TMP_Dropdown.OptionData> resolutionOptions = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < allResolutions.Length; i++)
        {
            string option = allResolutions[i].width + "x" + allResolutions[i].height + ", " + allResolutions[i].refreshRate + "hz";
            resolutionOptions.Add(new TMP_Dropdown.OptionData(option));
        }
        resolutionDropdown.ClearOptions();
        resolutionDropdown.AddOptions(resolutionOptions);

        Resolution current = GetCurrentResolution();
        Debug.Log("Player's current resolution is: " + current);
        for (int i = 0; i < allResolutions.Length; i++)
        {
            if (allResolutions[i].width == current.width && allResolutions[i].height == current.height && allResolutions[i].refreshRate == current.refreshRate)
            {
                resolutionDropdown.value = i;
            }
        }
    }

    /// <summary>
    /// Fullscreen uses Screen.currentResolution; windowed builds a resolution from the window's
    /// pixel size plus the display's refresh rate, so a 1280x720 window on a 144 Hz display yields
    /// 1280x720 at 144.
    /// </summary>
    Resolution GetCurrentResolution()
    {
        if (Screen.fullScreen)
		{
			return Screen.currentResolution;
		}
		else
		{
			Resolution resolution = new Resolution();
			resolution.height = Screen.height;
			resolution.width = Screen.width;
            resolution.refreshRate = Screen.currentResolution.refreshRate;
			return resolution;
		}

    }

    /// <summary>
    /// Lists the engine's quality level names in index order, so the dropdown index equals the
    /// quality level index stored by OnQualitySettingChange; the selection is read through
    /// Engine.settings rather than the cached videoSettings field.
    /// </summary>
    void AddQualityLevels()
    {
        string[] qualityLevels = QualitySettings.names;
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < qualityLevels.Length; i++)
        {
            options.Add(new TMP_Dropdown.OptionData(qualityLevels[i]));
        }

        _qualitySettingDropdown.ClearOptions();
        _qualitySettingDropdown.AddOptions(options);
        _qualitySettingDropdown.value = Engine.settings.videoSettings.qualityLevelIndex;
    }

    /// <summary>
    /// Index 0 means fullscreen and 1 windowed; OnWindowModeChange uses the same mapping and
    /// ignores any other index.
    /// </summary>
    private void SetWindowMode()
    {
        if (videoSettings.fullscreen)
        {
            windowModeDropdown.value = 0;
        }
        else
        {
            windowModeDropdown.value = 1;
        }
    }

    private void OnWindowModeChange(int value)
    {
        if (value == 0)
        {
            videoSettings.fullscreen = true;
        }
        else if (value == 1)
        {
            videoSettings.fullscreen = false;
        }
    }

    private void OnVsyncChange(bool value)
    {
        videoSettings.vsyncEnabled = value;
    }

    private void OnSubsurfaceChange(bool value)
    {
        videoSettings.subsurfaceScattering = value;
    }

    private void OnVolumetricChange(bool value)
    {
        videoSettings.volumetricLighting = value;
    }

    private void OnFilmGrainChange(bool value)
    {
        videoSettings.filmGrain = value;
    }
}
