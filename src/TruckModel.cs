/*
 * Tracks truck cargo as two lists of product codes: one holds products reserved for the truck, the
 * other those shown to the player as loaded. Capacity comes from the upgrade data of building
 * F201. Each list has its own full flag, which is true only when its count equals capacity
 * exactly. Cargo value is summed per product at the player's current formula level.
 */
using System.Collections.Generic;
using System.Numerics;
using Data;
using Framework;
using Framework.Core;
using UnityEngine;


/// <summary>
/// 卡车的逻辑就是
/// 当卡车框存在产品时，会每隔一段时间，从玩家库存夹带一个产品并加入货柜中
///
/// 装满的时候会通知卡车兔子，让他搬运到卡车里面
///
/// 并且出货卡车会结算产品的价值
/// 出货卡车会遍历所有产品计算价值加和，然后兑换成金币
///
/// 为了和转换卡车解耦，需要保证货品列表的完整性。
/// 例如货品的价格，兑换比例可能前期是1:1 后来变成 1：2，不能保证产品是在出售时被换算，否则同一产品数量一样会出现价值不同
///
/// </summary>
public class TruckModel : ModelBase
{
    public bool IsTruckFullShowToPlayer = false;
    public bool IsTruckRealFull = false;
    
    public override ModelFlag ModelFlag => ModelFlag.Truck;

    public List<string> AllProductsInTruck => allProductsInTruck;

    public List<string> AllProductsInTruckShowToPlayer => allProductsInTruckShowToPlayer;

    public int ProductRealAmount => allProductsInTruck.Count;

    public int MaxTruckCapcity { get; private set; }

    public int CapcityRemain => MaxTruckCapcity - ProductRealAmount;
    
    public int CapcityRemainShowToPlayer => MaxTruckCapcity - allProductsInTruckShowToPlayer.Count;

    private List<string> allProductsInTruck = new List<string>(15);
    private List<string> allProductsInTruckShowToPlayer = new List<string>(15);

    public TruckModel()
    {
        // With no save, capacity uses F201 with place time 1 and level index 0, the same argument
        // order the save constructor fills from the placed building.
        FacilityUpgradeData upgradeData = DataManager.Instance.GetFacilityUpgradeData("F201", 1, 0);
        SetTruckMaxCapcity(upgradeData.para);

        IsTruckFullShowToPlayer = false;
        IsTruckRealFull = false;
    }


    public TruckModel(Data.Save save)
    {
        // Takes the first placed F201 building; the indexing throws if EnvironmentModel has none,
        // so that model must be loaded first.
        BuildingPlaceSaveData truckBuildData = CALRENOFrame.Instance.Model
            .GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        FacilityUpgradeData upgradeData =
            DataManager.Instance.GetFacilityUpgradeData(truckBuildData.BuildingCode, truckBuildData.PlaceTime,
                truckBuildData.BuildingLevel - 1);
        SetTruckMaxCapcity(upgradeData.para);


        TruckDataSave truckDataSave = save.TruckDataSave;
        // Both lists start with the same saved contents, so the player-facing view matches the
        // real cargo right after loading.
        for (int i = 0; i < truckDataSave.AllProductsInTruck.Count; i++)
        {
            allProductsInTruck.Add(truckDataSave.AllProductsInTruck[i]);
            allProductsInTruckShowToPlayer.Add(truckDataSave.AllProductsInTruck[i]);
        }

        //Init Model;
        IsTruckRealFull = IsTruckFullShowToPlayer = CapcityRemain == 0;
    }

    public BigInteger GetTruckAllCargoValue()
    {
        BigInteger value = 0;

        for (int i = 0; i < allProductsInTruck.Count; i++)
        {
            ProductData productData = DataManager.Instance.GetProductData(allProductsInTruck[i]);
            int level = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFormulaLevel(productData.ProductType);
            // Each product adds its base Value plus the bonus for the player's current formula
            // level, where level - 1 indexes the level data. Example: two products with Value 10
            // and a level bonus of 5 give 30.
            value += productData.Value + DataManager.Instance.GetFormulaLevelData(productData.ProductType, level-1).ProductValue.Value;
        }

        return value;
    }

    public void ReserveProductToTruck(string productCode, int amount)
    {
        // Capacity is not checked, so the real list can grow past MaxTruckCapcity; the full flag
        // then stays false.
        for (int i = 0; i < amount; i++)
        {
            allProductsInTruck.Add(productCode);
        }

        IsTruckRealFull = CapcityRemain == 0;
    }
    
    public void AddProductToTruck(string productCode,int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            allProductsInTruckShowToPlayer.Add(productCode);
        }

        IsTruckFullShowToPlayer = (CapcityRemainShowToPlayer == 0);
    }

    public void SetTruckMaxCapcity(int value)
    {
        MaxTruckCapcity = value;
    }

    public void TruckLaunch()
    {
        // Clears only the player-facing list; the real list is emptied separately by
        // ClearTruckData.
        allProductsInTruckShowToPlayer.Clear();
        IsTruckFullShowToPlayer = false;
    }

    public void ClearTruckData()
    {
        while (allProductsInTruck.Count > 0)
        {
            allProductsInTruck.RemoveAt(0);
        }

        IsTruckRealFull = false;
    }
}
