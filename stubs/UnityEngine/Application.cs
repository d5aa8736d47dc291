// Stand-in for Unity's Application (UnityEngine): data folders under the working directory, version and platform, Quit ending the player loop, OpenURL only logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum ThreadPriority
    {
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        // UNITY_PERSISTENT_DATA_PATH names another folder, e.g. a temporary one for tests.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    // Unity gives a per-user folder named after the company and product, while
                    // this falls back to PersistentData under the working directory and creates it
                    // on every read.
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");

        public static bool isPlaying => true;

        public static bool isEditor => false;

        /// <summary>
        /// This is fixed here, while Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version => "1.0";

        public static RuntimePlatform platform => Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer;

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static void Quit()
        {
            if (UnityPlayer.quitRequested)
            {
                return;
            }
            UnityPlayer.quitRequested = true;
            UnityPlayer.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
