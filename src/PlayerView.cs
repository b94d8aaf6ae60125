/*
 * Pushes player values to the MainTopUI header and shows world hints for them. The counter updates
 * use ?. and do nothing when MainTopUI isn't found, while the fly-out hints read its anchor points
 * without a check. The store house methods find that building in the scene by its code and
 * reference position.
 */
using Data;
using Framework;
using Framework.Core;
using System.Numerics;
using UnityEngine;

public class PlayerView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.Player;
    public void UpdateCoin(BigInteger coin)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateCoin(coin);
    }
    /// <summary>
    /// 增加金币时候，飞出动画
    /// </summary>
    /// <param name="value">要显示的数字（带数量压缩效果）,由调用方控制</param>
    public void ShowAddCoin(string value)
    {
        Transform createPoint = SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI").CoinHintPoint;
        // Coins and crystals share ShowCoinHint, and only the last argument differs: 0 here and 1
        // in ShowAddCrystal.
        Singleton<WorldUIManager>.Instance.ShowCoinHint(createPoint.position, value, 0);
    }

    public void UpdateCrystal(int crystalAmount)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateCrystal(crystalAmount);
    }

    /// <summary>
    /// 增加钻石时候，飞出动画
    /// </summary>
    /// <param name="value">要显示的数字（带数量压缩效果）,由调用方控制</param>
    public void ShowAddCrystal(string value)
    {
        Transform createPoint = SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI").CrystalHintPoint;
        Singleton<WorldUIManager>.Instance.ShowCoinHint(createPoint.position, value, 1);
    }

    public void OnFarmLevelUp(int level)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateLevel(level);
        // Updates the level in the header before opening FarmLevelUpUI on the Tips layer.
        SingletonDontDestroy<UIManager>.Instance.ShowView<FarmLevelUpUI>("FarmLevelUpUI", "Tips");
    }

    public void UpdateFacilityPoint(int facPoint)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateFacilityPoint(facPoint);
    }
    public void UpdateFormulaAmount(int formulaAmount)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateFormulaAmount(formulaAmount);
    }
    public void AddProductToStoreHouse(string productCode, int amount)
    {
        // Takes the first building found with this code, so at least one must be placed. The cast
        // throws InvalidCastException if that control is not a StoreHouseBuilding.
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F206")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var storeHouse = (StoreHouseBuilding)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        storeHouse.ShowAddProductHint(productCode, amount);
    }

    public void PutProductToStoreHouseShelf(string productCode, int amount)
    {
        // Uses the same lookup as AddProductToStoreHouse but fills the shelf instead of showing
        // the add hint.
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F206")[0];
        var refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        var storeHouse = (StoreHouseBuilding)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        storeHouse.PutProductToStoreHouseShelf(productCode, amount);
    }
}
