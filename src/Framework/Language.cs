namespace Framework
{
    /// <summary>
    /// Stored as its number in Setting.json, so the order must not change.
    /// </summary>
    public enum Language
    {
        SimplifiedChinese,
        TraditionalChinese,
        English
    }
}
