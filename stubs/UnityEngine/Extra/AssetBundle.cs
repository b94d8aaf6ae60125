// Stand-in for UnityEngine's AssetBundle, AssetBundleCreateRequest, AssetBundleRequest, AssetBundleManifest and WWW
// (the Unity engine is not available here); see README. No bundles are built here (the game loads from Resources
// in LocalDebugger mode): a bundle file that exists opens as a bundle whose assets are looked up by name in
// Resources; a missing file gives null. WWW reads local files only (there is no network).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(Resources.Load<T>(name));
        }

        // What a bundle holds is not known here.
        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }

        // As in Unity, the bundle object is gone afterwards; assets already loaded stay.
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle assetBundle)
        {
            this.assetBundle = assetBundle;
        }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }

    // No bundle depends on another here.
    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName)
        {
            return new string[0];
        }
    }

    // Done at once: the file is read in the constructor.
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            string path = LocalPath(url);
            if (path != null && File.Exists(path))
                bytes = File.ReadAllBytes(path);
            else
                error = path == null ? "Cannot resolve destination host" : "Cannot open " + path;
        }

        public bool isDone { get { return true; } }
        public byte[] bytes { get; } = new byte[0];
        public string text { get { return new UTF8Encoding(false).GetString(bytes); } }
        public string error { get; }
        public override bool keepWaiting { get { return false; } }

        // The file a file:// URL or a plain path names; null for anything that would need the network.
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return url.Substring("file://".Length);
            return url.Length == 0 || url.Contains("://") ? null : url;
        }
    }
}
