using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map table written by the map editor (TextAsset "Map"). Cells are indexed x + y * Width;
/// AllBlockRegion holds each cell's region (0 = none) and AllRegions[i] the starting buildings of
/// region i + 1.
/// </summary>
[Serializable]
public class MapData
{
    public int Width, Height;
    public bool[] AllBlockStat;
    public int[] AllBlockRegion;
    public List<RegionData> AllRegions;
    public List<DecorationData> AllDecorations;

    /// <summary>
    /// A blank map: every cell buildable and in no region, four empty regions (the editor edits
    /// regions 1 to 4).
    /// </summary>
    public MapData(int width, int height)
    {
        Width = width;
        Height = height;
        AllBlockStat = new bool[width * height];
        for (int i = 0; i < AllBlockStat.Length; i++)
        {
            AllBlockStat[i] = true;
        }
        AllBlockRegion = new int[width * height];
        AllRegions = new List<RegionData> { new RegionData(), new RegionData(), new RegionData(), new RegionData() };
        AllDecorations = new List<DecorationData>();
    }

    public bool GetBlockStat(int blockIndex)
    {
        return AllBlockStat[blockIndex];
    }

    public void ChangeBlockStat(int blockIndex, bool stat)
    {
        AllBlockStat[blockIndex] = stat;
    }

    public int GetBlockRegion(int blockIndex)
    {
        return AllBlockRegion[blockIndex];
    }

    public void ChangeBlockRegion(int blockIndex, int regionIndex)
    {
        AllBlockRegion[blockIndex] = regionIndex;
    }

    public void AddNewDecoration(DecorationData decorationData)
    {
        AllDecorations.Add(decorationData);
    }

    public void DeleteDecoration(DecorationData decorationData)
    {
        AllDecorations.Remove(decorationData);
    }

    public List<DecorationData> GetAllDecorationDatas()
    {
        return AllDecorations;
    }

    public void AddNewBuilding(int regionIndex, RegionBuildData buildData)
    {
        AllRegions[regionIndex].AllRegionBuildings.Add(buildData);
    }

    public void RemoveBuilding(int regionIndex, RegionBuildData buildData)
    {
        AllRegions[regionIndex].AllRegionBuildings.Remove(buildData);
    }

    public List<RegionBuildData>[] GetAllBuildingDatas()
    {
        List<RegionBuildData>[] allBuildingDatas = new List<RegionBuildData>[AllRegions.Count];
        for (int i = 0; i < AllRegions.Count; i++)
        {
            allBuildingDatas[i] = AllRegions[i].AllRegionBuildings;
        }
        return allBuildingDatas;
    }

    public RegionData GetRegionDataByIndex(int regionIndex)
    {
        return AllRegions[regionIndex];
    }
}

/// <summary>
/// The buildings a region starts with.
/// </summary>
[Serializable]
public class RegionData
{
    public List<RegionBuildData> AllRegionBuildings = new List<RegionBuildData>();
}

/// <summary>
/// One starting building; RefPosX/RefPosY is the cell of its lower-left corner.
/// </summary>
[Serializable]
public class RegionBuildData
{
    public string BuildingCode;
    public int RefPosX, RefPosY;

    public RegionBuildData(string buildingCode)
    {
        BuildingCode = buildingCode;
    }
}

/// <summary>
/// A decoration sprite (Sprites/Decoration/DecorationName) on the ground at world x/z. It is shown
/// while its region is locked, or always when KeepWhenUnlockRegion; ruins are always shown.
/// ExtraScripts is the full name of a component type added to it.
/// </summary>
[Serializable]
public class DecorationData
{
    public string DecorationName;
    public float WorldPosX;
    public float WorldPosZ;
    public int RegionIndex;
    public bool KeepWhenUnlockRegion;
    public bool isRuins;
    public string ExtraScripts;

    public DecorationData(string name, Vector3 worldGroundPos)
    {
        DecorationName = name;
        WorldPosX = worldGroundPos.x;
        WorldPosZ = worldGroundPos.z;
    }
}
