/*
 * Gathers the references the settings classes need: the MouseLook input component, the player and
 * game cameras, the camera's post-process layer, and the post-processing profile with lazily
 * fetched effect settings. Initialize takes mouseLook at once and subscribes to GameLoadComplete,
 * which fills in the camera references. RefreshPostProProfile then reads the profile from the
 * player camera and clears the effect cache, so it must run after that event has set playerCamera.
 * Each effect getter calls GetSetting on first use and reuses the result until the next refresh.
 */
using GALRANIA.Messages;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using GALRANIA.Movement;

namespace GALRANIA.Settings
{
    [System.Serializable]
    public class SettingsCache
    {
        private ColorGrading _mainColorGrading;

        private AmbientOcclusion _ao;
        
        private Bloom _bloom;

        private MotionBlur _motionBlur;

        private ScreenSpaceReflections _reflections;

        private Grain _filmGrain;

        public PostProcessProfile mainPostProcessingProfile { get; private set; }

        public ColorGrading mainColorGrading
        {
            get
            {
                // Requires RefreshPostProProfile to have set the profile first. If the profile
                // lacks ColorGrading, GetSetting returns null, the field stays null, and the
                // lookup repeats on every access.
                if (_mainColorGrading == null)
                {
                    _mainColorGrading = mainPostProcessingProfile.GetSetting<ColorGrading>();
                }
                
                return _mainColorGrading;
            }
        }

        public AmbientOcclusion ambientOcclusion
        {
            get
            {
                if (_ao == null)
                {
                    _ao = mainPostProcessingProfile.GetSetting<AmbientOcclusion>();
                }

                return _ao;
            }
        }

        public Bloom bloom
        {
            get
            {
                if (_bloom == null)
                {
                    _bloom = mainPostProcessingProfile.GetSetting<Bloom>();
                }

                return _bloom;
            }
        }

        public MotionBlur motionBlur
        {
            get
            {
                if (_motionBlur == null)
                {
                    _motionBlur = mainPostProcessingProfile.GetSetting<MotionBlur>();
                }

                return _motionBlur;
            }
        }

        public ScreenSpaceReflections reflections
        {
            get
            {
                if (_reflections == null)
                {
                    _reflections = mainPostProcessingProfile.GetSetting<ScreenSpaceReflections>();
                }

                return _reflections;
            }
        }

        public Grain filmGrain
        {
            get
            {
                if (_filmGrain == null)
                {
                    _filmGrain = mainPostProcessingProfile.GetSetting<Grain>();
                }

                return _filmGrain;
            }
        }

        public PostProcessLayer playerCameraPostLayer { get; private set; }

        public MouseLook mouseLook { get; private set; }

        public PlayerCamera playerCamera { get; private set; }

        public Camera gameCamera { get; private set; }
        
        /// <summary>
        /// mouseLook is taken here rather than on game load, so InputSettings can read and write it
        /// as soon as SettingsLoader creates the cache.
        /// </summary>
        public void Initialize()
        {
            mouseLook = Engine.playerInput.mouseLook;
    
            GALRANIA.Messages.Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        private void OnGameLoadComplete()
        {
            playerCamera = Engine.player.PlayerCamera;

            gameCamera = Engine.gameCamera;
            
            playerCameraPostLayer = playerCamera.cameraPostProcessLayer;
        }

        /// <summary>
        /// SettingsLoader calls this from its own GameLoadComplete handler, and it depends on
        /// OnGameLoadComplete having set playerCamera.
        /// </summary>
        public void RefreshPostProProfile()
        {
            mainPostProcessingProfile = playerCamera.GetProfile();
            
            // The cached effect objects belong to the previous profile. Without clearing them, the
            // getters would keep returning the old profile's effects.
            ClearCache();
        }

        private void ClearCache()
        {
            _mainColorGrading = null;
            
            _ao = null;
                
            _bloom = null;
                
            _motionBlur = null;
                
            _reflections = null;
                
            _filmGrain = null;

        }
    }
}
