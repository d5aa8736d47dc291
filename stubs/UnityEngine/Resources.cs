// Stand-in for Unity's Resources, AssetBundle, Caching and TextAsset (UnityEngine): no resource or bundle files exist, so loads complete a frame later with nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text = "")
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest() : base(1, null)
        {
        }

        public Object asset => null;
    }

    public static class Resources
    {
        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return new Object[0];
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes a frame later having unloaded nothing; Unity's UnloadUnusedAssets frees
            // assets that nothing references any more.
            return new AsyncOperation(1, null);
        }

        // Every live object of the type, assets and inactive objects included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Object o in UnityPlayer.objects.Values)
            {
                if (o is T match && !o.isDestroyed)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }
    }

    public static class Caching
    {
        public static bool compressionEnabled { get; set; } = true;
    }

    // A bundle opened from an existing file; its content cannot be read here, so it holds no assets.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.assetBundle = LoadFromFile(path);
            return request;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in Resources.FindObjectsOfTypeAll<AssetBundle>())
            {
                bundle.Unload(unloadAllObjects);
            }
        }

        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return new T[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The flag is ignored because this stub's bundles never hold loaded objects; in Unity,
            // true also destroys the objects loaded from the bundle.
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest() : base(1, null)
        {
        }

        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() : base(1, null)
        {
        }

        public Object asset => null;

        public Object[] allAssets => new Object[0];
    }
}
