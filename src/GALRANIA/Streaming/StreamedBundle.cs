using System.Collections.Generic;
using GALRANIA.Utils;
using JetBrains.Annotations;
using MEC;
using UnityEngine;

namespace GALRANIA.Streaming
{
    /// <summary>
    /// Holds one open AssetBundle together with the assets loaded from it, and unloads the bundle
    /// once none remain.
    /// </summary>
    public class StreamedBundle
    {
        private AssetBundle _bundle;

        //maintain a list of GUIDs for each asset loaded from this bundle
        private List<StreamedAsset> _loadedAssets;

        public AssetBundle bundle => _bundle;

        public string bundleName => _bundle.name;

        public int Count => _loadedAssets.Count;

        public StreamedBundle(AssetBundle bundle)
        {
            _bundle = bundle;
            _loadedAssets = new List<StreamedAsset>();
        }

        public void Load<T>(string guid, string assetName, System.Action<T> onLoad = null, System.Action onFailure = null) where T : Object
        {
            Debug.Log(string.Format("Trying to load '{0}' with guid '{1}' from streamed bundle '{2}'", assetName, guid, bundle.name));
            StreamedAsset streamedAsset = null;
            
            //try and find the asset in loaded assets
            for (int i = 0; i < _loadedAssets.Count; ++i)
            {
                // A GUID already in the list returns the cached object and increments its count
                // instead of reading the bundle again.
                if (_loadedAssets[i].guid.Equals(guid))
                {
                    streamedAsset = _loadedAssets[i];
                    break;
                }
            }

            //if we found the asset, grab it from the list
            if (streamedAsset != null)
            {
                T loadedAsset = streamedAsset.Load() as T;
                onLoad?.Invoke(loadedAsset);
            }
            else
            {
                Debug.Log("Asset not found, loading from bundle");
                // Two requests for the same GUID before the first load finishes both read the
                // bundle and add two entries.
                Timing.RunCoroutine(_LoadFromBundle(guid, onLoad, onFailure));
            }
		}

        private IEnumerator<float> _LoadFromBundle<T>(string guid, System.Action<T> onLoad = null, System.Action onFailure = null) where T : Object
        {
	        // The GUID is used as the asset name inside the bundle.
	        AssetBundleRequest request = bundle.LoadAssetAsync(guid);
	        while (!request.isDone)
	        {
		        yield return Timing.WaitForOneFrame;
	        }

	        if (request.asset)
	        {
				Debug.Log("Asset loaded from bundle");
		        StreamedAsset streamingAsset = new StreamedAsset(request.asset, guid);
		        // The entry is added already holding one reference, counted by the Load call that
		        // follows.
		        _loadedAssets.Add(streamingAsset);
		        T loadedAsset = streamingAsset.Load() as T;
		        onLoad?.Invoke(loadedAsset);
	        }
	        else
	        {
		        Debug.LogError(string.Format("Failed to load asset '{0}' from bundle", guid));
		        onFailure?.Invoke();
	        }
        }

        /// <summary>
        /// refcount the  amount of loads for each asset so that when it is unloaded the amount assets can still remain in memory
        /// </summary>
        /// <param name="guid"></param>
        public void Unload(string guid)
        {
            Debug.Log("Streamed bundle trying to unload '" + guid + "'");
            for (int i = 0; i < _loadedAssets.Count; ++i)
            {
                // This call has no effect, because its result is discarded.
                _loadedAssets[i].ToString();
                if (_loadedAssets[i].guid.Equals(guid))
                {
                    _loadedAssets[i].Unload();

                    //if the ref count is 0 it means we are the last one and should destroy it
                    if (_loadedAssets[i].refCount == 0)
                    {
                        _loadedAssets[i].Destroy();
                        // The index is decremented to stay in step after removal, although the
                        // method returns straight afterwards.
                        _loadedAssets.RemoveAt(i--);
                    }

                    //once everything is unloaded, dump the bundle itself
                    if (_loadedAssets.Count == 0)
                    {
                        // Passing true also destroys objects loaded from this bundle, including
                        // any the caller still holds.
                        _bundle.Unload(true);
                    }
                    return;
                }
            }
            Debug.LogError("Error, could not unload asset with guid '" + guid + "' from bundle '" + bundle.name + "' as it does not exist.");


        }
	}
}
