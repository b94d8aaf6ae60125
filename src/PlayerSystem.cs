/*
 * Applies player-level changes by updating PlayerModel, then refreshing PlayerView or UI, and
 * reporting to SDKManager. It covers coins, crystals, farm level, unlocked buildings and formulas,
 * store-house stock and per-building production records. Building construction or upgrades lead to
 * a farm level check, and each level gained unlocks buildings and grants construct quantities from
 * the level table. Coin changes raise OnCoinUpdateEvent after the new balance is shown, and
 * formula upgrades raise FormulaUpgradeEvent.
 */
using Framework;
using Framework.Config;
using Framework.Core;
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

public class PlayerSystem : SystemBase
{
    private PlayerModel _playerModel;
    private PlayerView _playerView;
    public override SystemFlag SystemFlag => SystemFlag.Player;

    public PlayerSystem()
    {
        _playerModel = new PlayerModel();
        _playerView = new PlayerView();
        CALRENOFrame.Instance.Model.RegistModel(_playerModel);
        CALRENOFrame.Instance.View.RegistView(_playerView);
    }
    public PlayerSystem(Save save)
    {
        _playerModel = new PlayerModel(save);
        _playerView = new PlayerView();
        CALRENOFrame.Instance.Model.RegistModel(_playerModel);
        CALRENOFrame.Instance.View.RegistView(_playerView);
    }
    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnStartSystem()
    {
    }

    protected override void OnStopSystem()
    {
    }
    /// <summary>
    /// 检测当前农场是否可升级
    /// </summary>
    private void CalculateCurrentFarmCanLevelUp()
    {
        // The facility total is pushed to the view and SDK even when the farm is already at max
        // level and the check stops early.
        int currentLevel = _playerModel.CurrentLevel;
        int facilitySum = _playerModel.GetPlayerFacilityPointSummary();
        _playerView.UpdateFacilityPoint(facilitySum);
        SDKManager.Instance.SetRabbitFacRate(facilitySum);
        //已满级
        if (DataManager.Instance.GetFarmMaxLevel() == currentLevel)
            return;

        // Level rows are read at currentLevel - 1, so level 1 uses row 0.
        FarmLevel level = DataManager.Instance.GetFarmLevel(currentLevel - 1);

        if (facilitySum >= level.facRate)
        {
            // Both the facility total and the unlocked formula count must reach the row's
            // thresholds. At most one level is gained per call.
            if (_playerModel.GetFormulaAmount() >= level.foodRate)
            {
                LevelUp();
            }
        }
    }
    /// <summary>
    /// 农场等级增加
    /// </summary>
    public void LevelUp()
    {
        // The row is read before the level goes up, so rewards come from the level being left:
        // going from 3 to 4 applies row 2.
        FarmLevel farmLevel = DataManager.Instance.GetFarmLevel(_playerModel.CurrentLevel - 1);
        _playerModel.LevelUp();
        SDKManager.Instance.SetRabbitFarmLevel(_playerModel.CurrentLevel);
        //增加奖励
        if (farmLevel.rewardType != null && farmLevel.rewardType.Length != 0)
        {
            // rewardType and rewardNumber are read at the same index, so each reward building gets
            // its own count.
            for (int i = 0; i < farmLevel.rewardType.Length; i++)
            {
                UnlockBuilding(farmLevel.rewardType[i]);
                AddFacilityConstructQuantity(farmLevel.rewardType[i], farmLevel.rewardNumber[i]);
            }
        }
        _playerView.OnFarmLevelUp(_playerModel.CurrentLevel);
    }
    /// <summary>
    /// 增加玩家金币(有增加货币动效)
    /// </summary>
    /// <param name="value"></param>
    /// <param name="source"></param>
    public void AddCoin(int value, String source)
    {
        // Unlike the BigInteger overload, this one always shows the gain hint.
        _playerModel.AddCoin(value, source);
        _playerView.UpdateCoin(_playerModel.Coin);
        _playerView.ShowAddCoin(value.ToString());
        AudioManager.Instance.PlaySound("增加金币");
        OnCoinUpdateEvent?.Invoke();
    }
    public void AddCoin(BigInteger value, String source, bool isShowAddHint = true)
    {
        _playerModel.AddCoin(value, source);
        _playerView.UpdateCoin(_playerModel.Coin);
        // Callers can skip the hint, but the sound and OnCoinUpdateEvent still fire.
        if (isShowAddHint)
        {
            _playerView.ShowAddCoin(value.ToString());
        }
        AudioManager.Instance.PlaySound("增加金币");

        OnCoinUpdateEvent?.Invoke();
    }
    /// <summary>
    /// 消费玩家金币
    /// </summary>
    /// <param name="value"></param>
    /// <param name="source"></param>
    public void ConsumeCoin(int value, String source)
    {
        // Spending plays no sound and shows no hint; it only refreshes the balance and raises the
        // event.
        _playerModel.ConsumeCoin(value, source);
        _playerView.UpdateCoin(_playerModel.Coin);
        OnCoinUpdateEvent?.Invoke();
    }
    public void ConsumeCoin(BigInteger value, String source)
    {
        _playerModel.ConsumeCoin(value, source);
        _playerView.UpdateCoin(_playerModel.Coin);
        OnCoinUpdateEvent?.Invoke();
    }

