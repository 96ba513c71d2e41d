using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads packed bundles from the streaming assets folder, either at once or in coroutines, and
/// caches every loaded bundle by name so each file is opened only once.
/// </summary>
public class SimpleABManager : MonoBehaviour
{
    #region Singleton

    private static object _lock = new object();
    private static SimpleABManager _instance;
    public static SimpleABManager Instance
    {
        get
        {
            // Double-checked lock: the outer test skips the lock on the common path, and the inner
            // test stops a second instantiation if two callers got past the first check.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // The instance is made from a prefab in Resources, not added to a new
                        // object, so the prefab must exist at this path and carry this component.
                        GameObject manager = Resources.Load<GameObject>("Prefabs/Utilities/SimpleABManager");
                        GameObject newManager = Instantiate(manager);
                        _instance = newManager.GetComponent<SimpleABManager>();

                        // Kept across scene loads, so the bundle cache and manifest outlive any
                        // one scene.
                        DontDestroyOnLoad(newManager);
                    }
                }
            }
            return _instance;
        }
    }

    #endregion
    

    #region Property

    public string LocalABFolderPath
    {
        // The trailing slash lets callers append a bare bundle name, for example "ui" gives
        // ".../StreamingAssets/ui".
        get { return Application.streamingAssetsPath + "/"; }
    }

    public bool SimulationMode;
    
    AssetBundleManifest _manifest;
    public AssetBundleManifest Manifest
    {
        get
        {
            // Loads the manifest lazily on first read, so this property is usable even before
            // Awake has run.
            LoadManifest();
            return _manifest;
        }
    }

    #endregion

    #region Flag

    /// <summary>
    /// Filled from the manifest, so it lists every bundle built, loaded or not.
    /// </summary>
    HashSet<string> _allAssetBundleNames = new HashSet<string>();

    Dictionary<string, AssetBundle> _loadedAssetBundle = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Names whose async load has started but not finished; it keeps a second coroutine from
    /// opening the same file twice.
    /// </summary>
    HashSet<string> _inLoadingAssetBundles = new HashSet<string>();
    
    #endregion

    #region Query

    public bool GetSimulationMode()
    {
        return false;
    }

    #endregion

    #region Coroutines

    private void Awake()
    {
        LoadManifest();
    }

    #endregion

    #region Query

    /// <summary>
    /// Does the tagging file exist.
    /// </summary>
    /// <returns><c>true</c> if this instance does tagging file exist the specified abName; otherwise, <c>false</c>.</returns>
    /// <param name="abName">Ab name.</param>
    public bool DoseAssetBundleFileExist(string abName)
    {
        // The name is not lowercased here, unlike the loaded-bundle queries, so it must match the
        // manifest's casing.
        return _allAssetBundleNames.Contains(abName);
    }
    /// <summary>
    /// Gets the loaded asset bundle.
    /// </summary>
    /// <returns>The loaded asset bundle.</returns>
    /// <param name="abName">Ab name.</param>
    public AssetBundle GetLoadedAssetBundle(string abName)
    {
        AssetBundle ab = null;
        // The key is lowercased here, but the load paths store it as given, so a mixed-case name
        // is stored but never found by this lookup.
        _loadedAssetBundle.TryGetValue(abName.ToLower(), out ab);
        return ab;
    }
    /// <summary>
    /// Determines whether this instance is target asset bundle loaded the specified abName.
    /// </summary>
    /// <returns><c>true</c> if this instance is target asset bundle loaded the specified abName; otherwise, <c>false</c>.</returns>
    /// <param name="abName">Ab name.</param>
    public bool IsAssetBundleLoaded(string abName)
    {
        AssetBundle ab = null;
        return _loadedAssetBundle.TryGetValue(abName.ToLower(), out ab);
    }
    /// <summary>
    /// Determines whether this instance is target asset bundle in loading the specified abName.
    /// </summary>
    /// <returns><c>true</c> if this instance is target asset bundle in loading the specified abName; otherwise, <c>false</c>.</returns>
    /// <param name="abName">Ab name.</param>
    public bool IsAssetBundleInLoading(string abName)
    {
        return _inLoadingAssetBundles.Contains(abName);
    }
    /// <summary>
    /// Determines whether this instance is asset bundle in loading or loaded the specified abName.
    /// </summary>
    /// <returns><c>true</c> if this instance is asset bundle in loading or loaded the specified abName; otherwise, <c>false</c>.</returns>
    /// <param name="abName">Ab name.</param>
    public bool IsAssetBundleInLoadingOrLoaded(string abName)
    {
        return IsAssetBundleLoaded(abName) || IsAssetBundleInLoading(abName);
    }

    #endregion

    #region Process

    public void LoadManifest()
    {
        // Runs only once; after a manifest is cached, later calls do nothing.
        if (!_manifest)
        {
            AssetBundle abManifestAB = AssetBundle.LoadFromFile(this.LocalABFolderPath + "StandaloneWindows");
            _manifest = abManifestAB.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            _allAssetBundleNames.UnionWith(_manifest.GetAllAssetBundles());

            // Unload(false) drops the manifest bundle but keeps the loaded manifest object alive,
            // so _manifest stays valid.
            abManifestAB.Unload(false);
            abManifestAB = null;
        }
    }

    /// <summary>
    /// Loads the asset.
    /// </summary>
    /// <returns>The asset.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="assetName">Asset name.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
    {
        AssetBundle ab = this.LoadAssetBundle(assetBundleName);
        return ab.LoadAsset<T>(assetName);
    }
    /// <summary>
    /// Loads all asset s.
    /// </summary>
    /// <returns>The all asset s.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    public Object[] LoadAllAssetS(string assetBundleName)
    {
        AssetBundle ab = this.LoadAssetBundle(assetBundleName);
        return ab.LoadAllAssets();
    }
    /// <summary>
    /// Orders the all assets.
    /// </summary>
    /// <param name="abName">Ab name.</param>
    /// <param name="order">Order.</param>
    public void OrderAllAssets(string abName, System.Action<Object[]> order)
    {
        // An empty name is rejected with a warning rather than starting a coroutine that would try
        // to load a file named after the folder.
        if (abName.Length == 0)
        {
            Debug.LogWarningFormat("Trying to order assets from AssetBundle: {0}", abName);
            return;
        }

        StartCoroutine(this.ProcessAllAssetOrder(abName, order));
    }
    /// <summary>
    /// Orders the asset.
    /// </summary>
    /// <param name="abName">Ab name.</param>
    /// <param name="assetName">Asset name.</param>
    /// <param name="assetOrder">Asset order.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public void OrderAsset<T>(string abName, string assetName, System.Action<string, T> assetOrder) where T : Object
    {
        // The product is zero if either length is zero, so one test rejects an empty bundle name
        // or an empty asset name.
        if (abName.Length * assetName.Length == 0)
        {
            Debug.LogWarningFormat("Trying to order asset with AssetBundle name: {0}, AssetName: {1}", abName, assetName);
            return;
        }

        StartCoroutine(this.ProcessAssetOrder(abName, assetName, assetOrder));
    }

    /// <summary>
    /// Load the asset bundle and its dependency syncronized.
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="abName">Ab name.</param>
    public AssetBundle LoadAssetBundle(string abName)
    {
        AssetBundle ab;
        // Checks the cache first, so repeat calls return the cached bundle without touching the
        // manifest or disk.
        if (_loadedAssetBundle.TryGetValue(abName, out ab))
        {
            return ab;
        }

        // GetAllDependencies returns the whole transitive set, so a flat loop is enough, and
        // dependencies are loaded before the bundle that needs them.
        string[] dependArray = Manifest.GetAllDependencies(abName);
        for (int i = 0; i < dependArray.Length; ++i)
        {
            this.LoadInternal(dependArray[i]);
        }
        return this.LoadInternal(abName);
    }
    /// <summary>
    /// Starts the load asset bundle async.
    /// </summary>
    /// <param name="abName">Ab name.</param>
    /// <param name="onFinish">On finish.</param>
    public void StartLoadAssetBundleAsync(string abName, System.Action<string> onFinish)
    {
        StartCoroutine(this.LoadAssetBundleAsync(abName, onFinish));
    }
    /// <summary>
    /// Unloads the asset bundle.
    /// </summary>
    /// <param name="abName">Ab name.</param>
    /// <param name="force">If set to <c>true</c> force.</param>
    public void UnloadAssetBundle(string abName, bool force = false)
    {
        AssetBundle ab = null;
        // An unknown name is ignored, so unloading twice is harmless.
        if (!_loadedAssetBundle.TryGetValue(abName, out ab))
        {
            return;
        }
        if (ab == null)
        {
            return;
        }
        // Removed from the cache before unloading, so a later load opens the file again instead of
        // returning a dead bundle.
        _loadedAssetBundle.Remove(abName);
        // With force true, assets already taken from the bundle are destroyed as well; with false
        // they stay in memory.
        ab.Unload(force);
        ab = null;
    }

    /// <summary>
    /// Unloads the unused assets.
    /// </summary>
    public void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
        // Forces a managed collection after freeing unused assets; both are expensive and meant
        // for load boundaries.
        System.GC.Collect();
    }

    /// <summary>
    /// Logs the asset bundles tree.
    /// </summary>
    public void LogAssetBundlesTree()
    {
        if (SimulationMode)
        {
            Debug.Log("It's in simulation mode");
            return;
        }

        string log = string.Empty;
        string tabPrefix = string.Empty;

        string[] all = this.Manifest.GetAllAssetBundles();
        foreach (string abName in all)
        {
            log += (abName + "\n");
            this.LogDependencies(abName, tabPrefix, ref log);
        }
        Debug.Log(log);
    }

    #endregion

    #region Internal

    private AssetBundle LoadInternal(string abName)
    {
        AssetBundle ab;
        if (_loadedAssetBundle.TryGetValue(abName, out ab))
        {
            return ab;
        }

        ab = AssetBundle.LoadFromFile(this.LocalABFolderPath + abName);
        // Add throws on a duplicate key, but the cache check above makes that impossible on this
        // path.
        _loadedAssetBundle.Add(abName, ab);

        return ab;
    }

    private IEnumerator ProcessAssetOrder<T>(string abName, string assetName, System.Action<string, T> assetOrder) where T : Object
    {
        yield return this.LoadAssetBundleAsync(abName, null);
        // Waits each frame until the bundle appears in the cache.
        while (!GetLoadedAssetBundle(abName))
        {
            yield return null;
        }

        AssetBundle ab = GetLoadedAssetBundle(abName);

        AssetBundleRequest request = ab.LoadAssetAsync<T>(assetName);
        yield return request;

        T asset = request.asset as T;
        if (assetOrder != null)
        {
            assetOrder(assetName, asset);
        }
    }
    private IEnumerator ProcessAllAssetOrder(string abName, System.Action<Object[]> order)
    {
        yield return this.LoadAssetBundleAsync(abName, null);
        while (!GetLoadedAssetBundle(abName))
        {
            yield return null;
        }

        AssetBundle ab = GetLoadedAssetBundle(abName);

        AssetBundleRequest request = ab.LoadAllAssetsAsync();
        yield return request;

        Object[] assets = request.allAssets;
        // order is invoked with no null check, unlike the single-asset path, so callers must pass
        // a callback.
        order(assets);
    }

    private IEnumerator LoadAssetBundleAsync(string abName, System.Action<string> onFinish)
    {
        if (GetLoadedAssetBundle(abName))
        {
            if (onFinish != null)
            {
                onFinish(abName);
            }
            yield break;
        }

        // Dependencies are loaded one after another, each finishing before the next starts; any
        // already loaded or in flight return at once.
        string[] depend = this.Manifest.GetAllDependencies(abName);
        for (int i = 0; i < depend.Length; ++i)
        {
            yield return this.LoadAssetBundleAsync(depend[i], null);
        }
        yield return this.LoadInternalAsync(abName, onFinish);
    }

    private IEnumerator LoadInternalAsync(string abName, System.Action<string> onFinish)
    {
        if (GetLoadedAssetBundle(abName))
        {
            if (onFinish != null)
            {
                onFinish(abName);
            }
            yield break;
        }

        // A load already in flight is waited for, so finish is reported only once the bundle is
        // ready.
        if (this._inLoadingAssetBundles.Contains(abName))
        {
            while (this._inLoadingAssetBundles.Contains(abName))
            {
                yield return null;
            }
            if (onFinish != null)
            {
                onFinish(abName);
            }
            yield break;
        }

        this._inLoadingAssetBundles.Add(abName);

        AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(this.LocalABFolderPath + abName);
        yield return req;

        // Cleared before the bundle is cached, so queries see it as loaded only once the file is
        // open.
        this._inLoadingAssetBundles.Remove(abName);
        _loadedAssetBundle.Add(abName, req.assetBundle);

        if (onFinish != null)
        {
            onFinish(abName);
        }
    }

    private void LogDependencies(string ab, string prefix, ref string log)
    {
        string[] deps = this.Manifest.GetAllDependencies(ab);
        if (deps.Length == 0)
        {
            return;
        }

        // Each level of recursion adds one tab, so deeper dependencies print further indented.
        prefix += "\t";
        foreach (string dep in deps)
        {
            log += (prefix + dep + '\n');
            this.LogDependencies(dep, prefix, ref log);
        }
    }

    #endregion
}
