/*
 * Mission handler for reaching a level on one placed instance of a building, picked by building
 * code and placement number. StartMission looks the placement up in the environment model first
 * and then in the player model. If the level is not yet reached, it subscribes to the environment
 * system's upgrade event. Each upgrade event is checked against code, placement number and level.
 * A match or a forced completion goes through MissionComplete, whose hook unsubscribes.
 */
using UnityEngine;
using Data;
using Framework;
using Framework.Core;
using CoreModelFlag=Framework.Core.ModelFlag;

/// <summary>
/// 任务类型1:升级某个设施达到某个等级
/// </summary>
public class MissionHandler_1 : MissionHandler
{
    const string MissionDesKey = "MISSIONTYPE1DESKEY";
    const string MissionDesKey_More = "MISSIONTYPE1DESKEY_MORE";

    //要完成任务必须的条件
    private string targetBuildingCode;
    private int targetLevel;//至少达到
    private int targetBuildingPlaceTime;

    /// <summary>
    /// para holds, in order, the building code, the target level and the placement number. The last
    /// two must parse as integers, or int.Parse throws.
    /// </summary>
    public MissionHandler_1(MissionData missionData,int missionIndex) : base(missionData,missionIndex)
    {
        targetBuildingCode = missionData.para[0];
        targetLevel = int.Parse(missionData.para[1]);
        targetBuildingPlaceTime = int.Parse(missionData.para[2]);
    }

    public override void StartMission()
    {
        var envieModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(CoreModelFlag.Environment);
        var playerModel= SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player);
        BuildingPlaceSaveData buildingData = envieModel.GetTargetBuildingData(targetBuildingCode, targetBuildingPlaceTime);
        if (buildingData != null)
        {
            isMissionComplete = buildingData.BuildingLevel >= targetLevel;
        }
        else
        {
            buildingData = playerModel.GetTargetBuildingPlaceSaveData(targetBuildingCode, targetBuildingPlaceTime);
            if (buildingData != null)
            {
                isMissionComplete = buildingData.BuildingLevel >= targetLevel;
            }
            else
            {
                isMissionComplete = false;
            }
        }
        
        // Only an unfinished mission listens. A goal already met is only flagged here;
        // MissionComplete is not called.
        if (!isMissionComplete)
        {
            //监听升级
            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UpgradeFacilityLevelEvent += OnUpgradeFacilityLevel;
        }
    }

    protected override void OnMissionComplete()
    {
        // Removes the handler added in StartMission, so later upgrades no longer reach this
        // mission.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UpgradeFacilityLevelEvent -= OnUpgradeFacilityLevel;
    }

    public override int GetMissionTargetProgress()
    {
        return targetLevel;
    }

    public override int GetMissionCurrentProgress()
    {
        BuildingPlaceSaveData buildingData = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(CoreModelFlag.Environment).GetTargetBuildingData(targetBuildingCode, targetBuildingPlaceTime);
        if (buildingData != null)
        {
            // Progress is capped at the target, so level 7 against a target of 5 reports 5. A
            // placement found in neither model reports 0.
            return Mathf.Min(buildingData.BuildingLevel, targetLevel);
        }
        buildingData= SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player).GetTargetBuildingPlaceSaveData(targetBuildingCode, targetBuildingPlaceTime);
        if (buildingData == null)
        {
            return 0;
        }
        else
        {
            return Mathf.Min(buildingData.BuildingLevel, targetLevel);
        }
    }

    public override string GetMissionDesContent()
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(targetBuildingCode);
        // Placement number 1 uses the short text with name and level. Any other number uses the
        // longer text, which takes the placement number as its first argument.
        if (targetBuildingPlaceTime == 1)
        {
            return string.Format(LocalizationManager.Instance.GetLocalization(MissionDesKey), LocalizationManager.Instance.GetLocalization(buildingData.NameKey), targetLevel);
        }
        else
        {
            return string.Format(LocalizationManager.Instance.GetLocalization(MissionDesKey_More), targetBuildingPlaceTime, LocalizationManager.Instance.GetLocalization(buildingData.NameKey), targetLevel);
        }
    }
    //返回玩家升级建筑的回调函数
    private void OnUpgradeFacilityLevel(Data.BuildingPlaceSaveData buildingData)
    {
        if (buildingData.BuildingCode == targetBuildingCode && buildingData.PlaceTime == targetBuildingPlaceTime && buildingData.BuildingLevel >= targetLevel)
        {
            isMissionComplete = true;
            MissionComplete();
        }
    }

    public override void ForceCompleteMission()
    {
        isMissionComplete = true;
        MissionComplete();
    }
}
