/*
 * Holds the player's video options and applies each change as it is set. Each property setter
 * stores the value in a backing field and then applies it. Resolution and fullscreen go to Screen,
 * quality, texture and shadow levels to Engine.settings, post-processing toggles to the
 * SettingsCache effects, and camera options to the player camera. The post-processing setters
 * touch the effects only while Engine.GameInProgress is true, so ApplyPostProSettings pushes the
 * stored values later. LoadDefaults writes some fields directly and so skips their side effects.
 */
using System;
using System.Linq;
using DG.Tweening;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

using TMPro;

using GALRANIA.Messages;

using UnityEngine.PostProcessing;
using UnityEngine.Rendering.PostProcessing;
using DepthOfField = UnityEngine.Rendering.PostProcessing.DepthOfField;
using Random = UnityEngine.Random;
using ColorGrading = UnityEngine.Rendering.PostProcessing.ColorGrading;

namespace GALRANIA.Settings {
    public class VideoSettings : SettingsData {
        /// <summary>
        /// Setting either fullscreen or currentResolution reapplies both through SetResolution,
        /// because Screen.SetResolution takes them in one call.
        /// </summary>
        public bool fullscreen {
            get { return _fullscreen; }
            set {
                _fullscreen = value;
                SetResolution();
            }
        }

        public Resolution currentResolution {
            get => _currentResolution;
            set {
                _currentResolution = value;
                SetResolution();
            }
        }

        /// <summary>
        /// SetDefaultQualityLevel sets this to true whether or not the default level was found; the
        /// setter itself has no side effect.
        /// </summary>
        public bool initialQLSet {
            get => _initialQLSet;
            set => _initialQLSet = value;
        }

        /// <summary>
        /// Setting this forwards the index to Engine.settings.SetQualityLevel.
        /// SetDefaultQualityLevel writes the backing field instead, so that path does not make the
        /// call.
        /// </summary>
        public int qualityLevelIndex {
            get => _qualityLevelIndex;
            set {
                _qualityLevelIndex = value;
                Engine.settings.SetQualityLevel(_qualityLevelIndex);
            }
        }

        public QualityLevels textureLevel {
            get => _textureLevel;
            set {
                _textureLevel = value;
                Engine.settings.SetTextureLevel(_textureLevel);
            }
        }

        public QualityLevels shadowLevel {
            get => _shadowLevel;
            set {
                _shadowLevel = value;
                Engine.settings.SetShadowLevel(_shadowLevel);
            }
        }

        /// <summary>
        /// While no game is in progress only the field changes, and ApplyPostProSettings copies it
        /// into the cached effect later. Bloom, motion blur, film grain and brightness follow the
        /// same pattern.
        /// </summary>
        public bool ambientOcclusion {
            get => _ambientOcclusion;
            set {
                _ambientOcclusion = value;
                if (Engine.GameInProgress) {
                    SetAO(value);
                }
            }
        }

        private void SetAO(bool value) {
            cache.ambientOcclusion.enabled.value = value;
        }

        public bool bloomEnabled {
            get => _bloomEnabled;
            set {
                _bloomEnabled = value;
                if (Engine.GameInProgress) {
                    SetBloom(value);
                }
            }
        }

        private void SetBloom(bool value) {
            cache.bloom.enabled.value = value;
        }

        public bool motionBlurEnabled {
            get => _motionBlurEnabled;
            set {
                _motionBlurEnabled = value;
                if (Engine.GameInProgress) {
                    SetMotionBlur(value);
                }
            }
        }

        private void SetMotionBlur(bool value) {
            cache.motionBlur.enabled.value = value;
        }

        public bool filmGrain {
            get => _filmGrain;
            set {
                _filmGrain = value;
                if (Engine.GameInProgress) {
                    cache.filmGrain.enabled.value = value;
                }
            }
        }

        public void SetFilmGrain(bool filmGrain) {
            cache.filmGrain.enabled.value = filmGrain;
        }

        /// <summary>
        /// Applied only when the cached player camera exists; otherwise the value waits in the
        /// field. Antialiasing uses the same guard.
        /// </summary>
        public float fov {
            get => _fov;
            set {
                _fov = value;
                if (cache.playerCamera != null) {
                    cache.playerCamera.baseFOV = value;
                }
            }
        }

        public AA_Options antialiasing {
            get => _antialiasing;
            set {
                _antialiasing = value;
                if (cache.playerCamera != null) {
                    Debug.Log("Setting antialiasing to: " + value);
                    cache.playerCamera.SetAntialiasing(value);
                }
            }
        }

        public float brightness {
            get => _brightness;
            set {
                _brightness = value;
                if (Engine.GameInProgress) {
                    SetBrightness(value);
                }
            }
        }

        private void SetBrightness(float value) {
            cache.mainColorGrading.postExposure.value = value;
        }

        /// <summary>
        /// Applies only when cache.gameCamera is set, but the toggle itself goes to
        /// Engine.player.PlayerCamera.
        /// </summary>
        public bool highlightOption {
            get => _highlightOption;
            set {
                _highlightOption = value;
                if (cache.gameCamera != null) {
                    Engine.player.PlayerCamera.ToggleHighlight(_highlightOption);
                }
            }
        }

        /// <summary>
        /// A vSyncCount of 1 syncs to every vertical blank and 0 turns vsync off. It applies
        /// immediately, with no game-in-progress guard.
        /// </summary>
        public bool vsyncEnabled {
            get => _vsyncEnabled;
            set {
                _vsyncEnabled = value;
                if (value)
                    QualitySettings.vSyncCount = 1;
                else
                    QualitySettings.vSyncCount = 0;
            }
        }

