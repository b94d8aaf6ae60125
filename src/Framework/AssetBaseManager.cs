/*
 * Loads assets of one type by name. Names found in the bundle config go to bundles first, and all
 * other names go to the Resources folder. The constructor reads a JSON config that maps asset
 * names to bundle names. LoadAsset and LoadAssetAsync check the cache first, then send names found
 * in that map to the ResourceManager's AssetBundleManager and the rest to Resources. A result is
 * cached only when the constructor's isAllowCachedAsset and the call's isCacheAsset are both true.
 */
using System.IO;

using System.Collections.Generic;
using System.Collections;

namespace Framework
{
    /// <summary>
    /// 资产基础管理器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AssetBaseManager<T> where T : UnityEngine.Object
    {
        /// <summary>
        /// 资源管理器的引用
        /// </summary>
        protected ResourceManager ParentManager;

        /// <summary>
        /// 已加载资源的缓存
        /// </summary>
        private Dictionary<string, T> allAssetCache;

        /// <summary>
        /// 所有AB包的资源名与包名键值对
        /// </summary>
        private Dictionary<string, string> allBundleAssetConfigData;

        /// <summary>
        /// 是否缓存已加载过的资源
        /// </summary>
        private bool isAllowCachedAsset;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="assetType">资源类型</param>
        /// <param name="isAllowCachedAsset">是否允许对已经加载过的资源进行缓存</param>
        public AssetBaseManager(ResourceManager manager, AssetType assetType, bool isAllowCachedAsset = true)
        {
            ParentManager = manager;
            this.isAllowCachedAsset = isAllowCachedAsset;
            // When caching is disallowed, allAssetCache stays null. Each read of it is preceded by
            // the isAllowCachedAsset check, and that short-circuit in the load methods keeps the
            // null dictionary from being touched.
            if (isAllowCachedAsset)
            {
                allAssetCache = new Dictionary<string, T>();
            }
            // The config file name is the enum member's name plus .json, and LoadAndSaveConfigData
            // reads it from the resource root.
            LoadAndSaveConfigData(assetType.ToString() + ".json");
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="configFileName"></param>
        private void LoadAndSaveConfigData(string configFileName)
        {
            string configFilePath = Path.Combine(Resource.ResourceRootPath, configFileName);

            // 还未打包AB包之前，将没有配置文件，为了打包过程中不会报错，要判断文件是否存在
            if (File.Exists(configFilePath))
            {
                // The JSON must hold an AllDatas array, where each entry pairs an AssetName with
                // the BundleName that contains it.
                AllAssetData bundleAssetData = UnityEngine.JsonUtility.FromJson<AllAssetData>(File.ReadAllText(configFilePath));
                allBundleAssetConfigData = new Dictionary<string, string>(bundleAssetData.AllDatas.Length);
                // 对每个AB包的配置数据保存到字典，方便后续查找时快速定位到包名
                for (int i = 0; i < bundleAssetData.AllDatas.Length; i++)
                {
                    // Dictionary.Add throws on a repeated AssetName, so each asset name may appear
                    // only once in the config.
                    allBundleAssetConfigData.Add(bundleAssetData.AllDatas[i].AssetName, bundleAssetData.AllDatas[i].BundleName);
                }
            }
            else
            {
                // With no config, every lookup misses and all loads fall through to Resources.
                allBundleAssetConfigData = new Dictionary<string, string>(1);
            }
        }

        /// <summary>
        /// 同步加载资源，返回值无论是加载成功还是加载失败，都只有一个UnityEngine.Object，不需要声明返回代理
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="isCacheAsset">是否缓存加载过的资源</param>
        /// <returns></returns>
        public T LoadAsset(string assetName, bool isCacheAsset)
        {
            T asset;
            // A cache hit returns the stored asset without loading again, and this includes a
            // stored null.
            if (!isAllowCachedAsset || !allAssetCache.TryGetValue(assetName, out asset))
            {
                //判断是否是打包的资源(优先)
                if (allBundleAssetConfigData.TryGetValue(assetName, out var bundleName))
                {
                    asset = ParentManager.AssetBundleManager.LoadAsset<T>(assetName, bundleName);
                }
                else
                {
                    // Resources.Load returns null when nothing of type T has that name. That null
                    // is returned and, if caching is on, stored, so later calls return it without
                    // retrying.
                    asset = UnityEngine.Resources.Load<T>(assetName);
                }

                if (isCacheAsset && isAllowCachedAsset)
                {
                    // Add cannot collide here, because the TryGetValue above just missed on the
                    // same name within the same synchronous call.
                    allAssetCache.Add(assetName, asset);
                }
            }
            
            return asset;
        }

        /// <summary>
        /// 异步加载资源
        /// 资产异步请求返回值不确定，需要有委托接收返回值结果
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="processAction"></param>
        /// <returns></returns>
        public IEnumerator LoadAssetAsync(string assetName, System.Action<T> processAction, bool isCacheAsset)
        {
            //这里不需要事先进行判断缓存是否存在该资源、因为IEnumerator不是立即执行的
            T asset = null;
            if (!isAllowCachedAsset || !allAssetCache.TryGetValue(assetName, out asset))
            {
                //判断是否是打包的资源(优先)
                if (allBundleAssetConfigData.TryGetValue(assetName, out var bundleName))
                {
                    // The bundle manager reports its result through the callback, which writes the
                    // local asset before the yield resumes here.
                    yield return ParentManager.AssetBundleManager.LoadAssetAsync<T>(assetName, bundleName, delegate (T newAsset) { asset = newAsset; });
                }
                else //非打包资源
                {
                    // Typed, so an asset of another type under the same name (a sprite's texture) is not the one loaded.
                    UnityEngine.ResourceRequest request = UnityEngine.Resources.LoadAsync<T>(assetName);
                    yield return request;
                    // A failed load gives null.
                    asset = (T)request.asset;
                }

                if (isCacheAsset && isAllowCachedAsset)
                {
                    // Set, not added: two concurrent loads of the same name both reach this point.
                    allAssetCache[assetName] = asset;
                }
            }
            // processAction runs once when the coroutine finishes, whether the asset came from the
            // cache, a bundle or Resources. It receives null when nothing was found.
            processAction.Invoke(asset);
        }
    }
}
