using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BraraLio
{
    /// <summary>
    /// Downloads asset bundles from URI into DJAssetCache and loads assets out of them. The
    /// default manager is made on first use; on start it fetches the manifest bundle
    /// (ManifestName) and hands the manifest, or null if it failed, to InitBlock. A bundle is
    /// loaded after the bundles the manifest lists as its dependencies; each dependency holds one
    /// reference for it, which DJAssetCache.UnloadAssetBundle gives back.
    /// </summary>
    public class DJAssetManager : MonoBehaviour
    {
        public static string URI;

        public static string ManifestName;

        public static Action<AssetBundleManifest> InitBlock;

        private static DJAssetManager defaultAssetManager;

        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static DJAssetManager DefaultAssetManager
        {
            get
            {
                if (defaultAssetManager == null)
                {
                    defaultAssetManager = new GameObject("DJAssetManager").AddComponent<DJAssetManager>();
                }
                return defaultAssetManager;
            }
        }

        private IEnumerator Start()
        {
            yield return LoadBundle(ManifestName, false);
            DJAssetBundle bundle = DJAssetCache.GetBundleCache(ManifestName);
            if (bundle != null)
            {
                DJAssetCache.ManifestCache = bundle.m_AssetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest)) as AssetBundleManifest;
            }
            if (InitBlock != null)
            {
                InitBlock(DJAssetCache.ManifestCache);
            }
        }

        private void Update()
        {
            DJAssetCache.Update();
        }

        /// <summary>
        /// Ends when the bundle and its dependencies are in the cache or have failed; the asset is
        /// then ready for GetAsset (null if anything failed).
        /// </summary>
        public IEnumerator LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            if (DJAssetCache.ManifestCache != null && !DJAssetCache.InCache(assetBundleName)
                && DJAssetCache.GetWWWCache(assetBundleName) == null && DJAssetCache.GetErrorCache(assetBundleName) == null)
            {
                string[] deps = DJAssetCache.ManifestCache.GetAllDependencies(assetBundleName);
                DJAssetCache.SetDependCache(assetBundleName, deps);
                foreach (string dep in deps)
                {
                    yield return LoadBundle(dep, true);
                }
            }
            yield return LoadBundle(assetBundleName, false);
            DJAssetBundle bundle = DJAssetCache.GetBundleCache(assetBundleName);
            if (bundle != null)
            {
                assets[assetBundleName + "/" + assetName] = bundle.m_AssetBundle.LoadAsset(assetName, type);
            }
        }

        public T GetAsset<T>(string assetBundleName, string assetName) where T : Object
        {
            Object asset;
            assets.TryGetValue(assetBundleName + "/" + assetName, out asset);
            return asset as T;
        }

        /// <summary>
        /// Starts the download unless the bundle is cached, on its way or has failed, and waits for
        /// it. A dependency that was already there or on its way gets one more reference.
        /// </summary>
        private IEnumerator LoadBundle(string assetBundleName, bool asDependency)
        {
            bool start = !DJAssetCache.InCache(assetBundleName) && DJAssetCache.GetWWWCache(assetBundleName) == null
                && DJAssetCache.GetErrorCache(assetBundleName) == null;
            if (start)
            {
                DJAssetCache.SetWWWCache(assetBundleName, new WWW(URI + assetBundleName));
            }
            while (!DJAssetCache.InCache(assetBundleName) && DJAssetCache.GetErrorCache(assetBundleName) == null)
            {
                yield return null;
            }
            DJAssetBundle bundle = DJAssetCache.GetBundleCache(assetBundleName);
            if (bundle == null)
            {
                Debug.LogError("DJAssetManager: can't load bundle " + URI + assetBundleName + ": " + DJAssetCache.GetErrorCache(assetBundleName));
            }
            else if (asDependency && !start)
            {
                bundle.Retain();
            }
        }
    }
}
