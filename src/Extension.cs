using UnityEngine;

/// <summary>
/// Input helpers for UI click handlers.
/// </summary>
public static class Extension
{
    /// <summary>
    /// Only the first finger or the left mouse button counts, so a second finger cannot click UI.
    /// </summary>
    public static bool IsPointerLegal(int pointerId)
    {
        return pointerId == 0 || pointerId == -1;
    }
}

namespace Framework
{
    public static class Extension
    {
        /// <summary>
        /// Same as AllExtension.HexToColor for codes written without "#", e.g. "90C5FFFF".
        /// </summary>
        public static Color HexColorToColor(this string hex)
        {
            return ("#" + hex).HexToColor();
        }
    }
}
