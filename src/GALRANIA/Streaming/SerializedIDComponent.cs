/*
 * Loads asset bundles and looks up assets for streaming. AssetCaches runs startup in order: the
 * initial shaders synchronously, then the loading-screen prefabs, then the environment shader and
 * prop bundles, then the patron database, after which it marks itself initialized. A later
 * GameLoadBegin message loads the main database and entity prefabs and broadcasts AssetsLoaded.
 * AssetBundleFileLoader reads one bundle file asynchronously from ASSET_BUNDLE_PATH. AssetProvider
 * is a static entry point that searches its AssetMaps in order for a MappedAsset by GUID or label,
 * and AssetReference loads one asset through GameServices.assetManager with callbacks and
 * cancellation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.SaveLoad;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GALRANIA.Streaming {
    /// <summary>
    /// Both Unity serialization callbacks have empty bodies, so the serializer's handling of _id is
    /// left as Unity does it.
    /// </summary>
    public class SerializedIDComponent : MonoBehaviour, ISerializationCallbackReceiver, INeedsDeterministicSaveKey {
        // Can't write directly to SerializedID since it (correctly) doesn't have a serializer
        [HideInInspector] [SerializeField] private int instanceID;
        [SerializeField] private SerializedID _id;
        
        // Optional SaveKey injected from a unique SpawnNode or something
        private bool hasDeterministicKey = false;
        private string deterministicKey;

        /// <summary>
        /// Without an injected key the stored id is returned unchanged; after InjectKey("node7"),
        /// an id of "abc" becomes "abc_node7". The key fields are private and not marked
        /// SerializeField, so Unity does not save them.
        /// </summary>
        public string id {
            get {
                if (!hasDeterministicKey) {
                    return _id.id;
                }

                return string.Format("{0}_{1}", _id.id, deterministicKey);
            }
        }

        /// <summary>
        /// Calling this again replaces the previous key, so an id never carries more than one
        /// suffix.
        /// </summary>
        public void InjectKey(string key) {
            hasDeterministicKey = true;
            deterministicKey = key;
        }

        public void OnAfterDeserialize() { }

        // We don't need to (and shouldn't) do anything (with the _id object) here
        public void OnBeforeSerialize() { }

        /// <summary>
        /// Replaces _id with a newly constructed SerializedID, which discards the current
        /// identifier object.
        /// </summary>
        private void Reserialize() {
            _id = new SerializedID();
        }
    }

    /// <summary>
    /// Loading starts in the constructor, so callers either poll loaded or progress or set
    /// onAssetsLoaded right after construction. The callback fires at most once.
    /// </summary>
    public class AssetBundleFileLoader {
        private List<Object> _loadedAssets;
        private string _currentlyLoadingAsset;
        private string bundleName;

        public List<Object> loadedAssets { get { return _loadedAssets; } }
        /// <summary>
        /// Reports only the current AssetBundleRequest, not the file read. It stays 0 until the
        /// first asset request exists, and in individual mode it restarts for each asset.
        /// </summary>
        public float progress { get { return bundleRequest == null ? 0 : bundleRequest.progress; } }

        private bool loadIndividually;

        private AssetBundleRequest bundleRequest;

        private AssetBundleCreateRequest loadRequest;
        public AssetsLoadedEvent onAssetsLoaded;

        /// <summary>
        /// In individual mode this is the last path segment of the asset being loaded; otherwise it
        /// is the bundle name.
        /// </summary>
        public string currentlyLoadingAsset {
            get => loadIndividually ? _currentlyLoadingAsset : bundleName;
        }

        public bool loaded { get; private set; }

        public MEC.CoroutineHandle loadRoutine { get; private set; }

        /// <summary>
        /// Null until every asset has loaded; the bundle then comes from the finished file request.
        /// </summary>
        public AssetBundle loadedBundle {
            get => loaded ? loadRequest.assetBundle : null;
        }

        public AssetBundleFileLoader(string bundleName, bool loadIndividually = false) {
            this.bundleName = bundleName;
            this.loadIndividually = loadIndividually;
            UnityEngine.Debug.Log("Loading asset bundle: " + bundleName);
            loadRoutine = MEC.Timing.RunCoroutine(_LoadAssets());
        }

        /// <summary>
        /// Reads the bundle file and lists its asset names, then loads either each asset in turn or
        /// all of them at once. Finally it sets loaded and invokes onAssetsLoaded.
        /// </summary>
        private IEnumerator<float> _LoadAssets() {
            // See https://docs.unity3d.com/Manual/AssetBundles-Native.html

            //Load the actual file
            var bundlePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(AssetCaches.ASSET_BUNDLE_PATH, bundleName));

            UnityEngine.Debug.Log("Trying to load from: " + bundlePath);
            loadRequest = AssetBundle.LoadFromFileAsync(bundlePath);

            while (!loadRequest.isDone) yield return float.NegativeInfinity;

            string[] assetNames;
            // If the file could not be read, assetBundle is null and this throws. The exception is
            // logged and the routine stops with loaded still false and loadedAssets still null.
            try {
                assetNames = loadRequest.assetBundle.GetAllAssetNames();
            }
            catch (Exception e) {
                Debug.Log(e);
                yield break;
            }

            _loadedAssets = new List<Object>(assetNames.Length);

            // An empty bundle leaves loadedAssets empty and loaded false, and the callback is
            // never invoked.
            if (assetNames.Length == 0) {
                UnityEngine.Debug.LogError("Error, no assets found in asset bundle");
                yield break;
            }

            if (loadIndividually) {
                for (int i = 0; i < assetNames.Length; ++i) {
                    // Keeps only the file part of the path, so "assets/props/crate.prefab" reports
                    // "crate.prefab".
                    var assetName = assetNames[i].Split('/');
                    _currentlyLoadingAsset = assetName[assetName.Length - 1];

                    bundleRequest = loadRequest.assetBundle.LoadAssetAsync(assetNames[i]);
                    // WaitUntilDone suspends the routine until the request finishes, so assets
                    // load strictly one after another in name order.
                    yield return MEC.Timing.WaitUntilDone(bundleRequest);

                    _loadedAssets.Add(bundleRequest.asset);
                }
            }
            else {
                bundleRequest = loadRequest.assetBundle.LoadAllAssetsAsync();
                yield return MEC.Timing.WaitUntilDone(bundleRequest);

                _loadedAssets.AddRange(bundleRequest.allAssets.ToList());
            }

            loaded = true;

            onAssetsLoaded?.Invoke(_loadedAssets);
            // Cleared after the call, so listeners run once and are no longer referenced.
            onAssetsLoaded = null;
        }
    }

    /// <summary>
    /// Startup and game loading are separate coroutines. The routine started by Load waits for
    /// isInitialized before it touches the asset manager.
    /// </summary>
    public class AssetCaches : MonoBehaviour {
        private List<GameObject> loadingScreens;
        private float _currentAssetProgress;

        private ResourceRequest resourceRequest;
        private AssetBundle loadingScreensBundle;
        private AssetBundle environmentShadersBundle;
        private List<AssetBundle> assetLibraryBundles;
        private AssetBundle assetDependenciesBundle;
        private AssetBundle initialShadersBundle;
        private List<Shader> initialShaders = null;
        private List<Shader> environmentShaders = null;

        /// <summary>
        /// Resolves to the full path of streamingAssetsPath/AssetBundles/ followed by the platform
        /// folder from GetPlatformBundleDir.
        /// </summary>
        public static string ASSET_BUNDLE_PATH {
            get {
                return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles"), GetPlatformBundleDir(Application.platform)));
            }
        }

        /// <summary>
        /// Only the Linux player and editor map to "Linux"; every other platform, macOS included,
        /// uses the "Windows" bundles.
        /// </summary>
        public static string GetPlatformBundleDir(RuntimePlatform platform) {
            switch (platform) {
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "Linux";
                default:
                    return "Windows";
            }
        }

        public DatabaseStore databaseStore { get; private set; }
        public PatronDatabaseStore patronDatabaseStore { get; private set; }
        public List<GameObject> entities { get; private set; }
        public bool assetsLoaded { get; private set; }
        /// <summary>
        /// Return asset loading progress in a range from 0 to 1
        /// </summary>
        public float currentAssetProgress { get { return _currentAssetProgress; } }
        /// <summary>
        /// Empty once all assets are loaded; before that it holds the phase or bundle name last set
        /// by the loading routines.
        /// </summary>
        public string currentLoadingAsset {
            get {
                if (assetsLoaded) {
                    return "";
                }
                else {
                    return currentlyLoading;
                }
            }
        }

        [HideInInspector] public bool isInitialized { get; private set; }

        /// <summary>
        /// The bundle list is created here rather than in Initialize, so CleanupAndReset reuses the
        /// same list and _Reset can clear it.
        /// </summary>
        void Awake() {
            assetLibraryBundles = new List<AssetBundle>();
            Initialize();
        }

        public void CleanupAndReset() {
            isInitialized = false;
            Initialize();
        }

        void Initialize() {
            MEC.Timing.RunCoroutine(_Initialize());
        }

        IEnumerator<float> _Initialize() {
            isInitialized = false;

            // Re-added on every initialize: Engine clears the messenger before CleanupAndReset.
            Messages.Messenger.AddListener(Messages.LoadEvents.GameLoadBegin, OnGameLoadBegin);

            // A previous run shows up as assetsLoaded or a loaded initial shader bundle, and
            // everything is then released before loading again.
            if (assetsLoaded || initialShadersBundle != null) {
                yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_Reset()));
            }

            //Load initial shaders
            LoadInitialShaders();
            //Then the loading screens
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_LoadLoadingScreens()));
            //Then load the database and all other stuff, but don't spawn stuff yet

            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_LoadPatreonDatabase()));

            // Turns off compression for bundles stored in Unity's cache, only after the startup
            // bundles have loaded.
            Caching.compressionEnabled = false;

            // Set last, after the patron database, so _LoadAssetsAsync does not begin while the
            // startup bundles are still loading.
            isInitialized = true;
        }

        /// <summary>
        /// UnloadAllAssetBundles(true) also destroys objects loaded from the bundles, so the cached
        /// lists are dropped first. The bundle fields are then cleared, and UnloadUnusedAssets
        /// frees remaining unreferenced assets before the routine finishes.
        /// </summary>
        IEnumerator<float> _Reset() {
            Debug.Log("Releasing resources");

            databaseStore = null;
            loadingScreens = null;
            entities = null;
            assetsLoaded = false;
            environmentShaders = null;
            initialShaders = null;

            AssetBundle.UnloadAllAssetBundles(true);

            environmentShadersBundle = null;
            assetDependenciesBundle = null;
            assetLibraryBundles.Clear();
            initialShadersBundle = null;

            yield return MEC.Timing.WaitUntilDone(Resources.UnloadUnusedAssets());

            Debug.Log("Resources released");
        }

        #region CoreAssets

        /// <summary>
        /// Called for each GameLoadBegin message; the routine it starts waits for isInitialized.
        /// </summary>
        public void Load() {
            MEC.Timing.RunCoroutine(_LoadAssetsAsync());
        }

        private string currentlyLoading = "";


        private void OnGameLoadBegin() {
            Load();
        }

        #region CoroutineStuff

        /// <summary>
        /// The first yield pushes the work to a later update, and the loop then polls until startup
        /// has finished.
        /// </summary>
        IEnumerator<float> _LoadAssetsAsync() {
            yield return float.NegativeInfinity;

            //Wait for initialization to finish
            while (!isInitialized) {
                yield return float.NegativeInfinity;
            }

            //databaseStore / databases are cached in AssetCaches so they don't need to be included in the progress
            currentlyLoading = "databases";
            // Fetched by key through the asset manager and polled until ready, while
            // currentlyLoading names the phase for currentLoadingAsset.
            var loadOp = GameServices.assetManager.Load<DatabaseStore>("MainDatabaseStore");
            while (!loadOp.isLoaded) yield return float.NegativeInfinity;

            databaseStore = loadOp.asset;

            Debug.Log("Databases loaded");

            yield return float.NegativeInfinity;

            currentlyLoading = "entities";
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_LoadEntities()));
            Debug.Log("Entities loaded");

            // Set before the broadcast so AssetsLoaded listeners see assetsLoaded as true and an
            // empty currentLoadingAsset.
            assetsLoaded = true;
            Debug.LogWarning("All assets loaded and cached");

            Messages.Messenger.Broadcast(Messages.LoadEvents.AssetsLoaded);
        }

        IEnumerator<float> _LoadEntities() {
            // Waits 0.1 seconds, then requests every GameObject under the "entities" key and
            // copies the result into a list.
            yield return MEC.Timing.WaitForSeconds(0.1f);

            var entityCollectionLoadOp = GameServices.assetManager.LoadAll<GameObject>("entities");
            while (!entityCollectionLoadOp.isLoaded) yield return float.NegativeInfinity;
            entities = entityCollectionLoadOp.asset.ToList();
        }

        IEnumerator<float> _LoadShadersBundle() {
            //Shaders
            currentlyLoading = "shaders";

            // The routine stays suspended, polling loaded, until every asset in the bundle is in
            // memory.
            var shaderLoader = new AssetBundleFileLoader("shaders/environment");

            while (!shaderLoader.loaded)
                yield return float.NegativeInfinity;

            environmentShadersBundle = shaderLoader.loadedBundle;
            environmentShaders = new List<Shader>();

            for (int i = 0; i < shaderLoader.loadedAssets.Count; ++i) {
                if (shaderLoader.loadedAssets[i] is Shader)
                    environmentShaders.Add(shaderLoader.loadedAssets[i] as Shader);
            }

            // Variant collections are warmed in a second pass, after all shaders are listed, so
            // their shader variants compile up front.
            for (int i = 0; i < shaderLoader.loadedAssets.Count; ++i) {
                if (shaderLoader.loadedAssets[i] is ShaderVariantCollection)
                    (shaderLoader.loadedAssets[i] as ShaderVariantCollection).WarmUp();
            }
        }

        /// <summary>
        /// Opens the dependency bundle named by AssetProvider.S before the library bundles, then
        /// opens each library bundle in list order and keeps it in assetLibraryBundles. No assets
        /// are loaded from these bundles here, and AssetProvider.S must already be set.
        /// </summary>
        IEnumerator<float> _LoadPropsBundle() {
            //wait for a tick, as the previous bundle can still not be unloaded
            yield return MEC.Timing.WaitForSeconds(0.1f);

            // Loading dependencies bundle
            var bundlePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(ASSET_BUNDLE_PATH, AssetProvider.S.assetLibraryDependenciesBundle));
            var loadRequest = AssetBundle.LoadFromFileAsync(bundlePath);
            while (!loadRequest.isDone) {
                yield return float.NegativeInfinity;
            }

            assetDependenciesBundle = loadRequest.assetBundle;

            //Asset Library Bundles
            foreach (var bundleName in AssetProvider.S.assetLibraryBundles) {
                currentlyLoading = bundleName;

                bundlePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(ASSET_BUNDLE_PATH, bundleName));

                Debug.Log("Trying to load from: " + bundlePath);
                loadRequest = AssetBundle.LoadFromFileAsync(bundlePath);

                while (!loadRequest.isDone) {
                    yield return float.NegativeInfinity;
                }

                assetLibraryBundles.Add(loadRequest.assetBundle);
            }
        }

        /// <summary>
        /// Synchronous, so the calling frame blocks until the bundle is read and all of its shaders
        /// are loaded.
        /// </summary>
        void LoadInitialShaders() {
            var initialShadersBundlePath = System.IO.Path.Combine(ASSET_BUNDLE_PATH, "shaders/initial");

            initialShadersBundle = AssetBundle.LoadFromFile(initialShadersBundlePath);
            initialShaders = initialShadersBundle.LoadAllAssets<Shader>().ToList();
        }

        IEnumerator<float> _LoadLoadingScreens() {
            yield return MEC.Timing.WaitForSeconds(0.1f);
            //Load the loading screen prefabs
            var collectionLoadOp = GameServices.assetManager.LoadAll<GameObject>("loadingScreens");
            while (!collectionLoadOp.isLoaded) yield return float.NegativeInfinity;
            loadingScreens = collectionLoadOp.asset.ToList();
            Debug.Log("Loading screens loaded");
        }

        /// <summary>
        /// Picks a random prefab; Random.Range with ints excludes the upper bound, so with 3
        /// screens the index is 0, 1 or 2. loadingScreens is cleared afterwards, so a second call
        /// needs a new initialization.
        /// </summary>
        public GameObject GetLoadingScreen() {
            GameObject instantiatedLoadingScreen = Instantiate(loadingScreens[Random.Range(0, loadingScreens.Count)]);

            MEC.Timing.RunCoroutine(_UnloadBundleDelayed(loadingScreensBundle));

            loadingScreens = null;

            return instantiatedLoadingScreen;
        }

        /// <summary>
        /// Waits one update, then unloads with Unload(false), which keeps objects already loaded
        /// from the bundle, such as the instantiated screen. A null bundle is skipped.
        /// </summary>
        IEnumerator<float> _UnloadBundleDelayed(AssetBundle bundle) {
            yield return float.NegativeInfinity;

            if (bundle != null) {
                bundle.Unload(false);
            }
        }

        /// <summary>
        /// After both bundle routines finish, the patron store is loaded and its Initialize is
        /// called, all before _Initialize sets isInitialized.
        /// </summary>
        IEnumerator<float> _LoadPatreonDatabase() {
            yield return float.NegativeInfinity;

            //Wait for shaders and props bundles to load, as patreon props depend on assets in those bundles
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_LoadShadersBundle()));
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_LoadPropsBundle()));

            var loadOp = GameServices.assetManager.Load<PatronDatabaseStore>("PatronDatabaseStore");
            while (!loadOp.isLoaded) yield return float.NegativeInfinity;

            patronDatabaseStore = loadOp.asset;
            patronDatabaseStore.Initialize();
        }

        #endregion

        #endregion
    }
    
    /// <summary>
    /// A serialized table of MappedAsset entries, searched linearly by GUID or by label together
    /// with exact type.
    /// </summary>
    [CreateAssetMenu(menuName = "GALRANIA/Project/AssetMap")]
    public class AssetMap : ScriptableObject {
        [SerializeField] protected MappedAsset[] _assets;

        public MappedAsset GetAsset<T>(AssetReference<T> reference) where T : UnityEngine.Object {
            return GetAsset<T>(reference.assetGUID);
        }

        /// <summary>
        /// Returns the first entry whose GUID matches and whose type equals T exactly, with no
        /// subclass match. A matching GUID with another type logs an error and the scan goes on, so
        /// a later entry can still match; null means nothing fit.
        /// </summary>
        public MappedAsset GetAsset<T>(string guid) where T : UnityEngine.Object {
            MappedAsset asset = null;

            for (int i = 0; i < _assets.Length; ++i) {
                asset = _assets[i];

                if (asset.assetGUID.Equals(guid)) {
                    if (asset.type == typeof(T)) {
                        return asset;
                    }
                    else {
                        Debug.LogError(string.Format("Found asset with guid '{0}' but with incorrect type '{1}'; expected Type '{2}'", guid, asset.type, typeof(T)));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry with both the label and exact type T. Mismatches are skipped
        /// silently, and null means none matched.
        /// </summary>
        public MappedAsset GetAssetByLabel<T>(string label) where T : UnityEngine.Object {
            MappedAsset asset = null;

            for (int i = 0; i < _assets.Length; ++i) {
                asset = _assets[i];

                if (asset.assetLabel.Equals(label) && asset.type == typeof(T)) {
                    return asset;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every match in array order and returns an empty list, not null, when none
        /// match.
        /// </summary>
        public List<MappedAsset> GetAllAssetsMatchingLabel<T>(string label) where T : UnityEngine.Object {
            List<MappedAsset> assets = new List<MappedAsset>();

            for (int i = 0; i < _assets.Length; ++i) {
                if (_assets[i].assetLabel.Equals(label) && _assets[i].type == typeof(T)) {
                    assets.Add(_assets[i]);
                }
            }

            return assets;
        }
    }
    
    /// <summary>
    /// Whichever instance was enabled last becomes S, even after the duplicate error is logged.
    /// </summary>
    [CreateAssetMenu	]
    [ExecuteInEditMode]
    public class AssetProvider : Sirenix.OdinInspector.SerializedScriptableObject {
        [SerializeField] private string _assetLibraryDependenciesBundle;
        [SerializeField] private List<string> _assetLibraryBundles;
        [SerializeField] private AssetMap[] _assetMaps;

        public string assetLibraryDependenciesBundle { get { return _assetLibraryDependenciesBundle; } }
        public List<string> assetLibraryBundles { get { return _assetLibraryBundles; } }
        public AssetMap[] assetMaps { get { return _assetMaps; } }

        private static AssetProvider _S;
        public static AssetProvider S { get { return _S; } }

        private void OnEnable() {
            if (_S != null) {
                Debug.LogError("There should only ever be one AssetProvider at a time.");
            }
            else {
                Debug.Log("Enabling AssetProvider");
            }

            _S = this;
        }

        /// <summary>
        /// Asks each AssetMap in array order and returns the first hit. The not-found error is
        /// logged only in play mode, and null is returned.
        /// </summary>
        public MappedAsset GetAsset<T>(AssetReference<T> reference) where T : UnityEngine.Object {
            MappedAsset mappedAsset = null;

            for (int i = 0; i < _assetMaps.Length; ++i) {
                mappedAsset = _assetMaps[i].GetAsset(reference);

                if (mappedAsset != null) {
                    return mappedAsset;
                }
            }

            if (Application.isPlaying) {
                Debug.LogError(string.Format("Could not find asset named '{0}' with guid '{1}'", reference.assetName, reference.assetGUID));
            }

            return mappedAsset;
        }

        public MappedAsset GetAsset<T>(string guid) where T : UnityEngine.Object {
            MappedAsset mappedAsset = null;

            for (int i = 0; i < _assetMaps.Length; ++i) {
                mappedAsset = _assetMaps[i].GetAsset<T>(guid);

                if (mappedAsset != null) {
                    return mappedAsset;
                }
            }

            if (Application.isPlaying) {
                Debug.LogError("Could not find asset with guid '" + guid + "'");
            }

            return mappedAsset;
        }

        /// <summary>
        /// Same search order as the GUID lookups: the first map with a label-and-type match wins,
        /// and null comes back when none has one.
        /// </summary>
        public MappedAsset GetAssetByLabel<T>(string label) where T : UnityEngine.Object {
            MappedAsset mappedAsset = null;

            for (int i = 0; i < _assetMaps.Length; ++i) {
                mappedAsset = _assetMaps[i].GetAssetByLabel<T>(label);

                if (mappedAsset != null) {
                    return mappedAsset;
                }
            }

            if (Application.isPlaying) {
                Debug.LogError("Could not find asset with label '" + label + "'");
            }

            return mappedAsset;
        }

        /// <summary>
        /// Concatenates matches from every map in map order, keeping entries that appear in more
        /// than one map.
        /// </summary>
        public List<MappedAsset> GetAllAssetsForLabel<T>(string label) where T : UnityEngine.Object {
            List<MappedAsset> assets = new List<MappedAsset>();
            for (int i = 0; i < _assetMaps.Length; ++i) {
                assets.AddRange(_assetMaps[i].GetAllAssetsMatchingLabel<T>(label));
            }

            return assets;
        }
    }

    /// <summary>
    /// Holds a Unity-serialized GUID and name and tracks a single asynchronous load through
    /// GameServices.assetManager.
    /// </summary>
    public class AssetReference<T> where T : Object {
        [SerializeField] protected string _assetGUID;
        [SerializeField] protected string _assetName;

        private bool _isLoaded;
        private T _asset;

        public string assetGUID { get { return _assetGUID; } }
        public string assetName { get { return _assetName; } }

        public bool isLoading { get; private set; }
        public bool isLoaded { get { return _isLoaded; } }

        public T loadedAsset { get { return _asset; } }

        private bool isCancelled;

        public void Load(System.Action<T> onSuccess = null, System.Action onFailure = null) {
            LoadAsync(onSuccess, onFailure);
        }

        /// <summary>
        /// isLoading stays true from the request until either callback runs.
        /// </summary>
        private void LoadAsync(System.Action<T> onSuccess, System.Action onFailure) {
            isLoading = true;

            GameServices.assetManager.Load(this, delegate(T asset) {
                isLoading = false;

                // A Cancel during the load makes the success callback drop the asset: it stays
                // unloaded, onSuccess is not called, and the flag resets for the next Load.
                if (isCancelled) {
                    isCancelled = false;
                }
                else {
                    _isLoaded = true;
                    _asset = asset;
                    onSuccess?.Invoke(asset);
                }
            }, delegate {
                isLoading = false;
                onFailure?.Invoke();
            });
        }

        /// <summary>
        /// Releases the asset through the asset manager and marks the reference as not loaded.
        /// </summary>
        public void Unload() {
            GameServices.assetManager.Unload(this);
            _isLoaded = false;
        }

        /// <summary>
        /// Only valid while a load is pending; otherwise it logs an error and changes nothing.
        /// </summary>
        public void Cancel() {
            if (!isLoading) {
                Debug.LogError("AssetReference: Cannot cancel an asset reference that is not currently loading.");
                return;
            }

            isCancelled = true;
        }
    }
}
