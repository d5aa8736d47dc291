/*
 * Base class for the options pages. Unity calls OnEnable before the first Start, so the four
 * settings references are taken from Engine.settings first; Start then attaches a change listener
 * to every child slider, toggle and dropdown, lets the subclass attach its own listeners, and only
 * then loads stored values into the controls. Any control change on the page is reported to
 * optionsController. On disable, the subclass hook runs and the controls are reloaded from the
 * settings objects.
 */
using System.Collections.Generic;
using GALRANIA.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class OptionsScreen : MonoBehaviour
{
    public OptionsUI optionsController;
    protected VideoSettings videoSettings;
    protected InputSettings inputSettings;
    protected GeneralSettings generalSettings;
    protected GALRANIA.Settings.AudioSettings audioSettings;
    protected List<Slider> sliders;
    protected List<Toggle> toggles;
    protected List<TMP_Dropdown> dropdowns;

    private void Awake()
    {
    }

    private void Start()
    {
        LinkOptionElements();
        AddOptionListeners();
        GetOptionValues();
    }

    private void OnEnable()
    {
        videoSettings = Engine.settings.videoSettings;
        inputSettings = Engine.settings.inputSettings;
        audioSettings = Engine.settings.audioSettings;
        generalSettings = Engine.settings.generalSettings;
        OnScreenEnabled();
    }

    private void OnDisable()
    {
        OnScreenDisabled();
        // Runs after the hook; with listeners attached, any control whose value changes here fires
        // its handlers and notifies optionsController.
        GetOptionValues();
    }

    protected virtual void OnScreenEnabled()
    {
        
    }
    protected virtual void OnScreenDisabled()
    {
        
    }

    private void LinkOptionElements()
    {
        sliders = new List<Slider>();
        // Passing true includes inactive children, so controls hidden at start are still reported.
        sliders.AddRange(GetComponentsInChildren<Slider>(true));

        for (int i = 0; i < sliders.Count; i++)
        {
            sliders[i].onValueChanged.AddListener(OnSliderChanged);
        }

        toggles = new List<Toggle>();
        toggles.AddRange(GetComponentsInChildren<Toggle>(true));

        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].onValueChanged.AddListener(OnToggleChanged);
        }

        dropdowns = new List<TMP_Dropdown>();
        dropdowns.AddRange(GetComponentsInChildren<TMP_Dropdown>(true));

        for (int i = 0; i < dropdowns.Count; i++)
        {
            dropdowns[i].onValueChanged.AddListener(OnDropdownChanged);
        }
    }

    private void OnSliderChanged(float f)
    {
        OnOptionsChanged();
    }

    private void OnToggleChanged(bool b)
    {
        OnOptionsChanged();
    }

    private void OnDropdownChanged(int value)
    {
        OnOptionsChanged();
    }

    private void OnOptionsChanged()
    {
        optionsController.OnOptionsChanged();
    }

    protected abstract void AddOptionListeners();
    protected abstract void GetOptionValues();
}
