namespace Framework.Debugger
{
    /// <summary>
    /// LocalDebugger loads from Resources and StreamingAssets; Release uses the downloaded packs in
    /// persistentDataPath.
    /// </summary>
    public enum DebuggerModel
    {
        LocalDebugger,
        Release
    }
}
