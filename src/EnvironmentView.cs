/*
 * Connects the environment model and save data to the scene by forwarding calls to the
 * EnvironmentManager singleton. At load, coroutines rebuild the map: saved buildings one per
 * frame, decorations and ruins five per frame, and the block grid by nesting the manager's own
 * coroutine. New placement, placement from inventory and relayout each have a Show method that
 * raises hints and a confirm/cancel edit UI, paired with an End method that hides what that Show
 * raised. Upgrade effects and the pausing or resuming of production animations find each building
 * by its code and reference position from the EnvironmentModel.
 */
using Data;
using Framework;
using Framework.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.Environment;

    /// <summary>
    /// Spawns every saved building at its stored reference position and restores its visual stage.
    /// Upgrade data is indexed by level minus one, so a level 1 building reads entry 0 and a level
    /// 3 building reads entry 2. The coroutine yields one frame after each building.
    /// </summary>
    public IEnumerator LoadAllBuilding()
    {
        var em = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        foreach (var kvp in em.MapSave.AllPlacedBuildings)
        {
            var pos = em.GetRefPos(kvp.Key);
            var building = AddNewBuilding(kvp.Value, pos);
            FacilityUpgradeData data = DataManager.Instance.GetFacilityUpgradeData(kvp.Value.BuildingCode, kvp.Value.PlaceTime, kvp.Value.BuildingLevel - 1);

            building.OnFacilityUpgrade(data.BuildingStage, kvp.Value.BuildingLevel);
            yield return null;
        }
    }
    /// <summary>
    /// Adds a non-ruin decoration only if it has KeepWhenUnlockRegion set or its region is still
    /// locked. Only added decorations count toward the batch, and the coroutine waits a frame after
    /// every fifth one. With 12 added, it yields after the 5th and the 10th, and the last 2 finish
    /// without a yield.
    /// </summary>
    public IEnumerator LoadAllDecoration()
    {
        var mapSave = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        var allDecorations = DataManager.Instance.MapData.AllDecorations;
        var counter = 0;
        for(var i = 0; i < allDecorations.Count; i++)
        {
            if (!allDecorations[i].isRuins)
            {
                if (allDecorations[i].KeepWhenUnlockRegion || !mapSave.IsRegionUnlocked(allDecorations[i].RegionIndex))
                {
                    Singleton<EnvironmentManager>.Instance.AddDecoration(allDecorations[i]);
                    counter++;
                    if (counter == 5)
                    {
                        counter = 0;
                        yield return null;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 生成所有地图的废墟
    /// </summary>
    public IEnumerator LoadAllRuinDecorations()
    {
        var mapSave = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        var allDecorations = DataManager.Instance.MapData.AllDecorations;
        var counter = 0;
        for (var i = 0; i < allDecorations.Count; i++)
        {
            // Ruins are added whatever the region's lock state, with the same five-per-frame
            // batching.
            if (allDecorations[i].isRuins)
            {
                Singleton<EnvironmentManager>.Instance.AddDecoration(allDecorations[i]);
                counter++;
                if (counter == 5)
                {
                    counter = 0;
                    yield return null;
                }
            }
        }
    }
    /// <summary>
    /// 进入建筑的管理界面
    /// </summary>
    public void ShowBuildingDetail(BaseBuildingCtrl buildingCtrl)
    {
        // Looks up the building data by the control's reference position, then opens
        // BuildingDetailUI on the Normal layer with that data.
        var buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(buildingCtrl.RefPos);
        SingletonDontDestroy<UIManager>.Instance.ShowView<BuildingDetailUI>("BuildingDetailUI", "Normal").LoadBuildingData(buildingData);
    }
    public IEnumerator LoadAllBlocks()
    {
        // A Unity coroutine that yields an IEnumerator runs it to the end before resuming.
        yield return Singleton<EnvironmentManager>.Instance.LoadAllBlocks();
    }
    public void ShowAllLayoutBlocks()
    {
        Singleton<EnvironmentManager>.Instance.ShowBlocks();
    }
    public void HideAllLayoutBlocks()
    {
        Singleton<EnvironmentManager>.Instance.HideBlocks();
    }
    public void UpdateBlockBuildableStyle(Vector2Int blockPos)
    {
        Singleton<EnvironmentManager>.Instance.UpdateBlockBuildableStyle(blockPos);
    }
    public void UpdateBlockOccupiedStyle(Vector2Int blockPos)
    {
        Singleton<EnvironmentManager>.Instance.UpdateBlockOccupiedStyle(blockPos);
    }

    public void UpdateBlockPlaceLegalStyle(Vector2Int blockPos)
    {
        Singleton<EnvironmentManager>.Instance.UpdateBlockPlaceLegalStyle(blockPos);
    }

    public void UpdateBlockPlaceIllegalStyle(Vector2Int blockPos)
    {
        Singleton<EnvironmentManager>.Instance.UpdateBlockPlaceIllegalStyle(blockPos);
    }

    /// <summary>
    /// Shows the grid, the hint building and its position, then the edit UI. PlaceData[0] and [1]
    /// are scaled by BlockSize and halved, so values 2 and 3 put the UI at x = 2*BlockSize/2 and z
    /// = 3*BlockSize/2 before WorldUIOffset is added.
    /// </summary>
    public void ShowAllHintForAddNewBuilding(BuildingData buildingData, Vector2Int buildingPos, System.Action confirmAddAction, System.Action cancelAddAction)
    {
        ShowAllLayoutBlocks();
        Singleton<EnvironmentManager>.Instance.ShowHintBuilding(buildingData);
        Singleton<EnvironmentManager>.Instance.ShowHintBuildingPosition(buildingPos);
        Singleton<EnvironmentManager>.Instance.ShowBuildingEditUI(confirmAddAction, cancelAddAction, new Vector3(buildingData.PlaceData[0] * EnvironmentManager.BlockSize / 2, 0, buildingData.PlaceData[1] * EnvironmentManager.BlockSize / 2) + UIManager.WorldUIOffset);
    }

    /// <summary>
    /// Undoes ShowAllHintForAddNewBuilding, including the layout grid it showed.
    /// </summary>
    public void EndAddBuilding()
    {
        HideAllLayoutBlocks();
        Singleton<EnvironmentManager>.Instance.HideHintBuilding();
        Singleton<EnvironmentManager>.Instance.HideBuildingEditUI();
    }
    /// <summary>
    /// Also used by LoadAllBuilding to restore saved buildings.
    /// </summary>
    public BaseBuildingCtrl AddNewBuilding(BuildingPlaceSaveData buildSaveData, Vector2Int refPos)
    {
        return Singleton<EnvironmentManager>.Instance.AddNewBuilding(buildSaveData, refPos);
    }

    /// <summary>
    /// Same as ShowAllHintForAddNewBuilding but leaves the grid hidden, so
    /// EndAddBuildingFromInventory hides no blocks.
    /// </summary>
    public void ShowAllHintForAddBuildingFromInventory(BuildingData buildingData, Vector2Int buildingPos, System.Action confirmAddAction, System.Action cancelAddAction)
    {
        Singleton<EnvironmentManager>.Instance.ShowHintBuilding(buildingData);
        Singleton<EnvironmentManager>.Instance.ShowHintBuildingPosition(buildingPos);
        Singleton<EnvironmentManager>.Instance.ShowBuildingEditUI(confirmAddAction, cancelAddAction, new Vector3(buildingData.PlaceData[0] * EnvironmentManager.BlockSize / 2, 0, buildingData.PlaceData[1] * EnvironmentManager.BlockSize / 2) + UIManager.WorldUIOffset);
    }

    public BaseBuildingCtrl AddBuildingFromInventory(BuildingPlaceSaveData buildingPlaceSaveData, BuildingData buildingData, Vector2Int refPos)
    {
        return Singleton<EnvironmentManager>.Instance.AddBuildingFromInventory(buildingPlaceSaveData, buildingData, refPos);
    }

    public void EndAddBuildingFromInventory()
    {
        Singleton<EnvironmentManager>.Instance.HideHintBuilding();
        Singleton<EnvironmentManager>.Instance.HideBuildingEditUI();
    }

    /// <summary>
    /// This overload takes the placed building's transform, and the edit UI works on that building
    /// rather than a hint model. EndLayout only has to hide the UI.
    /// </summary>
    public void ShowAllHintForLayout(BaseBuildingCtrl buildingCtrl, BuildingData buildingData,  System.Action conformAction, System.Action cancelAction)
    {
        Singleton<EnvironmentManager>.Instance.ShowBuildingEditUI(buildingCtrl.transform, conformAction, cancelAction, new Vector3(buildingData.PlaceData[0] * EnvironmentManager.BlockSize / 2, 0, buildingData.PlaceData[1] * EnvironmentManager.BlockSize / 2) + UIManager.WorldUIOffset );
    }
    public void EndLayout()
    {
        Singleton<EnvironmentManager>.Instance.HideBuildingEditUI();
    }

    public void RecycleBuilding(Vector2Int refPos, string buildingCode)
    {
        // The manager takes the code first and the position second.
        Singleton<EnvironmentManager>.Instance.RemoveBuilding(buildingCode, refPos);
    }
    /// <summary>
    /// SetDay and SetNight switch at once, while the _IE versions yield the manager's coroutine so
    /// a caller can wait for the switch to finish.
    /// </summary>
    public void SetDay()
    {

        Singleton<EnvironmentManager>.Instance.SetDay();
    }
    public IEnumerator SetDay_IE()
    {
        yield return Singleton<EnvironmentManager>.Instance.SetDay_IE();
    }
    public void SetNight()
    {

        Singleton<EnvironmentManager>.Instance.SetNight();
    }
    public IEnumerator SetNight_IE()
    {
        yield return Singleton<EnvironmentManager>.Instance.SetNight_IE();
    }
    /// <summary>
    /// Returns the position that the manager reports after the move.
    /// </summary>
    public Vector3 SetHintBuildingFollow(Vector3 moveDelta)
    {
        return Singleton<EnvironmentManager>.Instance.MoveHintHuildingPosition(moveDelta);
    }

    /// <summary>
    /// Upgrade data is read at level minus one, the same as in LoadAllBuilding.
    /// </summary>
    public void OnFacilityUpgrade(BuildingPlaceSaveData buildingData)
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("升级设施和研究");
        Vector2Int refPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        BaseBuildingCtrl buildingCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        FacilityUpgradeData data = DataManager.Instance.GetFacilityUpgradeData(buildingData.BuildingCode, buildingData.PlaceTime, buildingData.BuildingLevel - 1);
        buildingCtrl.OnFacilityUpgrade(data.BuildingStage, buildingData.BuildingLevel);
        
        VfxBase upgradeVfx = Singleton<VFXManager>.Instance.ShowVFX("UpgradeVFX");
        // The parent is set first because the local values that follow are relative to
        // upgradeVFXPt. Together they place the effect exactly on that point at unit scale.
        upgradeVfx.transform.SetParent(buildingCtrl.upgradeVFXPt);
        upgradeVfx.transform.localPosition = Vector3.zero;
        upgradeVfx.transform.localScale = Vector3.one;
        upgradeVfx.transform.localRotation = Quaternion.identity;
        upgradeVfx.PlayVfx();
    }

    /// <summary>
    /// Only buildings whose production entry is producing are paused. The production dictionary is
    /// keyed by the building's save data, which gives both the code and the reference position.
    /// </summary>
    public void PauseAllFacilityAnimation()
    {
        var productDatas = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetAllProductionDatas();
        var envModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);

        //遍历所有生产数据
        foreach (var productDataKvp in productDatas)
        {
            //如果数据正在生产，获取建筑对应的环境数据
            if (productDataKvp.Value.IsUnderProduction)
            {
                Vector2Int refPos = envModel.GetBuildingRefPos(productDataKvp.Key);
                Singleton<EnvironmentManager>.Instance.PauseFacilityAnimation(productDataKvp.Key.BuildingCode, refPos);
            }
        }
    }

    /// <summary>
    /// Uses the same filter as PauseAllFacilityAnimation, so only buildings producing at that
    /// moment are resumed.
    /// </summary>
    public void ResumeAllFacilityAnimation()
    {
        var productDatas = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetAllProductionDatas();
        var envModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);

        //遍历所有生产数据
        foreach (var productDataKvp in productDatas)
        {
            //如果数据正在生产，获取建筑对应的环境数据
            if (productDataKvp.Value.IsUnderProduction)
            {
                Vector2Int refPos = envModel.GetBuildingRefPos(productDataKvp.Key);
                Singleton<EnvironmentManager>.Instance.ResumeFacilityAnimation(productDataKvp.Key.BuildingCode, refPos);
            }
        }
    }
}
