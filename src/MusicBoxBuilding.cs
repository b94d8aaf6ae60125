/*
 * Building with no production side whose only behaviour is its info view. Opening it hides the
 * main bottom UI and shows the music box view. Its placement points are all the world origin, and
 * its recycle, pause, resume and upgrade hooks do nothing.
 */
using Framework;
using UnityEngine;

public class MusicBoxBuilding : BaseBuildingCtrl
{
    public override void ShowInfoWhenNormal()
    {
        // The bottom bar is hidden first, so the music box view opens in its place. Nothing in
        // this class shows the bar again.
        SingletonDontDestroy<UIManager>.Instance.HideView("MainBottomUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MusicBoxUI>("MusicBoxUI", "Normal");
    }

    protected override void OnRecycle()
    {
    }

    public override Vector3 GetProductPlacePoint()
    {
        // All five point methods return the world origin, so any rabbit routed here heads to
        // Vector3.zero.
        return Vector3.zero;
    }
    public override Vector3 GetProductShelfPoint()
    {
        return Vector3.zero;
    }
    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return Vector3.zero;
    }
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return Vector3.zero;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return Vector3.zero;
    }
    public override void PauseAllAnimation()
    {
    }
    public override void ResumeAllAnimation()
    {
    }

    public override void OnFacilityUpgrade(int buildingStage, int level)
    {
    }
}
