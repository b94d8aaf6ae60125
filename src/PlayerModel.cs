/*
 * Holds the player's game state: level, coin and crystal balances, newly unlocked and unlocked
 * buildings, buildings waiting in inventory, storehouse stock, per-facility product stock,
 * unlocked product formulas with their levels, and how many times each facility may still be
 * built. It is built either with starting values or from the PlayerDataSave inside a Save, and
 * other code reaches it through CALRENOFrame.Instance.Model.GetModel with ModelFlag.Player.
 * Storehouse stock is kept twice: a real count that ReserveStoreHouseItem lowers at once, and a
 * shown count that ReduceProductFromStoreHouse lowers when the cost is settled. Facility product
 * entries are keyed by EnvironmentModel position indices, so a building that moves must go through
 * OnBuildingChangeLayout to keep its stock.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Data;
using DG.Tweening;
using Framework;
using Framework.Core;
using MarchingBytes;
using RabbitStory.Constant;
using UnityEngine;
using UnityEngine.AI;

public class PlayerModel : ModelBase
{
    /// <summary>
    /// Key under which the framework returns this model; GetStoreHouseMostExpensiveProduct and
    /// GetNearbyFacilityContainItem use it to fetch PlayerModel.
    /// </summary>
    public override ModelFlag ModelFlag => ModelFlag.Player;
    /// <summary>
    /// Starts at 1 for a new game and rises only through LevelUp; the save constructor overwrites
    /// it with the saved level.
    /// </summary>
    public int CurrentLevel { get; private set; } = 1;
    /// <summary>
    /// Groups newly unlocked building codes by their BuildingType; a type stays as a key until
    /// ClearNewBuildingInContain removes it, and the 5 is only the initial capacity.
    /// </summary>
    public Dictionary<BuildingType, List<string>> AllNewBuildingContain = new Dictionary<BuildingType, List<string>>(5);
    public List<string> AllCreatableBuildings = new List<string>();//所有解锁的可建造建筑,以及拥有的无限制建造时间facility
    //玩家在仓库内玩家已经放置过的建筑
    private List<BuildingPlaceSaveData> allBuildingInInventory = new List<BuildingPlaceSaveData>();//所有在仓库内的建筑，玩家可以摆放进场景内
    //仓库物资
    //实际上的物资
    private Dictionary<string, int> allProductInStoreHouse = new Dictionary<string, int>();//storehouse里的所有物品
    //玩家看到的物资
    private Dictionary<string, int> allShowToPlayerProductInStoreHouse = new Dictionary<string, int>();
    //放置在StoreHouse的物资依次放进一个队列
    //等待运输
    private Queue<string> allProductAtShelf = new Queue<string>();
    //所有放置在场景内的收获建筑的所含物资信息
    private Dictionary<int, ProductSaveData> allProductSaveDatas = new Dictionary<int, ProductSaveData>();
    //currency
    public BigInteger Coin { get; private set; }
    /// <summary>
    /// Plain int balance with no lower bound, unlike Coin, which is a BigInteger so very large
    /// amounts cannot overflow.
    /// </summary>
    public int Crystal { get; private set; }
    //formula
    private Dictionary<ProductType, List<string>> allUnlockedProductFormulas = new Dictionary<ProductType, List<string>>();
    //constructQuantity
    private Dictionary<string, int> facilityConstructQuantity = new Dictionary<string, int>();
    /// <summary>
    /// Formula level per product type, starting at 1; data tables are indexed with level - 1, so
    /// level 1 reads table row 0.
    /// </summary>
    private Dictionary<ProductType, int> allFormulaLevelDatas = new Dictionary<ProductType, int>();


    /// <summary>
    /// New-game setup: six facility codes start unlocked with one construction each, the three
    /// formula types start at level 1, and the balances come from DataManager's start values.
    /// </summary>
    public PlayerModel()
    {
        //初始化设施的可建造次数
        AllCreatableBuildings.Add("F002");
        facilityConstructQuantity.Add("F002", 1);
        AllCreatableBuildings.Add("F100");
        facilityConstructQuantity.Add("F100", 1);
        AllCreatableBuildings.Add("F103");
        facilityConstructQuantity.Add("F103", 1);
        AllCreatableBuildings.Add("F206");
        facilityConstructQuantity.Add("F206", 1);
        AllCreatableBuildings.Add("F201");
        facilityConstructQuantity.Add("F201", 1);
        AllCreatableBuildings.Add("F203");
        facilityConstructQuantity.Add("F203", 1);
        //建立数据
        allUnlockedProductFormulas = new Dictionary<ProductType, List<string>>(3);
        // Only these three types get a level entry, so GetFormulaLevel and OnFormulaLevelUp throw
        // KeyNotFoundException for any other ProductType until it is added.
        allFormulaLevelDatas = new Dictionary<ProductType, int>(3)
        {
            [ProductType.Bread] = 1,
            [ProductType.Cookie] = 1,
            [ProductType.Cake] = 1,
        };
        // DataManager.Instance must already be loaded before a PlayerModel is created, or these
        // reads fail.
        Coin = DataManager.Instance.SValue.initCoin;
        Crystal = DataManager.Instance.SValue.initDiamond;
    }
    /// <summary>
    /// Restores state from a save without applying the new-game defaults, so every buildable
    /// facility and formula level must already be in the save; each Dictionary.Add throws on a
    /// duplicate key in the saved lists.
    /// </summary>
    public PlayerModel(Save save)
    {
        PlayerDataSave playerSave = save.PlayerDataSave;
        CurrentLevel = playerSave.Level;
        // Coin is saved as text so a BigInteger of any size survives; BigInteger.Parse throws
        // FormatException on text that is not an integer.
        Coin = BigInteger.Parse(playerSave.Coin);
        Crystal = playerSave.Crystal;
        for (int i = 0; i < playerSave.AllCreatableBuildings.Count; i++) { AllCreatableBuildings.Add(playerSave.AllCreatableBuildings[i]); }
        for (int i = 0; i < playerSave.AllBuildingInInventory.Count; i++) { allBuildingInInventory.Add(playerSave.AllBuildingInInventory[i]); }
        // On load the shown count starts equal to the real count, because no reservation or
        // delivery is in progress yet.
        for (int i = 0; i < playerSave.AllProductInStoreHouse.Count; i++)
        {
            //一开始展示给玩家看的包含未受到运输带影响的信息
            allProductInStoreHouse.Add( playerSave.AllProductInStoreHouse[i].Key,playerSave.AllProductInStoreHouse[i].Value);
            allShowToPlayerProductInStoreHouse.Add(playerSave.AllProductInStoreHouse[i].Key, playerSave.AllProductInStoreHouse[i].Value);
        }
        // Each facility's stored output is rebuilt under its position index, with the saved
        // product code and amount.
        for (int i = 0; i < playerSave.AllFacilityProducts.Count; i++) { allProductSaveDatas.Add(playerSave.AllFacilityProducts[i].RefPosIndex, new ProductSaveData(playerSave.AllFacilityProducts[i].ProductCode, playerSave.AllFacilityProducts[i].Amount)); }
        for (int i = 0; i < playerSave.AllUnlockedFormulas.Count; i++) { allUnlockedProductFormulas.Add(playerSave.AllUnlockedFormulas[i].ProductType, playerSave.AllUnlockedFormulas[i].UnlockedProduct); }
        // Keys are building codes, values are remaining construction counts; an absent code later
        // reads as 0 through GetFacilityConstructTime.
        for (int i = 0; i < playerSave.FacilityConstructionQuantity.Count; i++) { facilityConstructQuantity.Add(playerSave.FacilityConstructionQuantity[i].Key, playerSave.FacilityConstructionQuantity[i].Value); }
        for (int i = 0; i < playerSave.FormulaLevelData.Count; i++) 
        {
            // Formula levels are saved with the enum name as text; Enum.Parse throws
            // ArgumentException if a saved name no longer matches a ProductType member.
            ProductType productType = (ProductType)Enum.Parse(typeof(ProductType), playerSave.FormulaLevelData[i].Key);
            allFormulaLevelDatas.Add(productType, playerSave.FormulaLevelData[i].Value); 
        }
        for (int i = 0; i < playerSave.NewBuildings.Count; i++) { AllNewBuildingContain.Add(playerSave.NewBuildings[i].BuildingType,playerSave.NewBuildings[i].AllBuildings); }
    }

    //change level
    #region level
    public void LevelUp()
    {
        // No upper bound is checked here.
        CurrentLevel++;
    }
    #endregion
    //change coin
    #region currency
    public bool IsCoinEnough(int value)
    {
        return Coin >= value;
    }
    public bool IsCoinEnough(BigInteger value)
    {
        return Coin >= value;
    }
    /// <summary>
    /// Both AddCoin overloads log the old and new balances before changing Coin, so the log shows
    /// Coin + value worked out ahead of the update.
    /// </summary>
    public void AddCoin(BigInteger value, string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>金币由于{source}增加从{Price.PriceTranslation(Coin)}变为{Price.PriceTranslation(Coin + value)}</color>");
        Coin += value;
    }
    public void AddCoin(int value, string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>金币由于{source}增加从{Price.PriceTranslation(Coin)}变为{Price.PriceTranslation(Coin + value)}</color>");
        Coin += value;
    }
    /// <summary>
    /// Does not check the balance; callers use IsCoinEnough first, otherwise Coin can drop below
    /// zero, e.g. 50 - 80 leaves -30.
    /// </summary>
    public void ConsumeCoin(BigInteger value, string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>金币由于{source}减少从{Price.PriceTranslation(Coin)}变为{Price.PriceTranslation(Coin - value)}</color>");
        Coin -= value;
    }
    public void ConsumeCoin(int value, string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>金币由于{source}减少从{Price.PriceTranslation(Coin)}变为{Price.PriceTranslation(Coin - value)}</color>");
        Coin -= value;
    }
    public void AddCrystal(int value, string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>钻石由于{source}增加从{Crystal}变为{Crystal + value}</color>");
        Crystal += value;
    }
    /// <summary>
    /// Like ConsumeCoin, this does no balance check, so Crystal can go negative.
    /// </summary>
    public void ConsumeCrystal(int value,string source)
    {
        UnityEngine.Debug.Log($"<color=cyan>钻石由于{source}减少从{Crystal}变为{Crystal - value}</color>");
        Crystal -= value;
    }
    #endregion
    //new building
    #region new building
    public bool IsContainNewBuilding(BuildingType buildingType)
    {
        return AllNewBuildingContain.ContainsKey(buildingType);
    }
    public bool IsAnyNewBuilding()
    {
        return AllNewBuildingContain.Count > 0;
    }
    /// <summary>
    /// The building code is filed under the BuildingType DataManager reports for it; the same code
    /// can be added more than once.
    /// </summary>
    public void AddNewBuildingsToContain(string buildingCode)
    {
        BuildingData data = DataManager.Instance.GetBuildingData(buildingCode);
        if (AllNewBuildingContain.TryGetValue(data.BuildingType, out List<string> _allBuildings))
        {
            _allBuildings.Add(buildingCode);
        }
        else
        {
            AllNewBuildingContain.Add(data.BuildingType, new List<string>() { buildingCode });
        }
    }
    //只是从容器中清除，not Unlock Building
    public void ClearNewBuildingInContain(BuildingType buildingType)
    {
        // Drops every new code of that type at once; AllCreatableBuildings is untouched, so the
        // buildings stay unlocked.
        AllNewBuildingContain.Remove(buildingType);
    }
    public void UnlockBuilding(string buildCode)
    {
        // The Contains check keeps AllCreatableBuildings free of duplicate codes when a building
        // is unlocked twice.
        if (!AllCreatableBuildings.Contains(buildCode)) { AllCreatableBuildings.Add(buildCode); }
    }
    public bool IsBuildingUnlocked(string buildingCode)
    {
        return AllCreatableBuildings.Contains(buildingCode);
    }
    #endregion
    //building in inventory
    #region building in inventory 
    //查询
    public List<BuildingPlaceSaveData> AllBuildingInInventory
    {
        get { return allBuildingInInventory; }
    }
    /// <summary>
    /// A stored building is identified by its code together with PlaceTime; the first match is
    /// returned, or null when none matches.
    /// </summary>
    public BuildingPlaceSaveData GetTargetBuildingPlaceSaveData(string buildingCode, int placeTime)
    {
        for (int i = 0; i < allBuildingInInventory.Count; i++)
        {
            if (allBuildingInInventory[i].BuildingCode == buildingCode && allBuildingInInventory[i].PlaceTime == placeTime) { return allBuildingInInventory[i]; }
        }
        return null;
    }
    /// <summary>
    /// Counts inventory entries with this code whatever their PlaceTime or level.
    /// </summary>
    public int GetBuildingAmountInInventory(string buildingCode)
    {
        int amount = 0;
        for (int i = 0; i < allBuildingInInventory.Count; i++)
        {
            if (allBuildingInInventory[i].BuildingCode == buildingCode) { amount++; }
        }
        return amount;
    }

    //clac facility point
    private int GetInventoryBuildingFacilityPointSummary()
    {
        // Adds, for each inventory building, the facRate of its base build row (PlaceTime - 1) and
        // of its upgrade row (BuildingLevel - 1); a building with PlaceTime 2 and level 3 reads
        // base row 1 and upgrade row 2.
        if (allBuildingInInventory.Count == 0) { return 0; }
        int summary = 0;
        for (int i = 0; i < allBuildingInInventory.Count; i++)
        {
            var building = allBuildingInInventory[i];
            var baseBuilding = DataManager.Instance.GetFacilityBuildData(building.BuildingCode, building.PlaceTime - 1);
            var upgradeBuilding = DataManager.Instance.GetFacilityUpgradeData(building.BuildingCode, building.PlaceTime, building.BuildingLevel - 1);
            // A building is skipped entirely if either table row is missing; otherwise a base
            // facRate of 3 and an upgrade facRate of 2 add 5.
            if (baseBuilding != null && upgradeBuilding != null)
            {
                summary += (baseBuilding.facRate + upgradeBuilding.facRate);
            }
        }
        return summary;
    }
    public int GetPlayerFacilityPointSummary()
    {
        // The player's total is the buildings in inventory plus whatever EnvironmentModel totals
        // for the buildings placed on the map.
        return GetInventoryBuildingFacilityPointSummary() + CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetFacilityPointSummary();
    }
    //更改
    public void AddBuildingToInventory(BuildingPlaceSaveData saveData)
    {
        allBuildingInInventory.Add(saveData);
    }
    public void RemoveBuildingFromInventory(BuildingPlaceSaveData saveData)
    {
        // List.Remove drops only the first entry it finds equal to saveData and does nothing if
        // there is none.
        allBuildingInInventory.Remove(saveData);
    }
    #endregion
    //product in storehouse
    #region product in storehouse
    //查询
    public Dictionary<string, int> AllProductInStoreHouse
    {
        get { return allProductInStoreHouse; }
    }
    /// <summary>
    /// Checks every code instead of stopping at the first gap, so lackMat lists every missing one;
    /// only presence is tested, not the amount needed.
    /// </summary>
    public bool IsStoreHouseMatRemain(string[] matsNeed, out List<string> lackMat)
    {
        lackMat = new List<string>(matsNeed.Length);
        bool isEnough = true;
        for (int i = 0; i < matsNeed.Length; i++)
        {
            // A code that is absent or present with 0 counts as lacking; a code repeated in
            // matsNeed is added to lackMat once per repeat.
            if (!allProductInStoreHouse.TryGetValue(matsNeed[i], out int value) || value == 0)
            {
                isEnough = false;
                lackMat.Add(matsNeed[i]);
            }
        }
        return isEnough;
    }
    public bool IsStoreHouseMatRemain(string matCode)
    {
        // Uses the real count, so stock already reserved is not counted here.
        return allProductInStoreHouse.TryGetValue(matCode, out int value) && value > 0;
    }
    /// <summary>
    /// Returns true when at least one item with a positive real count has a product type
    /// Usual.ItemIsFinalProduct accepts.
    /// </summary>
    public bool IsStoreHouseProductRemain()
    {
        foreach (var item in allProductInStoreHouse)
        {
            var product = DataManager.Instance.GetProductData(item.Key);
            if (Usual.ItemIsFinalProduct(product.ProductType) && item.Value > 0) { return true; }
        }
        return false;
    }
    /// <summary>
    /// Picks the stocked item with the highest value, where value is the product's base Value plus
    /// the ProductValue of the player's current formula level for its type.
    /// </summary>
    public void GetStoreHouseMostExpensiveProduct(int rabbitCarryAmount, out string productCode, out int amountRemain)
    {
        BigInteger maxValue = 0;
        string MaxProductCode = string.Empty;
        int remain = 0;
        var player = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        foreach (var item in allProductInStoreHouse)
        {
            if (item.Value != 0)
            {
                // Once the best so far fills a full load (remain >= rabbitCarryAmount), only items
                // that also fill a full load can replace it; with a load of 5, a best of 10 units
                // cannot be replaced by an item with 3.
                if (remain < rabbitCarryAmount || item.Value >= rabbitCarryAmount)
                {
                    ProductData product = DataManager.Instance.GetProductData(item.Key);
                    // NaturalMat and RawMat items are never candidates.
                    if (product.ProductType == ProductType.NaturalMat || product.ProductType == ProductType.RawMat) { continue; }
                    int playerLevel = player.GetFormulaLevel(product.ProductType);
                    // Formula levels start at 1, so level 1 reads row 0 of the level table.
                    var formulaLevelData = DataManager.Instance.GetFormulaLevelData(product.ProductType, playerLevel-1);
                    var calculatedPrice = product.Value + formulaLevelData.ProductValue.Value;
                    // Strictly greater, so a price of 0 never wins and, on a tie, the item
                    // enumerated first is kept.
                    if (maxValue < calculatedPrice)
                    {
                        maxValue = calculatedPrice;
                        MaxProductCode = item.Key;
                        remain = item.Value;
                    }
                }
            }
        }
        // When nothing qualifies the outputs are string.Empty and 0, which callers must treat as
        // no product.
        productCode = MaxProductCode;
        amountRemain = remain;
    }
    /// <summary>
    /// Returns the real count, which already excludes reserved stock; an absent code gives 0.
    /// </summary>
    public int GetStoreHouseProductRealAmount(string productCode)
    {
        if (allProductInStoreHouse.TryGetValue(productCode, out int amount))
        {
            return amount;
        }
        else
        {
            return 0;
        }
    }
    public bool StoreHouseContainItem(string itemCode)
    {
        return allProductInStoreHouse.TryGetValue(itemCode, out int amount) && amount > 0;
    }
    //更改
    public Dictionary<string, int> GetStoreHouseSpecificProductTypeShowToPlayerInfo(ProductType productType)
    {
        // Builds a new dictionary from the shown counts, so changes to the result do not affect
        // the model; items of the type with a count of 0 are included.
        Dictionary<string, int> result = new Dictionary<string, int>(allShowToPlayerProductInStoreHouse.Count);
        foreach (var item in allShowToPlayerProductInStoreHouse)
        {
            if (DataManager.Instance.GetProductData(item.Key).ProductType == productType) { result.Add(item.Key, item.Value); }
        }
        return result;
    }
    /// <summary>
    /// Queues one entry per unit, e.g. amount 3 queues the code three times, so each later delivery
    /// moves exactly one unit.
    /// </summary>
    public void PutProductToStoreHouseShelf(string productCode, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            allProductAtShelf.Enqueue(productCode);
        }
    }
    public void IncreseProductToStoreHouseByTrack(string productCode)
    {
        // Takes one entry off the queue and adds one unit of the given code; the dequeued value
        // itself is not read, and an empty queue throws InvalidOperationException.
        allProductAtShelf.Dequeue();
        IncreaseProductToStoreHouse(productCode, 1);
    }
    //simulate the process of delivering
    public void IncreaseProductToStoreHouse(string productCode, int amount)
    {
        // Raises the shown count and then the real count by the same amount, creating either entry
        // when the code is new.
        if (allShowToPlayerProductInStoreHouse.TryGetValue(productCode, out int value))
        {
            allShowToPlayerProductInStoreHouse[productCode] = value + amount;
        }
        else
        {
            allShowToPlayerProductInStoreHouse[productCode] = amount;
        }
        IncreaseProductToStoreHouseInsize(productCode, amount);
    }
    private void IncreaseProductToStoreHouseInsize(string productCode, int amount)
    {
        if (allProductInStoreHouse.TryGetValue(productCode, out int value))
        {
            allProductInStoreHouse[productCode] = value + amount;
        }
        else
        {
            allProductInStoreHouse[productCode] = amount;
        }
    }

    //1.try reduce product from storehouse,if we can't ensure cost the product,call upgrde copy reserve it
    //2.after upgrade change real inside
    public void ReduceProductFromStoreHouse(string productCode,int amount,bool changeInside)
    {
        // The indexer throws KeyNotFoundException if the code was never stocked, and counts are
        // not held at zero. Pass changeInside false when ReserveStoreHouseItem has already lowered
        // the real count, so that count is not lowered twice.
        allShowToPlayerProductInStoreHouse[productCode] -= amount;
        if (changeInside) { ReduceProductFromStoreHouseInside(productCode, amount); }
    }
    private void ReduceProductFromStoreHouseInside(string productCode,int amount)
    {
        allProductInStoreHouse[productCode] -= amount;
    }
    /// <summary>
    /// Lowers only the real count so the stock is held for a pending use while the shown count
    /// stays the same; ReduceProductFromStoreHouse with changeInside false later brings the shown
    /// count into line.
    /// </summary>
    public void ReserveStoreHouseItem(string itemCode,int amount)
    {
        ReduceProductFromStoreHouseInside(itemCode, amount);
    }
    #endregion
    //save datas of product that save data of building that has create product,note that use refPosIndex as key
    #region Product Save
    //查询
    public Dictionary<int,ProductSaveData> AllProductSaveDatas
    {
        get { return allProductSaveDatas; }
    }
    /// <summary>
    /// Natural-material buildings get no entry; others start with 0 of their product, and Add
    /// throws if that position index already has an entry.
    /// </summary>
    public void TryAddFacilityProductSaveData(Vector2Int refPos,BuildingData buildingData)
    {
        if (buildingData.BuildingType != BuildingType.NaturalMat)
        {
            int index = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetRefPosIndex(refPos);
            allProductSaveDatas.Add(index,new ProductSaveData(buildingData.ProductCode, 0));
        }
    }
    public void TryRemoveProductSaveData(Vector2Int refPos)
    {
        // Any stock left in the removed facility moves to the storehouse, raising both the real
        // and the shown count.
        int index = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetRefPosIndex(refPos);
        if (allProductSaveDatas.ContainsKey(index))
        {
            var data = allProductSaveDatas[index];
            allProductSaveDatas.Remove(index);
            IncreaseProductToStoreHouse(data.ProductCode, data.Amount);
        }
    }
    /// <summary>
    /// Moves the entry to the new position index so the stock follows the building; a building with
    /// no entry is ignored.
    /// </summary>
    public void OnBuildingChangeLayout(Vector2Int preRefPos,Vector2Int currentRefPos)
    {
        var environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        int preIndex = environmentModel.GetRefPosIndex(preRefPos);
        int curIndex = environmentModel.GetRefPosIndex(currentRefPos);
        if (allProductSaveDatas.ContainsKey(preIndex))
        {
            var data = allProductSaveDatas[preIndex];
            allProductSaveDatas.Remove(preIndex);
            // Add throws if another building's entry already uses the new index.
            allProductSaveDatas.Add(curIndex, data);
        }
    }
    //产出物提交
    public void OnFacilityCompleteProduce(BuildingPlaceSaveData buildingPlaceSave)
    {
        // Output per completed cycle is SingleOutputQuantity times the CostRate of the building's
        // current upgrade row; 2 units at a CostRate of 3 add 6, applied with changedInside true.
        var productData = DataManager.Instance.GetProductData(buildingPlaceSave.ProductCode);
        int index  = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildingPlaceSave);
        int costRate = DataManager.Instance.GetFacilityUpgradeData(buildingPlaceSave.BuildingCode, buildingPlaceSave.PlaceTime, buildingPlaceSave.BuildingLevel - 1).CostRate;
        IncreaseProduct(index, productData.SingleOutputQuantity * costRate, true);
    }
    private void IncreaseProduct(int refPosIndex ,int amount,bool changedInside)
    {
        allProductSaveDatas[refPosIndex].IncreaseAmount(amount, changedInside);
    }
    /// <summary>
    /// Lowers the facility's stock and returns its product code so the caller knows what was taken;
    /// a missing index throws KeyNotFoundException.
    /// </summary>
    public string ReduceProduct(int refPosIndex,int amount, bool changedInside)
    {
        allProductSaveDatas[refPosIndex].ReduceAmount(amount, changedInside);
        return allProductSaveDatas[refPosIndex].ProductCode;
    }
    public void ReserveFacilityItem(BuildingPlaceSaveData buildingData, int amount)
    {
        int index  = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildingData);
        // A facility with no entry is ignored without error.
        if (allProductSaveDatas.TryGetValue(index,out ProductSaveData save))
        {
            save.ReserveItem(amount);
        }
    }
    public bool IsFacilityReachMaxProductAmount(BuildingPlaceSaveData buildData)
    {
        int index  = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildData);
        var buildingData = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        var upgradeData = DataManager.Instance.GetFacilityUpgradeData(buildData.BuildingCode, buildData.PlaceTime, buildData.BuildingLevel - 1);
        // The cap is the upgrade row's ProductKeep times the building's BaseProductKeep;
        // ProductKeep 2 with BaseProductKeep 10 means the facility is full at 20.
        return allProductSaveDatas[index].Amount >= upgradeData.ProductKeep * buildingData.BaseProductKeep;
    }
    public bool IsFacilityProductKeep(BuildingPlaceSaveData buildData)
    {
        int index  = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildData);
        return allProductSaveDatas[index].Amount > 0;
    }
    public int GetFacilityProductRealAmount(BuildingPlaceSaveData buildData)
    {
        int index  = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildData);
        // Natural-material products report int.MaxValue, so they always read as having enough; a
        // facility with no entry reports 0.
        if (DataManager.Instance.GetProductData(buildData.ProductCode).ProductType == ProductType.NaturalMat) { return int.MaxValue; } else
        {
            if (allProductSaveDatas.TryGetValue(index, out ProductSaveData save))
            {
                return save.Amount;
            } else
            {
                return 0;
            }
        }
    }
    public int GetFacilityProductShowToPlayerAmount(BuildingPlaceSaveData buildData)
    {
        // Natural facilities return -1 as a no-count marker; for other buildings a missing entry
        // throws KeyNotFoundException.
        if (DataManager.Instance.GetBuildingData(buildData.BuildingCode).BuildingType == BuildingType.NaturalFacility) { return -1; } else
        {
            int index = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPosIndex(buildData);
            return allProductSaveDatas[index].ShowToPlayerAmount;
        }
    }
    //check stock
    public bool GetNearbyFacilityContainItem(string itemCode, BuildingPlaceSaveData currentFacility, out BuildingPlaceSaveData targetBuildingData)
    {
        // For natural materials the source comes straight from EnvironmentModel and the method
        // returns false, meaning targetBuildingData is the place to fetch from.
        if(DataManager.Instance.GetProductData(itemCode).ProductType == ProductType.NaturalMat) { targetBuildingData = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildDataByProduct(itemCode);
            return false;
        }
        //找出目前在场内且没被占用的相关物品
        List <int> refPosList = new List<int>(5);
        // Gathers the position indices of every facility holding a positive amount of the item.
        foreach (var item in allProductSaveDatas)
        {
            if ( item.Value.ProductCode == itemCode && item.Value.Amount > 0)
            {
                refPosList.Add(item.Key);
            }
        }
        //Environment model
        var environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        //current facilityRefPos
        var currentRefPos = environmentModel.GetBuildingRefPos(currentFacility);
        if(refPosList.Count > 0)
        {
            // Finds the closest facility by squared grid distance, which orders positions the same
            // as real distance without a square root.
            int nearestSqrDistance = int.MaxValue;
            int nearestRefPosIndex = -1;
            for (int i = 0; i < refPosList.Count; i++)
            {
                Vector2Int targetPos = environmentModel.GetRefPos(refPosList[i]);
                int sqrDistance = (targetPos - currentRefPos).sqrMagnitude;
                if (sqrDistance < nearestSqrDistance)
                {
                    nearestRefPosIndex = refPosList[i];
                    nearestSqrDistance = sqrDistance;
                }
            }
            // The storehouse is weighed only when some facility also has stock, and only when its
            // real count is positive.
            if (CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).StoreHouseContainItem(itemCode))
            {
                // The first building EnvironmentModel returns for code "F206" is used as the
                // storehouse position.
                var storeHouseFacility = environmentModel.GetTargetBuildData("F206") [0] ;
                Vector2Int storeHouseRefPos = environmentModel.GetBuildingRefPos(storeHouseFacility);
                int distanceToHouse = (currentRefPos - storeHouseRefPos).sqrMagnitude;
                // Returning true with a null target means to take the item from the storehouse;
                // for example, a storehouse at squared distance 4 beats a facility at 9.
                if (distanceToHouse < nearestSqrDistance) { targetBuildingData = null; return true; }
            }
            // False with a facility means to fetch from that facility.
            targetBuildingData = environmentModel.GetTargetBuildingData(nearestRefPosIndex);
            return false;
        }
        else
        {
            // With no facility holding the item, the result is true and null, pointing to the
            // storehouse without checking its stock.
            targetBuildingData = null;
            return true;
        }
    }
    #endregion
    //♪unlcok product formula,change product formula level,get reward base on formulaLevel
    #region product formula
    //查询
    public Dictionary<ProductType, List<string>> AllUnlockedProductFormulas
    {
        get { return allUnlockedProductFormulas; }
    }
    //解锁
    public void UnlockNewProductFormula(string productCode)
    {
        // Files the code under its product type; unlocking the same code twice adds it twice.
        ProductData data = DataManager.Instance.GetProductData(productCode);
        if (AllUnlockedProductFormulas.TryGetValue(data.ProductType, out List<string> _allProduct))
        {
            _allProduct.Add(productCode);
        }
        else
        {
            AllUnlockedProductFormulas.Add(data.ProductType, new List<string>(5) { productCode });
        }
    }
    /// <summary>
    /// Lists unlocked product types whose formula level is still below DataManager's maximum; an
    /// unlocked type with no level entry throws here.
    /// </summary>
    public List<ProductType> GetNotMaxLevelProductFormula()
    {
        List<ProductType> allProductFit = new List<ProductType>(allUnlockedProductFormulas.Count);
        foreach (var item in allUnlockedProductFormulas)
        {
            int maxLevel = DataManager.Instance.GetFormulaMaxLevel(item.Key);
            if ( GetFormulaLevel(item.Key) < maxLevel )
            {
                allProductFit.Add(item.Key);
            }
        }
        return allProductFit;
    }
    /// <summary>
    /// Totals formula codes across all types, so a code unlocked twice counts twice.
    /// </summary>
    public int GetFormulaAmount()
    {
        int value = 0;
        foreach (var item in allUnlockedProductFormulas)
        {
            value += item.Value.Count;
        }
        return value;
    }
    /// <summary>
    /// Returns the model's own list, so changes by the caller change the model; null means nothing
    /// of that type is unlocked.
    /// </summary>
    public List<string> GetAllUnlockedProductFormulas(ProductType productType)
    {
        if (AllUnlockedProductFormulas.TryGetValue(productType, out List<string> _all))
        {
            return _all;
        }
        return null;
    }
    public int GetAllUnlockedProductFormulaAmount(ProductType productType)
    {
        // An absent type counts as 0 rather than null.
        if (!AllUnlockedProductFormulas.TryGetValue(productType, out List<string> _all))
        {
            return 0;
        }
        return _all.Count;
    }
    #endregion
    //♥record how many times the player can build the facility
    #region Construct Quantity
    public Dictionary<string, int> FacilityConstructQuantity => facilityConstructQuantity;
    /// <summary>
    /// Adds extraTime to the current count or starts the count there; a negative value lowers it,
    /// and AllCreatableBuildings is not changed here.
    /// </summary>
    public void AddFacilityConstructTime(string buildingCode,int extraTime)
    {
        if (facilityConstructQuantity.TryGetValue(buildingCode,out int currentCreateTime)) { facilityConstructQuantity[buildingCode] = extraTime + currentCreateTime; }
        else { facilityConstructQuantity[buildingCode] = extraTime; }
    }
    public int GetFacilityConstructTime(string buildCode)
    {
        // An unknown code reads as 0 constructions left.
        if (facilityConstructQuantity.TryGetValue(buildCode, out int value)) { return value; } else { return 0; }
    }
    #endregion
    //♥focus on the Formula level of each product,use type as key，and count the level change
    #region Formula Level Data
    public Dictionary<ProductType, int> AllFormulaLevelDatas => allFormulaLevelDatas;
    public void OnFormulaLevelUp(ProductType productType)
    {
        // Does not compare against the maximum level and throws if the type has no entry;
        // GetNotMaxLevelProductFormula shows which types can still rise.
        allFormulaLevelDatas[productType] += 1;
    }
    public int GetFormulaLevel(ProductType productType)
    {
        // Throws KeyNotFoundException for a type without a level entry; the value is 1-based, so
        // table lookups subtract 1.
        return allFormulaLevelDatas[productType];
    }
    #endregion
}
