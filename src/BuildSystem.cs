/*
 * Runs facility construction from start to finish. A construction start counts the copies of that
 * facility already on the map, in the inventory and under construction, which picks its cost and
 * time entry. Each frame the model's timers advance, and any finished records go to
 * BuildConstructOver. That method updates the view, the model and the EnvironmentSystem, raises an
 * event per record and rebakes the nav mesh once. A build whose time is zero or less skips the
 * timer and goes straight through the same completion path. The model and view are created and
 * registered in the constructor, so other code can look them up by flag.
 */
using System;
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using Model;
using UnityEngine;
using View;

/// <summary>
/// 建造系统。简单来说就是什么时候能够建造，其他交给环境系统
/// </summary>
public class BuildSystem : SystemBase
{
    /// <summary>
    /// Owned by this system and registered in the constructors. Later lookups such as
    /// GetModel&lt;EnvironmentModel&gt;(ModelFlag.Environment) elsewhere depend on that
    /// registration.
    /// </summary>
    private BuildModel _buildModel;
    private BuildView _buildView;

    public override SystemFlag SystemFlag => SystemFlag.Build;

    
    /// <summary>
    /// Both events carry the BuildingCode. For an instant build, BuildConstructOver runs before the
    /// start event, so listeners see "construct over" first and "start construct" second.
    /// </summary>
    public event Action<string> OnBuildingConstructOverEvent; //当设施建造完成时
    public event Action<string> OnBuildingStartConstructEvent; //当设施开始建造时


    public BuildSystem()
    {
        _buildModel = new BuildModel();
        _buildView = new BuildView();
        CALRENOFrame.Instance.Model.RegistModel(_buildModel);
        CALRENOFrame.Instance.View.RegistView(_buildView);
    }

    /// <summary>
    /// Used when loading a save. The only difference from the default constructor is that the model
    /// is rebuilt from the save.
    /// </summary>
    public BuildSystem(Save save)
    {
        _buildModel = new BuildModel(save);
        _buildView = new BuildView();
        CALRENOFrame.Instance.Model.RegistModel(_buildModel);
        CALRENOFrame.Instance.View.RegistView(_buildView);
    }

    protected override void OnUpdate(float deltaTime)
    {
        // Time is advanced before the completed list is read, so a build that finishes during this
        // frame is handled in the same frame.
        _buildModel.UpdateTime(deltaTime);
        //处理建造完成了的设施
        List<BuildSaveData> constructOverBuildings = _buildModel.GetAllBuildCompleteBuilding();
        // Skipping an empty list matters because BuildConstructOver always rebakes the nav mesh,
        // which would otherwise run every frame.
        if (constructOverBuildings.Count > 0)
        {
            BuildConstructOver(constructOverBuildings);
        }
    }

    protected override void OnStartSystem() 
    {
        _buildView.LoadAllBuilding();
    }
    

    protected override void OnStopSystem()
    {
        
    }

    #region SystemFunction

    /// <summary>
    /// 开始建造一个建筑
    ///
    ///这个引用点的设计会遇到一个问题，就是在 “设施建造完成” 时，是否要修改保存的 refPos ？目前是更改的。
    ///即：采用的方案为：设施可任意点击位置发起建造，但实际上不会占用参考位置，而是当设施建造完时，才设置实际位置
    /// </summary>
    /// <param name="buildingData">要建造的建筑的静态数据</param>
    /// <param name="refPos">参考位置（一般为左上角那个Block起码）</param>
    public void StartBuildConstruct(BuildingData buildingData, Vector2Int refPos)
    {
        MapSave mapSave = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
        // Row-major cell index. For example, with Width 20 and refPos (3,2) the index is 3 + 2*20
        // = 43. The build record keeps this index, not the position.
        int refIndex = refPos.x + refPos.y * mapSave.Width;

        //计算该建筑是第几个(Models/BaseBuildingBuildingModel中有对 “一个建筑只允许有一个建筑数据类” 的解释)
        /*
         * 这里的计算需要注意几点：
         * 1. 如何计算下一个该设施是第几个？
         *    应该统计包括：背包里的 && 已建造完成 && 未建造完成（包含正在建造和匹配未建造 ）
         *    
         * 3. 虽然感觉可以把这个东西拆成三个方法，因为加入到 EnvironmentModel 里不知道为什么很怪
         *    但是为方便之后的修改，最好放一起
         */
        int placedAmount = mapSave.GetSameBuildingAmount(buildingData.BuildingCode); //地图上的
        int amountInInventory = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetBuildingAmountInInventory(buildingData.BuildingCode); //在玩家的背包里
        int underConstructionAmount = _buildModel.GetSpecificUnderConstructionBuildingAmount(buildingData.BuildingCode); //凡是进入匹配的都算
        // For example, 2 placed, 1 in the inventory and 1 under construction give 4. Data is
        // looked up with 4, and the model receives 5 as this copy's number.
        int indexInSameBuildingCollection = placedAmount + amountInInventory + underConstructionAmount;

        //获得该建筑 “该设施第n个” 的建造信息（消耗和时间）
        FacilityBuildData facilityBuildData = DataManager.Instance.GetFacilityBuildData(buildingData.BuildingCode, indexInSameBuildingCollection);
        
        //该接口对SM和View的函数都进行了封装
        BuildSaveData buildSaveData = _buildModel.StartBuildConstruct(buildingData, facilityBuildData, refIndex, indexInSameBuildingCollection + 1);
        
        //建造时间不大于 0 时建造一次性完成
        if (facilityBuildData.BuildTimeCost > 0)
        {
            // Only timed builds get an in-progress view, followed by a nav mesh rebake so the site
            // counts as an obstacle.
            _buildView.StartBuildConstruct(buildingData, buildSaveData, refPos);
            
            //开始建造时，把建造点设置为障碍物
            Singleton<NavMeshBaker>.Instance.ReCalculateNavMesh();

        }
        else
        {
            // The single record is wrapped in a list so that instant builds reuse the same
            // completion path, including its nav mesh rebake.
            List<BuildSaveData> buildSaveDataList = new List<BuildSaveData>(1);
            buildSaveDataList.Add(buildSaveData);
            BuildConstructOver(buildSaveDataList);
        }
        
        //设施开始建设事件
        OnBuildingStartConstructEvent?.Invoke(buildingData.BuildingCode);

    }

