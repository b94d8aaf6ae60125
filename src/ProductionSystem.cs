/*
 * Runs facility production by pairing ProductionModel state with ProductionView visuals and the
 * world lack-material bubbles. Both constructors register the model and view with the frame; the
 * Save overload builds the model from saved data. StartProductionOnStart walks the placed
 * buildings once, the add and remove handlers react to map edits, ProcessPruductionComplete chains
 * production cycles, and the material and formula methods respond to player actions. The recurring
 * step is to try to continue producing and, if that fails, ask IsMatSatisfiedToFacility for a
 * missing material and register the building under that material so later events can check it
 * again.
 */
using System;
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using View;

public class ProductionSystem : SystemBase
{
    private ProductionModel _productionModel;
    private ProductionView _productionView;
    
    public override SystemFlag SystemFlag => SystemFlag.Production;

    /// <summary>
    /// Used without saved data; the model is built with its parameterless constructor, and the view
    /// is new in both constructors.
    /// </summary>
    public ProductionSystem()
    {
        _productionModel = new ProductionModel();
        _productionView = new ProductionView();

        CALRENOFrame.Instance.Model.RegistModel(_productionModel);
        CALRENOFrame.Instance.View.RegistView(_productionView);
    }

    public ProductionSystem(Save save)
    {
        _productionModel = new ProductionModel(save);
        _productionView = new ProductionView();

        CALRENOFrame.Instance.Model.RegistModel(_productionModel);
        CALRENOFrame.Instance.View.RegistView(_productionView);
    }
    
    #region System生命周期
    /// <summary>
    /// The lifecycle hooks are empty, so all work here runs through the public methods below.
    /// </summary>
    protected override void OnUpdate(float deltaTime)
    {
        
    }

    protected override void OnStartSystem()
    {
        
    }
    
    protected override void OnStopSystem()
    {
        
    }

    #endregion


    /// <summary>
    /// 进入游戏时自动开始生产
    /// </summary>
    public void StartProductionOnStart()
    {
        EnvironmentModel environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        foreach (KeyValuePair<int,BuildingPlaceSaveData> entry in environmentModel.MapSave.AllPlacedBuildings)
        {
            // The instance id is the dictionary key and is needed to find the building's reference
            // grid position, which locates its scene controller.
            int instanceId = entry.Key;
            BuildingPlaceSaveData facilityData = entry.Value;
            
            BuildingData buildingData = DataManager.Instance.GetBuildingData(facilityData.BuildingCode);
            // Roads, natural and functional facilities have no production controller, so they are skipped.
            if (buildingData.BuildingType == BuildingType.Road
                || buildingData.BuildingType == BuildingType.NaturalFacility
                || buildingData.BuildingType == BuildingType.FunctionalFacility)
            {
                continue;
            }
            
            Vector2Int refPos = environmentModel.GetRefPos(instanceId);
            // The cast assumes that every building passing the type filter above has a
            // UsualProductionalFacility controller; any other controller type throws
            // InvalidCastException.
            UsualProductionalFacility facilityCtrl =
                (UsualProductionalFacility)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(facilityData.BuildingCode, refPos);

            //不管原料是否满足，都先更新产品UI
            _productionView.OnUpdateFacilityProduct(facilityCtrl, facilityData);

            // If the model can resume production, the view starts it at the current efficiency and
            // any lack-material bubble is hidden; otherwise only the material slots are refreshed
            // and the storehouse check below decides on a bubble.
            if (_productionModel.TryContinueToProduce(facilityData))
            {
                _productionView.OnFacilityStartProduce(facilityCtrl, facilityData, GetFacilityProduceEfficient(facilityData));
                WorldUIManager.Instance.HideLackMatBubbleForBuilding(facilityCtrl);
            }
            else
            {
                _productionView.OnUpdateFacilityMaterials(facilityCtrl, facilityData);
                if (!IsMatSatisfiedToFacility(facilityData, out string lackMatCode))
                {
                    // Registering the building under the missing material's code lets
                    // OnBuildingAddToMap find it again when a building that makes that material is
                    // placed.
                    _productionModel.AddLackMatBuilding(lackMatCode, facilityData);
                    WorldUIManager.Instance.ShowLackMatBubbleForBuilding(facilityCtrl, lackMatCode);
                }
            }
        }
    }

