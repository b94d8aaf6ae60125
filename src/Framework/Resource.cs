/*
 * Keeps a map from resource file names to local paths and MD5 codes, read from ABMD5.json in the
 * resource root, and brings that folder in line with a server list. ResourceHotfix_IE downloads
 * the server list, rejects names that resolve outside the root, and deletes local files the server
 * no longer lists. It then downloads new or changed files, unpacks the LZMA ones after all
 * downloads finish, and saves the server list and rebuilds the map. Failures are written to the
 * NetRequestResult passed in and end the coroutine early.
 */
using Framework.Debugger;
using SimpleDiskUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework
{
    public class Resource
    {
        static Resource _instance;
        const string ResourceInfoFileName = "ABMD5.json";

        public static Resource Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Resource();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keyed by file name as listed in the JSON; only UpdateResourcePath fills it, so it stays
        /// empty if no list file exists.
        /// </summary>
        Dictionary<string, ResourceInfo> allResourcePath = new Dictionary<string, ResourceInfo>();
        Resource() { }

        public static string ResourceRootPath
        {
            get
            {
                if (SingletonDontDestroy<DebuggerManager>.Instance.Debugger.DebuggerModel != DebuggerModel.LocalDebugger)
                {
                    return Application.persistentDataPath;
                }
                else
                {
                    return Application.streamingAssetsPath;
                }
            }
        }

        public void ReadResourceInfo()
        {
            string md5FilePath = Path.Combine(ResourceRootPath, ResourceInfoFileName);
            // A missing list leaves the map empty at startup, so GetAssetBundlePath then logs an
            // error and returns null for every name.
            if (File.Exists(md5FilePath))
            {
                MD5List md5List = JsonUtility.FromJson<MD5List>(File.ReadAllText(md5FilePath));
                UpdateResourcePath(md5List);
            }

            Debug.Log("资源信息读取完成！");
        }

        void UpdateResourcePath(MD5List md5List)
        {
            // The map is rebuilt from scratch, and a name listed twice makes Add throw.
            allResourcePath.Clear();
            for (int i = 0; i < md5List.AllMD5Datas.Count; i++)
            {
                MD5Base assetMD5Msg = md5List.AllMD5Datas[i];
                ResourceInfo resourceInfo = new ResourceInfo(assetMD5Msg.Name, assetMD5Msg.MD5Code, Path.Combine(ResourceRootPath, assetMD5Msg.Name));
                allResourcePath.Add(assetMD5Msg.Name, resourceInfo);
            }
        }

        public string GetAssetBundlePath(string assetBundleName)
        {
            if (allResourcePath.TryGetValue(assetBundleName, out ResourceInfo resourceInfo))
            {
                return resourceInfo.ResourcePath;
            }
            else
            {
                Debug.LogError("Resouce not exist : " + assetBundleName);
                // An unknown name logs an error and gives null instead of throwing.
                return null;
            }
        }

        public IEnumerator ResourceHotfix_IE(NetRequestResult result)
        {
            using UnityWebRequest request = UnityWebRequest.Get(GetResourceServerUrl(ResourceInfoFileName));
            // The timeout is in seconds and applies only to this list request.
            request.timeout = 30;
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                result.NetResult = NetResult.NetRequestFail;
                result.Error = request.error;
                yield break;
            }

            string serverMD5Json = request.downloadHandler.text;
            MD5List serverMD5List = JsonUtility.FromJson<MD5List>(serverMD5Json);

            // Every name is checked before anything is deleted or written, so a single name such
            // as "../x" that resolves outside the root aborts the whole update and nothing
            // changes.
            for (int i = 0; i < serverMD5List.AllMD5Datas.Count; i++)
            {
                string assetName = serverMD5List.AllMD5Datas[i].Name;
                if (!IsPathInResourceRoot(Path.Combine(ResourceRootPath, assetName)))
                {
                    result.NetResult = NetResult.NetRequestFail;
                    result.Error = "Invalid resource name : " + assetName;
                    yield break;
                }
            }

            List<string> deleteAssets = new List<string>();
            // Local names missing from the server list are collected for deletion; the nested
            // search costs the local count times the server count.
            foreach (var item in allResourcePath)
            {
                bool shouldDelete = true;
                for (int i = 0; i < serverMD5List.AllMD5Datas.Count; i++)
                {
                    if (serverMD5List.AllMD5Datas[i].Name == item.Key)
                    {
                        shouldDelete = false;
                        break;
                    }
                }

                if (shouldDelete)
                {
                    deleteAssets.Add(item.Key);
                }
            }

            Debug.Log("删除不需要的资源");
            if (deleteAssets.Count > 0)
            {
                for (int i = 0; i < deleteAssets.Count; i++)
                {
                    string deletePath = Path.Combine(ResourceRootPath, deleteAssets[i]);
                    // Checked again here because local names come from the saved list, which the
                    // server-name check above did not cover.
                    if (IsPathInResourceRoot(deletePath))
                    {
                        File.Delete(deletePath);
                    }
                }
            }

            List<MD5Base> differentAssets = new List<MD5Base>();
            for (int i = 0; i < serverMD5List.AllMD5Datas.Count; i++)
            {
                MD5Base assetMD5Base = serverMD5List.AllMD5Datas[i];
                // A file is fetched when the server lists a name that is unknown locally, or one
                // with a different MD5 code; files with equal codes are kept.
                if (!allResourcePath.TryGetValue(assetMD5Base.Name, out ResourceInfo resourceInfo))
                {
                    differentAssets.Add(assetMD5Base);
                }
                else if (resourceInfo.MD5Code != assetMD5Base.MD5Code)
                {
                    differentAssets.Add(assetMD5Base);
                }
            }

            if (differentAssets.Count > 0)
            {
                float totolSizeM = 0;
                float totolDownloadedSize = 0;
                for (int i = 0; i < differentAssets.Count; i++)
                {
                    // Sizes are in megabytes, as the logs show. The disk check uses the unpacked
                    // Size total, while the download total uses CompressedSize for packed files:
                    // one 10 MB file packed to 4 MB needs 10 MB free and downloads 4 MB.
                    totolSizeM += differentAssets[i].Size;
                    totolDownloadedSize += differentAssets[i].IsCompressed ? differentAssets[i].CompressedSize : differentAssets[i].Size;
                }

                if (!IsDeviceHaveEnoughDiskSize(totolSizeM))
                {
                    result.NetResult = NetResult.DiskSizeNotEnough;
                    result.Error = string.Empty;
                    yield break;
                }

                Debug.Log(string.Format("开始下载热更新的资源，需要下载的资源大小为：{0}M", totolDownloadedSize));
                float downloadSizeM = 0;
                // Compressed payloads stay in memory and are unpacked only after every download
                // succeeds. Uncompressed files are written as each one arrives, so a failure
                // partway through leaves those files on disk while the old list stays in place.
                Dictionary<string, byte[]> allNeedDecompressDatas = new Dictionary<string, byte[]>(differentAssets.Count);
                for (int i = 0; i < differentAssets.Count; i++)
                {
                    using UnityWebRequest assetRequest = UnityWebRequest.Get(GetResourceServerUrl(differentAssets[i].IsCompressed ? differentAssets[i].CompressedName : differentAssets[i].Name));
                    assetRequest.SendWebRequest();
                    // Polls once a frame and logs progress as the finished megabytes plus this
                    // file's fraction of its transfer size.
                    while (!assetRequest.isDone)
                    {
                        Debug.Log(string.Format("已下载的大小：{0} / {1}M", downloadSizeM + assetRequest.downloadProgress * (differentAssets[i].IsCompressed ? differentAssets[i].CompressedSize : differentAssets[i].Size), totolDownloadedSize));
                        yield return null;
                    }

                    // The running total adds the transferred size, as the total and the progress line do.
                    downloadSizeM += differentAssets[i].IsCompressed ? differentAssets[i].CompressedSize : differentAssets[i].Size;  //按下载的大小（压缩的按压缩后的大小）

                    if (assetRequest.isHttpError || assetRequest.isNetworkError)
                    {
                        result.NetResult = NetResult.NetDownloadFail;
                        result.Error = assetRequest.error;
                        yield break;
                    }

                    string path = Path.Combine(ResourceRootPath, differentAssets[i].Name);
                    // The old file is deleted before the new data is written or later unpacked.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    byte[] assetData = assetRequest.downloadHandler.data;
                    if (differentAssets[i].IsCompressed)
                    {
                        allNeedDecompressDatas.Add(differentAssets[i].Name, assetData);
                    }
                    else
                    {
                        using Stream fileStream = new FileStream(path, FileMode.Create);
                        fileStream.Write(assetData, 0, assetData.Length);
                        fileStream.Close();
                    }
                }

                if (allNeedDecompressDatas.Count > 0)
                {
                    Debug.Log("开始解压下载的数据文件...");
                    foreach (var item in allNeedDecompressDatas)
                    {
                        string path = Path.Combine(ResourceRootPath, item.Key);
                        Compress.DecompressBinaryStreamLZMA(item.Value, path);
                    }

                    Debug.Log("文件解压缩完成！");
                }
            }

            // The list and the map are replaced only when something was deleted or fetched, and
            // only after every step above has succeeded, so a failed run leaves the old list to
            // compare against next time.
            if (deleteAssets.Count > 0 || differentAssets.Count > 0)
            {
                File.WriteAllText(Path.Combine(ResourceRootPath, ResourceInfoFileName), JsonUtility.ToJson(serverMD5List));
                UpdateResourcePath(serverMD5List);
            }

            Debug.Log("资源的更新完成！");
        }

        static string GetResourceServerUrl(string fileName)
        {
            if (SingletonDontDestroy<DebuggerManager>.Instance.Debugger.DebuggerModel != DebuggerModel.LocalDebugger)
            {
                // Outside LocalDebugger mode, the URL is the empty string whatever file is asked
                // for.
                return string.Empty;
            }

            // The stand-in update server is a folder in the data folder, on this machine.
            return "file://" + Application.persistentDataPath + "/FakeServer/HotfixTest/" + App.Instance.AppVersion + "/" + fileName;
        }

        static bool IsDeviceHaveEnoughDiskSize(float sizeM)
        {
            // Compares the free space reported by DiskUtils with the required megabyte total.
            return DiskUtils.CheckAvailableSpace(true) > sizeM;
        }

        static bool IsPathInResourceRoot(string path)
        {
            string rootPath = ResourceRootPath;
            // The root gets exactly one trailing separator, so a sibling folder such as
            // "<root>Extra" fails the prefix test; GetFullPath resolves ".." segments before the
            // ordinal compare.
            string root = Path.GetFullPath(string.IsNullOrEmpty(rootPath) ? "." : rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return fullPath.StartsWith(root, StringComparison.Ordinal);
        }
    }
}