    /// <summary>
    /// 增加玩家钻石(有增加货币动效)
    /// </summary>
    /// <param name="value"></param>
    /// <param name="source"></param>
    public void AddCrystal(int value, String source)
    {
        // Crystal changes raise no event and play no sound, unlike coin changes.
        _playerModel.AddCrystal(value, source);
        _playerView.UpdateCrystal(_playerModel.Crystal);
        _playerView.ShowAddCrystal(value.ToString());
    }

    /// <summary>
    /// 消费玩家钻石
    /// </summary>
    /// <param name="value"></param>
    /// <param name="source"></param>
    public void ConsumeCrystal(int value, String source)
    {
        _playerModel.ConsumeCrystal(value, source);
        _playerView.UpdateCrystal(_playerModel.Crystal);
    }
    /// <summary>
    /// 增加可批量生产的设备类型
    /// </summary>
    /// <param name="buildingCode"></param>
    public void AddNewBuilding(string buildingCode)
    {
        _playerModel.AddNewBuildingsToContain(buildingCode);
        UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").ShowNewBuildingHint();
    }
    public void ClearNewBuilding(BuildingType buildingType)
    {
        _playerModel.ClearNewBuildingInContain(buildingType);
        // The hint stays up until the last new building is cleared.
        if(!_playerModel.IsAnyNewBuilding())
        UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").HideNewBuildingHint();
    }
    /// <summary>
    /// 解锁设备
    /// </summary>
    /// <param name="buildCode"></param>
    private void UnlockBuilding(string buildCode)
    {
        _playerModel.UnlockBuilding(buildCode);
    }

    /// <summary>
    /// 设备放到背包内
    /// </summary>
    /// <param name="saveData"></param>
    public void OnBuildingBeRecycled(BuildingPlaceSaveData saveData, Vector2Int refPos)
    {
        // The building goes to the inventory first, then its production record at refPos is
        // removed.
        _playerModel.AddBuildingToInventory(saveData);
        OnBuildingRemoved(refPos);
    }

    /// <summary>
    /// 从背包内获取设备放置到场景内
    /// </summary>
    /// <param name="saveData"></param>
    public void OnPlaceBuildingFromInventory(BuildingPlaceSaveData saveData, BuildingData buildingData, Vector2Int refPos)
    {
        // This is the reverse of recycling: the building leaves the inventory and gets a
        // production record at its new position.
        _playerModel.RemoveBuildingFromInventory(saveData);
        OnBuildingPlaced(refPos, buildingData);
    }

    /// <summary>
    /// 兔兔把商品放到仓库货架上
    /// </summary>
    /// <param name="productCode"></param>
    /// <param name="amount"></param>
    public void RabbitPutProductToStoreHouseShelf(string productCode, int amount)
    {
        _playerModel.PutProductToStoreHouseShelf(productCode, amount);
        _playerView.PutProductToStoreHouseShelf(productCode, amount);
    }
    /// <summary>
    /// 小车放商品
    /// </summary>
    public void AddProductToStoreHouseByTrack(string productCode)
    {
        // The cart adds one unit at a time; the view is updated before the model here.
        _playerView.AddProductToStoreHouse(productCode, 1);
        _playerModel.IncreseProductToStoreHouseByTrack(productCode);
    }
    /// <summary>
    /// 从商品仓内直接减少（对外接口）
    /// </summary>
    /// <param name="productCode"></param>
    /// <param name="amount"></param>
    /// <param name="changeInside"></param>
    public void ReduceProductFromStoreHouse(string productCode, int amount, bool changeInside = false)
    {
        _playerModel.ReduceProductFromStoreHouse(productCode, amount, changeInside);
    }   
    /// <summary>
    /// 预定商品仓中的物体
    /// </summary>
    public void ReserveStoreHouseItem(string itemCode, int amount)
    {
        _playerModel.ReserveStoreHouseItem(itemCode, amount);
    }
    /// <summary>
    /// 建筑回收后非天然材料加入库存
    /// </summary>
    public void RecycleMaterialsOnFacilityRecycled(Dictionary<string, int> matContains)
    {
        foreach (var pair in matContains)
        {
            ProductData productData = DataManager.Instance.GetProductData(pair.Key);
            // Recycled natural materials are dropped; only other products return to the store
            // house.
            if (productData.ProductType != ProductType.NaturalMat)
            {
                _playerModel.IncreaseProductToStoreHouse(pair.Key, pair.Value);
            }
        }
    }
    /// <summary>
    /// 设备建造完毕，检测解锁等级、解锁生产配方
    /// </summary>
    /// <param name="buildingCode"></param>
    public void OnBuildingConstructOver(string buildingCode)
    {
        // The formula is unlocked first, so the level check counts this building's formula.
        TryUnlockFormula(buildingCode);
        CalculateCurrentFarmCanLevelUp();
    }
    /// <summary>
    /// 设备升级后检测一次农场等级
    /// </summary>
    public void OnBuildingUpgrade()
    {
        CalculateCurrentFarmCanLevelUp();

    }
    /// <summary>
    /// 建筑放置 
    /// </summary>
    /// <param name="refPos">建筑左上角</param>
    /// <param name="buildingData"></param>
    public void OnBuildingPlaced(Vector2Int refPos, BuildingData buildingData)
    {
        _playerModel.TryAddFacilityProductSaveData(refPos, buildingData);
    }

