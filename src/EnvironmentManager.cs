using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 场景环境管理：地块、建筑、装饰物、预放置建筑与建筑编辑UI
/// Cells are 2.56 units square (as in BaseBuildingCtrl.SetPosition); a building's ref position is
/// its lower-left cell and its transform sits on that cell's corner.
/// </summary>
public class EnvironmentManager : Singleton<EnvironmentManager>
{
    public const float BlockSize = 2.56f;

    private Transform blockRoot;
    private Transform buildingRoot;
    private Transform decorationRoot;

    private Dictionary<Vector2Int, BlockCtrl> allBlocks = new Dictionary<Vector2Int, BlockCtrl>();

    private Dictionary<DecorationData, SpriteRenderer> allDecorations = new Dictionary<DecorationData, SpriteRenderer>();

    /// <summary>
    /// Placed buildings by building code, then by ref position.
    /// </summary>
    private Dictionary<string, Dictionary<Vector2Int, BaseBuildingCtrl>> allBuildings = new Dictionary<string, Dictionary<Vector2Int, BaseBuildingCtrl>>();

    private BuildingEditUI buildingEditUI;

    /// <summary>
    /// 预放置建筑
    /// </summary>
    public BaseBuildingCtrl HintBuildingCtrl { get; private set; }

    /// <summary>
    /// One ghost per building code, kept apart from the placed buildings and hidden between uses.
    /// </summary>
    private Dictionary<string, BaseBuildingCtrl> allHintBuildings = new Dictionary<string, BaseBuildingCtrl>();

    private bool isNight;

    #region Static Tools

    /// <summary>
    /// World ground point (x, z) to the cell whose corner is nearest, the inverse of
    /// RefPosToWorldPosition.
    /// </summary>
    public static Vector2Int CalculateBuildingPlaceRef(Vector2 worldXZ)
    {
        return new Vector2Int(Mathf.RoundToInt(worldXZ.x / BlockSize), Mathf.RoundToInt(worldXZ.y / BlockSize));
    }

    /// <summary>
    /// Corner of the cell, where a building with this ref position stands.
    /// </summary>
    public static Vector3 RefPosToWorldPosition(Vector2Int refPos)
    {
        return new Vector3(refPos.x * BlockSize, 0, refPos.y * BlockSize);
    }

    /// <summary>
    /// Nearer objects (smaller z) draw on top, as in the map editor: z 10.7 gives 80.
    /// </summary>
    public static int GetSortingOrderByWorldPosZ(float z)
    {
        return 90 - (int)z;
    }

    #endregion

    public void Init()
    {
        blockRoot = new GameObject("Block").transform;
        blockRoot.SetParent(transform);
        buildingRoot = new GameObject("Building").transform;
        buildingRoot.SetParent(transform);
        decorationRoot = new GameObject("Decoration").transform;
        decorationRoot.SetParent(transform);

        buildingEditUI = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("BuildingEditUI", "Prefabs/WorldUI", Singleton<WorldUIManager>.Instance.transform, true)
            .GetComponent<BuildingEditUI>();
        buildingEditUI.gameObject.SetActive(false);

        Singleton<NavMeshBaker>.Instance.Init();
    }

    #region 地块

