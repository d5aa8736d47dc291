/*
 * Drives the general options page: an FPS toggle that also shows or hides the debug HUD toggle, a
 * crosshair toggle that shows or hides the colour sliders, four colour channel sliders with a live
 * preview text, and a language dropdown filled from the localization library. Each control writes
 * its value into the shared generalSettings object as it changes. GetOptionValues copies the
 * stored values back into the controls and rebuilds the preview colour; the base class calls it at
 * start and again whenever the screen is disabled.
 */
using System.Collections.Generic;
using GALRANIA.Settings;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GeneralOptionsScreen : OptionsScreen
{
    public Toggle fpsToggle;
    [SerializeField]
    private Toggle _debugHudToggle;
    [SerializeField]
    private Toggle _crosshairToggle;
    [SerializeField]
    private OptionsSlider _crosshairColorRed;
    [SerializeField]
    private OptionsSlider _crosshairColorGreen;
    [SerializeField]
    private OptionsSlider _crosshairColorBlue;
    [SerializeField]
    private OptionsSlider _crosshairColorAlpha;
    [SerializeField]
    private TMP_Text _crosshairTarget;
    /// <summary>
    /// Preview colour kept in step with the channel sliders; Color is a struct, so each handler
    /// changes one channel here and then reassigns the whole value to the preview text for it to
    /// take effect.
    /// </summary>
    private Color _targetColor;
    public TMP_Dropdown languageDropdown;
    [SerializeField]
    private GameObject _sliderGroup;

    protected override void AddOptionListeners()
    {
        languageDropdown.onValueChanged.AddListener(OnLanguageDropdownChange);
        fpsToggle.onValueChanged.AddListener(OnFPSToggle);
        _debugHudToggle.onValueChanged.AddListener(OnDebugHudToggle);
        _crosshairToggle.onValueChanged.AddListener(OnCrosshairToggle);
        _crosshairColorRed.slider.onValueChanged.AddListener(OnCrosshairColorChangeRed);
        _crosshairColorGreen.slider.onValueChanged.AddListener(OnCrosshairColorChangeGreen);
        _crosshairColorBlue.slider.onValueChanged.AddListener(OnCrosshairColorChangeBlue);
        _crosshairColorAlpha.slider.onValueChanged.AddListener(OnCrosshairColorChangeAlpha);

		List<string> languages = LocalizationManager.GetAllLanguages(true);

		languageDropdown.AddOptions(languages);

		// Selects the saved language's position in the list, e.g. languages [English, French] with
		// a saved "French" gives 1; with no match IndexOf returns -1. The listener is already
		// attached, so this assignment can also run OnLanguageDropdownChange.
		languageDropdown.value = languages.IndexOf((languages.Find(x => x.Equals(generalSettings.currentLanguage))));
    }

    protected override void GetOptionValues()
    {
        fpsToggle.isOn = generalSettings.fpsIsToggled;
        _debugHudToggle.gameObject.SetActive(generalSettings.fpsIsToggled);
        _debugHudToggle.isOn = generalSettings.showDebugInfo;
        _crosshairToggle.isOn = generalSettings.crosshairIsToggled;
        _sliderGroup.SetActive(generalSettings.crosshairIsToggled);
        _crosshairColorRed.slider.value = generalSettings.crosshairColorRed;
        _crosshairColorGreen.slider.value = generalSettings.crosshairColorGreen;
        _crosshairColorBlue.slider.value = generalSettings.crosshairColorBlue;
        _crosshairColorAlpha.slider.value = generalSettings.crosshairColorAlpha;
        // Rebuilt from the settings rather than relying on the channel handlers, since a slider
        // only raises its change event when the assigned value differs from its current one.
        SetTargetColor();
    }

    private void SetTargetColor()
    {
        _targetColor = new Color(generalSettings.crosshairColorRed, generalSettings.crosshairColorGreen, generalSettings.crosshairColorBlue, generalSettings.crosshairColorAlpha);
        _crosshairTarget.color = _targetColor;
    }

    private void OnFPSToggle(bool value)
    {
        generalSettings.fpsIsToggled = value;
        _debugHudToggle.gameObject.SetActive(value);
    }

    private void OnCrosshairToggle(bool value)
    {
        generalSettings.crosshairIsToggled = value;
        _sliderGroup.SetActive(value);
    }

    private void OnCrosshairColorChangeRed(float value)
    {
        generalSettings.crosshairColorRed = value;
        _targetColor.r = value;
        _crosshairTarget.color = _targetColor;
    }

    private void OnCrosshairColorChangeGreen(float value)
    {
        generalSettings.crosshairColorGreen = value;
        _targetColor.g = value;
        _crosshairTarget.color = _targetColor;   
    }

    private void OnCrosshairColorChangeBlue(float value)
    {
        generalSettings.crosshairColorBlue= value;
        _targetColor.b = value;
        _crosshairTarget.color = _targetColor;
    }

    private void OnCrosshairColorChangeAlpha(float value)
    {
        generalSettings.crosshairColorAlpha= value;
        _targetColor.a = value;
        _crosshairTarget.color = _targetColor;
    }

    private void OnDebugHudToggle(bool value)
    {
        generalSettings.showDebugInfo = value;
    }

    private void OnLanguageDropdownChange(int value)
    {
        // Stores the option's display text, so the saved language is the same string the dropdown
        // was filled with.
        generalSettings.currentLanguage = languageDropdown.options[value].text;
    }
}
