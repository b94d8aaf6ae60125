/*
 * Runs the truck: each product load is recorded in TruckModel, shown by TruckView and paid to the
 * player as coins right away, and the truck launches once the model reports it full. Both
 * constructors register the model and view; the Save overload restores the model. OnStartSystem
 * subscribes to EnvironmentSystem's facility upgrade event and OnStopSystem unsubscribes, so the
 * capacity follows F201 upgrades only while the system is running.
 */
using Data;
using Framework;
using Framework.Core;
using Model;
using UnityEngine;
using View;

public class TruckSystem : SystemBase
{
    private TruckModel _truckModel;
    private TruckView _truckView;
    
    public override SystemFlag SystemFlag => SystemFlag.Truck;

    public TruckSystem()
    {
        _truckModel = new TruckModel();
        _truckView = new TruckView();
        
        CALRENOFrame.Instance.Model.RegistModel(_truckModel);
        CALRENOFrame.Instance.View.RegistView(_truckView);
    }
    
    public TruckSystem(Save save)
    {
        _truckModel = new TruckModel(save);
        _truckView = new TruckView();
        
        CALRENOFrame.Instance.Model.RegistModel(_truckModel);
        CALRENOFrame.Instance.View.RegistView(_truckView);
    }
    
    #region System生命周期
    protected override void OnUpdate(float deltaTime)
    {
        
    }

    protected override void OnStartSystem()
    {
        // Paired with the unsubscribe in OnStopSystem, so a stopped system no longer reacts to
        // upgrades.
        CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UpgradeFacilityLevelEvent += OnUpgradeFacilityLevel;
    }
    
    protected override void OnStopSystem()
    {
        CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UpgradeFacilityLevelEvent -= OnUpgradeFacilityLevel;
    }
    #endregion

    /// <summary>
    /// 卡车站升级后，容量立即取新等级的升级表 para
    /// </summary>
    private void OnUpgradeFacilityLevel(BuildingPlaceSaveData buildingData)
    {
        if (buildingData.BuildingCode != "F201")
        {
            return;
        }
        // The capacity becomes para from the upgrade row for the new level (level 2 reads index
        // 1). IsTruckRealFull is then recomputed from the remaining capacity, so it is true only
        // when nothing remains.
        _truckModel.SetTruckMaxCapcity(DataManager.Instance.GetFacilityUpgradeData(buildingData.BuildingCode, buildingData.PlaceTime, buildingData.BuildingLevel - 1).para);
        _truckModel.IsTruckRealFull = _truckModel.CapcityRemain == 0;
    }

    /// <summary>
    /// 进入游戏后判断是否需要启动卡车
    /// </summary>
    public void TryLuanchTruckOnStart()
    {
        // A truck already flagged full when the game starts is launched at once, model first and
        // then view.
        if (_truckModel.IsTruckFullShowToPlayer)
        {
            _truckModel.TruckLaunch();
            _truckView.TruckLaunch();
        }
    }

    /// <summary>
    /// 添加产品到卡车
    /// </summary>
    /// <param name="productCode"></param>
    /// <param name="amount"></param>
    public void AddProductToTruck(string productCode, int amount)
    {
        // The load is recorded in the model and view before it is priced.
        _truckModel.AddProductToTruck(productCode, amount);
        _truckView.AddProductToTruck(productCode, amount);
        
        //计算出售产品获得的金币
        ProductData productData = DataManager.Instance.GetProductData(productCode);
        int curFormulaLevel = 
            CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).
                GetFormulaLevel(productData.ProductType);
        
        // Unit value is the product's base value plus ProductValue from the row for the player's
        // formula level (level 1 reads index 0). Example: base 10 and a row value of 5 give 15, so
        // loading 4 pays 60. BigInteger keeps large totals from overflowing.
        System.Numerics.BigInteger singleObjValue 
            = productData.Value + DataManager.Instance.GetFormulaLevelData(productData.ProductType, curFormulaLevel - 1).ProductValue.Value;
        // Any amount of 1 or less, including 0, pays exactly one unit value.
        System.Numerics.BigInteger deltaGAmount = amount > 1 ? singleObjValue * amount : singleObjValue;
        
        // Coins are added with a source tag, and the view shows the same amount as decimal text.
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(deltaGAmount, "卡车上货", true);
        _truckView.ShowCoinEarnByTruck(deltaGAmount.ToString());
        
        //卡车发车
        if (_truckModel.IsTruckFullShowToPlayer)
        {
            _truckModel.TruckLaunch();
            _truckView.TruckLaunch();
        }
    }

    public void ClearTruck()
    {
        // Model data is cleared before the view.
        _truckModel.ClearTruckData();
        _truckView.ClearTruck();
    }

    /// <summary>
    /// 卡车返回场景时
    /// </summary>
    public void TruckComeBack()
    {
        // Takes the first F201 building on the map, so at least one must exist or the [0] index
        // throws. Every rabbit in that building's list is cast to TruckRabbit, so the list must
        // hold only that type.
        BuildingPlaceSaveData truckGarageBuildingData = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0];
        var truckRabbits = CALRENOFrame.Instance.Model.GetModel<RabbitModel>(ModelFlag.Rabbit).GetRabbitList(truckGarageBuildingData);
        for (int i = 0; i < truckRabbits.Count; i++)
        {
            ((TruckRabbit)truckRabbits[i]).SetRabbitStartWorking();
        }
    }
}
