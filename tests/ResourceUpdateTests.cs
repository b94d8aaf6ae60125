/*
 * Checks resource updating and bundle loading against a temporary engine folder. Device sets up
 * the device's packs and their MD5 list and reads that list. It also derives the folder that
 * stands in as the server for the current app version. A test writes packs and a server ABMD5.json
 * there and starts ResourceHotfix_IE as a coroutine on the DebuggerManager, and Engine.Run
 * advances it. The tests then compare files, the stored list and the NetRequestResult.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework;
using Framework.Debugger;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ResourceUpdateTests
    {
        /// <summary>
        /// The device's packs (StreamingAssets in LocalDebugger mode) and the folder standing for the update
        /// server: DATA/FakeServer/HotfixTest/VERSION, with its own ABMD5.json.
        /// </summary>
        private static DebuggerManager Device(out string root, out string server)
        {
            string dir = Directory.CreateTempSubdirectory("hotfix").FullName;
            // The engine is reset to the new temporary folder first, so every path derived below
            // points inside it.
            Engine.Reset(dir);
            var manager = new GameObject("DebuggerManager").AddComponent<DebuggerManager>();
            manager.Debugger = Resources.Load<Debugger>("DebuggerConfig");
            root = Application.streamingAssetsPath;
            File.WriteAllText(Path.Combine(root, "old"), "old pack");
            File.WriteAllText(Path.Combine(root, "same"), "same pack");
            // The local list is written before ReadResourceInfo, so the device starts knowing only
            // "old" and "same".
            File.WriteAllText(Path.Combine(root, "ABMD5.json"), JsonUtility.ToJson(List(Pack("old", "1"), Pack("same", "2"))));
            Resource.Instance.ReadResourceInfo();
            server = Path.Combine(dir, "FakeServer/HotfixTest", App.Instance.AppVersion);
            return manager;
        }

        private static MD5Base Pack(string name, string md5)
        {
            return new MD5Base { Name = name, MD5Code = md5, Size = 0.01f };
        }

        private static MD5List List(params MD5Base[] packs)
        {
            // Packs are appended in the order given, and the serialized list keeps that order.
            var list = new MD5List();
            list.AllMD5Datas.AddRange(packs);
            return list;
        }

        [Fact]
        public void NewPacksAreFetchedUnpackedAndTheListRewritten()
        {
            var manager = Device(out string root, out string server);
            // Against the local list, the server list keeps "same" with the same MD5, adds "plain"
            // and "packed", and drops "old".
            Directory.CreateDirectory(server);
            File.WriteAllText(Path.Combine(server, "plain"), "plain pack");
            var data = new byte[20000];
            for (int i = 0; i < data.Length; i++)
            {
                // Evaluates as ((i % 7) * i) % 13, giving varied bytes (i = 10 gives 3 * 10 = 30,
                // and 30 % 13 = 4) that must come back exactly after decompression.
                data[i] = (byte)(i % 7 * i % 13);
            }
            Compress.CompressBinaryStreamLZMA(data, Path.Combine(server, "packed.lzma"));
            var packed = Pack("packed", "4");
            // Marks the pack as stored compressed under a different file name; on the device it
            // must appear unpacked under its plain name.
            packed.IsCompressed = true;
            packed.CompressedName = "packed.lzma";
            string serverList = JsonUtility.ToJson(List(Pack("same", "2"), Pack("plain", "3"), packed));
            File.WriteAllText(Path.Combine(server, "ABMD5.json"), serverList);

            var result = new NetRequestResult();
            manager.StartCoroutine(Resource.Instance.ResourceHotfix_IE(result));
            // The coroutine only advances while Engine.Run steps the engine, so all checks come
            // after this call.
            Engine.Run(0.5f);

            Assert.Equal(NetResult.Success, result.NetResult);
            // A pack missing from the server list is deleted from the device.
            Assert.False(File.Exists(Path.Combine(root, "old")));
            Assert.Equal("same pack", File.ReadAllText(Path.Combine(root, "same")));
            Assert.Equal("plain pack", File.ReadAllText(Path.Combine(root, "plain")));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "packed")));
            // The device's list is replaced by the server's list text verbatim.
            Assert.Equal(serverList, File.ReadAllText(Path.Combine(root, "ABMD5.json")));
            Assert.Equal(Path.Combine(root, "packed"), Resource.Instance.GetAssetBundlePath("packed"));
        }

        /// <summary>
        /// The update brings a bundle, its manifest bundle and UIPrefab.json naming an asset in it: the next start's
        /// ResourceManager loads that asset from the bundle.
        /// </summary>
        [Fact]
        public void AnAssetListedInADownloadedConfigLoadsFromItsBundle()
        {
            var manager = Device(out _, out string server);
            Directory.CreateDirectory(server);
            // "AssetBundle" is the manifest bundle; UIPrefab.json maps the AgeNoteUI prefab path
            // to the "ui" bundle.
            File.WriteAllText(Path.Combine(server, "AssetBundle"), "manifest");
            File.WriteAllText(Path.Combine(server, "ui"), "ui bundle");
            var config = new AllAssetData { AllDatas = new[] { new AssetData("Prefabs/UI/AgeNoteUI", "ui") } };
            File.WriteAllText(Path.Combine(server, "UIPrefab.json"), JsonUtility.ToJson(config));
            File.WriteAllText(Path.Combine(server, "ABMD5.json"), JsonUtility.ToJson(List(Pack("AssetBundle", "1"), Pack("ui", "2"), Pack("UIPrefab.json", "3"))));
            manager.StartCoroutine(Resource.Instance.ResourceHotfix_IE(new NetRequestResult()));
            Engine.Run(0.5f);

            var resources = SingletonDontDestroy<ResourceManager>.Instance;
            // Init runs after the update, so the ResourceManager reads the downloaded
            // UIPrefab.json.
            resources.Init();
            Assert.NotNull(resources.LoadUIPrefabAsset("AgeNoteUI", true).GetComponent<AgeNoteUI>());
        }

        /// <summary>
        /// A sprite named in Sprite.json (from its bundle) and one that is not (from Resources), each loaded
        /// asynchronously twice at once with caching: every callback gets its sprite.
        /// </summary>
        [Fact]
        public void SpritesLoadedAsynchronouslyTwiceAtOnceReachEveryCallback()
        {
            Device(out string root, out _);
            File.WriteAllText(Path.Combine(root, "AssetBundle"), "manifest");
            File.WriteAllText(Path.Combine(root, "art"), "art bundle");
            // These packs are written straight into the device folder, so ReadResourceInfo is
            // called again to replace the list Device already read.
            File.WriteAllText(Path.Combine(root, "ABMD5.json"), JsonUtility.ToJson(List(Pack("AssetBundle", "1"), Pack("art", "2"))));
            var config = new AllAssetData { AllDatas = new[] { new AssetData("Sprites/Coin", "art") } };
            File.WriteAllText(Path.Combine(root, "Sprite.json"), JsonUtility.ToJson(config));
            Resource.Instance.ReadResourceInfo();
            var resources = SingletonDontDestroy<ResourceManager>.Instance;
            resources.Init();

            var loaded = new List<string>();
            foreach (string name in new[] { "Sprites/Coin", "Sprites/Coin", "Sprites/Diamond", "Sprites/Diamond" })
            {
                // Caching is on and no request waits for another, so the second request for each
                // sprite arrives while the first is pending; a null sprite would add null and fail
                // the check.
                resources.LoadSpriteAssetAsync(name, sprite => loaded.Add(sprite?.name), true);
            }
            Engine.Run(0.5f);

            // Sorted before comparing because callback order is not fixed.
            Assert.Equal(new[] { "Coin", "Coin", "Diamond", "Diamond" }, loaded.OrderBy(name => name));
        }

        [Fact]
        public void WithoutTheServerFolderTheFailureIsRecorded()
        {
            // The server folder is never created, so fetching its list must fail.
            var manager = Device(out string root, out string server);

            var result = new NetRequestResult();
            manager.StartCoroutine(Resource.Instance.ResourceHotfix_IE(result));
            Engine.Run(0.5f);

            Assert.Equal(NetResult.NetRequestFail, result.NetResult);
            // The error text names the list path that could not be read, and the old pack is kept.
            Assert.Contains(Path.Combine(server, "ABMD5.json"), result.Error);
            Assert.True(File.Exists(Path.Combine(root, "old")));
        }
    }
}
