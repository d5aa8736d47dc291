// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes by name, loaded and unloaded over a frame with their events; no scene files exist, so a loaded scene starts empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly int sceneHandle;

        internal Scene(int handle)
        {
            sceneHandle = handle;
        }

        public string name => SceneManager.Data(sceneHandle)?.name;

        public bool isLoaded => SceneManager.Data(sceneHandle)?.loaded ?? false;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (Object o in UnityPlayer.objects.Values)
            {
                if (o is GameObject go && go.sceneHandle == sceneHandle && (object)go.transform.parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
            public bool valid = true;
        }

        private static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        // Loaded and loading scenes in load order; the DontDestroyOnLoad scene is not counted, as in Unity.
        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static int nextHandle;
        internal static int activeHandle;
        internal static int dontDestroyHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        static SceneManager()
        {
            Reset();
        }

        // Back to a single loaded scene, "Boot", the one the player starts with.
        internal static void Reset()
        {
            scenes.Clear();
            loadedScenes.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            dontDestroyHandle = Create("DontDestroyOnLoad", true).handle;
            SceneData boot = Create("Boot", true);
            loadedScenes.Add(boot);
            activeHandle = boot.handle;
        }

        private static SceneData Create(string name, bool loaded)
        {
            var data = new SceneData { handle = ++nextHandle, name = name, loaded = loaded };
            scenes[data.handle] = data;
            return data;
        }

        internal static SceneData Data(int handle)
        {
            SceneData data;
            return scenes.TryGetValue(handle, out data) ? data : null;
        }

        public static int sceneCount => loadedScenes.Count;

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loadedScenes[index].handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = null;
            foreach (SceneData loaded in loadedScenes)
            {
                if (loaded.loaded && scene.Equals(new Scene(loaded.handle)))
                {
                    data = loaded;
                }
            }
            if (data == null)
            {
                return false;
            }
            activeHandle = data.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData data in loadedScenes)
            {
                if (data.name == name)
                {
                    return new Scene(data.handle);
                }
            }
            return new Scene(0);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Any name is accepted and gets a new empty scene, unlike Unity, which logs an error
            // and returns null for a scene it cannot find in the build.
            SceneData data = Create(sceneName, false);
            loadedScenes.Add(data);
            return new AsyncOperation(1, () => FinishLoad(data, mode));
        }

        private static void FinishLoad(SceneData data, LoadSceneMode mode)
        {
            if (!data.valid)
            {
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData other in loadedScenes.ToArray())
                {
                    if (other != data)
                    {
                        Unload(other);
                    }
                }
                activeHandle = data.handle;
            }
            data.loaded = true;
            if (Data(activeHandle)?.valid != true)
            {
                activeHandle = data.handle;
            }
            sceneLoaded?.Invoke(new Scene(data.handle), mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData data = loadedScenes.Find(s => s.name == sceneName);
            // Any loaded scene can be unloaded here, even the last one; Unity refuses to unload
            // the last loaded scene and logs an error.
            return data == null ? null : new AsyncOperation(1, () => Unload(data));
        }

        private static void Unload(SceneData data)
        {
            if (!data.valid)
            {
                return;
            }
            foreach (GameObject root in new Scene(data.handle).GetRootGameObjects())
            {
                UnityPlayer.DestroyNow(root);
            }
            loadedScenes.Remove(data);
            data.loaded = false;
            data.valid = false;
            if (activeHandle == data.handle)
            {
                SceneData next = loadedScenes.Find(s => s.loaded);
                activeHandle = next == null ? 0 : next.handle;
            }
            sceneUnloaded?.Invoke(new Scene(data.handle));
        }

        // Moves a GameObject and its children to a scene, as parenting and DontDestroyOnLoad do.
        internal static void MoveToScene(GameObject go, int handle)
        {
            go.sceneHandle = handle;
            foreach (Transform child in go.transform.children)
            {
                MoveToScene(child.gameObject, handle);
            }
        }
    }
}
