/*
 * Coordinates the map. Owns the environment model and view, and creates and registers BuildSystem
 * in its constructors, which OnStopSystem unregisters. A three-state machine (normal, edit layout,
 * add building) receives per-frame updates, clicks and camera queries through currentStatus.
 * Building lifecycle calls such as completion, region unlock, recycling, relayout and upgrade
 * update the model and view and then notify the player, production and rabbit systems,
 * EnvironmentManager and the SDK. The loading coroutines only delegate to the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using FSM;
using FSM.EnvironmentSystemStatus;
using UnityEngine;

public class EnvironmentSystem : SystemBase, Framework.FSM.IFSM
{
    private EnvironmentModel _environmentModel;
    private EnvironmentView _environmentView;

    /// <summary>
    /// This is null until OnStartSystem. FSMUpdate tolerates null, but IsCameraCanMove and
    /// OnClickBuilding dereference it, so they require the system to have started.
    /// </summary>
    private EnvironmentSystemStatus currentStatus;

    /// <summary>
    /// These statics are shared and are recreated by InitStatus on every start, each bound to the
    /// current instance.
    /// </summary>
    public static NormalStatus NormalStatus;
    public static EditLayoutStatus EditLayoutStatus;
    public static AddBuildingStatus AddBuildingStatus;
    
    public event Action<BuildingPlaceSaveData> UpgradeFacilityLevelEvent;


    public EnvironmentSystem()
    {
        _environmentModel = new EnvironmentModel();
        _environmentView = new EnvironmentView();
        CALRENOFrame.Instance.Model.RegistModel(_environmentModel);
        CALRENOFrame.Instance.View.RegistView(_environmentView);
        // BuildSystem is registered here, so it exists alongside this system, and it calls back
        // into this system through GetSystem.
        CALRENOFrame.Instance.System.RegistSystem(new BuildSystem());
    }

    public EnvironmentSystem(Save save)
    {
        _environmentModel = new EnvironmentModel(save);
        _environmentView = new EnvironmentView();
        CALRENOFrame.Instance.Model.RegistModel(_environmentModel);
        CALRENOFrame.Instance.View.RegistView(_environmentView);
        CALRENOFrame.Instance.System.RegistSystem(new BuildSystem(save));
    }
    
    public override SystemFlag SystemFlag => SystemFlag.Environment;

    protected override void OnUpdate(float deltaTime)
    { 
        FSMUpdate(deltaTime);
    }

    protected override void OnStartSystem() 
    { 
        // InitStatus must run before SwitchStatus(NormalStatus), because the static statuses are
        // null until then.
        Singleton<EnvironmentManager>.Instance.Init();
        InitStatus();
        SwitchStatus(NormalStatus);
    }

    protected override void OnStopSystem() 
    {
        CALRENOFrame.Instance.System.UnregistSystem(SystemFlag.Build);
    }

    #region Function

    #region Create

    public IEnumerator LoadAllBuildings()
    {
        yield return _environmentView.LoadAllBuilding();
    }
    
    public IEnumerator LoadAllDecorations()
    {
        yield return _environmentView.LoadAllDecoration();
    }
    
    public IEnumerator LoadAllRuinDecorations()
    {
        yield return _environmentView.LoadAllRuinDecorations();
    }
    
    public IEnumerator LoadAllBlocks()
    {
        yield return _environmentView.LoadAllBlocks();
    }
    
    #endregion

    #region Day Night相关

    /// <summary>
    /// 初始化时调一次，保证设置为和Model相同的 Day or Night （从此之后都由 DayNightSystem 调）
    /// </summary>
    public IEnumerator SetAllEnvironmentDayNight_IE()
    {
        // This runs once at load. After that, DayNightSystem drives the switches.
        DayNightModel dayNightModel = CALRENOFrame.Instance.Model.GetModel<DayNightModel>(ModelFlag.DayNight);
        if (dayNightModel.IsDay)
        {
            yield return _environmentView.SetDay_IE();
        }
        else
        {
            yield return _environmentView.SetNight_IE();
        }
    }

    #endregion

    #region NavMesh

    public void ReCalculateNavMesh()
    {
        Singleton<NavMeshBaker>.Instance.ReCalculateNavMesh();
    }
    
    public IEnumerator ReCalculateNavMesh_IE()
    {
        yield return Singleton<NavMeshBaker>.Instance.ReCalculateNavMesh_IE();
    }

    #endregion
    
    #region 编辑布局
    
    /// <summary>
    /// 进入布局 （允许拖拽建筑）
    /// </summary>
    public void StartEditLayout()
    {
        // The local state is switched before Game's global status.
        SwitchStatus(EditLayoutStatus);
        Game.Instance.SwitchStatus(new FSM.GameStatus.EditLayoutStatus(Game.Instance));
    }

    /// <summary>
    /// 退出布局 （不允许拖拽建筑）
    /// </summary>
    public void EndEditLayout()
    {
        // This restores the main UI, returns both state machines to normal and rebakes the nav
        // mesh, because buildings may have moved.
        UIManager.Instance.HideView("EditLayoutUI");
        UIManager.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
        UIManager.Instance.ShowView<MainTopUI>("MainTopUI", "Tips");
        SwitchStatus(NormalStatus);
        Game.Instance.SwitchStatus(new FSM.GameStatus.NormalStatus(Game.Instance));
        Singleton<NavMeshBaker>.Instance.ReCalculateNavMesh();
    }
    
    #endregion

    #region 改变布局

    public void OnConfirmChangeBuildingLayout(Vector2Int preRefPos, Vector2Int finalRefPos, BaseBuildingCtrl buildingCtrl, BuildingData buildingData)
    {
        buildingCtrl.SetPosition(finalRefPos);
        // The new blocks are marked occupied before the model records the move. Player,
        // EnvironmentManager and world UI are then told of both positions.
        _environmentModel.AddBuildingOccupiedBlock(finalRefPos, buildingData);
        _environmentModel.ChangeBuildingLayout(preRefPos, finalRefPos);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnBuildingChangeLayout(preRefPos, finalRefPos);
        Singleton<EnvironmentManager>.Instance.OnBuildingChangeLayout(buildingData.BuildingCode, preRefPos, finalRefPos);
        Singleton<WorldUIManager>.Instance.VarifyLackMatBubbleUIPositionWhenChangeLayout(buildingCtrl);
    }

    #endregion

    public void RecycleCurrentChosenBuilding()
    {
        ((EditLayoutStatus) currentStatus).OnCurrentBuildingRecycled(out BuildingData recycledBuildingData,
            out Vector2Int recycledBuildingRefPos);
            
        _environmentView.RecycleBuilding(recycledBuildingRefPos, recycledBuildingData.BuildingCode);
        // RemoveBuilding returns the placement record, which is passed on to player, production,
        // rabbit and the SDK.
        BuildingPlaceSaveData buildingPlaceSaveData = _environmentModel.RemoveBuilding(recycledBuildingRefPos, recycledBuildingData);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnBuildingBeRecycled(buildingPlaceSaveData, recycledBuildingRefPos);
        CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).OnBuildingRemoveFromMap(buildingPlaceSaveData);
        CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).OnFacilityBeRemoved(buildingPlaceSaveData);
        SDKManager.Instance.RabbitLayoutSelectRecovery(buildingPlaceSaveData);
    }

    public void TryPlaceBuildingFromInventory(BuildingPlaceSaveData buildingPlaceSaveData)
    {
        ((EditLayoutStatus) currentStatus).StartPlaceBuildingFromInventory(buildingPlaceSaveData);
    }
    
    public void TryBuildNewBuilding(BuildingData buildingData)
    {
        // buildingData reaches AddBuildingStatus.OnEnter through the params args.
        SwitchStatus(AddBuildingStatus, buildingData);
        Game.Instance.SwitchStatus(new FSM.GameStatus.AddBuildingStatus(Game.Instance));
    }
    
    
    public void EndAddNewBuilding()
    {
        // Unlike EndEditLayout, nothing is hidden here and no nav mesh rebake happens.
        UIManager.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
        UIManager.Instance.ShowView<MainTopUI>("MainTopUI", "Tips");
        SwitchStatus(NormalStatus);
        Game.Instance.SwitchStatus(new FSM.GameStatus.NormalStatus(Game.Instance));
    }
    

    #endregion

    #region 解锁区域

    /// <summary>
    /// 解锁下一个区域（还有未解锁的区域时）：该区域的格子按表开放（同 MapSave.CreateDefaultMapSave 开放第一个区域），
    /// 放置该区域的初始建筑（最基础形态），地块和装饰物随之更新，并存档
    /// </summary>
    public void UnlockNextRegion()
    {
        MapData mapData = DataManager.Instance.MapData;
        MapSave mapSave = _environmentModel.MapSave;
        // UnlockMaxRegionIndex counts unlocked regions. Once it reaches AllRegions.Count, nothing
        // more is unlocked.
        if (mapSave.UnlockMaxRegionIndex >= mapData.AllRegions.Count)
        {
            return;
        }
        mapSave.UnlockMaxRegionIndex++;
        for (int i = 0; i < mapData.AllBlockRegion.Length; i++)
        {
            // Only blocks tagged with the newly unlocked region number get their status copied
            // from the table.
            if (mapData.AllBlockRegion[i] == mapSave.UnlockMaxRegionIndex)
            {
                mapSave.AllBlockStatus[i] = mapData.AllBlockStat[i];
            }
        }
        // Region numbers are one-based here. For example, with 1 region unlocked the index becomes
        // 2, blocks tagged 2 open, and buildings come from AllRegions[1].
        var allBuildings = mapData.AllRegions[mapSave.UnlockMaxRegionIndex - 1].AllRegionBuildings;
        for (int i = 0; i < allBuildings.Count; i++)
        {
            BuildingData buildingData = DataManager.Instance.GetBuildingData(allBuildings[i].BuildingCode);
            Vector2Int refPos = new Vector2Int(allBuildings[i].RefPosX, allBuildings[i].RefPosY);
            BuildingPlaceSaveData buildingPlaceData = new BuildingPlaceSaveData(buildingData.BuildingCode, 1, buildingData.ProductCode, 1);
            // Initial buildings go into the model through the inventory path. They then get the
            // same view, production and player setup as completed builds, plus rabbits.
            _environmentModel.AddBuildingFromInventory(refPos, buildingPlaceData, buildingData);
            OnNewBuildingPlaced(buildingPlaceData, buildingData, refPos);
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).AddRabbitForFacility(buildingPlaceData, false, true, true);
        }
        // Manager notification, nav mesh rebake and save happen once, after all the region's
        // buildings are added.
        Singleton<EnvironmentManager>.Instance.OnRegionUnlocked(mapSave.UnlockMaxRegionIndex);
        ReCalculateNavMesh();
        GameSave.SaveGame();
    }

    #endregion

    #region Expose 提供给子类用的函数

    /// <summary>
    /// 当正在布局时，操作 “预放置建筑”
    /// </summary>
    public Vector2Int OnHintBuildingUpdate(Vector2Int preRefPos, Vector3 currentPosition, int[] placeData)
    {
        // The world x and z give the reference cell. The caller passes the returned value back as
        // preRefPos next time.
        Vector2Int currentRefPos = EnvironmentManager.CalculateBuildingPlaceRef(new Vector2(currentPosition.x, currentPosition.z)); 
        // Block styles are repainted only when the cell changes. For example, moving from (3,4) to
        // (4,4) restores the old footprint first and then marks the new one.
        if (preRefPos != currentRefPos)
        {
            //将 “预选 Block” 还原
            RecoverPreBlockWhenPlacingBuilding(preRefPos, placeData);
            //修改 “预选 Block”
            ProcessBlockWhenPlacingBuilding(currentRefPos, placeData);
        }

        return currentRefPos;
    }

    public void OnBuildConstructOver(BuildSaveData saveData)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(saveData.BuildingCode);
        // The position is decoded from the index saved at construction start, so the building
        // lands there only when it completes.
        Vector2Int refPos = _environmentModel.GetRefPos(saveData.BuildRefPosIndex);
        BuildingPlaceSaveData buildingPlaceData = _environmentModel.AddNewBuilding(refPos, buildingData, saveData.PlaceTime);
        OnNewBuildingPlaced(buildingPlaceData, buildingData, refPos);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnBuildingConstructOver(saveData.BuildingCode);
        CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).AddRabbitForFacility(buildingPlaceData, false, true, true);
    }

    /// <summary>
    /// 新建筑（建造完成、解锁区域的初始建筑）已加入地图数据后：显示在场景中（最基础形态），并加入生产和玩家数据
    /// </summary>
    private void OnNewBuildingPlaced(BuildingPlaceSaveData buildingPlaceData, BuildingData buildingData, Vector2Int refPos)
    {
        BaseBuildingCtrl buildingCtrl = _environmentView.AddNewBuilding(buildingPlaceData, refPos);
        
        // Upgrade data for level 0 supplies the starting stage for the new building's view.
        buildingCtrl.OnFacilityUpgrade(DataManager.Instance.GetFacilityUpgradeData(buildingPlaceData.BuildingCode, buildingPlaceData.PlaceTime, 0).BuildingStage, 1);

        //设施自带内容初始
        if (buildingData.BuildingType == BuildingType.ProductionFacility)
        {
            ((UsualProductionalFacility)buildingCtrl).OnFacilityChangeFormula(buildingPlaceData.ProductCode);
        }
        // Production and player are told only after the view object exists and, for production
        // facilities, its formula is set.
        CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).OnBuildingAddToMap(buildingPlaceData, false);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnBuildingPlaced(refPos, buildingData);
    }

    public void UpgradeFacilityLevel(BuildingPlaceSaveData buildingData, Action updateUIAction)
    {
        // Both the BuildingLevel - 1 and BuildingLevel entries are read before the model changes.
        // The coin cost comes from the lower entry.
        FacilityUpgradeData lastLevelData =
            DataManager.Instance.GetFacilityUpgradeData(buildingData.BuildingCode, buildingData.PlaceTime, buildingData.BuildingLevel - 1);
        FacilityUpgradeData nowLevelData =
            DataManager.Instance.GetFacilityUpgradeData(buildingData.BuildingCode, buildingData.PlaceTime, buildingData.BuildingLevel);
        
        //运算，改变数据
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ConsumeCoin(lastLevelData.CoinConsume.Value, "设施升级");
        _environmentModel.OnFacilityUpgrade(buildingData);
        //设施容量改变后，让 Map里的设施补满
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnBuildingUpgrade();
        
        //如果兔子数量改变，需要修改
        if (nowLevelData.FacilityRabAmount > lastLevelData.FacilityRabAmount)
        {
            // Only increases are acted on. For example, FacilityRabAmount going from 2 to 4 adds 2
            // rabbits, while a decrease does nothing.
            int addAmount = nowLevelData.FacilityRabAmount - lastLevelData.FacilityRabAmount;
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit)
                .AddRabbitForFacility(buildingData, addAmount, true);
        }
        
        //如果搬运兔容量改变
        if (nowLevelData.RabbitCarryAmount > lastLevelData.RabbitCarryAmount)
        {
            // The new carry amount is set as an absolute value, not a difference.
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit)
                .SetFacilityRabbitCarryAmount(buildingData, nowLevelData.RabbitCarryAmount);
        }
        
        //界面改变
        _environmentView.OnFacilityUpgrade(buildingData);
        // This is invoked without a null check, so callers must pass a non-null action.
        updateUIAction.Invoke();
        
        
        //SDK
        SDKManager.Instance.RabbitFacilityLevelUP(buildingData);
        

        // The event is raised last, after the data, view, UI and SDK have all been updated.
        UpgradeFacilityLevelEvent?.Invoke(buildingData);
    }
    #endregion
    
    #region Tools

    
    /// <summary>
	/// 处理布局时的AStarBlock样式
	/// </summary>
	/// <param name="startPos">左下角的块</param>
	public void ProcessBlockWhenPlacingBuilding(Vector2Int startPos, int[] placeData)
	{
		MapSave mapSave = _environmentModel.MapSave;
		EnvironmentView environmentView = _environmentView;
		// placeData[0] and placeData[1] are the footprint's width and height in blocks. For
		// example, start (2,3) with {2,2} and Width 10 visits indices 32, 42, 33 and 43.
		for (int x = 0; x < placeData[0]; x ++)
	    {
		    for (int y = 0; y < placeData[1]; y ++)
		    {
			    Vector2Int currentBlockPos = new Vector2Int(startPos.x + x, startPos.y + y);
				int currentBlockIndex = currentBlockPos.x + currentBlockPos.y * mapSave.Width; 
				if (mapSave.IsBlockBuildable(currentBlockIndex))
				{
					// Each block is painted legal or illegal by IsBlockBuildable, not by whether
					// the whole footprint fits.
					environmentView.UpdateBlockPlaceLegalStyle(currentBlockPos);
				}
				else
				{
					environmentView.UpdateBlockPlaceIllegalStyle(currentBlockPos);
				}
		    }
	    }
	}

	/// <summary>
	/// Walks the same footprint as ProcessBlockWhenPlacingBuilding and paints each block back to
	/// its buildable or occupied style.
	/// </summary>
	public void RecoverPreBlockWhenPlacingBuilding(Vector2Int prePos, int[] placeData)
	{
		MapSave mapSave = _environmentModel.MapSave;
		EnvironmentView environmentView = _environmentView;
		for (int x = 0; x < placeData[0]; x ++)
	    {
		    for (int y = 0; y < placeData[1]; y ++)
		    {
			    Vector2Int currentBlockPos = new Vector2Int(prePos.x + x, prePos.y + y);
				int currentBlockIndex = currentBlockPos.x + currentBlockPos.y * mapSave.Width; 
				if (mapSave.IsBlockBuildable(currentBlockIndex))
				{
					environmentView.UpdateBlockBuildableStyle(currentBlockPos);
				}
				else
				{
					environmentView.UpdateBlockOccupiedStyle(currentBlockPos);
				}
		    }
	    }
	}
    
    #endregion
    
    #region FSM

    public bool IsCameraCanMove()
    {
        return currentStatus.IsCameraCanMove();
    }

    private void InitStatus()
    {
        EnvironmentSystem.NormalStatus = new NormalStatus(this);
        EnvironmentSystem.EditLayoutStatus = new EditLayoutStatus(this);
        EnvironmentSystem.AddBuildingStatus = new AddBuildingStatus(this);
    }

    public void FSMUpdate(float deltaTime)
    {
        currentStatus?.Update(deltaTime);
    }

    public void SwitchStatus(Framework.FSM.Status status, params object[] args)
    {
        // The old state exits before the new one enters. The cast throws for any status that is
        // not an EnvironmentSystemStatus.
        currentStatus?.OnExit();
        currentStatus = (EnvironmentSystemStatus)status;
        currentStatus?.OnEnter(args);
    }

    

    public void OnClickBuilding(BaseBuildingCtrl buildingCtrl)
    {
        currentStatus.OnClickBuilding(buildingCtrl);
    }

    #endregion
}
