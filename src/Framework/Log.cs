/*
 * Captures each Unity log message in a singleton and passes it, with its level, to each registered
 * ILogOutput. The constructor subscribes to both Unity log events and records the creating thread
 * as the main thread, so Instance must first be read on the main thread. Outputs whose LogSyncFlag
 * is true receive only main-thread messages. Both subscriptions are removed when Game raises
 * AppQuitEvent.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Framework
{
    public class Log
    {
        public enum LogLevel
        {
            LOG,
            WARNING,
            ASSERT,
            ERROR,
            MAX
        }

        /// <summary>
        /// 映射Unity的日志等级和自己定义的日志等级
        /// </summary>
        private static readonly Dictionary<LogType, LogLevel> logTypeLevelDic = new Dictionary<LogType, LogLevel>()
        {
            {LogType.Log, LogLevel.LOG },
            { LogType.Warning, LogLevel.WARNING },
            { LogType.Assert, LogLevel.ASSERT },
            { LogType.Error, LogLevel.ERROR },
            { LogType.Exception, LogLevel.ERROR },
        };

        /// <summary>
        /// 标记Unity的是在哪个线程中发生的日志事件
        /// </summary>
        private int mainThreadID;

        public LogUsualOutput LogUsualOutput { get; private set; }
        private static Log _instance;

        public static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Log();
                }
                return _instance;
            }
        }

        private List<ILogOutput> logOutputList = new List<ILogOutput>();

        private Log()
        {
            Application.logMessageReceived += LogCallback;
            Application.logMessageReceivedThreaded += LogMultiThreadCallback;
            mainThreadID = Thread.CurrentThread.ManagedThreadId;
            SingletonDontDestroy<Game>.Instance.AppQuitEvent += this.OnDestroy;
        }

        public void InitLogEmptyAction()
        {
            // Each call adds another LogUIoutput, and constructing one opens the error panel when
            // the debugger's cheat UI is on.
            logOutputList.Add(new LogUIoutput());
        }


        public void InitDBLogUsualOutput(System.Action<LogData> addAction)
        {
            // Only the first call of either overload installs an output. Later calls return
            // without adding their actions.
            if (LogUsualOutput != null)
            {
                return;
            }

            LogUsualOutput = new LogUsualOutput(addAction);
            logOutputList.Add(LogUsualOutput);
        }

        public void InitDBLogUsualOutput(List<System.Action<LogData>> addActions)
        {
            if (LogUsualOutput != null)
            {
                return;
            }

            LogUsualOutput = new LogUsualOutput(addActions);
            logOutputList.Add(LogUsualOutput);
        }

        private void LogCallback(string log, string track, LogType type)
        {
            // Main-thread messages are handled here and are skipped by the threaded callback.
            if (mainThreadID == Thread.CurrentThread.ManagedThreadId)
            {
                Output(log, track, type, true);
            }
        }

        private void LogMultiThreadCallback(string log, string track, LogType type)
        {
            // logMessageReceivedThreaded also fires for main-thread messages, so this callback
            // keeps only other threads to avoid delivering one message twice.
            if (mainThreadID != Thread.CurrentThread.ManagedThreadId)
            {
                Output(log, track, type, false);
            }
        }
        
        public class LogData
        {
            public string Log;
            public string Track;
            public LogLevel Level;

            public LogData(string log, string track, LogLevel level)
            {
                Log = log;
                Track = track;
                Level = level;
            }
        }

        /// <summary>
        /// 将日志事件的相关信息传递给所有的日志输出对象进行输出
        /// </summary>
        /// <param name="log"></param>
        /// <param name="track"></param>
        /// <param name="logType"></param>
        /// <param name="isMainThread"></param>
        private void Output(string log, string track, LogType logType, bool isMainThread)
        {
            // Each of Unity's five LogType values has an entry, with Exception folded into ERROR,
            // so this lookup finds a level for every message.
            LogLevel logLevel = logTypeLevelDic[logType];

            LogData logData = new LogData(log, track, logLevel);

            for (int i = 0; i < logOutputList.Count; ++i)
            {
                // 如果当前的日志输出对象必须在主线程输出，且输出此日志的不是主线程，那么丢弃这一次日志的输出。
                if (logOutputList[i].LogSyncFlag && !(logOutputList[i].LogSyncFlag & isMainThread))
                {
                    // The condition reduces to LogSyncFlag && !isMainThread, so main-thread-only
                    // outputs skip messages from other threads.
                    continue;
                }

                // Outputs are called on the thread that logged, so outputs with LogSyncFlag false
                // run on worker threads too.
                logOutputList[i].Log(logData);
            }
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= LogCallback;
            Application.logMessageReceivedThreaded -= LogMultiThreadCallback;
        }
    }
}
