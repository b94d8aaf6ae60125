// Stand-in for UnityEngine.Networking's UnityWebRequest, UnityWebRequestAsyncOperation and DownloadHandler (the Unity
// engine is not available here); see README. There is no network: file:// URLs and plain paths read the local
// file; anything else fails as a network error. The request is done on the next frame.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : System.IDisposable
    {
        private readonly string m_Url;
        private UnityWebRequestAsyncOperation m_Operation;

        private UnityWebRequest(string url)
        {
            m_Url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public string error { get; private set; }

        public bool isNetworkError { get { return error != null; } }

        public bool isHttpError { get { return false; } }

        public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }

        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = WWW.LocalPath(m_Url);
            if (path != null && File.Exists(path))
                downloadHandler.data = File.ReadAllBytes(path);
            else
                error = path == null ? "Cannot resolve destination host" : "Cannot open " + path;
            return m_Operation = new UnityWebRequestAsyncOperation();
        }

        // No native buffers here to free.
        public void Dispose()
        {
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text { get { return data == null ? null : new UTF8Encoding(false).GetString(data); } }
    }
}
