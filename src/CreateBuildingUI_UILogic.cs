/*
 * Build menu with three tabs (raw material, production and functional), each a Handler that owns
 * its tab button and new-building hint. Show snapshots placed, under-construction and inventory
 * building data from the models, refreshes the hints, then opens the raw material tab. Switching
 * tabs always hides the old Handler, which recycles its list, before the new one loads.
 * LoadBuildingList turns the snapshots into an owned count per building and compares it with the
 * player's allowed count to show a price card, a max card or a lock panel. Cards are pooled and
 * reused in queue order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;
using Framework.Core;

using System.Numerics;
using Data;
using Model;

/// <summary>
/// 放置建筑界面
/// </summary>
public class CreateBuildingUI_UILogic : UILogic
{
    private Queue<SingleBuildingInfoCtrl> allBuildingInfoCtrlPool = new Queue<SingleBuildingInfoCtrl>();

    private List<SingleBuildingInfoCtrl> allShowingBuildingInfoCtrls = new List<SingleBuildingInfoCtrl>();

    private Transform buildingListRoot;

    private CreateBuildingUI _createBuildingUI;

    /// <summary>
    /// 处理建筑类型切换按钮的组件
    /// </summary>
    class Handler
    {
        /// <summary>
        /// There is one Handler per tab. Its button is disabled while the tab is selected, so the
        /// active tab cannot be clicked again, and OnHide re-enables it.
        /// </summary>
        CreateBuildingUI_UILogic _logic;

        BuildingType _buildingType;

        Button btn;

        GameObject newHintObj;

        public Handler(CreateBuildingUI_UILogic logic, BuildingType buildingType, Button btn,
            GameObject newHintObj)
        {
            _logic = logic;
            _buildingType = buildingType;
            this.newHintObj = newHintObj;
            this.btn = btn;

            btn.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

            _logic.SwitchHandler(this);

            SingletonDontDestroy<SDKManager>.Instance.RabbitBuildListChange(_buildingType.ToString());
        }

        public void OnSetThisHandler()
        {
            btn.interactable = false;
            //加载这类建筑的列表
            var list = new List<BuildingData>(DataManager.Instance.GetFacilityListByType(_buildingType));
            // Sorts a copy rather than the list DataManager returned, ordering cards by ascending
            // UnlockLevel. Equal levels have no set order, because List.Sort is unstable.
            list.Sort((a,b)=>a.UnlockLevel.CompareTo(b.UnlockLevel));
            
            // Reads the snapshots that Show stored in the outer instance, so this must run only
            // after Show and before Hide nulls them.
            _logic.LoadBuildingList(list, _logic.allBuildingAmountTmpData, _logic.allConstructionBuildingAmountTmpData,
                _logic.allBuildingInInventory);

            // Opening a tab clears its new-building marks in the player system and hides the hint
            // until the next Show recomputes it.
            SingletonDontDestroy<CALRENOFrame>.Instance.System
                .GetSystem<PlayerSystem>(SystemFlag.Player)
                .ClearNewBuilding(_buildingType);

            newHintObj.SetActive_Check(false);
        }

        public void OnHide()
        {
            btn.interactable = true;
            _logic.RecycleAllBuildingList();
        }

        public void OnParentShow()
        {
            newHintObj.SetActive_Check(SingletonDontDestroy<CALRENOFrame>.Instance.Model
                .GetModel<PlayerModel>(ModelFlag.Player)
                .IsContainNewBuilding(_buildingType));
        }
    }

    /// <summary>
    /// Snapshots keyed by building code, taken in Show and set to null in Hide. A code missing from
    /// a dictionary counts as zero.
    /// </summary>
    Dictionary<string, int> allBuildingAmountTmpData;

    Dictionary<string, int> allConstructionBuildingAmountTmpData;

    List<BuildingPlaceSaveData> allBuildingInInventory;

    Handler currentHandler;

    Handler rawMatHandler;

    Handler productionHandler;

    Handler functionalHandler;

    public override void InitUI()
    {
        _createBuildingUI = (CreateBuildingUI) parentUIView;

        var trans = parentUIView.transform;
        buildingListRoot = trans.Find("Bg/BuildingList/Mask/Content");

        rawMatHandler = new Handler(this, BuildingType.RawMatFacility,
            trans.Find("Bg/BuildingType/RawMatBtn").GetComponent<Button>(),
            trans.Find("Bg/BuildingType/RawMatBtn/Hint").gameObject);
        productionHandler = new Handler(this, BuildingType.ProductionFacility,
            trans.Find("Bg/BuildingType/ProductionBtn").GetComponent<Button>(),
            trans.Find("Bg/BuildingType/ProductionBtn/Hint").gameObject);
        functionalHandler = new Handler(this, BuildingType.FunctionalFacility,
            trans.Find("Bg/BuildingType/FunctionalBtn").GetComponent<Button>(),
            trans.Find("Bg/BuildingType/FunctionalBtn/Hint").gameObject);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);

        allBuildingAmountTmpData = SingletonDontDestroy<CALRENOFrame>.Instance.Model
            .GetModel<EnvironmentModel>(ModelFlag.Environment)
            .GetAllFacilityBuildingAmount();

        allConstructionBuildingAmountTmpData = SingletonDontDestroy<CALRENOFrame>.Instance.Model
            .GetModel<BuildModel>(ModelFlag.Build)
            .GetAllUnderConstructionBuildingAmount();

        allBuildingInInventory = SingletonDontDestroy<CALRENOFrame>.Instance.Model
            .GetModel<PlayerModel>(ModelFlag.Player).AllBuildingInInventory;

        rawMatHandler.OnParentShow();
        productionHandler.OnParentShow();
        functionalHandler.OnParentShow();
        
        // Runs after the snapshots are stored, because loading the tab reads them. Every Show
        // opens the raw material tab.
        SwitchHandler(rawMatHandler);
        
        SingletonDontDestroy<SDKManager>.Instance.RabbitBuildListOpen();
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);

        allBuildingAmountTmpData = allConstructionBuildingAmountTmpData = null;
        allBuildingInInventory = null;
        
        // Requires a prior Show, which sets currentHandler. Clearing it lets the next Show's
        // SwitchHandler skip OnHide.
        currentHandler.OnHide();
        currentHandler = null;
        
        SingletonDontDestroy<SDKManager>.Instance.RabbitBuildListClose();
    }

    /// <summary>
    /// Maps a type to its tab, and any other type leaves the current tab unchanged. Like tab
    /// clicks, it relies on the snapshots from Show.
    /// </summary>
    public void SetBuildingType(BuildingType buildingType)
    {
        switch (buildingType)
        {
            case BuildingType.RawMatFacility:
                SwitchHandler(rawMatHandler);
                break;

            case BuildingType.ProductionFacility:
                SwitchHandler(productionHandler);
                break;

            case BuildingType.FunctionalFacility:
                SwitchHandler(functionalHandler);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Linear search over the cards of the current tab only. Returns null when no shown card has
    /// the code.
    /// </summary>
    public Button GetBuildingInfoButton(string buildingCode)
    {
        for (int i = 0; i < allShowingBuildingInfoCtrls.Count; i++)
        {
            if (allShowingBuildingInfoCtrls[i].BuildingCode == buildingCode)
            {
                return allShowingBuildingInfoCtrls[i].BuildBtn;
            }
        }

        return null;
    }

    private void LoadBuildingList(List<BuildingData> allDatas,
        Dictionary<string, int> buildingAmount, Dictionary<string, int> constructionAmount,
        List<BuildingPlaceSaveData> allBuildingInInventory)
    {
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);

        for (int i = 0; i < allDatas.Count; i++)
        {
            if (playerModel.IsBuildingUnlocked(allDatas[i].BuildingCode))
            {
                // Owned copies are placed plus under construction plus matching inventory entries,
                // each entry adding one: 2 placed, 1 building and 1 stored give 4.
                var inventoryAmount = 0;

                for (int j = 0; j < allBuildingInInventory.Count; j++)
                {
                    if (allBuildingInInventory[j].BuildingCode == allDatas[i].BuildingCode)
                    {
                        inventoryAmount++;
                    }
                }
                //现有等级
                int currentLevel = (buildingAmount.TryGetValue(allDatas[i].BuildingCode, out int placedAmount) ? placedAmount : 0)
                                   + (constructionAmount.TryGetValue(allDatas[i].BuildingCode, out int constructingAmount) ? constructingAmount : 0)
                                   + inventoryAmount;
                
                //已解锁改建筑等级
                int unlockLevel = playerModel.GetFacilityConstructTime(allDatas[i].BuildingCode);

                var ctrl = GetSingleBuildingInfo();
                // A pooled card may still carry a lock panel from earlier use, so it is hidden
                // before loading.
                ctrl.HideLockPanel();
                
                // Another copy can be built while the allowed count exceeds the owned count.
                // Allowed 5 and owned 4 loads build data for owned count 4, while allowed 4 and
                // owned 4 shows the max card.
                if (unlockLevel > currentLevel)
                {
                    var buildingData = DataManager.Instance.GetFacilityBuildData(allDatas[i].BuildingCode, currentLevel);

                    // The card gets the formatted price string from PriceTranslation and a
                    // separate affordability flag computed from the raw Value.
                    ctrl.LoadBuildingInfo(allDatas[i],Price.PriceTranslation(buildingData.BuildPrice.ValueStr) , buildingData.BuildTimeCost, buildingData.facRate,
                        currentLevel, unlockLevel,playerModel.IsCoinEnough(buildingData.BuildPrice.Value));
                }
                else
                {
                    //达到解锁上限
                    ctrl.LoadBuildingMax(allDatas[i], unlockLevel);
                }
                //更新层级
                ctrl.transform.SetSiblingIndex(allShowingBuildingInfoCtrls.Count);
                // Setting the sibling index to the list count keeps hierarchy order equal to list
                // order, since pooled cards come back in queue order with their old positions.
                allShowingBuildingInfoCtrls.Add(ctrl);
            }
            else
            {
                var ctrl = GetSingleBuildingInfo();
                // A locked building gets a card showing only the level it unlocks at.
                ctrl.ShowLockPanel(allDatas[i].UnlockLevel);
                //更新层级
                ctrl.transform.SetSiblingIndex(allShowingBuildingInfoCtrls.Count);
                allShowingBuildingInfoCtrls.Add(ctrl);
            }
        }
    }

    private SingleBuildingInfoCtrl GetSingleBuildingInfo()
    {
        if (allBuildingInfoCtrlPool.Count > 0)
        {
            var ctrl = allBuildingInfoCtrlPool.Dequeue();
            ctrl.gameObject.SetActive(true);

            return ctrl;
        }

        // When the pool is empty, a new card is loaded under the list root.
        return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("SingleBuildingInfo", 
                "Prefabs/UIPart", buildingListRoot, true)
            .GetComponent<SingleBuildingInfoCtrl>();
    }

    private void RecycleAllBuildingList()
    {
        if (allShowingBuildingInfoCtrls.Count > 0)
        {
            for (int i = 0; i < allShowingBuildingInfoCtrls.Count; i++)
            {
                allBuildingInfoCtrlPool.Enqueue(allShowingBuildingInfoCtrls[i]);
                allShowingBuildingInfoCtrls[i].gameObject.SetActive(false);
            }
            
            allShowingBuildingInfoCtrls.Clear();
        }
    }

    private void SwitchHandler(Handler handler)
    {
        // Null-conditional because the first switch after Show has no previous tab. The old list
        // is recycled before the new one fills it.
        currentHandler?.OnHide();

        currentHandler = handler;

        currentHandler.OnSetThisHandler();
    }
}
