using UnityEngine;

/// <summary>
/// 建造提示（施工中的建筑）
/// Stands on the map while a building is under construction: it is picked, dragged and laid out
/// like a building, and the build timer follows it. Every point is its own position.
/// </summary>
public class ConstructionHint : BaseBuildingCtrl
{
    public override void ShowInfoWhenNormal()
    {
    }

    protected override void OnRecycle()
    {
    }

    public override Vector3 GetProductPlacePoint()
    {
        return transform.position;
    }

    public override Vector3 GetProductShelfPoint()
    {
        return transform.position;
    }

    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return transform.position;
    }

    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return transform.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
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
