/*
 * Keeps per-building production state for placed facilities, keyed by the building's save data,
 * plus an index from material code to the buildings waiting for that material. The save
 * constructor rebuilds the state by looking up each building in EnvironmentModel by grid position,
 * so that model must be loaded first. Calls that change a building's state index the dictionary
 * directly and throw for buildings without state, while the query methods return fallbacks.
 */
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using UnityEngine;


public class ProductionModel : ModelBase
{
    public override ModelFlag ModelFlag => ModelFlag.Production;

    #region Production Tmp Data

    /// <summary>
    /// One entry per producing facility; OnFacilityAddToMap adds entries and
    /// OnFacilityRemoveFromMap removes them.
    /// </summary>
    private Dictionary<BuildingPlaceSaveData, ProductionTmpData> allProductionTmpDataDictionary =
        new Dictionary<BuildingPlaceSaveData, ProductionTmpData>();

    /// <summary>
    /// Maps a material code to the buildings waiting on it. Lists may hold duplicates and may be
    /// left empty after removals.
    /// </summary>
    private Dictionary<string, List<BuildingPlaceSaveData>> allLackMatBuildings =
        new Dictionary<string, List<BuildingPlaceSaveData>>();
    #endregion


    public ProductionModel()
    {
    }

    public ProductionModel(Save save)
    {
        ProductionDataSave productionDataSave = save.ProductionDataSave;

        
        EnvironmentModel environmentModel =
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        for (int i = 0; i < productionDataSave.AllDataSaves.Count; i++)
        {
            BuildingPlaceSaveData tmpBuildingPlaceSaveData = environmentModel.GetTargetBuildingData(
                new Vector2Int(productionDataSave.AllDataSaves[i].RefPosX,
                    productionDataSave.AllDataSaves[i].RefPosY));


            Dictionary<string, int> tmpMats = new Dictionary<string, int>();
            for (int j = 0; j < productionDataSave.AllDataSaves[i].MatsContain.Count; j++)
            {
                // Dictionary.Add throws if a saved building repeats a material key. Likewise, a
                // second save entry resolving to the same building throws at the outer Add.
                tmpMats.Add(productionDataSave.AllDataSaves[i].MatsContain[j].Key,
                    productionDataSave.AllDataSaves[i].MatsContain[j].Value);
            }


            allProductionTmpDataDictionary.Add(tmpBuildingPlaceSaveData,
                new ProductionTmpData(tmpBuildingPlaceSaveData,
                    tmpBuildingPlaceSaveData.ProductCode, tmpMats));
        }
    }

    #region Tmp Data Access

    public Dictionary<BuildingPlaceSaveData, ProductionTmpData> AllProductionTmpDataDictionary =>
        allProductionTmpDataDictionary;

    /// <summary>
    /// Removes the whole list and hands it to the caller, so each waiting building is returned
    /// once. Null means nobody waits for that material.
    /// </summary>
    public List<BuildingPlaceSaveData> TryRemoveLackMatBuildings(string matCode)
    {
        if (allLackMatBuildings.TryGetValue(matCode, out List<BuildingPlaceSaveData> buildings))
        {
            allLackMatBuildings.Remove(matCode);
            return buildings;
        }

        return null;
    }

    public void AddLackMatBuilding(string lackMatCode, BuildingPlaceSaveData buildData)
    {
        // No duplicate check: adding the same building twice for one material puts it in the list
        // twice.
        if (allLackMatBuildings.TryGetValue(lackMatCode, out List<BuildingPlaceSaveData> buildings))
        {
            buildings.Add(buildData);
        }
        else
        {
            buildings = new List<BuildingPlaceSaveData>(3);
            buildings.Add(buildData);
            allLackMatBuildings.Add(lackMatCode, buildings);
        }
    }

