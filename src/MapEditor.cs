/*
 * Holds the MapData being edited and the building tables, loading them when the object awakes. It
 * is the single entry point through which the editor panels change blocks, block regions,
 * decorations and buildings. Each edit changes the data first and then asks the
 * MapEditorEnvironmentManager singleton to update the scene. Events tell the panels when the
 * selected block or decoration changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Unity.Mathematics;
using UnityEngine;

public class MapEditor : Framework.Singleton<MapEditor>
{
    public MapData CurrentMapData
    {
        get;
        private set;
    }

    public int InitMapWidth = 32;
    public int InitMapHeight = 32;

    #region Mono回调
    protected override void Awake()
    {
        base.Awake();
        // Only the object that Instance refers to after base.Awake loads anything, so a second
        // copy does no work.
        if (this == Instance)
        {
            LoadBuildingData();

            // The map data must be loaded before the environment calls below, which read its Width
            // and Height.
            LoadMapData();

            
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.Init();
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllBlocks(CurrentMapData.Width, CurrentMapData.Height);
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllDecorations();
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllBuildings();
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllBlockRegion(CurrentMapData.Width, CurrentMapData.Height);
        }
    }
    #endregion

    #region 私有方法
    private void LoadMapData()
    {
        // A file path inside the project's Assets folder rather than a Resources load; SaveData
        // writes to the same file.
        string path = Path.Combine(Path.Combine(Application.dataPath, "Resources/TextAsset"), "Map.json");
        if (File.Exists(path))
        {
                        CurrentMapData = JsonUtility.FromJson<MapData>(File.ReadAllText(path));
        }
        else
        {
            // With no saved file, a blank map of InitMapWidth × InitMapHeight is used, 32 × 32 by
            // default.
            CurrentMapData = new MapData(InitMapWidth, InitMapHeight);
        }
    }
    #endregion

    #region 接口方法
    /// <summary>
    /// Overwrites Map.json with the whole current map.
    /// </summary>
    public void SaveData()
    {
        File.WriteAllText(Application.dataPath + "/Resources/TextAsset/Map.json", JsonUtility.ToJson(CurrentMapData));
        Debug.Log("地图数据保存成功！");
    }

    public void OnMapSizeChanged(int newWidth, int newHeight)
    {
        // Cells inside both sizes keep their state and region; new cells take MapData's defaults.
        MapData newMapData = new MapData(newWidth, newHeight) { AllRegions = CurrentMapData.AllRegions, AllDecorations = CurrentMapData.AllDecorations };
        // Only the overlap of the two sizes is copied, and each index is recomputed with its own
        // width: shrinking from width 4 to 3, cell (w 1, h 2) moves from 2×4+1 = 9 to 2×3+1 = 7.
        for (int h = 0; h < Mathf.Min(newHeight, CurrentMapData.Height); h++)
        {
            for (int w = 0; w < Mathf.Min(newWidth, CurrentMapData.Width); w++)
            {
                newMapData.AllBlockStat[h * newWidth + w] = CurrentMapData.AllBlockStat[h * CurrentMapData.Width + w];
                newMapData.AllBlockRegion[h * newWidth + w] = CurrentMapData.AllBlockRegion[h * CurrentMapData.Width + w];
            }
        }
        CurrentMapData = newMapData;
        // The old block index may lie outside the new grid, so the block selection is cleared.
        CurrentEditBlockIndex = -1;

        // The old blocks and region colours go, and both are built again at the new size.
        Transform environment = Framework.Singleton<MapEditorEnvironmentManager>.Instance.transform;
        foreach (Transform block in environment.Find("Block"))
        {
            // Unity destroys objects at the end of the frame, so removing children while iterating
            // the transform is allowed.
            Destroy(block.gameObject);
        }
        foreach (Transform block in environment.Find("BlockRegion"))
        {
            Destroy(block.gameObject);
        }
        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllBlocks(newWidth, newHeight);
        Framework.Singleton<MapEditorEnvironmentManager>.Instance.LoadAllBlockRegion(newWidth, newHeight);
    }
    #endregion

    #region Block编辑
    public delegate void EditChangeDelegate();
    /// <summary>
    /// Raised only when a click lands on a block inside the map, never when the click is off the
    /// map.
    /// </summary>
    public event EditChangeDelegate OnEditBlockChangeEvent;
    /// <summary>
    /// Row-major index y × Width + x, or -1 when no block is selected.
    /// </summary>
    public int CurrentEditBlockIndex = -1;

    /// <summary>
    /// Example with Width 32: index 70 gives (70 % 32, 70 / 32) = (6, 2); for -1 it gives (-1, 0),
    /// so check the index first.
    /// </summary>
    public Vector2Int GetCurrentEditBlockRefPos { get { return new Vector2Int(CurrentEditBlockIndex % CurrentMapData.Width, CurrentEditBlockIndex / CurrentMapData.Width); } }
    public void ChangeCurrentEditBlockStat(int stat)
    {
        if (CurrentEditBlockIndex >= 0)
        {
            // A stat of 0 stores true and any other value stores false.
            CurrentMapData.ChangeBlockStat(CurrentEditBlockIndex, stat == 0);
        }
    }

    public bool GetCurrentEditBlockStat()
    {
        return CurrentMapData.GetBlockStat(CurrentEditBlockIndex);
    }

    public bool GetEditBlockStat(int blockIndex)
    {
        return CurrentMapData.GetBlockStat(blockIndex);
    }
    public void TrySetNewEditBlock(Vector3 worldMousePos)
    {
        // The old highlight is removed before the new position is worked out, so an off-map click
        // also clears it.
        if (CurrentEditBlockIndex >= 0)
        {
            int editRefX = CurrentEditBlockIndex % CurrentMapData.Width;
            int editRefY = CurrentEditBlockIndex / CurrentMapData.Width;

                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.CancelHighlightBlock(new Vector2Int(editRefX, editRefY), CurrentMapData.GetBlockStat(CurrentEditBlockIndex));
        }


        Vector3 groundPos = new Vector3(worldMousePos.x, 0, worldMousePos.z + MapEditorCameraController.GetOffZ(worldMousePos.y));
        // FloorToInt rather than a cast, so a point just left of the origin, such as x = -0.1 ×
        // BlockSize, gives -1 and counts as off the map instead of as column 0.
        int refPosX = Mathf.FloorToInt(groundPos.x / EnvironmentManager.BlockSize);
        int refPosY = Mathf.FloorToInt(groundPos.z / EnvironmentManager.BlockSize);

        // A click off the map selects no block, since its index would lie outside the grid or wrap
        // into another row.
        if (refPosX < 0 || refPosX >= CurrentMapData.Width || refPosY < 0 || refPosY >= CurrentMapData.Height)
        {
            CurrentEditBlockIndex = -1;
            return;
        }
        CurrentEditBlockIndex = refPosY * CurrentMapData.Width + refPosX;
        // Invoke is called without a null check, so at least one handler must be subscribed before
        // a block is clicked.
        OnEditBlockChangeEvent.Invoke();
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.HighlightBlock(new Vector2Int(refPosX, refPosY));
    }
    #endregion

    #region Deco编辑
    /// <summary>
    /// Raised whenever TryChooseEditDecoration runs, including when a click deselects.
    /// </summary>
    public event EditChangeDelegate EditDecorationChangeEvent;
    public event EditChangeDelegate EditDecorationPosChangeEvent;

    public DecorationData CurrentEditDecorationData
    {
        get;
        private set;
    }
    /// <summary>
    /// Returns false and changes nothing when no decoration is selected.
    /// </summary>
    public bool TryChangeDecorationRegionIndex(int index)
    {
        if (CurrentEditDecorationData == null)
            return false;

        CurrentEditDecorationData.RegionIndex = index;

        return true;
    }
    public void TryChooseEditDecoration(Vector3 worldMousePos)
    {
        //直观点的world到驻地面的点
        Vector3 groundPos = new Vector3(worldMousePos.x, 0, worldMousePos.z + MapEditorCameraController.GetOffZ(worldMousePos.y));
        // Returns null when the ground point hits no decoration.
        DecorationData dd = Framework.Singleton<MapEditorEnvironmentManager>.Instance.GetCurrentMouseChosenDecoration(groundPos);

        if (dd == null)//点击在空白地区或者其他物品上
        {
            CancelChosenCurrentDecoration();
        }
        else
        {
            // Clicking the already selected decoration returns early, without re-highlighting and
            // without raising the event.
            if (CurrentEditDecorationData == dd)
                return;

            if (CurrentEditDecorationData != null)
            {
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.CancelHighlightDecoration(CurrentEditDecorationData);
            }
            CurrentEditDecorationData = dd;
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.HighlightDecoration(dd);
        }

        // The event fires on both select and deselect; nothing is subscribed while the decoration
        // panel is hidden.
        EditDecorationChangeEvent?.Invoke();
    }

    /// <summary>
    /// The delta's y is added to WorldPosZ, so vertical input moves the decoration along the
    /// ground's z axis, and its z is ignored.
    /// </summary>
    public void TryChangeEditDeocrationPosition(Vector3 worldMouseDeltaPos)
    {
        if (CurrentEditDecorationData != null)
        {
            CurrentEditDecorationData.WorldPosX += worldMouseDeltaPos.x;
            CurrentEditDecorationData.WorldPosZ += worldMouseDeltaPos.y;

                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.ChangeDecorationPosition(CurrentEditDecorationData);
            // Called without a null check; the decoration panel subscribes while it is shown,
            // which is when its drag and arrow keys call this method.
            EditDecorationPosChangeEvent.Invoke();
        }
    }

    /// <summary>
    /// Removes the highlight and clears the selection without raising any event;
    /// TryChooseEditDecoration raises one after calling this.
    /// </summary>
    public void CancelChosenCurrentDecoration()
    {
        if (CurrentEditDecorationData != null)
        {
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.CancelHighlightDecoration(CurrentEditDecorationData);

            CurrentEditDecorationData = null;
        }
    }
    public void TryDeleteCurrentChosenDecoration()
    {
        if (CurrentEditDecorationData != null)
        {
                        // The scene object is recycled and the data removed before the selection
                        // is cleared, so every step still has the decoration at hand.
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.RecycleDeocration(CurrentEditDecorationData);
            CurrentMapData.DeleteDecoration(CurrentEditDecorationData);
            CancelChosenCurrentDecoration();
        }
    }

    /// <summary>
    /// The new decoration becomes the selection directly, and no change event is raised here.
    /// </summary>
    public void AddNewDecoration(string decoName, Vector3 worldGroundPos)//ground就是指装饰物的脚底
    {
        DecorationData dd = new DecorationData(decoName, worldGroundPos);
        CurrentMapData.AddNewDecoration(dd);
        CurrentEditDecorationData = dd;
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.AddNewDecoration(dd);
    }
    #endregion

    #region Building编辑
    /// <summary>
    /// Keyed by BuildingCode; Add throws an ArgumentException if BuildingData holds the same code
    /// twice.
    /// </summary>
    private Dictionary<string, BuildingData> allBuildingDatas;
    private Dictionary<string, FacilityUpgradeData> allFacilityUpgradeDatas;
    public void AddNewBuilding(int regionIndex, RegionBuildData buildData)
    {
        CurrentMapData.AddNewBuilding(regionIndex, buildData);
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.AddBuilding(buildData);
    }

    public void DeleteBuilding(int regionIndex, RegionBuildData buildData)
    {
        CurrentMapData.RemoveBuilding(regionIndex, buildData);
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.RemoveBuilding(buildData);
    }

    /// <summary>
    /// Changes the passed object in place, so every holder of that RegionBuildData sees the new
    /// coordinates before the scene is updated.
    /// </summary>
    public void ChangeBuildingPosition(RegionBuildData buildData, int refX, int refY)
    {
        buildData.RefPosX = refX;
        buildData.RefPosY = refY;

                Framework.Singleton<MapEditorEnvironmentManager>.Instance.ChangeBuildingPosition(buildData);
    }


    private void LoadBuildingData()
    {
        TextAsset builingDataJson = Resources.Load<TextAsset>("TextAsset/BuildingData");
        AllBuildingData allData = JsonUtility.FromJson<AllBuildingData>(builingDataJson.text);
        allBuildingDatas = new Dictionary<string, BuildingData>(allData.AllDatas.Count);
        for (int i = 0; i < allData.AllDatas.Count; i++)
        {
            allBuildingDatas.Add(allData.AllDatas[i].BuildingCode, allData.AllDatas[i]);
        }

        TextAsset facilityUpgradeDataJson = Resources.Load<TextAsset>("TextAsset/FacilityUpgradeData");
        AllFacilityUpgradeData fullData = JsonUtility.FromJson<AllFacilityUpgradeData>(facilityUpgradeDataJson.text);
        allFacilityUpgradeDatas = new Dictionary<string, FacilityUpgradeData>(allBuildingDatas.Count);
        for (int i = 0; i < fullData.AllDatas.Count; i++)
        {
            // When FacilityUpgradeData has several entries for one code, only the first is kept.
            if (!allFacilityUpgradeDatas.ContainsKey(fullData.AllDatas[i].BuildingCode))
            {
                allFacilityUpgradeDatas.Add(fullData.AllDatas[i].BuildingCode, fullData.AllDatas[i]);
            }
        }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown code; IsBuildingCodeLegal can check a
    /// code first.
    /// </summary>
    public BuildingData GetBuildingData(string buildingCode)
    {
        return allBuildingDatas[buildingCode];
    }

    public FacilityUpgradeData GetFacilityUpgradeData(string buildingCode)
    {
        return allFacilityUpgradeDatas[buildingCode];
    }
    public bool IsBuildingCodeLegal(string buildingCode)
    {
        return allBuildingDatas.ContainsKey(buildingCode);
    }
    #endregion

    #region 大地图区域刷
    /// <summary>
    /// 当前画笔
    /// </summary>
    public int CurrentRegionBrush
    {
        get;
        private set;
    }

    /// <summary>
    /// One unlock flag per region; region n uses element n - 1, so region 0 has none.
    /// </summary>
    public bool[] RegionsUnlocked = new bool[4];//地区解锁信息

    #region Mono回调
    #endregion
    #region 编辑器操作
    /// <param name="x">blockRefX</param>
    /// <param name="y">blockRefY</param>
    public void TryChangeBlockRegion(int x, int y)
    {
        if(x < 0 || x >= CurrentMapData.Width || y < 0 || y >= CurrentMapData.Height)
        {
            return;
        }    

        int index = CurrentMapData.Width * y + x;
        // Painting a cell that already has the brush's region does nothing, so holding the mouse
        // over one cell does not update the scene every frame.
        if (CurrentMapData.GetBlockRegion(index) != CurrentRegionBrush)
        {
            CurrentMapData.ChangeBlockRegion(index, CurrentRegionBrush);

                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.ChangeBlockRegion(new Vector2Int(x, y));
        }
    }

    /// <summary>
    /// Region 0 never renders; region 2 renders only when RegionsUnlocked[1] is true.
    /// </summary>
    public bool IsCurrentRegionCanRender(int blockIndex)
    {
        int regionIndex = GetBlockRegionIndex(blockIndex);
        return regionIndex > 0 && RegionsUnlocked[regionIndex - 1];
    }

    public int GetBlockRegionIndex(int blockIndex)
    {
        return CurrentMapData.AllBlockRegion[blockIndex];
    }
    #endregion


    public void SwitchRegionBrush(int regionIndex)//切换刷的区域
    {
        CurrentRegionBrush = regionIndex;
    }


    /// <summary>
    /// Index is 0–3; every block's region colour is repainted, since the unlock state decides what
    /// is shown.
    /// </summary>
    public void ChangeRegionUnlock(int index, bool value)
    {
        RegionsUnlocked[index] = value;
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.RepaintAllBlockRegion();
    }
    #endregion
}