    /// <summary>
    /// 建筑回收
    /// </summary>
    /// <param name="refPos">左上角</param>
    private void OnBuildingRemoved(Vector2Int refPos)
    {
        _playerModel.TryRemoveProductSaveData(refPos);
    }
    /// <summary>
    /// 建筑移动
    /// </summary>
    /// <param name="preRefPos">左上角（原始）</param>
    /// <param name="currentRefPos">左上角（移动后）</param>
    public void OnBuildingChangeLayout(Vector2Int preRefPos, Vector2Int currentRefPos)
    {
        _playerModel.OnBuildingChangeLayout(preRefPos, currentRefPos);
    }
    /// <summary>
    /// 设备生产完成
    /// </summary>
    /// <param name="buildingPlaceSave"></param>
    public void OnFacilityCompleteProduce(BuildingPlaceSaveData buildingPlaceSave)
    {
        _playerModel.OnFacilityCompleteProduce(buildingPlaceSave);
    }
    public string ReduceProduct(BuildingPlaceSaveData buildData, int amount, bool changeInside = false)
    {
        //检验是否是天然材料，内外都没有
        ProductData productData = DataManager.Instance.GetProductData(buildData.ProductCode);
        // Natural materials are not tracked per building, so the code is returned unchanged and no
        // model or view is touched.
        if (productData.ProductType == ProductType.NaturalMat)
        {
            return buildData.ProductCode;
        }

        //通过左上角获得index
        int buildRefIndex =
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildData);
        //不是天然材料
        string actualProductCode = _playerModel.ReduceProduct(buildRefIndex, amount, changeInside);
        // The production view is refreshed with the same building data after the model reduces its
        // stock.
        CALRENOFrame.Instance.View.GetView<View.ProductionView>(ViewFlag.Production).OnUpdateFacilityProduct(buildData);
        return actualProductCode; //将会返回核实后的商品编码（可能与传入的编码不一致，玩家生产时可能传入默认商品编码，会返回该材质的被替换过的编码
    }
    /// <summary>
    /// 预定商品（外部接口）
    /// </summary>
    public void ReserveFacilityItem(BuildingPlaceSaveData buildingData, int amount)
    {
        _playerModel.ReserveFacilityItem(buildingData, amount);
    }

    /// <summary>
    /// 解锁配方
    /// </summary>
    public void TryUnlockFormula(string buildingCode)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(buildingCode);

        // A formula is unlocked only when the building makes a product and that product counts as
        // final.
        if (!AllExtension.IsNullOrEmpty(buildingData.ProductCode))
        {
            ProductData productData = DataManager.Instance.GetProductData(buildingData.ProductCode);
            //最终可批量产品，解锁配方
            if (Usual.ItemIsFinalProduct(productData.ProductType))
            {
                _playerModel.UnlockNewProductFormula(productData.ProductCode);

                // The formula count shown is refreshed because it also feeds the farm level check.
                _playerView.UpdateFormulaAmount(_playerModel.GetFormulaAmount());
            }
        }
    }

    /// <summary>
    /// 添加设备批量生产次数
    /// </summary>
    private void AddFacilityConstructQuantity(string buildingCode, int amount)
    {
        _playerModel.AddFacilityConstructTime(buildingCode, amount);
        AddNewBuilding(buildingCode);
    }

    /// <summary>
    /// Raised after the formula level rises and FormulaUpgradeUI reloads.
    /// </summary>
    public event Action<ProductType> FormulaUpgradeEvent;
    /// <summary>
    /// 配方等级升级
    /// </summary>
    public void UpgradeFormulaLevel(ProductType productType)
    {
        int level=_playerModel.GetFormulaLevel(productType);
        // The row at level - 1 gives the cost of leaving the current level, just like the farm
        // level table.
        FormulaLevelData data = DataManager.Instance.GetFormulaLevelData(productType, level - 1);
        // Coins are spent before the level rises, and ConsumeCoin also raises OnCoinUpdateEvent.
        ConsumeCoin(data.CoinConsume.Value, "升级配方");
        _playerModel.OnFormulaLevelUp(productType);
        UIManager.Instance.GetView<FormulaUpgradeUI>("FormulaUpgradeUI").ReloadFormulaInfo(productType);
        FormulaUpgradeEvent?.Invoke(productType);
    }
    /// <summary>
    /// 金币增加事件（有增加货币动效的金币增加）
    /// </summary>
    public event Action OnCoinUpdateEvent;
}
