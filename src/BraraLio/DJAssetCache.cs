/*
 * Keeps process-wide static registries for asset bundle loading: WWW downloads still in progress,
 * bundles that finished loading, each bundle's dependency names, and the error text of failed
 * downloads. Update has to be called once per frame. It moves each finished WWW into the bundle
 * cache, or its error into the error cache, and then disposes it. A download registered with
 * SetWWWCache therefore shows up in GetBundleCache or GetErrorCache only after a later Update.
 * Unloading goes through UnloadAssetBundle, which releases the bundle and then each bundle stored
 * as its dependency, and every dictionary is created on first access so no getter returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BraraLio
{
    /// <summary>
    /// 客户端资源缓存。
    /// </summary>
    internal sealed class DJAssetCache
    {
        /// <summary>
        /// Built on first access through BundleCache. UnloadAll sets it back to null, and the next
        /// access makes a new, empty dictionary.
        /// </summary>
        private static Dictionary<string, DJAssetBundle> assetBundleCache = null;
        public static Dictionary<string, DJAssetBundle> BundleCache
        {
            get
            {
                if (null == assetBundleCache)
                {
                    assetBundleCache = new Dictionary<string, DJAssetBundle>();
                }
                return assetBundleCache;
            }
        }

        private static Dictionary<string, WWW> wwwCache = null;
        /// <summary>
        /// 正在下载的WWW缓存。
        /// </summary>
        private static Dictionary<string, WWW> WwwCache
        {
            get
            {
                if (null == wwwCache)
                {
                    wwwCache = new Dictionary<string, WWW>();
                }
                return wwwCache;
            }
        }

        private static Dictionary<string, string[]> dependCache = null;
        /// <summary>
        /// Bundle依赖的信息。
        /// </summary>
        private static Dictionary<string, string[]> DependCache
        {
            get
            {
                if (null == dependCache)
                {
                    dependCache = new Dictionary<string, string[]>();
                }
                return dependCache;
            }
        }

        private static Dictionary<string, string> errorCache = null;
        /// <summary>
        /// 下载出错的Bundle信息。
        /// </summary>
        private static Dictionary<string, string> ErrorCache
        {
            get
            {
                if (null == errorCache)
                {
                    errorCache = new Dictionary<string, string>();
                }
                return errorCache;
            }
        }

        /// <summary>
        /// 判断该bundle是否已在缓存中
        /// </summary>
        /// <param name="assetbundlename"></param>
        /// <returns></returns>
        internal static bool InCache(string assetbundlename)
        {
            return BundleCache.ContainsKey(assetbundlename);
        }

        /// <summary>
        /// Nothing in this class fills it; it stays null until some caller sets it.
        /// </summary>
        private static AssetBundleManifest manifestCache = null;
        /// <summary>
        /// AssetBundle清单信息。
        /// </summary>
        public static AssetBundleManifest ManifestCache
        {
            get { return manifestCache; }
            set { manifestCache = value; }
        }

        /// <summary>
        /// 卸载所有的AssetBundle。
        /// </summary>
        public static void UnloadAll()
        {
            // The values are copied out first, so the release loop below does not walk BundleCache
            // itself while releasing may change it.
            DJAssetBundle[] loadedArray = new DJAssetBundle[BundleCache.Count];
            int index = 0;
            foreach (string key in BundleCache.Keys)
            {
                BundleCache.TryGetValue(key, out loadedArray[index]);
                index++;
            }
            for (int i = 0; i < loadedArray.Length; i++)
            {
                UnloadAssetBundle(loadedArray[i].m_AssetBundleName);
            }
            // Only the bundle dictionary is dropped here; pending downloads, dependency lists and
            // stored errors keep their entries.
            assetBundleCache = null;
        }

        /// <summary>
        /// 卸载AssetBundle。
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            // The bundle itself is released first, and then each name DependCache lists for it.
            UnloadAssetBundleInternal(assetBundleName);
            UnloadDependencies(assetBundleName);
        }

        /// <summary>
        /// 卸载依赖项。
        /// </summary>
        internal static void UnloadDependencies(string assetBundleName)
        {
            string[] _deps = null;
            // With no dependency entry there is nothing more to release. The entry is removed
            // after use, so a second call for the same name releases only the bundle.
            if (!DependCache.TryGetValue(assetBundleName, out _deps))
            {
                return;
            }
            foreach (string _name in _deps)
            {
                UnloadAssetBundleInternal(_name);
            }
            DependCache.Remove(assetBundleName);
        }

        /// <summary>
        /// 卸载文件。
        /// </summary>
        internal static void UnloadAssetBundleInternal(string assetBundleName)
        {
            DJAssetBundle _loaded;
            BundleCache.TryGetValue(assetBundleName, out _loaded);
            // Names not in BundleCache are ignored, so unloading an unknown or already freed
            // bundle does nothing.
            if (null == _loaded)
            {
                return;
            }
            _loaded.Release(false);
        }

        /// <summary>
        /// 获取正在下载的WWW实例。
        /// </summary>
        internal static WWW GetWWWCache(string key)
        {
            WWW www = null;
            WwwCache.TryGetValue(key, out www);
            return www;
        }

        /// <summary>
        /// 储存正在下载的WWW实例。
        /// </summary>
        internal static void SetWWWCache(string key, WWW value)
        {
            // Dictionary.Add throws ArgumentException on a key already present, so a key can be
            // registered only once while its download is pending; Update removes it when the
            // download ends.
            WwwCache.Add(key, value);
        }

        /// <summary>
        /// 获取已经下载完成的AssetBundle。
        /// </summary>
        internal static DJAssetBundle GetBundleCache(string key)
        {
            DJAssetBundle bundle = null;
            BundleCache.TryGetValue(key, out bundle);
            return bundle;
        }

        /// <summary>
        /// 设置已经下载完成的AssetBundle。
        /// </summary>
        internal static void SetBundleCache(string key, DJAssetBundle value)
        {
            // Throws on a key already cached; InCache or GetBundleCache can test for it first.
            BundleCache.Add(key, value);
        }

        /// <summary>
        /// 获取已经加载完成的AssetBundle的依赖信息。
        /// </summary>
        internal static string[] GetDependCache(string key)
        {
            string[] value = null;
            DependCache.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// 设置已经加载完成的AssetBundle的依赖信息。
        /// </summary>
        internal static void SetDependCache(string key, string[] value)
        {
            //已经检查过的Bundle不再载入
            if (null != DependCache && !DependCache.ContainsKey(key))
            {
                // The first list stored for a key wins, and later calls for the same key are
                // ignored rather than throwing.
                DependCache.Add(key, value);
            }
        }

        /// <summary>
        /// 获取已经下载失败的AssetBundle。
        /// </summary>
        /// <param name="key">AssetBundle的ID</param>
        /// <returns></returns>
        internal static string GetErrorCache(string key)
        {
            string error = null;
            ErrorCache.TryGetValue(key, out error);
            return error;
        }

        /// <summary>
        /// 设置已经下载失败的AssetBundle。
        /// </summary>
        /// <param name="key">AssetBundle的ID</param>
        /// <param name="value"></param>
        internal static void SetErrorCache(string key, string value)
        {
            // Throws on a repeated key, like the Add calls in Update.
            ErrorCache.Add(key, value);
        }

        /// <summary>
        /// 移除缓存的AssetBundle
        /// </summary>
        /// <param name="key"></param>
        internal static void FreeBundle(string key)
        {
            // Only drops the dictionary entry and does not call Release on the bundle.
            BundleCache.Remove(key);
        }

        /// <summary>
        /// 逐帧更新数据。
        /// </summary>
        internal static void Update()
        {
            // Finished keys are collected first because removing from WwwCache while the foreach
            // walks it would throw InvalidOperationException.
            List<string> _removeKeys = new List<string>();
            foreach (var _item in WwwCache)
            {
                WWW www = _item.Value;
                string key = _item.Key;
                // The error is checked before isDone because a failed WWW also reports isDone, and
                // it must not be wrapped as a bundle.
                if (null != www.error)
                {
                    ErrorCache.Add(key, www.error);
                    _removeKeys.Add(key);
                }
                else if (www.isDone)
                {
                    // Downloads still running match neither branch and wait for a later frame.
                    // This Add throws if the key is already in BundleCache.
                    BundleCache.Add(key, new DJAssetBundle(www.assetBundle, key));
                    _removeKeys.Add(key);
                }
            }
            foreach (string key in _removeKeys)
            {
                WWW www = WwwCache[key];
                WwwCache.Remove(key);
                // The AssetBundle was already handed to a DJAssetBundle, so disposing the WWW only
                // frees the download object.
                www.Dispose();
            }
        }
    }
}
