namespace Framework
{
    /// <summary>
    /// Asset kinds with a loader each; the name plus ".json" is the kind's bundle config file.
    /// </summary>
    public enum AssetType
    {
        Prefab,
        Sprite,
        SpriteAtlas,
        Material,
        Sound,
        UIPrefab,
        Text,
        Vfx
    }
}
