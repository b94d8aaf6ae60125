/// <summary>
/// Which of a cell's eight neighbours are in an open region, one bit each, laid out as in
/// MapEditorEnvironmentManager: 128 64 32 / 16 . 8 / 4 2 1.
/// </summary>
public enum EMapBlockRegionID : byte
{
    TopLeft = 128,
    TopMiddle = 64,
    TopRight = 32,
    MiddleLeft = 16,
    MiddleRight = 8,
    BottomLeft = 4,
    BottomMiddle = 2,
    BottomRight = 1
}

/// <summary>
/// A region-edge ground sprite (Sprites/Ground/SpriteName) and the neighbour bits it needs set
/// (required) and clear (forbidden).
/// </summary>
public class MapBlockMask
{
    private byte required;
    private byte forbidden;
    public string SpriteName;

    public MapBlockMask(byte required, byte forbidden, string spriteName)
    {
        this.required = required;
        this.forbidden = forbidden;
        SpriteName = spriteName;
    }

    public bool IsBlockMaskLegal(byte neighbourMask)
    {
        return (neighbourMask & required) == required && (neighbourMask & forbidden) == 0;
    }
}
