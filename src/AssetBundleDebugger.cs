/*
 * Loads the asset bundle at rooms/room1 under the asset cache path when the component wakes, and
 * keeps the loaded bundle in a public field. Awake starts a Unity coroutine that issues the
 * asynchronous load and waits for it.
 */
using Sirenix.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

public class AssetBundleDebugger : MonoBehaviour
{
    public AssetBundle bundle;

    /// <summary>
    /// Gives the number of asset names in the bundle, or 0 until the load has finished.
    /// </summary>
    public int bundleCount
    {
        get
        {
            if (bundle != null)
            {
                return bundle.GetAllAssetNames().Length;
            }

            return 0;
        }
    }

    
    void Awake()
    {
        StartCoroutine(_TryVanillaUnity());
    }

    IEnumerator _TryVanillaUnity()
    {
        string dirPath = Path.Combine(AssetCaches.ASSET_BUNDLE_PATH, "rooms/room1");
        dirPath = Path.GetFullPath(dirPath);
        var request = AssetBundle.LoadFromFileAsync(dirPath);

        // Polls the request once per frame; the bundle can only be read after isDone is true.
        while(!request.isDone)
        {
            yield return null;
        }

        bundle = request.assetBundle;
    }


    private IEnumerator<float> _TRYMEC()
    {
        string dirPath = Path.Combine(AssetCaches.ASSET_BUNDLE_PATH, "rooms/room1");
        dirPath = Path.GetFullPath(dirPath);
        var request = AssetBundle.LoadFromFileAsync(dirPath);

        while (!request.isDone)
        {
            yield return Timing.WaitForOneFrame;
        }

        bundle = request.assetBundle;
    }
}
