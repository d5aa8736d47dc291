/*
 * Exposes mouse and controller look options as properties that hold no state of their own. Each
 * property reads and writes a field of the MouseLook component reached through the shared
 * SettingsCache. The cache must therefore have mouseLook set before any property is touched,
 * including by LoadDefaults or when the settings are built from the config file. LoadDefaults sets
 * mouse sensitivity 2, smoothing 3, controller sensitivity 10, non-inverted axes and smoothing on.
 * rawInputEnabled is not reset and keeps what MouseLook already holds.
 */
using ModelShark;
using UnityEngine;

namespace GALRANIA.Settings
{
    public class InputSettings : SettingsData
    {
        public float mouseSensitivityX
        {
            get => cache.mouseLook.mouseSensitivity.x;
            set => cache.mouseLook.mouseSensitivity.x = value;
        }

        public float mouseSensitivityY
        {
            get => cache.mouseLook.mouseSensitivity.y;
            set => cache.mouseLook.mouseSensitivity.y = value;
        }

        public float mouseSmoothingX
        {
            get => cache.mouseLook.smoothing.x;
            set => cache.mouseLook.smoothing.x = value;
        }

        public float mouseSmoothingY
        {
            get => cache.mouseLook.smoothing.y;
            set => cache.mouseLook.smoothing.y = value;
        }

        public bool invertAxis
        {
            get => cache.mouseLook.invert;
            set => cache.mouseLook.invert = value;
        }
        
        public float controllerSensitivityX
        {
            get => cache.mouseLook.controllerSensitivity.x;
            set => cache.mouseLook.controllerSensitivity.x = value;
        }
        
        public float controllerSensitivityY
        {
            get => cache.mouseLook.controllerSensitivity.y;
            set => cache.mouseLook.controllerSensitivity.y = value;
        }
        
        public bool smoothingEnabled
        {
            get => cache.mouseLook.smoothInput;
            set => cache.mouseLook.smoothInput = value;
        }

        public bool rawInputEnabled
        {
            get => cache.mouseLook.rawInput;
            set => cache.mouseLook.rawInput = value;
        }

        public InputSettings(SettingsCache cache) : base(cache)
        {
        }

        public override void LoadDefaults()
        {
            mouseSensitivityX = 2;

            mouseSensitivityY = 2;

            mouseSmoothingX = 3;

            mouseSmoothingY = 3;

            invertAxis = false;

            smoothingEnabled = true;

            // Controller sensitivity defaults to 10 per axis, against 2 for the mouse.
            controllerSensitivityX = 10;

            controllerSensitivityY = 10;
        }
    }
}
