/*
 * Saves and loads the game as JSON under the persistent data path, with a second copy in the copy
 * folder. SaveGame takes the current Save on the calling thread and hands the writing to a
 * thread-pool job. That job serialises the save, encrypts it if the flag is set, writes the main
 * file and then copies it, while SaveLock keeps these jobs from overlapping. LoadGame reads the
 * main file and falls back to the copy if reading throws. The debugger's encryption flag chooses
 * both the file name and whether the content is encrypted.
 */
using Data;
using Framework;
using Framework.Debugger;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// 游戏存储类
/// </summary>
public static class GameSave
{
    /// <summary>
    /// 备份存储地址
    /// </summary>
    public const string CopyDirectoryName = "copy";
    public static string GameSaveName
    {
        get
        {
            // Encrypted and plain saves use different file names, so a file is read back under the
            // same setting it was written with.
            if (SingletonDontDestroy<DebuggerManager>.Instance.Debugger.IsEncryptionSaveData)
            {
                return "save.json";
            }
            else
            {
                return "save_debug.json";
            }
        }
    }
    
    public static object SaveLock=new object();

    /// <summary>
    /// 尝试创建copy文件夹
    /// </summary>
    public static void TryCreateCopyDirectory()
    {
        //创建目录
        string saveDirectory = Path.Combine(Application.persistentDataPath, CopyDirectoryName);
        if (!Directory.Exists(saveDirectory))
        {
            Directory.CreateDirectory(saveDirectory);
        }
    }
    
    /// <summary>
    /// 保存游戏
    /// </summary>
    public static void SaveGame()
    {
        SingletonDontDestroy<SDKManager>.Instance.SetTotalPlayTime(Singleton<GameTime>.Instance.GetTotalPlayTime());
        // The save object is taken here on the calling thread; only serialisation and file writing
        // run on the pool thread.
        Save save = Save.Get();
        string path = Path.Combine(Application.persistentDataPath, GameSaveName);
        //备份存储路径
        string saveDirectory = Path.Combine(Application.persistentDataPath, CopyDirectoryName);
        string saveCopyPath=Path.Combine(saveDirectory, GameSaveName);
        // The encryption flag is captured now, so a later change to it does not affect this
        // pending write.
        ThreadPool.QueueUserWorkItem(new WaitCallback(SaveGameThread),
            new SaveState(save, path,saveCopyPath,SingletonDontDestroy<DebuggerManager>.Instance.Debugger.IsEncryptionSaveData));
    }

    /// <summary>
    /// 退出游戏前保存多线程
    /// </summary>
    /// <param name="state"></param>
    private static void SaveGameThread(object state)
    {
        lock (SaveLock)
        {
            try
            {
                SaveState saveState = (SaveState)state;
                string json = JsonUtility.ToJson(saveState.Save, true);
                if (saveState.IsEncryption)
                {
                    json = EncryptDecipherTool.Encrypt(json);
                }

                File.WriteAllText(saveState.Path, json);
                // The copy is made from the file just written and overwrites any earlier copy. The
                // copy folder must already exist (see TryCreateCopyDirectory), or the copy throws.
                File.Copy(saveState.Path,saveState.CopyPath,true);
                Debug.Log("游戏存储及备份完成！");
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                throw;
            }
        }
    }

    /// <summary>
    /// 读取游戏
    /// </summary>
    public static Save LoadGame()
    {
        //尝试从保存加载
        try
        {
            // Any exception from reading, deciphering or parsing the main file switches to the
            // copy. A missing main file returns null without trying the copy.
            return LoadGame(Path.Combine(Application.persistentDataPath, GameSaveName));
        }
        catch (System.Exception)
        {
            //尝试从备份加载
            string copyPath = Path.Combine(Path.Combine(Application.persistentDataPath, CopyDirectoryName),
                GameSaveName);
            // Exceptions from reading the copy are not caught here and reach the caller.
            return LoadGame(copyPath);
        }
    }
    
    /// <summary>
    /// 读取游戏
    /// </summary>
    /// <returns></returns>
    private static Save LoadGame(string filePath)
    {
        if (File.Exists(filePath))
        {
            string json = File.ReadAllText(filePath);
            if (SingletonDontDestroy<DebuggerManager>.Instance.Debugger.IsEncryptionSaveData)
            {
                json = EncryptDecipherTool.Decipher(json);
            }
            
            return JsonUtility.FromJson<Save>(json);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 删除当前的保存文件和备份文件
    /// </summary>
    public static void DeleteSaveAndCopySave()
    {
        string path = Path.Combine(Application.persistentDataPath, GameSaveName);
        string saveDirectory = Path.Combine(Application.persistentDataPath, CopyDirectoryName);
        string saveCopyPath=Path.Combine(saveDirectory, GameSaveName);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        if (File.Exists(saveCopyPath))
        {
            File.Delete(saveCopyPath);
        }
    }
}

/// <summary>
/// 存档状态类
/// </summary>
public class SaveState
{
    public Save Save;
    public string Path;
    public string CopyPath;
    public bool IsEncryption;

    public SaveState(Save save, string path, string copyPath, bool isEncryption)
    {
        Save = save;
        Path = path;
        CopyPath = copyPath;
        IsEncryption = isEncryption;
    }
}
