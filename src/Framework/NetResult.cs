namespace Framework
{
    /// <summary>
    /// Success is the default; a failed request sets one of the others.
    /// </summary>
    public enum NetResult
    {
        Success,
        NetRequestFail,
        NetDownloadFail,
        DiskSizeNotEnough
    }
}
