/*
 * Binds three volume sliders to the shared audio settings object that the base class fetches on
 * enable. GetOptionValues pushes the stored master, effects and music volumes into the sliders,
 * and each slider's listener writes its new value straight back, so moving a slider updates the
 * setting immediately.
 */
using UnityEngine;
using I2.Loc;
using GALRANIA.Settings;

public class AudioOptionsScreen : OptionsScreen
{
    public OptionsSlider masterVolumeSlider;
    public OptionsSlider sfxVolumeSlider;
    public OptionsSlider musicVolumeSlider;

    protected override void GetOptionValues()
    {
        masterVolumeSlider.slider.value = audioSettings.audioVolume;
        sfxVolumeSlider.slider.value = audioSettings.sfxVolume;
        musicVolumeSlider.slider.value = audioSettings.musicVolume;
    }

    protected override void AddOptionListeners()
    {
        masterVolumeSlider.slider.onValueChanged.AddListener(OnMasterVolumeChange);
        sfxVolumeSlider.slider.onValueChanged.AddListener(OnSfxVolumeChange);
        musicVolumeSlider.slider.onValueChanged.AddListener(OnMusicVolumeChange);
    }

    private void OnMasterVolumeChange(float volume)
    {
        audioSettings.audioVolume = volume;
    }

    private void OnSfxVolumeChange(float volume)
    {
        audioSettings.sfxVolume = volume;
    }

    private void OnMusicVolumeChange(float volume)
    {
        audioSettings.musicVolume = volume;
    }
}
