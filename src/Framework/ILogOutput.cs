namespace Framework
{
    /// <summary>
    /// A target that Log hands every log message to.
    /// </summary>
    public interface ILogOutput
    {
        /// <summary>
        /// True if the output takes only messages logged on the main thread.
        /// </summary>
        bool LogSyncFlag { get; }

        void Log(Log.LogData logData);
    }
}
