/*
 * Turns a lamp's light effect on at nightfall and fades it out at daybreak. It follows the
 * day-night system's events from Start until OnDestroy. Each night spawns a light effect at a
 * fixed offset under the lamp. Each day pauses the effect and recycles it three seconds later.
 */
using Framework;
using Framework.Core;
using UnityEngine;

public class RoadLight : MonoBehaviour
{
    private VfxBase vfx;
    private Coroutine stopParCo;
    /// <summary>
    /// Local offset of the light above the lamp's origin.
    /// </summary>
    private Vector3 offSet = new Vector3(0.03f, 1.78f, 0);
    private void Start()
    {
        // Handlers stay registered for the lamp's lifetime; OnDestroy removes them.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight).toNightEvent += ShowLightVFX;
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight).toDayEvent += HideLightVFX;
    }

    private void OnDestroy()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight).toNightEvent -= ShowLightVFX;
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight).toDayEvent -= HideLightVFX;
    }

    public void ShowLightVFX()
    {
        // Each night call replaces the stored reference with a new effect.
        vfx = Singleton<VFXManager>.Instance.ShowVFX("LightVFX");
        vfx.transform.SetParent(transform);
        vfx.transform.localPosition = offSet;
        vfx.transform.localRotation = Quaternion.identity;
        vfx.PlayVfx();
    }

    public void HideLightVFX()
    {
        if (stopParCo != null)
        {
            StopCoroutine(stopParCo);
        }
        // A pending hide is cancelled before a new one starts, so only one hide coroutine runs per
        // lamp.
        stopParCo = StartCoroutine(HideCo());
    }

    System.Collections.IEnumerator HideCo()
    {
        if (vfx == null)
        {
            yield break;
        }
        vfx.PauseVfx();
        // WaitForSecondsRealtime ignores Time.timeScale, so the effect is recycled three real
        // seconds after it is paused, even while the game is slowed or paused.
        yield return new WaitForSecondsRealtime(3);
        vfx.Recycle();
    }
}
