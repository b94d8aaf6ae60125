// Stand-in for UnityEngine's SystemInfo and SystemLanguage (the Unity engine is not available here); see README.
using System;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        // What Unity reports when there is no graphics device.
        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }
    }
}
