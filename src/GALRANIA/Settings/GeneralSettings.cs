/*
 * Holds general options (FPS counter, debug info, UI language, and crosshair visibility and
 * colour). Each setter stores its value and, while a game is in progress, pushes it straight to
 * the HUD. Outside a game, only the field changes. The language setter differs: it always writes
 * through to I2 Localization's LocalizationManager. LoadDefaults goes through every setter, so
 * calling it mid-game also updates the live HUD.
 */
using I2.Loc;
using MK.Toon;
using UnityEngine;

namespace GALRANIA.Settings
{
    public class GeneralSettings : SettingsData
    {
        private bool _fpsIsToggled;
        private bool _showDebugInfo;
        private string _currentLanguage;

        /// <summary>
        /// Crosshair fields start visible and opaque white (each channel 1), matching LoadDefaults,
        /// so an instance built without LoadDefaults still has those values.
        /// </summary>
        private bool _crosshairIsToggled = true;
        private float _crosshairColorRed = 1;
        private float _crosshairColorGreen = 1;
        private float _crosshairColorBlue = 1;
        private float _crosshairColorAlpha = 1;
        
        
        public bool fpsIsToggled
        {
            get => _fpsIsToggled;
            set
            {
                _fpsIsToggled = value;
                // The HUD is only touched while Engine.GameInProgress is true; the stored value is
                // kept either way.
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.ToggleFPSCounter(value);
                }
            }
        }

        public bool showDebugInfo 
        {
            get => _showDebugInfo;

            set
            {
                _showDebugInfo = value;
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.ToggleDebugInfo(value);
                }
            }
        }

        public string currentLanguage
        {
            get => _currentLanguage;

            set
            {
                _currentLanguage = value;
                LocalizationManager.CurrentLanguage = value;
            }
        }

        public bool crosshairIsToggled
        {
            get => _crosshairIsToggled;

            set
            {
                _crosshairIsToggled = value;
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.inGameCrosshair.ToggleCrosshair(value);
                }
            }
        }
        
        public float crosshairColorRed
        {
            get => _crosshairColorRed;

            set
            {
                _crosshairColorRed = value;
                // Each colour channel is pushed alone with its CrosshairColor tag, so one channel
                // change makes exactly one HUD call.
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.inGameCrosshair.ChangeCrosshairColor(CrosshairColor.red, value);
                }
            }
        }
        
        public float crosshairColorGreen
        {
            get => _crosshairColorGreen;

            set
            {
                _crosshairColorGreen = value;
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.inGameCrosshair.ChangeCrosshairColor(CrosshairColor.green, value);
                }
            }
        }
        
        public float crosshairColorBlue
        {
            get => _crosshairColorBlue;

            set
            {
                _crosshairColorBlue = value;
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.inGameCrosshair.ChangeCrosshairColor(CrosshairColor.blue, value);
                }
            }
        }
        
        public float crosshairColorAlpha
        {
            get => _crosshairColorAlpha;

            set
            {
                _crosshairColorAlpha = value;
                if (Engine.GameInProgress)
                {
                    GameServices.ui.hud.inGameCrosshair.ChangeCrosshairColor(CrosshairColor.alpha, value);
                }
            }
        }
        
        public override void LoadDefaults()
        {
            fpsIsToggled = false;
            showDebugInfo = false;
            // The default is whatever language LocalizationManager already uses, so this
            // assignment only records it in the field and writes the same value back.
            currentLanguage = LocalizationManager.CurrentLanguage;
            crosshairIsToggled = true;
            crosshairColorRed = 1;
            crosshairColorGreen = 1;
            crosshairColorBlue = 1;
            crosshairColorAlpha = 1;
        }

        public GeneralSettings(SettingsCache cache) : base(cache)
        {
        }
    }
}
