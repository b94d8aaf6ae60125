/*
 * Shows the level-up panel with the farm's new level and the buildings unlocked by reaching it. It
 * draws from a fixed pool made of the two UnlockBuildingCtrl children already under
 * Bg/UnlockBuildingRoot. Show fills the pool's controls from the previous level's farm table
 * entry, Hide returns them, and the only button closes the view.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Framework.Core;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class FarmLevelUpUI_UILogic : UILogic
{
    #region Other Variables
    private List<UnlockBuildingCtrl> allShowingBuildingCtrls = new List<UnlockBuildingCtrl>(2);
    #endregion

    #region Ctrl Parameters
    private Transform unlockFacItemRoot;
    private Text farmLevelText;
    #endregion

    #region Other Variables
    private Queue<UnlockBuildingCtrl> allUnlockBuildingCtrlPool;
    #endregion

    #region Base Methods
    public override void InitUI()
    {
        Transform tempTrans = parentUIView.transform;

        unlockFacItemRoot = tempTrans.Find("Bg/UnlockBuildingRoot");
        farmLevelText = tempTrans.Find("Bg/CurrentLevelHint").GetComponent<Text>();

        tempTrans.Find("Bg/GainFacilityBtn").GetComponent<Button>().onClick.AddListener(OnClickGainFacilityBtn);

        // Only the first two children are initialised and queued here, and no controls are created
        // later, so at most two can be handed out at once.
        allUnlockBuildingCtrlPool = new Queue<UnlockBuildingCtrl>(2);
        UnlockBuildingCtrl firstBuildingCtrl = unlockFacItemRoot.GetChild(0).GetComponent<UnlockBuildingCtrl>();
        firstBuildingCtrl.Init();
        allUnlockBuildingCtrlPool.Enqueue(firstBuildingCtrl);
        UnlockBuildingCtrl secondBuildingCtrl = unlockFacItemRoot.GetChild(1).GetComponent<UnlockBuildingCtrl>();
        secondBuildingCtrl.Init();
        allUnlockBuildingCtrlPool.Enqueue(secondBuildingCtrl);
    }

    public override void Show()
    {
        LoadInfo();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        // Returning the controls before deactivating leaves both back in the pool for the next
        // Show.
        RecycleAllBuildingCtrls();
        parentUIView.gameObject.SetActive(false);
    }
    #endregion

    #region Other Methods
    private void LoadInfo()
    {
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        farmLevelText.text = playerModel.CurrentLevel.ToString();
        // Reaching level 4 reads entry 2, the same row FarmDetailUI used at level 3, so its
        // rewards are the buildings this level-up unlocked.
        FarmLevel prevFarm = DataManager.Instance.GetFarmLevel(playerModel.CurrentLevel - 2);
        // As in FarmDetailUI, a row without rewards leaves rewardType null; more than two rewards
        // run the pool dry.
        if (prevFarm.rewardType != null)
        {
            for (int i = 0; i < prevFarm.rewardType.Length; i++)
            {
                UnlockBuildingCtrl unlockBuildingCtrl = GetBuildingCtrl();
                // rewardNumber is indexed in step with rewardType.
                unlockBuildingCtrl.LoadBuilding(prevFarm.rewardType[i], prevFarm.rewardNumber[i]);
                allShowingBuildingCtrls.Add(unlockBuildingCtrl);
            }
        }
    }

    private UnlockBuildingCtrl GetBuildingCtrl()
    {
        // When the pool is empty, an error is logged and null is returned; no control is created.
        if (allUnlockBuildingCtrlPool.Count > 0)
        {
            UnlockBuildingCtrl buildingCtrl = allUnlockBuildingCtrlPool.Dequeue();
            buildingCtrl.gameObject.SetActive(true);
            return buildingCtrl;
        }
        else
        {
            Debug.LogError("Lack unlock building ctrl");
            return null;
        }
    }

    private void RecycleAllBuildingCtrls()
    {
        if (allShowingBuildingCtrls.Count > 0)
        {
            for (int i = 0; i < allShowingBuildingCtrls.Count; i++)
            {
                allShowingBuildingCtrls[i].gameObject.SetActive(false);
                allUnlockBuildingCtrlPool.Enqueue(allShowingBuildingCtrls[i]);
            }
            allShowingBuildingCtrls.Clear();
        }
    }

    private void OnClickGainFacilityBtn()
    {
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmLevelUpUI");
    }
    #endregion
}
