/*
 * Forwards each log record to a list of callbacks. LogSyncFlag is false, so Log passes it messages
 * from any thread and the callbacks run on that thread.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// 日志普通输出
    /// </summary>
    public class LogUsualOutput : ILogOutput
    {
        private List<Action<Log.LogData>> addLogActions = new List<Action<Log.LogData>>();

        public LogUsualOutput(System.Action<Log.LogData> addLogAction)
        {
            SingletonDontDestroy<Game>.Instance.AppQuitEvent += Close;
            addLogActions.Add(addLogAction);
        }

        public LogUsualOutput(List<System.Action<Log.LogData>> addLogActions)
        {
            SingletonDontDestroy<Game>.Instance.AppQuitEvent += Close;
            // The caller's list itself is kept, so RegisterAction and UnRegisterAction also change
            // that list.
            this.addLogActions = addLogActions;
        }

        public void RegisterAction(System.Action<Log.LogData> addLogAction)
        {
            addLogActions.Add(addLogAction);
        }

        public void UnRegisterAction(System.Action<Log.LogData> addLogAction)
        {
            addLogActions.Remove(addLogAction);
        }

        public bool LogSyncFlag { get { return false; } }

        public void Log(Log.LogData logData)
        {
            for (int i = 0; i < addLogActions.Count; i++)
            {
                // Null entries are skipped.
                addLogActions[i]?.Invoke(logData);
            }
        }

        public void Close()
        {
        }
    }
}
