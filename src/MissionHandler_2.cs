/*
 * Mission handler for owning a number of one building type. The count adds those in the
 * environment to those the player model reports in inventory. StartMission compares that total
 * with the target and, if it falls short, subscribes to the build system's construction-finished
 * event. Each event for the target code counts again. Reaching the target, or a forced completion,
 * runs MissionComplete, whose hook unsubscribes.
 */
using UnityEngine;
using Data;
using Framework.Core;
using Framework;
using CoreModelFlag = Framework.Core.ModelFlag;

/// <summary>
/// 任务处理类2：拥有一座某种建筑
/// </summary>
public class MissionHandler_2 : MissionHandler
{
    const string MissionDesKey = "MISSIONTYPE2DESKEY";
    const string MissionDesKey_More = "MISSIONTYPE2DESKEY_MORE";

    //任务需求
    private string targetBuildingCode;
    private int targetBuildingAmount;
    
    public MissionHandler_2(MissionData missionData,int missionIndex) : base(missionData,missionIndex)
    {
        // para holds the building code and then the required amount, which must parse as an
        // integer.
        targetBuildingCode = missionData.para[0];
        targetBuildingAmount = int.Parse(missionData.para[1]);
    }

    public override void StartMission()
    {
        var playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player);
        // Example: 2 placed plus 1 in inventory against a target of 3 completes the mission at
        // once, and no listener is added.
        int facilityAmount = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(CoreModelFlag.Environment).GetSpecificFacilityBuildingAmount(targetBuildingCode) + playerModel.GetBuildingAmountInInventory(targetBuildingCode);
        isMissionComplete =  facilityAmount>= targetBuildingAmount;
        if (!isMissionComplete)
        {
            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).OnBuildingConstructOverEvent += OnBuildingConstructOver;
        }
    }
    protected override void OnMissionComplete()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).OnBuildingConstructOverEvent -= OnBuildingConstructOver;
    }

    public override int GetMissionTargetProgress()
    {
        return targetBuildingAmount;
    }

    public override int GetMissionCurrentProgress()
    {
        var playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player);
        int facilityAmount = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(CoreModelFlag.Environment).GetSpecificFacilityBuildingAmount(targetBuildingCode) + playerModel.GetBuildingAmountInInventory(targetBuildingCode);
        // Capped so the shown progress never exceeds the target.
        return Mathf.Min(facilityAmount, targetBuildingAmount);
    }

    public override string GetMissionDesContent()
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(targetBuildingCode);
        // An amount of 1 uses the short text with only the name. Larger amounts use the longer
        // text, which takes the amount as its first argument.
        if (targetBuildingAmount == 1)
        {
            return string.Format(LocalizationManager.Instance.GetLocalization(MissionDesKey), LocalizationManager.Instance.GetLocalization(buildingData.NameKey));
        }
        else
        {
            return string.Format(LocalizationManager.Instance.GetLocalization(MissionDesKey_More), targetBuildingAmount, LocalizationManager.Instance.GetLocalization(buildingData.NameKey));
        }
    }

    //返回玩家完成一座建筑的回调函数
    private void OnBuildingConstructOver(string buildingCode)
    {
        var playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player);
        // Other building codes are ignored. For the target code the totals are read again rather
        // than incremented, so the check always uses current counts.
        if (buildingCode == targetBuildingCode && SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(CoreModelFlag.Environment).GetSpecificFacilityBuildingAmount(targetBuildingCode)+playerModel.GetBuildingAmountInInventory(targetBuildingCode) >= targetBuildingAmount)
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
