using Framework;
using UnityEngine;

/// <summary>
/// Counts the real time played while this object exists. Nothing stores it, so the count starts
/// again with each run.
/// </summary>
public class GameTime : Singleton<GameTime>
{
    private float totalPlaySeconds;

    private void Update()
    {
        totalPlaySeconds += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Minutes played so far.
    /// </summary>
    public float GetTotalPlayTime()
    {
        return totalPlaySeconds / 60f;
    }
}
