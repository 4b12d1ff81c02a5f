/*
 * Wraps a loaded AssetBundle with a manual reference count that starts at 1, because constructing
 * it counts as the first holder. Retain adds a holder and Release removes one. Only the Release
 * that brings the count to exactly zero unloads the bundle and asks DJAssetCache to drop the entry
 * stored under m_AssetBundleName.
 */
using UnityEngine;

namespace BraraLio
{
    /// <summary>
    /// AssetBundle及其加载后生成的一些物体的缓存
    /// </summary>
    public sealed class DJAssetBundle
    {
        //自己本身的AssetBundle
        internal AssetBundle m_AssetBundle;

        //自己本身的AssetBundle的ID
        internal string m_AssetBundleName;

        /// <summary>
        /// 引用计数
        /// 加载依赖项和加载自己本身AB包时+1，依赖项和自己本身的AB释放时-1
        /// </summary>
        private int m_ReferencedCount;

        /// <summary>
        /// 以一个AssetBundle为参数构造DJAssetBundle，初始化相关参数，同时因为有数据的引用所以增加引用计数
        /// </summary>
        internal DJAssetBundle(AssetBundle assetBundle, string name)
        {
            m_AssetBundle = assetBundle;
            m_AssetBundleName = name;
            m_ReferencedCount = 1;
        }

        /// <summary>
        /// 引用计数+1
        /// </summary>
        public void Retain()
        {
            ++m_ReferencedCount;
        }

        /// <summary>
        /// 引用计数-1，当引用计数为0的时候，卸载AssetBundle，以及清除缓存
        /// </summary>
        public void Release(bool unRemain = true)
        {
            --m_ReferencedCount;

            if (m_ReferencedCount == 0)
            {
                // unRemain goes straight to AssetBundle.Unload, where true also unloads objects
                // already loaded from this bundle.
                m_AssetBundle.Unload(unRemain);
                DJAssetCache.FreeBundle(m_AssetBundleName);
            }
        }

        /// <summary>
        /// 返回引用计数
        /// </summary>
        public int RetainCount()
        {
            return m_ReferencedCount;
        }
    }
}
