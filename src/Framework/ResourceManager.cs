/*
 * Declares the JSON shapes for MD5 lists and resource entries, the ResourceManager that loads
 * assets by kind, and SingleAssetBundle, a thin wrapper over one loaded AssetBundle. Init must run
 * before any load, because it creates one AssetBaseManager per asset kind and every Load method
 * goes through one of them. In LocalDebugger mode the VFX, text, UI prefab and sound loaders
 * prepend their folder to the name, while the others pass names unchanged. Async loaders start a
 * coroutine on this component and hand the result to a callback instead of returning it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Collections;
using System.IO;
using UnityEngine.U2D;

namespace Framework
{
    /// <summary>
    /// Plain public fields marked [Serializable] so JsonUtility can read and write them.
    /// </summary>
    [Serializable]
    public class MD5Base
    {
        public string Name;
        public string MD5Code;
        public float Size;
        public bool IsCompressed;
        public string CompressedName;
        public float CompressedSize;
    }

    [Serializable]
    public class MD5List
    {
        /// <summary>
        /// JsonUtility cannot read a top-level JSON array, so the list is wrapped in this object.
        /// </summary>
        public List<MD5Base> AllMD5Datas = new List<MD5Base>();
    }

    [Serializable]
    public class ResourceInfo
    {
        public string ResourceName;
        public string MD5Code;
        public string ResourcePath;
        /// <summary>
        /// Stores the three values as given, without checking them.
        /// </summary>
        public ResourceInfo(string resourceName, string md5Code, string resourcePath)
        {
            ResourceName = resourceName;
            MD5Code = md5Code;
            ResourcePath = resourcePath;
        }
    }

    /// <summary>
    /// Derives, through SingletonDontDestroy, from MonoBehaviour, which is why it can run
    /// StartCoroutine for the async loaders.
    /// </summary>
    public class ResourceManager : SingletonDontDestroy<ResourceManager>
    {
        /// <summary>
        /// 资源包管理器
        /// </summary>
        public AssetBundleManager AssetBundleManager { get { return assetBundleManager ?? (assetBundleManager = new AssetBundleManager(this)); } }
        // Made at the first bundle load: its manifest bundle's path comes from the resource info, read after Init.
        private AssetBundleManager assetBundleManager;
        #region 	资源加载管理器声明

        /// <summary>
        /// Each manager field stays null until Init runs; a loader called earlier throws
        /// NullReferenceException.
        /// </summary>
        private AssetBaseManager<GameObject> VfxAssetManager;
        private AssetBaseManager<TextAsset> TextAssetManager;
        private AssetBaseManager<GameObject> UIPrefabAssetManager;
        /// <summary>
        /// Prefab管理器
        /// </summary>
        private AssetBaseManager<GameObject> PrefabAssetManager;
        /// <summary>
        /// 精灵管理器
        /// </summary>
        private AssetBaseManager<Sprite> SpriteAssetManager;
        /// <summary>
        /// 精灵地图管理器
        /// </summary>
        private AssetBaseManager<SpriteAtlas> SpriteAtlasAssetManager;
        /// <summary>
        /// 材质球管理器
        /// </summary>
        private AssetBaseManager<Material> MaterialAssetManager;
        /// <summary>
        /// 音频管理器
        /// </summary>
        private AssetBaseManager<AudioClip> SoundAssetManager;
        #endregion

        /// <summary>
        /// 管理器初始化
        /// </summary>
        public void Init()
        {
            // Calling Init again replaces every manager with a new one and drops the old ones.
            PrefabAssetManager = new AssetBaseManager<GameObject>(this, AssetType.Prefab, true);

            SpriteAssetManager = new AssetBaseManager<Sprite>(this, AssetType.Sprite, true);

            SpriteAtlasAssetManager = new AssetBaseManager<SpriteAtlas>(this, AssetType.SpriteAtlas, true);

            MaterialAssetManager = new AssetBaseManager<Material>(this, AssetType.Material, true);

            SoundAssetManager = new AssetBaseManager<AudioClip>(this, AssetType.Sound, true);

            UIPrefabAssetManager = new AssetBaseManager<GameObject>(this, AssetType.UIPrefab, true);

            // Unlike the other managers, the text manager gets false as its last argument.
            TextAssetManager = new AssetBaseManager<TextAsset>(this, AssetType.Text, false);

            VfxAssetManager = new AssetBaseManager<GameObject>(this, AssetType.Vfx, true);
        }
        #region	资源加载

        /// <summary>
        /// 加载特效Prefab资源
        /// </summary>
        public GameObject LoadVfxAsset(string assetName, bool isCachedAsset = true)
        {
            // In LocalDebugger mode the folder is prepended, so callers always pass bare
            // names. For example, "Fire" becomes "Prefabs/VFX/Fire". Other modes pass the name
            // through unchanged.
            if (SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.DebuggerModel ==
                Debugger.DebuggerModel.LocalDebugger)
            {
                assetName = Path.Combine("Prefabs/VFX", assetName);
            }
            return VfxAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        /// <summary>
        /// 加载文本资源
        /// </summary>
        public TextAsset LoadTextAsset(string assetName, bool isCachedAsset = false)
        {
            if (SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.DebuggerModel ==
                Debugger.DebuggerModel.LocalDebugger)
            {
                assetName = "TextAsset/" + assetName;
            }
            // In LocalDebugger mode "BuildingData" becomes "TextAsset/BuildingData"; DataManager's
            // loaders use the default, so isCachedAsset is false for its tables.
            return TextAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        /// <summary>
        /// In LocalDebugger mode Path.Combine joins Prefabs/UI in front of the name; isCachedAsset
        /// has no default here, unlike the VFX and text loaders.
        /// </summary>
        public GameObject LoadUIPrefabAsset(string assetName, bool isCachedAsset)
        {
            if (SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.DebuggerModel ==
                Debugger.DebuggerModel.LocalDebugger)
            {
                assetName = Path.Combine("Prefabs/UI", assetName);
            }
            return UIPrefabAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        public void LoadUIPrefabAssetAsync(string assetName, Action<GameObject> processAction, bool isCachedAsset)
        {
            // No folder is prepended here even in LocalDebugger mode, unlike LoadUIPrefabAsset, so
            // in that mode the name must already include it.
            StartCoroutine(UIPrefabAssetManager.LoadAssetAsync(assetName, processAction, isCachedAsset));
        }

        /// <summary>
        /// 加载Prefab资源
        /// </summary>
        public GameObject LoadPrefabAsset(string assetName, bool isCachedAsset)
        {
            // No debugger-mode prefix is added, so the caller supplies any folder in the name.
            return PrefabAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        /// <summary>
        /// 异步加载Prefab资源
        /// </summary>
        public void LoadPrefabAssetAsync(string assetName, Action<GameObject> processAction, bool isCachedAsset)
        {
            StartCoroutine(PrefabAssetManager.LoadAssetAsync(assetName, processAction, isCachedAsset));
        }


        /// <summary>
        /// 加载并实例化Prefab资源
        /// </summary>
        public GameObject LoadPrefabInstance(string assetName, Transform parentRoot, bool isCachedAsset)
        {
            GameObject target = LoadPrefabAsset(assetName, isCachedAsset);
            // A null asset from the manager makes Instantiate throw.
            return GameObject.Instantiate(target, parentRoot);
        }

        /// <summary>
        /// 加载并实例化Prefab资源
        /// </summary>
        public GameObject LoadPrefabInstance(string assetName, string path, Transform parentRoot, bool isCachedAsset = true)
        {
            // Path.Combine puts path before assetName, so the arguments come name first but the
            // joined path is folder first.
            GameObject target = LoadPrefabAsset(Path.Combine(path, assetName), isCachedAsset);
            return MonoBehaviour.Instantiate(target, parentRoot);
        }

        /// <summary>
        /// 加载精灵资源
        /// </summary>
        public Sprite LoadSpriteAsset(string assetName, string path, bool isCachedAsset = true)
        {
            // Joins folder and name, then loads through the overload below.
            return LoadSpriteAsset(Path.Combine(path, assetName), isCachedAsset);
        }

        /// <summary>
        /// 加载精灵资源
        /// </summary>
        public Sprite LoadSpriteAsset(string assetName, bool isCachedAsset)
        {
            return SpriteAssetManager.LoadAsset(assetName, isCachedAsset);
        }
        public Sprite LoadSpriteFromAtlas(string assetName, string atlasName, bool isCachedAsset)
        {
            // The atlas folder is always prepended, whatever the debugger mode; GetSprite is
            // called on the loaded atlas, so a missing atlas throws NullReferenceException here.
            string atlasPath = "Sprites/SpriteAtlas/" + atlasName;
            return SpriteAtlasAssetManager.LoadAsset(atlasPath, isCachedAsset).GetSprite(assetName);
        }

        /// <summary>
        /// 异步加载精灵资源
        /// </summary>
        public void LoadSpriteAssetAsync(string assetName, Action<Sprite> processAction, bool isCachedAsset)
        {
            StartCoroutine(SpriteAssetManager.LoadAssetAsync(assetName, processAction, isCachedAsset));
        }
        public void LoadSpriteFromAtlasAsync(string assetName, string atlasName, Action<Sprite> processAction, bool isCachedAsset)
        {
            // Here atlasName is passed as given, without the Sprites/SpriteAtlas/ prefix the
            // synchronous version adds; the callback gets the sprite found in the atlas by
            // assetName.
            StartCoroutine(SpriteAtlasAssetManager.LoadAssetAsync(atlasName, (atlas) =>
            {
                processAction(atlas.GetSprite(assetName));
            }, isCachedAsset));
        }

        /// <summary>
        /// 加载Material资源
        /// </summary>
        public Material LoadMaterialAsset(string assetName, bool isCachedAsset)
        {
            return MaterialAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        /// <summary>
        /// 异步加载Material资源
        /// </summary>
        public void LoadMaterialAssetAsync(string assetName, Action<Material> processAction, bool isCachedAsset)
        {
            StartCoroutine(MaterialAssetManager.LoadAssetAsync(assetName, processAction, isCachedAsset));
        }

        /// <summary>
        /// 加载AudioClip资源
        /// </summary>
        public AudioClip LoadSoundAsset(string assetName, bool isCachedAsset = true)
        {
            if (SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.DebuggerModel ==
                Debugger.DebuggerModel.LocalDebugger)
            {
                // In LocalDebugger mode, "Click" becomes "Sounds/Click".
                assetName = "Sounds/" + assetName;
            }
            return SoundAssetManager.LoadAsset(assetName, isCachedAsset);
        }

        /// <summary>
        /// 异步加载AudioClip资源
        /// </summary>
        public void LoadSoundAssetAsync(string assetName, Action<AudioClip> processAction, bool isCachedAsset)
        {
            StartCoroutine(SoundAssetManager.LoadAssetAsync(assetName, processAction, isCachedAsset));
        }

        #endregion
    }

    /// <summary>
    /// 集合一个AssetBundle中所有的资源
    /// </summary>
    public class SingleAssetBundle
    {
        /// <summary>
        /// Every load goes to this bundle, so it must stay loaded while the wrapper is in use.
        /// </summary>
        private AssetBundle CachedBundle;
        public SingleAssetBundle(AssetBundle targetBundle)
        {
            this.CachedBundle = targetBundle;
        }
        public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
        {
            return CachedBundle.LoadAsset<T>(assetName);
        }
        public IEnumerator LoadAssetAsync<T>(string assetName, Action<T> assetProcessAction) where T : UnityEngine.Object
        {
            // Typed, so a texture and its sprite of the same name give the sprite.
            AssetBundleRequest request = CachedBundle.LoadAssetAsync<T>(assetName);
            // Checks once per frame until the request completes, then calls the callback exactly
            // once.
            while (!request.isDone)
            {
                yield return null;
            }
            // A null asset is passed on as null.
            assetProcessAction((T)request.asset);
        }
        public void UnloadAssetBundle()
        {
            // Unload(false) releases the bundle but keeps the assets already loaded from it; later
            // loads through this wrapper can no longer use the bundle.
            CachedBundle.Unload(false);
        }
    }
}