    /// <summary>
    /// 添加设施时
    /// </summary>
    public void OnBuildingAddToMap(BuildingPlaceSaveData placeSaveData, bool isLayoutPattern)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(placeSaveData.BuildingCode);
        // Only roads are skipped here; unlike StartProductionOnStart, natural and functional
        // facilities still reach the model.
        if (buildingData.BuildingType == BuildingType.Road)
        {
            return;
        }
        
        _productionModel.OnFacilityAddToMap(placeSaveData);
        //再判断一下其他建筑是否缺这个材料(玩家可能会替换掉一个产品，导致不同地方缺这个材料)
        List<BuildingPlaceSaveData> lackMatBuildings = _productionModel.TryRemoveLackMatBuildings(placeSaveData.ProductCode);
        // The returned list may be null. Each building in it is checked again: if a material is
        // still missing, it is registered under that material's code and its bubble is shown;
        // otherwise it is removed from this product's entry and its bubble is hidden.
        if (lackMatBuildings != null)
        {
            for (int i = 0; i < lackMatBuildings.Count; i++)
            {
                if (!IsMatSatisfiedToFacility(lackMatBuildings[i], out string lackMatCode))
                {
                    _productionModel.AddLackMatBuilding(lackMatCode, lackMatBuildings[i]);
                    WorldUIManager.Instance.ShowLackMatBubbleForBuilding(lackMatBuildings[i], lackMatCode, isLayoutPattern);
                }
                else
                {
                    _productionModel.RemoveLackMatBuilding(placeSaveData.ProductCode, lackMatBuildings[i]);
                    WorldUIManager.Instance.HideLackMatBubbleForBuilding(lackMatBuildings[i]);
                }
            }
        }
        //判断现在仓库中有没有足够的原料
        if (!IsMatSatisfiedToFacility(placeSaveData, out string curLackMaterial))
        {
            // isLayoutPattern is passed through unchanged to the bubble call, as it is for the
            // re-checked buildings above.
            _productionModel.AddLackMatBuilding(curLackMaterial, placeSaveData);
            WorldUIManager.Instance.ShowLackMatBubbleForBuilding(placeSaveData, curLackMaterial, isLayoutPattern);
        }
    }

    /// <summary>
    /// 判断仓库中是否有足够的原料让设施开始生产
    /// </summary>
    /// <param name="buildData"> 设施地图数据 </param>
    /// <returns> 仓库中是否有足够的原料 </returns>
    private bool IsMatSatisfiedToFacility(BuildingPlaceSaveData buildData, out string lackMatCode)
    {
        // A material counts as missing only if the storehouse lacks it and no placed building is
        // found that makes it, so a building fed by another producer on the map is not flagged.
        EnvironmentModel environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        ProductData productData = DataManager.Instance.GetProductData(buildData.ProductCode);
        PlayerModel playerModel = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        // Only the first material with no producer is reported. Example: the recipe needs A and B,
        // the storehouse has neither, a building makes A but none makes B; the loop passes A,
        // stops at B and returns false with lackMatCode B.
        if (!playerModel.IsStoreHouseMatRemain(productData.Materials, out List<string> lackMats))
        {
            for (int i = 0; i < lackMats.Count; i++)
            {
                BuildingPlaceSaveData targetBuildData = environmentModel.GetTargetBuildDataByProduct(lackMats[i]);
                if (targetBuildData == null)
                {
                    lackMatCode = lackMats[i];
                    return false;
                }
            }
        }
        // Reached both when the storehouse covers the whole recipe and when every material it
        // lacks has a producer on the map; the code is then empty.
        lackMatCode = string.Empty;
        return true;
    }

    /// <summary>
    /// 设施移除时
    /// </summary>
    public void OnBuildingRemoveFromMap(BuildingPlaceSaveData placeSaveData)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(placeSaveData.BuildingCode);
        // Uses the same road filter as the add path.
        if (buildingData.BuildingType == BuildingType.Road)
        {
            return;
        }
        
        // The model gives back the removed facility's production data, and the materials it held
        // are returned to the player through PlayerSystem.
        ProductionTmpData productionTmpData = _productionModel.OnFacilityRemoveFromMap(placeSaveData);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).
            RecycleMaterialsOnFacilityRecycled(productionTmpData.ContainMats);

        EnvironmentModel environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        // Only when the map reports zero buildings making this product are the facilities that
        // need it checked again, because IsMatSatisfiedToFacility then finds no producer for that
        // material.
        if (environmentModel.GetSpecificFacilityProductBuildingAmount(placeSaveData.ProductCode) == 0)
        {
            List<BuildingPlaceSaveData> buildingPlaceSaveDatas =
                _productionModel.GetAllFacilitiesNeedSpecificMat(placeSaveData.ProductCode);
            if (buildingPlaceSaveDatas != null && buildingPlaceSaveDatas.Count > 0)
            {
                for (int i = 0; i < buildingPlaceSaveDatas.Count; i++)
                {
                    if (!IsMatSatisfiedToFacility(buildingPlaceSaveDatas[i], out string lackMatCode))
                    {
                        _productionModel.AddLackMatBuilding(lackMatCode, buildingPlaceSaveDatas[i]);
                        // Lacking facilities get their bubble shown with isRemoveFacility set;
                        // facilities found satisfied are left unchanged here.
                        WorldUIManager.Instance.ShowLackMatBubbleForBuilding(buildingPlaceSaveDatas[i], lackMatCode, isRemoveFacility: true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设施生产完成
    /// </summary>
    public void ProcessPruductionComplete(UsualProductionalFacility facility)
    {
        // The save record is found from the controller's reference position; player data is
        // updated before the model marks this production cycle complete.
        BuildingPlaceSaveData placeSaveData = 
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(facility.RefPos);
        
        //处理玩家管理器里的数据
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnFacilityCompleteProduce(placeSaveData);
        _productionModel.CompleteProduce(placeSaveData);
        
        //重复生产
        if (_productionModel.TryContinueToProduce(placeSaveData))
        {
            // If another cycle can start, the view restarts it at the current efficiency.
            // Otherwise the facility stops, and the bubble is shown or hidden depending on whether
            // the storehouse or a producer on the map can supply the recipe.
            _productionView.OnFacilityStartProduce(facility, placeSaveData, GetFacilityProduceEfficient(placeSaveData));
        }
        else
        {
            _productionView.OnFacilityStopProduce(facility);
            //材料不足判断
            if (!IsMatSatisfiedToFacility(placeSaveData, out string lackMatCode))
            {
                _productionModel.AddLackMatBuilding(lackMatCode, placeSaveData);
                WorldUIManager.Instance.ShowLackMatBubbleForBuilding(facility, lackMatCode);
            }
            else
            {
                WorldUIManager.Instance.HideLackMatBubbleForBuilding(facility);
            }
        }
        
        //更新设施物品生产量
        _productionView.OnUpdateFacilityProduct(facility, placeSaveData);
    }


    /// <summary>
    /// 获得设施的生产效率
    /// </summary>
    /// <param name="buildingData"></param>
    /// <returns></returns>
    private float GetFacilityProduceEfficient(BuildingPlaceSaveData buildingData)
    {
        // The multiplier is 1 + para/100 from the upgrade row for the current level; BuildingLevel
        // counts from 1 and the row index from 0. Example: level 3 reads index 2, and a para of 25
        // gives 1.25. Dividing by 100f keeps the division in floating point even if para is an
        // integer.
        return 1+DataManager.Instance.GetFacilityUpgradeData(buildingData.BuildingCode, buildingData.PlaceTime, buildingData.BuildingLevel-1).para/100f;
    }
    
    /// <summary>
    /// 添加原料到设施
    /// </summary>
    /// <param name="buildData"> 设施数据 </param>
    /// <param name="matCode"> 原料CODE </param>
    /// <param name="amount"> 原料数量 </param>
    public void AddMaterialsToFacility(BuildingPlaceSaveData buildData, string matCode, int amount)
    {
        EnvironmentModel environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        // The controller is found through GetBuildingRefPos on the record itself, rather than
        // through an instance id as at startup.
        Vector2Int refPos = environmentModel.GetBuildingRefPos(buildData);
        UsualProductionalFacility facilityCtrl =
            (UsualProductionalFacility)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildData.BuildingCode, refPos);
        
        // Materials are added to the model before the resume attempt so that the new amount
        // counts. If production still cannot start, only the material display is refreshed and the
        // lack-material state is left as it was.
        _productionModel.AddMaterialsToFacility(buildData, matCode, amount);
        if (_productionModel.TryContinueToProduce(buildData))
        {
            _productionView.OnFacilityStartProduce(facilityCtrl, buildData, GetFacilityProduceEfficient(buildData));
        }
        else
        {
            _productionView.OnUpdateFacilityMaterials(facilityCtrl, buildData);
        }
    }

    /// <summary>
    /// 尝试改变设施的生产配方
    /// </summary>
    /// <param name="buildingData"></param>
    public void TryChangeFacilityProductFormula(BuildingPlaceSaveData buildingData)
    {
        ProductData productData = DataManager.Instance.GetProductData(buildingData.ProductCode);
        PlayerModel playerModel = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        // Formulas are listed by the current product's type, so the choices stay within that type.
        List<string> allFormulas = playerModel.GetAllUnlockedProductFormulas(productData.ProductType);
        // With no unlocked formulas, whether null or empty, nothing happens and the detail view
        // stays open.
        if (allFormulas == null || allFormulas.Count == 0)
        {
            return;
        }
        // The detail view is hidden before the chooser opens; ConfirmChangeFacilityProductFormula
        // reverses this swap.
        UIManager.Instance.HideView("BuildingDetailUI");
        UIManager.Instance.ShowView<ChooseFormulaUI>("ChooseFormulaUI").LoadAllFormulas(buildingData, allFormulas);
    }

    /// <summary>
    /// 确认改变设施的生产配方
    /// </summary>
    /// <param name="buildingData"></param>
    /// <param name="productCode"></param>
    public void ConfirmChangeFacilityProductFormula(BuildingPlaceSaveData buildingData, string productCode)
    {
        //返还原料
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).
            RecycleMaterialsOnFacilityRecycled(_productionModel.GetFacilityMaterials(buildingData));
        
        //重置流水线生产数据
        _productionModel.ConfirmChangeFacilityProductFormula(buildingData, productCode);
        // The held materials are read and returned first, while the model still holds them under
        // the old formula, and only then is the formula reset.
        _productionView.OnFacilityChangeFormula(buildingData);
        
        // The chooser closes and the detail view reopens with the updated record.
        UIManager.Instance.HideView("ChooseFormulaUI");
        UIManager.Instance.ShowView<BuildingDetailUI>("BuildingDetailUI").LoadBuildingData(buildingData);
        //产品更新时，不管设施缺乏的原料是否足够，都要更新一次(考虑没有原料的情况)
        if (!IsMatSatisfiedToFacility(buildingData, out string lackMatCode))
        {
            // A material missing for the new recipe is registered and its bubble shown; when the
            // new recipe is satisfied, this method does nothing further.
            _productionModel.AddLackMatBuilding(lackMatCode, buildingData);
            WorldUIManager.Instance.ShowLackMatBubbleForBuilding(buildingData, lackMatCode);
        }
    }
}