        public bool subsurfaceScattering {
            get => _subsurfaceScattering;
            set {
                _subsurfaceScattering = value;
                if (Engine.GameInProgress) {
                    Engine.player.PlayerCamera.ToggleSSS(value);
                }
            }
        }

        /// <summary>
        /// Stores the value in every case, but toggles the camera effect and broadcasts
        /// VolumetricOptionChanged only during a game.
        /// </summary>
        public bool volumetricLighting {
            get => _volumetricLighting;
            set {
                _volumetricLighting = value;
                if (Engine.GameInProgress) {
                    Engine.player.PlayerCamera.ToggleVolumetric(value);
                    Messenger.Broadcast(SystemEvents.VolumetricOptionChanged);
                }
            }
        }

        /// <summary>
        /// This class only stores the distance and, during a game, announces the change through
        /// RoomStreamingOptionChanged.
        /// </summary>
        public int roomStreamDistance {
            get => _roomStreamDistance;
            set {
                _roomStreamDistance = value;
                if (Engine.GameInProgress) {
                    Messenger.Broadcast(SystemEvents.RoomStreamingOptionChanged);
                }
            }
        }

        /// <summary>
        /// A Resolution with width, height and refresh rate all zero is the struct's default, so
        /// the call is skipped until a real resolution is assigned. Otherwise it applies size,
        /// fullscreen flag and refresh rate together and then broadcasts OnResolutionChanged with
        /// the resolution.
        /// </summary>
        private void SetResolution() {
            var resolution = currentResolution;
            if (resolution.width == 0 && resolution.height == 0 && resolution.refreshRate == 0) {
                return;
            }

            Debug.Log("Setting resolution to: " + resolution);
            Screen.SetResolution(resolution.width, resolution.height, fullscreen, resolution.refreshRate);
            Messenger.Broadcast(UIEvents.OnResolutionChanged, resolution);
        }

        private UnityEngine.Resolution _currentResolution;

        private bool _initialQLSet = false;

        private QualityLevels _textureLevel;
        private QualityLevels _shadowLevel;

        private bool _fullscreen = true;
        /// <summary>
        /// Starts at whatever quality level Unity is using when the object is constructed.
        /// </summary>
        private int _qualityLevelIndex = QualitySettings.GetQualityLevel();

        private bool _ambientOcclusion;
        private bool _bloomEnabled;
        private bool _motionBlurEnabled = false;
        private float _fov = 75;
        private bool _filmGrain = false;

        private AA_Options _antialiasing;

        private float _brightness;
        private bool _highlightOption;
        private bool _vsyncEnabled;

        private bool _subsurfaceScattering;
        private bool _volumetricLighting;

        private int _roomStreamDistance = 2;

        public VideoSettings(SettingsCache cache) : base(cache) {
        }


        /// <summary>
        /// Finds the named level in QualitySettings.names and only ever raises the stored index. If
        /// the name is at index 2 and the current level is 1, _qualityLevelIndex becomes 2; if the
        /// current level is 3, the field is left as it was. A missing name logs an error and still
        /// sets initialQLSet. Engine.settings.SetQualityLevel is not called here.
        /// </summary>
        public void SetDefaultQualityLevel() {
            string defaultQL = "Moderate (2GB+ video memory)";

            Debug.Log("Setting default quality level");

            var qualityLevelIndex = Array.IndexOf(QualitySettings.names, defaultQL);

            if (qualityLevelIndex == -1) {
                Debug.LogError("Default quality level not found");
                _initialQLSet = true;
                return;
            }

            //if default quality level is higher than regular value, set it
            if (QualitySettings.GetQualityLevel() < qualityLevelIndex) {
                _qualityLevelIndex = qualityLevelIndex;
            }
            else {
                Debug.Log("Current quality level is higher than moderate, not setting");
            }

            _initialQLSet = true;
        }

        /// <summary>
        /// Options assigned through their properties apply immediately where their guards allow.
        /// Fullscreen, resolution, texture and shadow levels and stream distance are written to
        /// fields, so no resolution change, Engine.settings call or broadcast happens.
        /// SetDefaultQualityLevel picks the quality level last.
        /// </summary>
        public override void LoadDefaults() {
            ambientOcclusion = true;
            bloomEnabled = true;
            brightness = 0;
            highlightOption = true;
            motionBlurEnabled = false;
            antialiasing = AA_Options.taa;
            fov = 75;
            subsurfaceScattering = true;
            volumetricLighting = true;
            filmGrain = false;

            _fullscreen = true;
            _currentResolution = Screen.currentResolution;
            _textureLevel = QualityLevels.high;
            _shadowLevel = QualityLevels.lowest;
            _roomStreamDistance = 2;

            SetDefaultQualityLevel();
        }

        private void ToggleTextureQuality(string qualityLevel) {
            var index = QualitySettings.names.ToList().IndexOf(qualityLevel);
        }

        private void ToggleShadowsQuality(string qualityLevel) {
        }

        /// <summary>
        /// Copies the five stored post-processing values into the cached effects with no
        /// game-in-progress guard. This covers changes made while no game was running, and it needs
        /// the cache's effects to exist.
        /// </summary>
        public void ApplyPostProSettings() {
            SetAO(ambientOcclusion);
            SetBloom(bloomEnabled);
            SetBrightness(brightness);
            SetFilmGrain(filmGrain);
            SetMotionBlur(motionBlurEnabled);
        }
    }
}
