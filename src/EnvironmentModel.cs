/*
 * Keeps the map's building layout in a MapSave and forwards placement, removal, layout changes and
 * lookups to it. The MapSave is built once, either as a default map or from a Save, and is never
 * replaced. The model adds conversions between grid coordinates and flat cell indices, using
 * row-major order with MapWidth as the row length. It also adds two totals over every placed
 * building, which combine each record's code, PlaceTime and BuildingLevel with DataManager tables:
 * the facilities still able to level up, and a summed facility point value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.Core;
using Framework;
using Data;

public class EnvironmentModel : ModelBase
{
    public override ModelFlag ModelFlag { get { return ModelFlag.Environment; } }

    #region 功能性属性
    /// <summary>
    /// Holds all grid and building state. It is get-only and is set only in a constructor, so every
    /// forwarding method below reads and changes this one instance.
    /// </summary>
    public MapSave MapSave { get; }

    public int MapWidth
    {
        get => MapSave.Width;
    }

    public int MapHeight
    {
        get => MapSave.Height;
    }

    #endregion

    #region 构造函数
    /// <summary>
    /// first-time launch
    /// </summary>
    public EnvironmentModel()
    {
        MapSave = MapSave.CreateDefaultMapSave();
    }

    /// <summary>
    /// Start with save data
    /// </summary>
    public EnvironmentModel(Save save)
    {
        MapSave = MapSave.CreateMapSaveBySave(save);
    } 
    #endregion

    #region 功能性函数

    #region 添加
    public BuildingPlaceSaveData AddNewBuilding(Vector2Int refPos, BuildingData buildingData, int placeTime)
    {
        return MapSave.AddNewBuilding(refPos, buildingData, placeTime);
    }

    public void AddBuildingFromInventory(Vector2Int refPos, BuildingPlaceSaveData buildingPlaceSaveData, BuildingData buildingData)
    {
        MapSave.AddBuildingFromInventory(refPos, buildingPlaceSaveData, buildingData);
    }

    public void AddBuildingOccupiedBlock(Vector2Int refPos, BuildingData buildingData)
    {
        MapSave.AddBuildingOccupiedBlock(refPos, buildingData);
    }
    #endregion

    #region 移除
    public BuildingPlaceSaveData RemoveBuilding(Vector2Int refPos, BuildingData buildingData)
    {
        return MapSave.RemoveBuilding(refPos, buildingData);
    }

    public void RemoveBuildingOccupiedBlock(Vector2Int refPos, BuildingData buildingData)
    {
        MapSave.RemoveBuildingOccupiedBlock(refPos, buildingData);
    }

    #endregion

    #region 建筑升级
    public void ChangeBuildingLayout(Vector2Int refPos, Vector2Int currentRefPose)
    {
        MapSave.ChangeBuildingLayout(refPos, currentRefPose);
    }

    /// <summary>
    /// Raises the level by one on the record passed in, directly and without going through MapSave.
    /// </summary>
    public void OnFacilityUpgrade(BuildingPlaceSaveData buildingData)
    {
        buildingData.BuildingLevel++;
    }
    #endregion

    #region 检索
    public bool TryGetBuildingPlacedInitRefPos(int[] placeData, out Vector2Int refPos)
    {
        return MapSave.TryGetBuildingPlacedInitRefPos(placeData, out refPos);
    }

    /// <summary>
    /// Collects every placed building whose level is strictly below the max level that DataManager
    /// gives for its code and PlaceTime. For example, with a max of 5, a building at level 4 is
    /// included and one at level 5 is not.
    /// </summary>
    public List<BuildingPlaceSaveData> GetAllFacilityNotMaxLevel()
    {
        List<BuildingPlaceSaveData> targetBuildingList = new List<BuildingPlaceSaveData>();

        foreach (var item in MapSave.AllPlacedBuildings)
        {
            if(DataManager.Instance.GetFacilityMaxLevel(item.Value.BuildingCode, item.Value.PlaceTime)
                > item.Value.BuildingLevel)
            {
                targetBuildingList.Add(item.Value);
            }
        }

        return targetBuildingList;
    }

    public int GetFacilityPointSummary()
    {
        int sumPoint = 0;
        foreach (var item in MapSave.AllPlacedBuildings)
        {
            // The build-data lookup uses PlaceTime - 1 and the upgrade lookup uses BuildingLevel -
            // 1, while the max-level lookup above uses PlaceTime unchanged. Keep these offsets in
            // step with the data tables.
            FacilityBuildData facBuildData = 
                DataManager.Instance.GetFacilityBuildData(item.Value.BuildingCode, item.Value.PlaceTime - 1);
            FacilityUpgradeData facUpgradeData = DataManager.Instance.GetFacilityUpgradeData(
                item.Value.BuildingCode, item.Value.PlaceTime, item.Value.BuildingLevel - 1);

            // A building adds points only when both lookups return data. For example, a build
            // facRate of 3 and an upgrade facRate of 2 add 5, but a null on either side adds
            // nothing.
            if(facBuildData != null && facUpgradeData != null)
                sumPoint += facBuildData.facRate + facUpgradeData.facRate;
        }
        return sumPoint;
    }

    public bool IsBuildingSatisfiedPlaceRule(Vector2Int refPos, int[] placeData)
    {
        return MapSave.IsBuildingSatisfiedPlaceRule(refPos, placeData);
    }

    public string GetBuildingCodeByRefPos(Vector2Int refPos)
    {
        return MapSave.GetBuildingCodeByRefPos(refPos);
    }

    public int GetBuildingRefPosIndex(BuildingPlaceSaveData saveData)
    {
        return MapSave.GetBuildingRefPosIndex(saveData);
    }

    public Vector2Int GetBuildingRefPos(BuildingPlaceSaveData saveData)
    {
        int index = MapSave.GetBuildingRefPosIndex(saveData);
        // Row-major decode of the index. With MapWidth 10, index 23 gives x = 23 % 10 = 3 and y =
        // 23 / 10 = 2, so (3, 2).
        return new Vector2Int(index % MapWidth, index / MapWidth);
    }

    public List<BuildingPlaceSaveData> GetTargetBuildData(string buildingCode)
    {
        return MapSave.GetTargetBuildingDatasByCode(buildingCode);
    }

    public BuildingPlaceSaveData GetTargetBuildDataByProduct(string productCode)
    {
        return MapSave.GetTargetBuildDataByProduct(productCode);
    }

    public BuildingPlaceSaveData GetTargetBuildingData(int refPosIndex)
    {
        return MapSave.GetTargetBuildingData(refPosIndex);
    }

    public BuildingPlaceSaveData GetTargetBuildingData(Vector2Int refPos)
    {
        // Turns the coordinate into a flat index and then uses the index overload.
        return MapSave.GetTargetBuildingData(GetRefPosIndex(refPos));
    }

    public BuildingPlaceSaveData GetTargetBuildingData(string buildingCode, int placeTime)
    {
        return MapSave.GetTargetBuildingData(buildingCode, placeTime);
    }

    public int GetSpecificFacilityBuildingAmount(string buildingCode)
    {
        return MapSave.GetSameBuildingAmount(buildingCode);
    }

    public int GetSpecificFacilityProductBuildingAmount(string productCode)
    {
        return MapSave.GetSpecificFacilityProductBuildingAmount(productCode);
    }

    public Dictionary<string, int> GetAllFacilityBuildingAmount()
    {
        return MapSave.GetAllBuildingAmount();
    }

    /// <summary>
    /// Uses the same decode as GetBuildingRefPos, so the two always agree for the same index.
    /// </summary>
    public Vector2Int GetRefPos(int index)
    {
        return new Vector2Int(index % MapWidth, index / MapWidth);
    }

    /// <summary>
    /// The inverse of GetRefPos: with MapWidth 10, (3, 2) gives 3 + 2 * 10 = 23. There is no bounds
    /// check, so an x at or beyond MapWidth maps into a later row.
    /// </summary>
    public int GetRefPosIndex(Vector2Int refPos)
    {
        return refPos.x + refPos.y * MapWidth;
    }
    #endregion
    #endregion
}