    public void RemoveLackMatBuilding(string lackMatCode, BuildingPlaceSaveData buildData)
    {
        if (allLackMatBuildings.TryGetValue(lackMatCode, out List<BuildingPlaceSaveData> buildings))
        {
            // List.Remove drops only the first occurrence and keeps the key even when the list
            // becomes empty.
            buildings.Remove(buildData);
        }
    }

    public Dictionary<BuildingPlaceSaveData, ProductionTmpData> GetAllProductionDatas()
    {
        return allProductionTmpDataDictionary;
    }

    public void CompleteProduce(BuildingPlaceSaveData buildingData)
    {
        allProductionTmpDataDictionary[buildingData].Complete();
    }

    #endregion

    #region Core Logic

    public void OnFacilityAddToMap(BuildingPlaceSaveData placeSaveData)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(placeSaveData.BuildingCode);
        // Buildings whose type is the enum's default value get no production state, so later
        // per-building calls for them throw.
        if (buildingData.BuildingType != default(BuildingType))
        {
            ProductionTmpData tmpData =
                new ProductionTmpData(placeSaveData, placeSaveData.ProductCode);


            allProductionTmpDataDictionary.Add(placeSaveData, tmpData);
        }
    }


    /// <summary>
    /// Throws for a building that had no production state, so buildings skipped on add must not be
    /// passed here. The building also stops waiting on any material.
    /// </summary>
    public ProductionTmpData OnFacilityRemoveFromMap(BuildingPlaceSaveData placeSaveData)
    {
        ProductionTmpData data = allProductionTmpDataDictionary[placeSaveData];
        allProductionTmpDataDictionary.Remove(placeSaveData);
        foreach (List<BuildingPlaceSaveData> buildings in allLackMatBuildings.Values)
        {
            buildings.RemoveAll(building => building == placeSaveData);
        }
        return data;
    }


    public bool TryContinueToProduce(BuildingPlaceSaveData saveData)
    {
        return allProductionTmpDataDictionary[saveData].TryStartProduce();
    }


    public void AddMaterialsToFacility(BuildingPlaceSaveData buildData, string matCode, int amount)
    {
        allProductionTmpDataDictionary[buildData].AddMaterials(matCode, amount);
    }

    public void ConfirmChangeFacilityProductFormula(BuildingPlaceSaveData buildingData, string productCode)
    {
        // Order matters. The save data takes the new product code first, then production is
        // stopped, and then SetProduct is called with null as its second argument.
        buildingData.ProductCode = productCode;

        allProductionTmpDataDictionary[buildingData].ForceStopProduction();

        allProductionTmpDataDictionary[buildingData].SetProduct(productCode, null);
    }

    public List<BuildingPlaceSaveData> GetAllFacilitiesNeedSpecificMat(string matCode)
    {
        List<BuildingPlaceSaveData> allFacilities = new List<BuildingPlaceSaveData>();

        foreach (var kv in allProductionTmpDataDictionary)
        {
            // Buildings whose MatsNeeded is null are skipped.
            if (kv.Value.MatsNeeded != null && kv.Value.MatsNeeded.ContainsKey(matCode))
            {
                allFacilities.Add(kv.Key);
            }
        }

        return allFacilities;
    }

    public bool IsFacilityKeepMaxMat(BuildingPlaceSaveData buildingData)
    {
        if (allProductionTmpDataDictionary.TryGetValue(buildingData, out ProductionTmpData data))
        {
            return data.IsKeepMaxMats();
        }

        // Unknown buildings report true, as if they already held their maximum materials.
        return true;
    }

    public string GetFacilityNeededMatCode(BuildingPlaceSaveData buildingData)
    {
        if (allProductionTmpDataDictionary.TryGetValue(buildingData, out ProductionTmpData data))
        {
            return data.GetNeededMatCode();
        }

        return string.Empty;
    }

    public Dictionary<string, int> GetFacilityMaterials(BuildingPlaceSaveData buildingData)
    {
        if (allProductionTmpDataDictionary.TryGetValue(buildingData, out ProductionTmpData data))
        {
            return data.ContainMats;
        }

        return null;
    }

    #endregion
}
