/*
 * Loads player settings from settings.ini under the persistent data path on Awake, applies them,
 * and writes them back. SharpConfig maps the VIDEO, INPUT, AUDIO and GENERAL sections onto the
 * four settings objects. Initialize runs in a fixed order: probe write access, build the shared
 * SettingsCache, load or create the configuration, apply the saved quality level, then save. Any
 * failure while reading the file or converting its sections falls back to fresh objects with
 * defaults, which are written out at once. After the game finishes loading, the cache fetches the
 * camera profile and the video settings reapply post-processing.
 */
using System.IO;
using GALRANIA.Messages;
using SharpConfig;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace GALRANIA.Settings
{
    public class SettingsLoader : MonoBehaviour
    {
        public VideoSettings videoSettings;

        public InputSettings inputSettings;

        public AudioSettings audioSettings;

        public GeneralSettings generalSettings;

        public SettingsCache cache { get; private set; }

        [SerializeField] private QualitySettingsMap _settingsMap;
        
        private Configuration config;
        
        public const string videoSection = "VIDEO";

        public const string inputSection = "INPUT";

        public const string audioSection = "AUDIO";

        public const string generalSection = "GENERAL";
        
        private string settingsFolder => Application.persistentDataPath + "/Config/";

        public bool canSaveSettings = true;

        private void Awake()
        {
            // Registered before the first load so that section conversion can use this converter.
            Configuration.RegisterTypeStringConverter(new ResolutionSettingConverter());
            Initialize();
        }

        /// <summary>
        /// Runs the whole Initialize again: a new SettingsCache replaces the old one, settings are
        /// reloaded from disk against it, and another GameLoadComplete subscription is added on
        /// each call.
        /// </summary>
        public void Reset()
        {
            Initialize();
        }

        private void Initialize()
        {
            CheckWritePermissions();
            Debug.Log("Loading settings");
            
            // The cache must exist and hold mouseLook before LoadFile, because building
            // InputSettings writes through to MouseLook via the cache.
            cache = new SettingsCache();
            cache.Initialize();
            
            LoadFile();
            SetInitialQualityLevel();
            
            // Saving right after loading rewrites the file from the current objects, so
            // corrections made during load, such as a replaced quality index, reach disk.
            SaveSettings();
            
            Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        private void OnGameLoadComplete()
        {
            cache.RefreshPostProProfile();
            
            // The profile is refreshed first so the cached effect settings belong to the camera's
            // current profile when the video settings are applied.
            videoSettings.ApplyPostProSettings();
        }

        private void LoadFile()
        {
            Debug.Log("Trying to load settings.ini");
            try
            {
                // A missing or unreadable file falls back to the default configuration.
                config = Configuration.LoadFromFile(settingsFolder + "settings.ini");
                LoadSettings();
            }
            catch (FileNotFoundException)
            {
                Debug.LogWarning("File not found, creating default settings.ini");
                CreateDefaultConfiguration();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                CreateDefaultConfiguration();
            }

            // SettingsLoaded is broadcast on every path, once either the loaded or the default
            // objects are in place.
            Messenger.Broadcast(LoadEvents.SettingsLoaded);
        }

        public void LoadSettings()
        {
            try
            {
                // If any one section is missing or fails to convert, the catch below replaces all
                // four objects with defaults, not just the one that failed.
                videoSettings = config[videoSection].ToObject<VideoSettings>(cache);
                inputSettings = config[inputSection].ToObject<InputSettings>(cache);
                audioSettings = config[audioSection].ToObject<AudioSettings>(cache);
                generalSettings = config[generalSection].ToObject<GeneralSettings>(cache);
                
                SaveSettings();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                CreateDefaultConfiguration();
            }
        }

        /// <summary>
        /// Builds a new Configuration from the four objects instead of editing the old one, so the
        /// file mirrors their current property values.
        /// </summary>
        public void SaveSettings()
        {
            config = new Configuration();
            config.Add(Section.FromObject(videoSection, videoSettings));
            config.Add(Section.FromObject(inputSection, inputSettings));
            config.Add(Section.FromObject(audioSection, audioSettings));
            config.Add(Section.FromObject(generalSection, generalSettings));

            SaveFile();
        }

        private void SaveFile()
        {
            try
            {
                Debug.Log("Saving settings.ini");
                
                // The folder is recreated if missing. Only UnauthorizedAccessException is caught
                // here, so other IO errors propagate to the caller.
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }

                config.SaveToFile(settingsFolder + "settings.ini");
            }
            catch (System.UnauthorizedAccessException e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// LoadDefaults runs between construction and FromObject so the saved sections hold default
        /// values. Setters with side effects (audio buses, MouseLook) apply those defaults
        /// immediately.
        /// </summary>
        private void CreateDefaultConfiguration()
        {
            Debug.Log("Creating default configuration");
            config = new Configuration();
            
            videoSettings = new VideoSettings(cache);
            videoSettings.LoadDefaults();
            inputSettings = new InputSettings(cache);
            inputSettings.LoadDefaults();
            audioSettings = new AudioSettings(cache);
            audioSettings.LoadDefaults();
            generalSettings = new GeneralSettings(cache);
            generalSettings.LoadDefaults();
            
            config.Add(Section.FromObject(videoSection, videoSettings));
            config.Add(Section.FromObject(inputSection, inputSettings));
            config.Add(Section.FromObject(audioSection, audioSettings));
            config.Add(Section.FromObject(generalSection, generalSettings));
            
            SaveFile();
        }

        /// <summary>
        /// Probes the folder by writing and deleting an empty testWrite.cfg; canSaveSettings
        /// records the outcome.
        /// </summary>
        private void CheckWritePermissions()
        {
            try
            {
                Debug.Log("Checking write permissions");
                
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }

                File.WriteAllText(settingsFolder + "testWrite.cfg", "");

                File.Delete(settingsFolder + "testWrite.cfg");

                canSaveSettings = true;
            }
            catch (System.UnauthorizedAccessException e)
            {
                Debug.LogError(e);
                canSaveSettings = false;
            }
        }
        
        public void SetInitialQualityLevel()
        {
            Debug.Log("Setting initial quality level");
            
            if (!videoSettings.initialQLSet)
            {
                //If the initial quality level has not yet been set, this is the startup.
                videoSettings.SetDefaultQualityLevel();
                return;
            }

             
            // Acts only when Unity's current level differs from the saved one. Example with four
            // levels: a saved index of 2 is applied, while a saved 7 fails the 0 to Length-1
            // check. In that case the saved index is replaced by Unity's current level, which
            // Initialize then saves.
            if (QualitySettings.GetQualityLevel() != videoSettings.qualityLevelIndex)
            {
                if (videoSettings.qualityLevelIndex >= 0 && videoSettings.qualityLevelIndex < QualitySettings.names.Length)
                {
                    Debug.Log("Setting unity to saved quality level index");
                    SetQualityLevel(videoSettings.qualityLevelIndex);
                }
                else
                {
                    Debug.LogError("Saved quality level index is invalid; setting to current quality level index");
                    videoSettings.qualityLevelIndex = QualitySettings.GetQualityLevel();
                }
            }
        }

        /// <summary>
        /// Skips the call when that level is already active; passing true asks Unity to apply
        /// expensive changes such as anti-aliasing as well.
        /// </summary>
        public void SetQualityLevel(int index)
        {
            if(index != QualitySettings.GetQualityLevel())
                QualitySettings.SetQualityLevel(index, true);
        }

        /// <summary>
        /// Both methods delegate to the QualitySettingsMap asset assigned in the inspector.
        /// </summary>
        public void SetTextureLevel(QualityLevels textureLevel)
        {
            _settingsMap.SetTextureLevel(textureLevel);
        }

        public void SetShadowLevel(QualityLevels shadowLevel)
        {
            _settingsMap.SetShadowsLevel(shadowLevel);
        }
    }
}
