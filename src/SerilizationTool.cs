/*
 * Saves and loads objects as XML, JSON or binary files. By default XML goes to Assets/Temp, and
 * binary and JSON go to the streaming-assets folder. Every writer creates or overwrites fileName
 * plus its extension in a directory that must already exist. Binary reads go through WWW, so they
 * can load from a jar path as well as from a plain file path.
 */
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Text;
using Framework;

public class SerilizationTool : MonoBehaviour
{
    /// <summary>
    /// Both paths are read from Application once, when the class is first initialized.
    /// </summary>
    public static string StreamingFilePath = Application.streamingAssetsPath;
    public static string xmlFilePath = $"{Application.dataPath}/Temp";
    #region xml-序列化xml文件并保存到指定路径（当前路径：Assets/Temp)
    /// <summary>
    /// 序列化xml文件并保存到指定路径（默认路径：Assets/Temp )
    /// </summary>
    public static void XmlSerilize<T>(T testSerilize, string fileName, string path = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            path = xmlFilePath;
        }
        Stream sw = new FileStream(path + "/" + fileName + ".xml", FileMode.Create , FileAccess.ReadWrite);
        StreamWriter stream = new StreamWriter(sw, Encoding.UTF8); ;
        // The serializer is built from the runtime type, so XmlDeserilize needs that same type as
        // T to read the file back.
        XmlSerializer xmlSeriLization = new XmlSerializer(testSerilize.GetType());
        xmlSeriLization.Serialize(stream, testSerilize);
        stream.Close();
        sw.Close();
    }
    #endregion

    #region xml-反序列化读取xml文件并返回需要的类（默认路径Assets/Temp)
    /// <summary>
    /// 【公用】反序列化读取xml文件并返回需要的类（序列化时的类）
    /// </summary>
    public static T XmlDeserilize<T>(string fileName, string path = null) where T : class
    {
        if (string.IsNullOrEmpty(path))
        {
            path = xmlFilePath;
        }
        FileStream fs = new FileStream(path + "/" + fileName + ".xml", FileMode.Open, FileAccess.ReadWrite);
        XmlSerializer xmlDeserialilize = new XmlSerializer(typeof(T));
        try
        {
            // as T yields null instead of throwing when the root object is not a T; the finally
            // closes the stream either way.
            return xmlDeserialilize.Deserialize(fs) as T;
        }
        finally
        {
            fs.Close();
        }
    }
    #endregion

    #region Binary 反序列化读取二进制文件（默认路径：包内assets下）
    /// <summary>
    /// 反序列化读取二进制文件并返回需要的类（默认路径：包内assets下）
    /// </summary>
    public static T BinaryDeSerilize<T>(string fileName, string path = null)
    {
        //在unity中要想把流文件中的信息以二进制的形式返回来就需要用www 
        path = GetPathForWWWLoad(path);
        WWW www = new WWW(path + fileName + ".bytes");
        // Spins until the request finishes, blocking the calling thread for the whole load.
        do { } while (!www.isDone);
        //返回一个二进制的数组
        byte[] bytes = www.bytes;
        Debug.Log(bytes.Length);
        MemoryStream memo = new MemoryStream();
        BinaryFormatter Fmt = new BinaryFormatter();
        memo.Write(bytes, 0, bytes.Length);
        // Rewinding is needed because Write left the position at the end, where Deserialize would
        // find no data.
        memo.Seek(0, SeekOrigin.Begin);
        T testdata = (T)Fmt.Deserialize(memo);
        memo.Close();
        Debug.Log("读取数据完毕" + testdata.GetType());
        return testdata;
    }
    #endregion



    public static void BinarySerilize<T>(T seriLizedClass, string fileName, string path = null) where T:class
    {
        if (string.IsNullOrEmpty(path))
        {
            path = StreamingFilePath;
        }
        FileStream fs = new FileStream(path + "/" + fileName + ".bytes",FileMode.Create , FileAccess.ReadWrite);
        BinaryFormatter bFormatter = new BinaryFormatter();
        bFormatter.Serialize(fs, seriLizedClass);
        fs.Close();
    }



    /// <summary>
    /// 检测二进制文件是不是存在
    /// </summary>
    public static bool HasBinaryFile(string fileName, string path = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            path = StreamingFilePath;
        }
        // Uses the same default directory and .bytes naming as BinarySerilize, so it reports
        // whether that method's output is present.
        return File.Exists(path + "/" + fileName + ".bytes");
    }

    public static void JsonSerilization(object serilizedObject, string fileName, string dirPath)
    {
        if (string.IsNullOrEmpty(dirPath))
        {
            dirPath = StreamingFilePath;
        }
        // The true argument makes JsonUtility pretty-print the output.
        File.WriteAllText(dirPath + "/" + fileName + ".json", JsonUtility.ToJson(serilizedObject, true));
    }

    private static string GetPathForWWWLoad(string path)
    {
        if (string.IsNullOrEmpty(path))     //如果没有指定读取的路径，就在默认的位置读取（jar位置）
        {
            path = "jar:file://" + Application.dataPath + "!/assets/";
        }
        else
        {
            path = "file:///" + path + "/";
        }
        return path;
    }
}
