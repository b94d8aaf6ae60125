/*
 * Handles the facility-point tips panel that is shown as the FacilityPointUpgradeUI view, and
 * reports its opening and closing to SDKManager. Each of its two buttons reports its own click to
 * SDKManager, plays the click sound and closes both FarmDetailUI and this panel. Each then sends
 * the player somewhere to raise facility points. The build button always opens CreateBuildingUI.
 * The upgrade button picks a random facility that EnvironmentModel reports as not yet at max level
 * and opens that building's info, falling back to CreateBuildingUI when there is none.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Framework.Core;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class FacilityPointUpgradeUI_UILogic : UILogic
{
    public override void InitUI()
    {
        Transform tempTrans = parentUIView.transform;

        //研发设施点
        tempTrans.Find("ResearchBg/BuildBtn").GetComponent<Button>().onClick.AddListener(OnClickBuildBtn);
        //提升设施点上限
        tempTrans.Find("ResearchBg/UpgradeFacBtn").GetComponent<Button>().onClick.AddListener(OnClickUpgradeFacilityPointBtn);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmFacilityTipsOpen();
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmFacilityTipsClose();
    }

    #region Other Methods
    private void OnClickBuildBtn()
    {
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmFacilityTipsBuild();
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // FarmDetailUI and this panel are both hidden before CreateBuildingUI opens, so the
        // stacked tips do not stay behind the new view.
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmDetailUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("FacilityPointUpgradeUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<CreateBuildingUI>("CreateBuildingUI", "Normal");
    }

    private void OnClickUpgradeFacilityPointBtn()
    {
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmFacilityTipsLevel();
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmDetailUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("FacilityPointUpgradeUI");
        // Only facilities still below their max level are candidates. A null or empty list means
        // nothing can be upgraded, so the else branch offers building something new instead.
        List<Data.BuildingPlaceSaveData> allFacilityNotMaxLevel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetAllFacilityNotMaxLevel();
        if (allFacilityNotMaxLevel != null && allFacilityNotMaxLevel.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so with 3 candidates the
            // index is 0, 1 or 2 and never out of range.
            Data.BuildingPlaceSaveData buildingToLevelUp = allFacilityNotMaxLevel[Random.Range(0, allFacilityNotMaxLevel.Count)];
            // The controller is looked up by building code together with the reference position
            // that EnvironmentModel derives for this save entry. ShowInfoWhenNormal is then called
            // on the controller that was found.
            Vector2Int buildingTopLeftPos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingToLevelUp);
            Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingToLevelUp.BuildingCode, buildingTopLeftPos).ShowInfoWhenNormal();
        }
        else
        {
            SingletonDontDestroy<UIManager>.Instance.ShowView<CreateBuildingUI>("CreateBuildingUI", "Normal");
        }
    }
    #endregion
}
