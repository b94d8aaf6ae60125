/*
 * Drives the truck station building in the scene. Each method does the same lookup: the first
 * EnvironmentModel building with code F201, its reference position, and its control from
 * EnvironmentManager cast to TruckStation. It then makes one call to add cargo, send the truck
 * out, clear the truck or show the coins earned.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;

public class TruckView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.Truck;

    public void AddProductToTruck(string productCode, int amount)
    {
        // Indexing [0] requires at least one such building to be placed. The cast throws
        // InvalidCastException if the control found is not a TruckStation.
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var truckStation = (TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        truckStation.AddProduct(productCode, amount);
    }

    public void TruckLaunch()
    {
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var truckStation = (TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        truckStation.TruckMoveOut();
    }

    public void ClearTruck()
    {
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var truckStation = (TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        truckStation.ClearTruck();
    }

    public void ShowCoinEarnByTruck(string value)
    {
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var truckStation = (TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        // The value is passed through as text, so the caller does any number formatting.
        truckStation.ShowCoinEarnByTruck(value);
    }
}
