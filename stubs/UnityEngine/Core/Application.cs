// Stand-in for UnityEngine's Application (the Unity engine is not available here); see README.
// The paths point into the data folder given to Engine.Reset. Quit() only sets QuitRequested for the host to see.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath { get; private set; }

        public static string dataPath { get; private set; }

        public static string streamingAssetsPath { get; private set; }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // English unless a test or the host sets another (Reset puts English back).
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // Set by Quit(); cleared by Engine.Reset.
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void Reset(string dataFolder)
        {
            persistentDataPath = dataFolder;
            dataPath = Path.Combine(dataFolder, "Assets");
            streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
            Directory.CreateDirectory(streamingAssetsPath);
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
            QuitRequested = false;
            // The old run's log listeners belong to objects that are gone.
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
        }

        // A listener that throws does not reach the code that logged: its exception goes to the console only.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            foreach (var listeners in new[] { logMessageReceivedThreaded, logMessageReceived })
            {
                foreach (LogCallback listener in listeners?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    try
                    {
                        listener(condition, stackTrace, type);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[Exception in a log listener] " + e);
                    }
                }
            }
        }
    }
}
