/*
 * Shared constants and static helpers: day/night timing and sprite tints, building sound radii,
 * and calculations over game data. The income helpers read placed buildings from EnvironmentModel,
 * product and upgrade tables from DataManager, and formula levels from PlayerModel, and return
 * BigInteger totals. The audio helper turns a building's distance from the camera centre into a
 * loudness factor.
 */
using Framework;
using UnityEngine;

/// <summary>
/// 通用的一些
/// </summary>
public static class Usual
{
    /// <summary>
    /// 黑夜交替时间
    /// </summary>
    public const float SwitchDayNightDuration = 3;
    /// <summary>
    /// 当前昼夜色
    /// </summary>
    public static Color CurrentDayNightColor;
    /// <summary>
    /// 夜间精灵染色
    /// </summary>
    public static Color NightSpriteColor = Framework.Extension.HexColorToColor("90C5FFFF");
    /// <summary>
    /// 白天精灵染色
    /// </summary>
    public static Color DaySpriteColor = Color.white;

    public const float EnvironmentSoundMinRadius = 4;
    public const float EnvironmentSoundMaxRadius = 12;


    #region 数学计算

    /// <summary>
    /// 物品是否是最终产品
    /// </summary>
    public static bool ItemIsFinalProduct(ProductType productType)
    {
        // Only Bread, Cake and Cookie count; every other ProductType returns false.
        return productType == ProductType.Bread
            || productType == ProductType.Cake
            || productType == ProductType.Cookie;
    }

    /// <summary>
    /// 获取建造加速的钻石价格
    /// </summary>
    public static int GetBuildSpeedUpCrystalAmount(int secondsRemain)
    {
        // The result is rounded up, so any partial step costs a whole crystal: 61 seconds at 60
        // seconds per crystal gives 2.
        return Mathf.CeilToInt((float)secondsRemain / DataManager.Instance.SValue.BoostSecPerDiamond);
    }

    /// <summary>
    /// 计算秒数内面包屋生产的金币
    /// </summary>
    public static System.Numerics.BigInteger CalculateBakeryIncome(int seconds)
    {
        System.Numerics.BigInteger totalMoney = 0;

        EnvironmentModel environmentModel = SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment);
        PlayerModel playerModel = SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(Framework.Core.ModelFlag.Player);

        // Only buildings whose type is ProductionFacility add income; all others are skipped.
        foreach (var v in environmentModel.MapSave.AllPlacedBuildings)
        {
            BuildingData buildingData = DataManager.Instance.GetBuildingData(v.Value.BuildingCode);

            if (buildingData.BuildingType == BuildingType.ProductionFacility)
            {
                // Building levels are 1-based while the table index is 0-based, so level 1 reads
                // entry 0. The same holds for the formula level below.
                FacilityUpgradeData upgradeData = DataManager.Instance.GetFacilityUpgradeData(v.Value.BuildingCode, v.Value.PlaceTime, v.Value.BuildingLevel - 1);
                // A para of 50 speeds production by 50 percent, so a 60-second job takes 40
                // seconds.
                float timePerProduction = buildingData.WorkDuration / (1f + upgradeData.para / 100f);
                // This is a float division followed by rounding to the nearest whole number: 130
                // seconds at 40 seconds per job gives 3.25, so 3 jobs.
                int productionAmount = Mathf.RoundToInt(seconds / timePerProduction);
                ProductData productData = DataManager.Instance.GetProductData(v.Value.ProductCode);
                // Each job yields SingleOutputQuantity units, scaled by the upgrade's CostRate.
                int product = productionAmount * productData.SingleOutputQuantity * upgradeData.CostRate;

                int formulaLevel = playerModel.GetFormulaLevel(productData.ProductType);
                FormulaLevelData formulaLevelData = DataManager.Instance.GetFormulaLevelData(productData.ProductType, formulaLevel - 1);
                // The unit value is the product's base Value plus the bonus for the current
                // formula level.
                System.Numerics.BigInteger productValue = productData.Value + formulaLevelData.ProductValue.Value;
                totalMoney += product * productValue;
            }
        }

        return totalMoney;
    }

    /// <summary>
    /// 计算秒数内送货车送来的货物价值
    /// </summary>
    public static System.Numerics.BigInteger CalculateTruckIncome(int seconds)
    {
        // Holds the sum of unit values over all production buildings first, and is then divided to
        // give their average.
        System.Numerics.BigInteger averageProductValue = 0;
        int productionBuildingCount = 0;
        PlayerModel playerModel = SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(Framework.Core.ModelFlag.Player);

        foreach (var v in SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment).MapSave.AllPlacedBuildings)
        {
            if (DataManager.Instance.GetBuildingData(v.Value.BuildingCode).BuildingType == BuildingType.ProductionFacility)
            {
                ProductData productData = DataManager.Instance.GetProductData(v.Value.ProductCode);
                int formulaLevel = playerModel.GetFormulaLevel(productData.ProductType);
                FormulaLevelData formulaLevelData = DataManager.Instance.GetFormulaLevelData(productData.ProductType, formulaLevel - 1);
                System.Numerics.BigInteger productValue = productData.Value + formulaLevelData.ProductValue.Value;
                averageProductValue += productValue;
                productionBuildingCount++;
            }
        }

        // Integer division drops the remainder; with no production buildings the average stays 0.
        if (productionBuildingCount > 0)
        {
            averageProductValue /= productionBuildingCount;
        }
        // Integer division: 100 seconds with a TruckOffline of 30 counts 3 deliveries, and each
        // delivery is valued at the average unit value.
        int truckProductAmount = seconds / DataManager.Instance.SValue.TruckOffline;

        return averageProductValue * truckProductAmount;
    }

    /// <summary>
    /// 我没有预期建筑音效的最大传播半径
    /// 
    /// 传播距离为摄像机视角中心点到建筑中心点的距离
    /// 4 个单位及以内，归一化后的强度值为 1
    /// 超出 12 个单位，归一化后的强度值为 0
    /// 4 ~ 12 个单位，按照距离远近进行插值算出强度值
    /// 获得建筑声源响度的归一化数值后，需要与摄像机视角缩放距离也进行一次归一化
    /// 归一化后乘以二者之积得到最终的响度数值
    /// </summary>
    public static float CalculateBuildingAudioPriority(BaseBuildingCtrl buildingCtrl)
    {
        // The centre is taken as the position plus half the BoxCollider size on x and z, which
        // gives a point on the ground plane.
        Vector2 middle = new Vector2(buildingCtrl.transform.position.x + (buildingCtrl.BoxCollider.size.x / 2), buildingCtrl.transform.position.z + (buildingCtrl.BoxCollider.size.z / 2));
        Vector2 cameraMiddle = SingletonDontDestroy<CameraController>.Instance.GetCameraMiddleHorizontalPoint;
        float distance = Vector2.Distance(middle, cameraMiddle);

        float normalizedPriority = 0;

        if (distance <= EnvironmentSoundMinRadius)
        {
            normalizedPriority = 1;
        }
        else if (distance > EnvironmentSoundMaxRadius)
        {
            normalizedPriority = 0;
        }
        else
        {
            // Linear falloff between the two radii: at 8 units, (12 - 8) / (12 - 4) gives 0.5.
            normalizedPriority = (EnvironmentSoundMaxRadius - distance) / (EnvironmentSoundMaxRadius - EnvironmentSoundMinRadius);
        }

        return normalizedPriority * SingletonDontDestroy<CameraController>.Instance.SoundFurtherPriority;
    }

    #endregion
}