    /// <summary>
    /// 建造完成
    /// </summary>
    private void BuildConstructOver(List<BuildSaveData> saveDatas)
    {
        EnvironmentSystem environmentSystem = CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment);
        // The per-record order is view, then model, then EnvironmentSystem, then the event. The
        // nav mesh is rebaked once after the loop, not per record.
        for (int i = 0; i < saveDatas.Count; i++)
        {
            _buildView.OnBuildConstructOver(saveDatas[i]);
            _buildModel.OnBuildConstructOver(saveDatas[i]);
            environmentSystem.OnBuildConstructOver(saveDatas[i]);
            
            //设施建设完成事件
            OnBuildingConstructOverEvent?.Invoke(saveDatas[i].BuildingCode);
        }
        
        //设施建造完成了，需要重新生成 NavLink
        Singleton<NavMeshBaker>.Instance.ReCalculateNavMesh();
    }
    

    #endregion

    #region Do In BuildSystem

    /// <summary>
    /// 当建筑更换位置时
    /// </summary>
    /// <param name="preRefPos"></param>
    /// <param name="finalRefPos"></param>
    /// <param name="buildingCtrl"></param>
    public void OnBuildingChangeLayout(Vector2Int preRefPos, Vector2Int finalRefPos, BaseBuildingCtrl buildingCtrl)
    {
        // Only the controller's position and the build model are updated here. The environment
        // model is not touched.
        buildingCtrl.SetPosition(finalRefPos);
        _buildModel.OnBuildingChangeLayout(preRefPos, finalRefPos);
    }

    /// <summary>
    /// 利用钻石完成建造
    /// </summary>
    /// <param name="buildSaveData"></param>
    public void CompleteConstructByUsingDiamond(BuildSaveData buildSaveData)
    {
        // PassBuildTime is truncated before subtracting. For example, total 300 and passed 120.7
        // give 180 seconds, which are priced in crystals.
        int secondsRemain = buildSaveData.TotalBuildTime - (int) buildSaveData.PassBuildTime;
        int consumeCrystalAmount = Usual.GetBuildSpeedUpCrystalAmount(secondsRemain);
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ConsumeCrystal(consumeCrystalAmount, "建筑加速");
        // Crystals are consumed before the time is set. Completion itself is not triggered here;
        // finished records are picked up by the next OnUpdate.
        buildSaveData.UpdateTime(buildSaveData.TotalBuildTime);
        
        //SDK相关
        SDKManager.Instance.RabbitBuildAccelerate(buildSaveData.BuildingCode, secondsRemain, consumeCrystalAmount, false);

    }

    /// <summary>
    /// 通过看视频加速
    /// </summary>
    /// <param name="buildSaveData"></param>
    public void SpeedUpConstructByWatchAd(BuildSaveData buildSaveData)
    {
        // The crystal price is computed only to report to the SDK, with its flag set to true. No
        // crystals are consumed on this path.
        int secondsRemain = buildSaveData.TotalBuildTime - (int) buildSaveData.PassBuildTime;
        int consumeCrystalAmountIfBuy = Usual.GetBuildSpeedUpCrystalAmount(secondsRemain);
        SDKManager.Instance.RabbitBuildAccelerate(buildSaveData.BuildingCode, secondsRemain, consumeCrystalAmountIfBuy, true);
        // A fixed 600 is passed, unlike the diamond path, which passes TotalBuildTime.
        buildSaveData.UpdateTime(600);
    }

    #endregion
}
