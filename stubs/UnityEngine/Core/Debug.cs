// Stand-in for UnityEngine's Debug and LogType (the Unity engine is not available here); see README.
// Each message raises Application.logMessageReceived(Threaded) and, unless WriteToConsole is false, is written to
// standard error prefixed by its type.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static bool WriteToConsole { get; set; } = true;

        public static void Log(object message)
        {
            Write(LogType.Log, message, "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, new StackTrace(1, false).ToString());
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string condition = message == null ? "Null" : message.ToString();
            if (WriteToConsole)
            {
                Console.Error.WriteLine("[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
