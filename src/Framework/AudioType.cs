namespace Framework
{
    /// <summary>
    /// The two audio channels, each with its own volume setting.
    /// </summary>
    public enum AudioType
    {
        Music,
        Sound
    }
}
