using DG.Tweening;
using Framework;
using UnityEngine;

/// <summary>
/// 场景灯光（昼夜）
/// Holds the scene's light colour: the day tint by day, the night tint by night. The switches
/// blend it over Usual.SwitchDayNightDuration; SetDay and SetNight set it at once.
/// </summary>
public class LightManager : Singleton<LightManager>
{
    public Color LightColor = Usual.DaySpriteColor;

    public void SwitchToDay()
    {
        SwitchLightColor(Usual.DaySpriteColor);
    }

    public void SwitchToNight()
    {
        SwitchLightColor(Usual.NightSpriteColor);
    }

    public void SetDay()
    {
        LightColor = Usual.DaySpriteColor;
    }

    public void SetNight()
    {
        LightColor = Usual.NightSpriteColor;
    }

    private void SwitchLightColor(Color targetColor)
    {
        Color startColor = LightColor;
        float blend = 0;
        DOTween.To(() => blend, x => blend = x, 1, Usual.SwitchDayNightDuration)
            .OnUpdate(() => { LightColor = Color.Lerp(startColor, targetColor, blend); })
            .SetEase(Ease.Linear);
    }
}
