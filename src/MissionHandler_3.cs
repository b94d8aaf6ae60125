/*
 * Mission handler for raising the formula level of one product type to a target. StartMission
 * reads the level from the player model and, if it falls short, subscribes to the player system's
 * formula-upgrade event. Each upgrade of the target type checks the level again. Reaching it, or a
 * forced completion, runs MissionComplete, whose hook unsubscribes.
 */
using UnityEngine;
using Data;

using Framework;
using Framework.Core;

using CoreModelFlag=Framework.Core.ModelFlag;

/// <summary>
/// 任务类型3:研发某个物品达到某个等级
/// </summary>
public class MissionHandler_3 : MissionHandler
{
    const string MissionDesKey = "MISSIONTYPE3DESKEY";

    //任务要求
    private ProductType targetProductType;
    private int targetLevel;

    public MissionHandler_3(MissionData missionData,int missionIndex) : base(missionData,missionIndex)
    {
        // para[0] must match a ProductType member name exactly, since Enum.Parse throws otherwise.
        // para[1] is the target level.
        targetProductType = (ProductType)System.Enum.Parse(typeof(ProductType), missionData.para[0]);
        targetLevel = int.Parse(missionData.para[1]);
    }

    public override void StartMission()
    {
        isMissionComplete = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player).GetFormulaLevel(targetProductType)>=targetLevel;
        if (!isMissionComplete)
        {
            //监听升级
            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).FormulaUpgradeEvent += OnFormulaUpgrade;
        }
    }
    protected override void OnMissionComplete()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).FormulaUpgradeEvent -= OnFormulaUpgrade;
    }

    public override int GetMissionTargetProgress()
    {
        return targetLevel;
    }

    public override int GetMissionCurrentProgress()
    {
        //当前物品的等级
        int productLevel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player).GetFormulaLevel(targetProductType);

        // Example: level 6 against a target of 4 shows 4.
        return Mathf.Min(targetLevel, productLevel);
    }

    public override string GetMissionDesContent()
    {
        // The product name's localization key is the enum name in upper case.
        return string.Format(LocalizationManager.Instance.GetLocalization(MissionDesKey), LocalizationManager.Instance.GetLocalization(targetProductType.ToString().ToUpper()), targetLevel);
    }

    //玩家研发成功的回调函数
    private void OnFormulaUpgrade(ProductType productType)
    {
        // Upgrades of other product types are ignored.
        if (productType == targetProductType&& SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(CoreModelFlag.Player).GetFormulaLevel(targetProductType)>=targetLevel)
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
