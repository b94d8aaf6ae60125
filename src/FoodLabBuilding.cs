/*
 * A building with no production side: every placement point is the world origin, and its info,
 * recycle, pause, resume and upgrade hooks do nothing.
 */
using Framework;
using UnityEngine;

public class FoodLabBuilding : BaseBuildingCtrl
{
    public override void ShowInfoWhenNormal()
    {
    }

    protected override void OnRecycle()
    {
    }
    public override Vector3 GetProductPlacePoint()
    {
        // Rabbits sent to this building for any item are aimed at the world origin, because all
        // five point methods return Vector3.zero.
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
