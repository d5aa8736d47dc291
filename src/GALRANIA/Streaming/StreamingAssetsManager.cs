/*
 * Loads assets out of asset bundles on demand. Each request is resolved through AssetProvider.S
 * into a MappedAsset that names a bundle, GUID and path. It is then served from a bundle already
 * in _loadedBundles, by waiting for a bundle another request is opening, or by opening the bundle
 * from disk. A bundle name stays in _currentlyLoadingBundles from the start of _Load until its
 * first asset load finishes, then the bundle moves to _loadedBundles. Results arrive through
 * callbacks and a pollable AsyncLoadOp, and Awake must run first because it creates both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALRANIA.Utils;
using JetBrains.Annotations;
using MEC;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GALRANIA.Streaming
{
    /// <summary>
    /// Polled progress handle; its flags change only through the three methods below.
    /// </summary>
    public class AsyncLoadOp<T>
    {
        public T asset;
        public bool isLoading;
        public bool isLoaded;
        public bool error;

        /// <summary>
        /// Sets only isLoading; isLoaded and error stay as they were.
        /// </summary>
        public void OnLoadBegin()
        {
            isLoading = true;
        }

        /// <summary>
        /// Clears isLoading, sets isLoaded and stores the result for pollers.
        /// </summary>
        public void OnLoadComplete(T asset)
        {
            isLoading = false;
            isLoaded = true;
            this.asset = asset;
        }

        /// <summary>
        /// Sets error, which is what callers such as _LoadAllAssets watch for to stop waiting.
        /// </summary>
        public void OnLoadFail()
        {
            isLoading = false;
            isLoaded = false;
            error = true;
        }
    }
    public class StreamingAssetsManager : MonoBehaviour
    {
        /// <summary>
        /// Bundles that have finished opening, matched by AssetBundle name in GetBundleWithName.
        /// </summary>
        private List<StreamedBundle> _loadedBundles;
        
        [SerializeField]
        private AssetProvider assetProvider;

        //A list of bundles that are currently loading
        private List<string> _currentlyLoadingBundles;

        #region Base Methods

        /// <summary>
        /// Both lists are created here, so any load or unload before Awake would hit null lists.
        /// </summary>
        private void Awake()
        {
            _loadedBundles = new List<StreamedBundle>();
            _currentlyLoadingBundles = new List<string>();
        }

        public void CleanupAndReset()
        {
	        // This unloads every open bundle, keeping objects already loaded from them, and then
	        // drops the lists.
	        foreach (StreamedBundle openBundle in _loadedBundles)
	        {
		        // Unity's null check skips bundles already unloaded or destroyed; Unload(false)
		        // keeps objects already taken from the bundle.
		        if (openBundle.bundle != null)
			        openBundle.bundle.Unload(false);
	        }
	        // Fresh lists replace the old ones, discarding every StreamedBundle wrapper together
	        // with its per-asset reference counts.
	        _loadedBundles = new List<StreamedBundle>();
	        _currentlyLoadingBundles = new List<string>();
        }
        #endregion
        #region Load Methods

        /// <summary>
        /// Load a single asset from an asset bundle asynchronously using GUID
        /// </summary>
        /// <param name="assetReference"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        public AsyncLoadOp<T> Load<T>(AssetReference<T> assetReference, Action<T> success = null, Action failure = null) where T : Object
        {
            // A null mapping means the reference is unknown to the provider and the request fails
            // at once.
            MappedAsset map = AssetProvider.S.GetAsset<T>(assetReference);
            AsyncLoadOp<T> loadOp = new AsyncLoadOp<T>();
            
            // Wraps the caller's callback so loadOp is marked complete before user code sees the
            // asset.
            System.Action<T> onSuccess = asset =>
            {
                loadOp.OnLoadComplete(asset);
                success?.Invoke(asset);
            };
            
            if (map != null)
            {
                // An already-open bundle serves the asset directly, synchronously when that asset
                // is already cached in it.
                StreamedBundle loadedBundle = GetBundleWithName(map.assetBundleName);
                if (loadedBundle != null)
                {
                    //bundle is already loaded, just load asset
                    loadedBundle.Load(assetReference.assetGUID, assetReference.assetName, onSuccess, failure);
                }
                else if (_currentlyLoadingBundles.Contains(map.assetBundleName))
                {
                    // Another request is opening this bundle, so this one polls until it appears
                    // in _loadedBundles.
                    Timing.RunCoroutine(_WaitForBundleAndLoad(map, onSuccess, failure), Segment.RealtimeUpdate);
                }
                else
                {
                    // First request for this bundle: open it from disk and load the asset from it.
                    Timing.RunCoroutine(_Load(map, onSuccess, failure), Segment.RealtimeUpdate);
                }
            }
            else
            {
                loadOp.OnLoadFail();
                failure?.Invoke();
            }

            // Returned immediately; callers can poll it or rely on the callbacks.
            return loadOp;
        }
        
        /// <summary>
        /// Same three-way dispatch as the reference overload, but looked up by label and using the
        /// mapping's GUID and path. Here failure is also wrapped, so loadOp.error is set on
        /// asynchronous failures too.
        /// </summary>
        public AsyncLoadOp<T> Load<T>(string assetLabel, Action<T> success = null, Action failure = null) where T : Object
        {
            MappedAsset map = AssetProvider.S.GetAssetByLabel<T>(assetLabel);
            AsyncLoadOp<T> loadOp = new AsyncLoadOp<T>();

            Action<T> onSuccess = asset =>
            {
                loadOp.OnLoadComplete(asset);
	            success?.Invoke(asset);
            };

            Action onFailure = () =>
            {
                loadOp.OnLoadFail();
                failure?.Invoke();
            };
            
            // Marked as loading before dispatch, so pollers see isLoading even when the asset
            // comes from cache.
            loadOp.OnLoadBegin();
            if (map != null)
            {
                StreamedBundle loadedBundle = GetBundleWithName(map.assetBundleName);
                if (loadedBundle != null)
                {
                    //bundle is already loaded, just load asset
                    loadedBundle.Load(map.assetGUID, map.assetPath, onSuccess, onFailure);
                }
                else if (_currentlyLoadingBundles.Contains(map.assetBundleName))
                {
                    Timing.RunCoroutine(_WaitForBundleAndLoad(map, onSuccess, onFailure), Segment.RealtimeUpdate);
                }
                else
                {
                    Timing.RunCoroutine(_Load(map, onSuccess, onFailure), Segment.RealtimeUpdate);
                }
            }
            else
            {
                loadOp.OnLoadFail();
                failure?.Invoke();
            }

            return loadOp;
        }

        /// <summary>
        /// Finds every mapped asset for the label and loads them one after another in a coroutine,
        /// returning the collection handle immediately.
        /// </summary>
        public AsyncLoadOp<IList<T>> LoadAll<T>(string assetLabel, Action<T> onIndividualAssetLoad = null, Action failure = null) where T : Object
        {
            AsyncLoadOp<IList<T>> collectionLoadOp = new AsyncLoadOp<IList<T>>();
            List<MappedAsset> matchingAssets = AssetProvider.S.GetAllAssetsForLabel<T>(assetLabel);
            
            collectionLoadOp.OnLoadBegin();
            Timing.RunCoroutine(_LoadAllAssets(matchingAssets, collectionLoadOp, onIndividualAssetLoad, failure), Segment.RealtimeUpdate);

            return collectionLoadOp;
        }

        /// <summary>
        /// Loads assets strictly in sequence, waiting on each before starting the next. With three
        /// matches it dispatches the first, polls until it is loaded, adds it, then moves on; an
        /// empty match list completes with an empty list.
        /// </summary>
        private IEnumerator<float> _LoadAllAssets<T>(List<MappedAsset> matchingAssets, AsyncLoadOp<IList<T>> collectionLoadOp, Action<T> onIndividualAssetLoad = null, Action failure = null) where T : Object
        {
            List<T> loadedAssets = new List<T>();
            for (int i = 0; i < matchingAssets.Count; ++i)
            {
                MappedAsset asset = matchingAssets[i];

                // A fresh per-asset handle gives the polling loop below something to watch.
                AsyncLoadOp<T> individualOp = new AsyncLoadOp<T>();
                Action<T> onIndividualSuccess = loadedAsset =>
                {
                    individualOp.OnLoadComplete(loadedAsset);
                    onIndividualAssetLoad?.Invoke(loadedAsset);
                };
                Action onIndividualFailure = () =>
                {
                    individualOp.OnLoadFail();
                    failure?.Invoke();
                };
                
                Debug.Log($"Trying to find cached bundle '{asset.assetBundleName}' for asset '{asset.assetPath}'");
                StreamedBundle loadedBundle = GetBundleWithName(asset.assetBundleName);
                if (loadedBundle != null)
                {
                    //bundle is already loaded, just load asset
                    loadedBundle.Load(asset.assetGUID, asset.assetPath, onIndividualSuccess, onIndividualFailure);
                }
                else if (_currentlyLoadingBundles.Contains(asset.assetBundleName))
                {
                    Timing.RunCoroutine(_WaitForBundleAndLoad(asset, onIndividualSuccess, onIndividualFailure), Segment.RealtimeUpdate);
                }
                else
                {
                    Timing.RunCoroutine(_Load(asset, onIndividualSuccess, onIndividualFailure), Segment.RealtimeUpdate);
                }
                // This loop ends once the asset has either loaded or failed.
                while (!individualOp.isLoaded && !individualOp.error)
                {
                    yield return Timing.WaitForOneFrame;
                }
                // The first failure fails the whole collection; assets loaded earlier have already
                // gone to onIndividualAssetLoad but are not returned.
                if (individualOp.error)
                {
                    collectionLoadOp.OnLoadFail();
                    yield break;
                }
                Debug.Log("Loaded " + individualOp.asset.name);
                loadedAssets.Add(individualOp.asset);
            }

            // Completes with the assets in the same order as the provider's matches.
            collectionLoadOp.OnLoadComplete(loadedAssets);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Get the loaded bundle with the given name
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        private StreamedBundle GetBundleWithName(string bundleName)
        {
            // A linear scan by name that returns the first match, or null when the bundle is not
            // open.
            for (int i = 0; i < _loadedBundles.Count; ++i)
            {
                if (_loadedBundles[i].bundle.name.Equals(bundleName))
                    return _loadedBundles[i];
            }
            return null;
        }

        #endregion

        #region Unload Methods

        /// <summary>
        /// unload a single asset from a loaded bundle.
        /// </summary>
        /// <param name="assetReference"></param>
        public void Unload<T>(AssetReference<T> assetReference) where T : Object
        {
            // Requires a mapped asset in an open bundle; otherwise it only logs an error.
            MappedAsset map = AssetProvider.S.GetAsset<T>(assetReference);

            if (map != null)
            {
                StreamedBundle loadedBundle = GetBundleWithName(map.assetBundleName);
                if (loadedBundle != null)
                {
                    //bundle is loaded, unload asset
                    loadedBundle.Unload(assetReference.assetGUID);

                    //if this is the last asset in the bundle, unload all instances of that bundle
                    if (loadedBundle.Count == 0)
                    {
                        // When the last asset's count drops to zero, StreamedBundle.Unload has
                        // already called Unload(true) on the bundle; here it is also dropped from
                        // the list.
                        _loadedBundles.Remove(loadedBundle);
                    }
                }
                else
                {
                    Debug.LogError("Error, asset to unload is not currently loaded.");
                }
            }
            else
            {
                Debug.LogError("Error, cannot find asset to unload.");
            }
        }

        /// <summary>
        /// Unloads the whole bundle regardless of per-asset reference counts; with
        /// unloadAllBundleObjects false, objects already taken from it stay in memory.
        /// </summary>
        public void UnloadAssetBundleContainingAsset<T>(string guid, bool unloadAllBundleObjects = false) where T : UnityEngine.Object
        {
	        MappedAsset map = AssetProvider.S.GetAsset<T>(guid);
			StreamedBundle loadedBundle = GetBundleWithName(map.assetBundleName);

			AssetBundle assetBundle = loadedBundle.bundle;
            if (assetBundle != null)
            {
                //unload all assets in a bundle
                assetBundle.Unload(unloadAllBundleObjects);
                _loadedBundles.Remove(loadedBundle);
            }
        }

        #endregion

        #region Loading Methods

        /// <summary>
        /// A bundle counts as loaded only once it is registered in _loadedBundles, not while it is
        /// still opening.
        /// </summary>
        private bool BundleIsLoaded(string bundleName)
        {
            return GetBundleWithName(bundleName) != null;
        }

        /// <summary>
        /// load the streamed asset bundle that holds the given mapped asset
        /// </summary>
        /// <param name="map"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onFailure"></param>
        /// <returns></returns>
        private IEnumerator<float> _Load <T>(MappedAsset map, Action<T> onSuccess = null, Action onFailure = null) where T : Object
        {
            // Marking the name before the asynchronous open sends concurrent requests for the same
            // bundle down the waiting path.
            _currentlyLoadingBundles.Add(map.assetBundleName);
            Debug.Log("Trying to create a new streamed bundle");
            // The bundle file is found by joining AssetCaches.ASSET_BUNDLE_PATH with the bundle
            // name and making the result absolute.
            AssetBundleCreateRequest bundleCreateRequest = AssetBundle.LoadFromFileAsync(Path.GetFullPath(Path.Combine(AssetCaches.ASSET_BUNDLE_PATH, map.assetBundleName)));
            
            while (!bundleCreateRequest.isDone)
            {
                yield return Timing.WaitForOneFrame;
            }

            // The new wrapper is not yet in _loadedBundles, so waiting requests keep polling until
            // the first asset load calls back.
            StreamedBundle rootBundle = new StreamedBundle(bundleCreateRequest.assetBundle);
            Debug.Log("Created a new streamed bundle");

            //Load the asset out of the asset bundle and set the asset
            rootBundle.Load(map.assetGUID, map.assetPath, (T asset) =>
            {
                Debug.Log("Asset loaded inside bundle");
                onSuccess?.Invoke(asset);
                Debug.Log("Keeping the bundle loaded");
                // The bundle is registered and unmarked once the asset load has finished, whether
                // it succeeded or failed.
                _loadedBundles.Add(rootBundle);
                _currentlyLoadingBundles.Remove(map.assetBundleName);
            }, () =>
            {
                // On failure the bundle is still registered and unmarked, so waiting requests can
                // proceed before the caller hears of the failure.
                _loadedBundles.Add(rootBundle);
                _currentlyLoadingBundles.Remove(map.assetBundleName);
                onFailure?.Invoke();
            });
        }

        /// <summary>
        /// Polls every frame for as long as the bundle name is missing from _loadedBundles, then
        /// loads the asset through that bundle.
        /// </summary>
        private IEnumerator<float> _WaitForBundleAndLoad<T>(MappedAsset mapped, Action<T> onSuccess, Action onFailure) where T : Object
        {
            Debug.Log("Waiting for bundle " + mapped.assetBundleName +" to load");
            while (!BundleIsLoaded(mapped.assetBundleName))
            {
                yield return Timing.WaitForOneFrame;
            }
            Debug.Log("Bundle " + mapped.assetBundleName + " has loaded");
            StreamedBundle loadedBundle = GetBundleWithName(mapped.assetBundleName);
            // Goes through StreamedBundle.Load, so an asset already cached by the first request is
            // served from cache with its count incremented.
            loadedBundle.Load(mapped.assetGUID, mapped.assetPath, (T asset) =>
            {
                onSuccess?.Invoke(asset);
            }, onFailure);
        }


        #endregion
    }
}
