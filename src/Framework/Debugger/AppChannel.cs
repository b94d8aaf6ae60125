namespace Framework.Debugger
{
    /// <summary>
    /// Distribution channel, reported to analytics by name.
    /// </summary>
    public enum AppChannel
    {
        Default
    }
}
