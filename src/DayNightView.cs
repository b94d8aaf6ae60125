/*
 * View registered under ViewFlag.DayNight. Each of its four public methods forwards one day/night
 * request to both EnvironmentManager and LightManager, environment first, so scenery and lighting
 * get the same change.
 */
using UnityEngine;
using Framework;
using Framework.Core;

public class DayNightView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.DayNight;

    public void SwitchToDay()
    {
        Singleton<EnvironmentManager>.Instance.SwitchToDay();
        Singleton<LightManager>.Instance.SwitchToDay();
    }

    public void SwitchToNight()
    {
        Singleton<EnvironmentManager>.Instance.SwitchToNight();
        Singleton<LightManager>.Instance.SwitchToNight();
    }

    public void SetDay()
    {
        Singleton<EnvironmentManager>.Instance.SetDay();
        Singleton<LightManager>.Instance.SetDay();
    }

    public void SetNight()
    {
        Singleton<EnvironmentManager>.Instance.SetNight();
        Singleton<LightManager>.Instance.SetNight();
    }
}