    /// <summary>
    /// One block per map cell, centred in it, one row per frame; the hints stay hidden until
    /// ShowBlocks.
    /// </summary>
    public IEnumerator LoadAllBlocks()
    {
        MapData mapData = DataManager.Instance.MapData;
        MapSave mapSave = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        for (int h = 0; h < mapData.Height; h++)
        {
            for (int w = 0; w < mapData.Width; w++)
            {
                Vector2Int refPos = new Vector2Int(w, h);
                BlockCtrl blockCtrl = Singleton<FactoryManager>.Instance.BlockFactory.GetInstance(blockRoot);
                blockCtrl.transform.position = new Vector3((w + 0.5f) * BlockSize, 0, (h + 0.5f) * BlockSize);
                allBlocks[refPos] = blockCtrl;

                // One of eight grass sprites, 1..8, as in the map editor.
                blockCtrl.SetBlockRandomGlass(SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset("草_" + UnityEngine.Random.Range(1, 9), "Sprites/Glass"));
                blockCtrl.LoadBlockRegion(mapSave, refPos);
                blockCtrl.HideBlockHint();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shows every block hint, each styled from the map's current buildable state.
    /// </summary>
    public void ShowBlocks()
    {
        MapSave mapSave = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        foreach (var item in allBlocks)
        {
            if (mapSave.IsBlockBuildable(item.Key.x + item.Key.y * mapSave.Width))
            {
                item.Value.ShowBuildableStyle();
            }
            else
            {
                item.Value.ShowOccupiedStyle();
            }
            item.Value.ShowBlockHint();
        }
    }

    public void HideBlocks()
    {
        foreach (var item in allBlocks)
        {
            item.Value.HideBlockHint();
        }
    }

    public void UpdateBlockBuildableStyle(Vector2Int blockPos)
    {
        allBlocks[blockPos].ShowBuildableStyle();
    }

    public void UpdateBlockOccupiedStyle(Vector2Int blockPos)
    {
        allBlocks[blockPos].ShowOccupiedStyle();
    }

    public void UpdateBlockPlaceLegalStyle(Vector2Int blockPos)
    {
        allBlocks[blockPos].ShowPlaceLegalStyle();
    }

    public void UpdateBlockPlaceIllegalStyle(Vector2Int blockPos)
    {
        allBlocks[blockPos].ShowPlaceIllegalStyle();
    }

    #endregion

    #region 装饰物

    public void AddDecoration(DecorationData decorationData)
    {
        SpriteRenderer decoRenderer = Singleton<FactoryManager>.Instance.DecorationFactory.GetInstance(decorationRoot, decorationData);
        decoRenderer.transform.position = new Vector3(decorationData.WorldPosX, 0, decorationData.WorldPosZ);
        decoRenderer.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(decorationData.DecorationName, "Sprites/Decoration");
        decoRenderer.sortingOrder = GetSortingOrderByWorldPosZ(decorationData.WorldPosZ);
        allDecorations[decorationData] = decoRenderer;
    }

    /// <summary>
    /// After a region is unlocked: every block's region edge follows the new unlocked area, and the region's
    /// decorations go unless KeepWhenUnlockRegion (as EnvironmentView.LoadAllDecoration leaves them out at load).
    /// </summary>
    public void OnRegionUnlocked(int regionIndex)
    {
        MapSave mapSave = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        foreach (var block in allBlocks)
        {
            block.Value.LoadBlockRegion(mapSave, block.Key);
        }
        foreach (var decoration in new List<DecorationData>(allDecorations.Keys))
        {
            if (decoration.RegionIndex == regionIndex && !decoration.isRuins && !decoration.KeepWhenUnlockRegion)
            {
                Singleton<FactoryManager>.Instance.DecorationFactory.RecycleInstance(allDecorations[decoration]);
                allDecorations.Remove(decoration);
            }
        }
    }

    #endregion

    #region 建筑

    /// <summary>
    /// Places the building at refPos and registers its navigation boxes; the caller sets its
    /// stage and level, and rebuilds the navigation mesh.
    /// </summary>
    public BaseBuildingCtrl AddNewBuilding(BuildingPlaceSaveData buildingPlaceSaveData, Vector2Int refPos)
    {
        BaseBuildingCtrl buildingCtrl = Singleton<FactoryManager>.Instance.BuildingFactory.GetInstance(buildingPlaceSaveData.BuildingCode, buildingRoot);
        buildingCtrl.SetPosition(refPos);
        if (isNight)
        {
            buildingCtrl.SetNight();
        }
        else
        {
            buildingCtrl.SetDay();
        }
        buildingCtrl.OnPlaceToMap();
        Singleton<NavMeshBaker>.Instance.AddNavMeshBuildSource(buildingCtrl.NavMeshBuildingData, false);

        if (!allBuildings.TryGetValue(buildingPlaceSaveData.BuildingCode, out var buildings))
        {
            buildings = new Dictionary<Vector2Int, BaseBuildingCtrl>();
            allBuildings.Add(buildingPlaceSaveData.BuildingCode, buildings);
        }
        buildings.Add(refPos, buildingCtrl);
        return buildingCtrl;
    }

    public BaseBuildingCtrl AddBuildingFromInventory(BuildingPlaceSaveData buildingPlaceSaveData, BuildingData buildingData, Vector2Int refPos)
    {
        return AddNewBuilding(buildingPlaceSaveData, refPos);
    }

    /// <summary>
    /// Null when no building with this code stands at refPos.
    /// </summary>
    public BaseBuildingCtrl GetBuildingCtrl(string buildingCode, Vector2Int refPos)
    {
        if (allBuildings.TryGetValue(buildingCode, out var buildings) && buildings.TryGetValue(refPos, out BaseBuildingCtrl buildingCtrl))
        {
            return buildingCtrl;
        }

        return null;
    }

    public void RemoveBuilding(string buildingCode, Vector2Int refPos)
    {
        BaseBuildingCtrl buildingCtrl = allBuildings[buildingCode][refPos];
        allBuildings[buildingCode].Remove(refPos);
        Singleton<NavMeshBaker>.Instance.RemoveNavMeshBuildSource(buildingCtrl.NavMeshBuildingData, false);
        buildingCtrl.Recycle();
        Singleton<FactoryManager>.Instance.BuildingFactory.RecycleInstance(buildingCtrl, buildingCode);
    }

    /// <summary>
    /// The building has already been moved; only its key changes here.
    /// </summary>
    public void OnBuildingChangeLayout(string buildingCode, Vector2Int preRefPos, Vector2Int currentRefPos)
    {
        var buildings = allBuildings[buildingCode];
        BaseBuildingCtrl buildingCtrl = buildings[preRefPos];
        buildings.Remove(preRefPos);
        buildings.Add(currentRefPos, buildingCtrl);
    }

    public void PauseFacilityAnimation(string buildingCode, Vector2Int refPos)
    {
        GetBuildingCtrl(buildingCode, refPos).PauseAllAnimation();
    }

    public void ResumeFacilityAnimation(string buildingCode, Vector2Int refPos)
    {
        GetBuildingCtrl(buildingCode, refPos).ResumeAllAnimation();
    }

    #endregion

    #region 预放置建筑

    /// <summary>
    /// The ghost is an instance of the building's own prefab, so it is hit by the same raycasts.
    /// </summary>
    public void ShowHintBuilding(BuildingData buildingData)
    {
        if (!allHintBuildings.TryGetValue(buildingData.BuildingCode, out BaseBuildingCtrl hintBuilding))
        {
            hintBuilding = Singleton<FactoryManager>.Instance.BuildingFactory.GetInstance(buildingData.BuildingCode, buildingRoot);
            allHintBuildings.Add(buildingData.BuildingCode, hintBuilding);
        }
        hintBuilding.gameObject.SetActive(true);
        HintBuildingCtrl = hintBuilding;
    }

    public void ShowHintBuildingPosition(Vector2Int refPos)
    {
        HintBuildingCtrl.SetPosition(refPos);
    }

    /// <summary>
    /// Moves the ghost freely by the ground delta and returns where it now stands.
    /// </summary>
    public Vector3 MoveHintHuildingPosition(Vector3 moveDelta)
    {
        HintBuildingCtrl.transform.position += moveDelta;
        return HintBuildingCtrl.transform.position;
    }

    /// <summary>
    /// The last ghost stays as HintBuildingCtrl, hidden, so it is no longer hit by raycasts.
    /// </summary>
    public void HideHintBuilding()
    {
        HintBuildingCtrl.gameObject.SetActive(false);
    }

    #endregion

    #region 建筑编辑UI

    /// <summary>
    /// Follows the ghost building.
    /// </summary>
    public void ShowBuildingEditUI(Action confirmAction, Action cancelAction, Vector3 offset)
    {
        buildingEditUI.ShowUI(confirmAction, cancelAction, HintBuildingCtrl.transform, offset);
    }

    public void ShowBuildingEditUI(Transform followTarget, Action confirmAction, Action cancelAction, Vector3 offset)
    {
        buildingEditUI.ShowUI(confirmAction, cancelAction, followTarget, offset);
    }

    public void HideBuildingEditUI()
    {
        buildingEditUI.HideUI();
    }

    public void SetBuildingEditUIConfirmBtnInteracitve(bool isInteractive)
    {
        buildingEditUI.SetConfirmBtnInteractive(isInteractive);
    }

    public Button GetBuildingEditConfirmBtn()
    {
        return buildingEditUI.ConfirmBtn;
    }

    #endregion

    #region 昼夜

    public void SetDay()
    {
        isNight = false;
        foreach (var item in allBlocks)
        {
            item.Value.SetDay();
        }
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SetDay();
        }
    }

    public void SetNight()
    {
        isNight = true;
        foreach (var item in allBlocks)
        {
            item.Value.SetNight();
        }
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SetNight();
        }
    }

    /// <summary>
    /// Same as SetDay, spread over two frames: blocks first, then buildings.
    /// </summary>
    public IEnumerator SetDay_IE()
    {
        isNight = false;
        foreach (var item in allBlocks)
        {
            item.Value.SetDay();
        }
        yield return null;
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SetDay();
        }
    }

    public IEnumerator SetNight_IE()
    {
        isNight = true;
        foreach (var item in allBlocks)
        {
            item.Value.SetNight();
        }
        yield return null;
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SetNight();
        }
    }

    public void SwitchToDay()
    {
        isNight = false;
        foreach (var item in allBlocks)
        {
            item.Value.SwitchToDay();
        }
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SwitchToDay();
        }
    }

    public void SwitchToNight()
    {
        isNight = true;
        foreach (var item in allBlocks)
        {
            item.Value.SwitchToNight();
        }
        foreach (var buildingCtrl in GetAllBuildings())
        {
            buildingCtrl.SwitchToNight();
        }
    }

    private IEnumerable<BaseBuildingCtrl> GetAllBuildings()
    {
        foreach (var buildings in allBuildings)
        {
            foreach (var item in buildings.Value)
            {
                yield return item.Value;
            }
        }
    }

    #endregion
}
