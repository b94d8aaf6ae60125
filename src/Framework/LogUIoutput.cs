using System;
using UnityEngine;


namespace Framework
{
    /// <summary>
    /// 日志面板
    /// </summary>
    public class LogUIoutput : ILogOutput
    {
        private string loghead;

        public LogUIoutput()
        {
            // Built once, so a resolution change after creation is not reflected in the header.
            loghead = string.Format("游戏版本 : {0}\n设备名：{1}\n图像处理器：{2}\n屏幕分辨率：{3}"
                , SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.GameVersion
                , SystemInfo.deviceName, SystemInfo.graphicsDeviceName
                , Screen.currentResolution);

            if (SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.IsShowCheatUI)
            {
                SingletonDontDestroy<UIManager>.Instance.ShowView<ErrorLogUI>("ErrorLogUI", "OutGame");
            }
        }

        /// <summary>
        /// True: this output drives UI, so Log drops the messages of worker threads and only main-thread
        /// messages reach it.
        /// </summary>
        public bool LogSyncFlag { get { return true; } }

        public void Log(Log.LogData logData)
        {
            if (!SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.IsShowCheatUI)
            {
                return;
            }

            // Only ERROR reaches the panel, which includes Unity exceptions; none while the settings'
            // log toggle has hidden the panel.
            if (logData.Level == Framework.Log.LogLevel.ERROR)
            {
                string context = loghead + string.Format("DateTime：{0}\n{1}\n{2}"
                , DateTime.Now.ToString(), logData.Log, logData.Track);

                SingletonDontDestroy<UIManager>.Instance.GetView<ErrorLogUI>("ErrorLogUI")?.OnErrorOccur(context);
            }
        }

        public void Close()
        {
        }
    }
}
