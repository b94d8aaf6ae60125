/*
 * Loads asset bundles from files and the assets inside them, loading each bundle's dependencies
 * first as recorded in the manifest from the default bundle. Loaded bundles stay in
 * allLoadedBundles, keyed by bundle name, for the object's lifetime. The asynchronous path also
 * keeps allLoadingAssetBundles, a list of names in flight. A coroutine that finds a name there
 * waits frame by frame until the loader removes it, so concurrent coroutines do not open one
 * bundle file twice.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

namespace Framework
{
    /// <summary>
    /// 单个包中的AB包管理器
    /// </summary>
    public class AssetBundleManager
    {
        /// <summary>
        /// 默认包名 包含了所有的AB包配置信息
        /// </summary>
        const string DefaultBundleName = "AssetBundle";

        /// <summary>
        /// 资源管理器的引用
        /// </summary>
        ResourceManager ParentManager;
        
        /// <summary>
        /// AB包配置文件，记录了AB包的依赖情况
        /// </summary>
        AssetBundleManifest BundleManifest;

        /// <summary>
        /// 所有已经加载过的AB包，键为AB包名
        /// </summary>
        Dictionary<string, SingleAssetBundle> allLoadedBundles;

        /// <summary>
        /// 正在加载的AB包（在异步加载中）
        /// </summary>
        List<string> allLoadingAssetBundles;


        /// <summary>
        /// The default bundle is loaded synchronously, so construction blocks until that file is
        /// read.
        /// </summary>
        public AssetBundleManager(ResourceManager manager)
        {
            ParentManager = manager;
            allLoadingAssetBundles = new List<string>(3);

            AssetBundle defaultBundle = AssetBundle.LoadFromFile(Resource.Instance.GetAssetBundlePath(DefaultBundleName));


            // The manifest is kept for the dependency lookups in both the synchronous and
            // asynchronous load paths.
            BundleManifest = defaultBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            // The count of the default bundle's assets only sizes the dictionary; the default
            // bundle itself is not stored in it.
            allLoadedBundles = new Dictionary<string, SingleAssetBundle>(defaultBundle.LoadAllAssets().Length);
        }

        /// <summary>
        /// 同步加载单个资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assetName"></param>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public T LoadAsset<T>(string assetName, string bundleName) where T : UnityEngine.Object
        {
            // A miss loads the bundle and all its dependencies synchronously before the asset is
            // read.
            if (!allLoadedBundles.TryGetValue(bundleName, out var assetBundle))
            {
                assetBundle = LoadAssetBundle(bundleName);
            }

            return assetBundle.LoadAsset<T>(assetName);
        }



        /// <summary>
        /// 异步加载单个资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assetName"></param>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public IEnumerator LoadAssetAsync<T>(string assetName, string bundleName, Action<T> assetProcessAction) where T : UnityEngine.Object
        {
            if (!allLoadedBundles.TryGetValue(bundleName, out var assetBundle))
            {
                // 如果同时有其他资源也要加载这个AB包，且此AB包目前正在异步加载，那么这个AB包正在加载中被添加到列表中。
                // 此时所有的对这个包的访问都需要等待，此协程挂起，直到这个包加载完成
                if (allLoadingAssetBundles.Contains(bundleName))
                {
                    // This polls once per frame. The loader removes the name only after storing
                    // the bundle, so the dictionary read below finds it.
                    while (allLoadingAssetBundles.Contains(bundleName))
                    {
                        yield return null;
                    }
                }
                else
                {
                    // 如果此AB包即没有加载过，也没有正在加载，才开始加载AB包
                    allLoadingAssetBundles.Add(bundleName);
                    // Yielding a nested IEnumerator inside a Unity coroutine runs it to
                    // completion, dependencies first, before this line continues.
                    yield return LoadAssetBundleAsync(bundleName);
                }

                // The indexer throws KeyNotFoundException if the name is absent, so this relies on
                // LoadAssetBundleAsync having stored it.
                assetBundle = allLoadedBundles[bundleName];
            }

            // The asset is handed back only through assetProcessAction.
            yield return assetBundle.LoadAssetAsync<T>(assetName, assetProcessAction);
        }


        /// <summary>
        /// 加载AB包的依赖项
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        private IEnumerator LoadAssetBundleDependencies(string bundleName)
        {
            // GetAllDependencies lists direct and indirect dependencies, so every bundle needed is
            // in this one array.
            string[] dependencies = BundleManifest.GetAllDependencies(bundleName);
            if (dependencies != null && dependencies.Length > 0)
            {
                for (int i = 0; i < dependencies.Length; i++)
                {
                    // 其他加载已在加载此依赖包时等待它加载完成，不再重复加载
                    while (allLoadingAssetBundles.Contains(dependencies[i]))
                    {
                        // This waits for another coroutine's load of this dependency; the check
                        // below then finds it loaded and skips it.
                        yield return null;
                    }

                    if (allLoadedBundles.ContainsKey(dependencies[i]))
                    {
                        continue;
                    }

                    // 开始加载前把依赖包名添加到正在加载队列
                    allLoadingAssetBundles.Add(dependencies[i]);
                    // Dependencies load one at a time. Each nested call also walks that
                    // dependency's own dependencies, skipping any that are already loaded.
                    yield return LoadAssetBundleAsync(dependencies[i]);
                }
            }
        }

        /// <summary>
        /// 同步加载AB包
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        private SingleAssetBundle LoadAssetBundle(string bundleName)
        {
            // LoadFromFile blocks until the file is read.
            SingleAssetBundle assetBundle = new SingleAssetBundle(AssetBundle.LoadFromFile(Resource.Instance.GetAssetBundlePath(bundleName)));
            // Add throws if the name is already stored, unlike the indexer used by the async path.
            // Stored before its dependencies load, so a cycle in the dependencies ends here.
            allLoadedBundles.Add(bundleName, assetBundle);

            string[] dependencies = BundleManifest.GetAllDependencies(bundleName);
            if (dependencies != null && dependencies.Length > 0)
            {
                for (int i = 0; i < dependencies.Length; i++)
                {
                    if (!allLoadedBundles.ContainsKey(dependencies[i]))
                    {
                        // Recursive. A bundle that is still loading asynchronously is loaded here
                        // again, and Add then throws on the duplicate key.
                        LoadAssetBundle(dependencies[i]);
                    }
                }
            }

            return assetBundle;
        }
            

        /// <summary>
        /// 异步加载AB包
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        private IEnumerator LoadAssetBundleAsync(string bundleName)
        {
            // 因为BundleManifest保存的AB包的不带后缀的名称，因为此处没有对name使用GetFileNameWithoutExtension()
            yield return LoadAssetBundleDependencies(bundleName);

            
            // Dependencies are finished before this bundle's own file is opened.
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Resource.Instance.GetAssetBundlePath(bundleName));
            // The request is polled each frame until Unity reports the load done.
            while (!request.isDone)
            {
                yield return null;
            }
            AssetBundle bundle = request.assetBundle;
            // Indexer assignment is used, so a name the synchronous path already stored is
            // overwritten instead of throwing.
            allLoadedBundles[bundleName] = new SingleAssetBundle(bundle);
            // The name is removed only after the bundle is stored, which lets waiting coroutines
            // read it from allLoadedBundles as soon as they resume.
            allLoadingAssetBundles.Remove(bundleName);
        }
    }
}
