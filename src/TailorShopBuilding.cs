/*
 * Building with no behaviour: every override is empty or returns Vector3.zero, so product,
 * material and idle points all resolve to the world origin.
 */
using UnityEngine;

public class TailorShopBuilding : BaseBuildingCtrl
{
    public override void ShowInfoWhenNormal()
    {
    }

    protected override void OnRecycle()
    {
    }

    public override Vector3 GetProductPlacePoint()
    {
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

    /// <summary>
    /// Unlike the other buildings, which use their own position, this idle point is the world
    /// origin.
    /// </summary>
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
