/*
 * Shows the truck station's detail panel: name, level, current capacity, rabbit and carry stats,
 * next-level gains and upgrade cost, plus a pooled list of the cargo the truck holds. Show finds
 * the building's save data on first use. Below player level 2 it shows only the name and a lock
 * panel. Otherwise it subscribes to coin updates and the station's product event, then fills info
 * and cargo. Hide removes both subscriptions, recycles the cargo items and reports the close.
 * Upgrades go through EnvironmentSystem with LoadTruckInfo as the callback and play a flash.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Numerics;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class TruckDetailUI_UILogic : Framework.UILogic
{
    /// <summary>
    /// Save data of the truck building, looked up on the first Show and kept for every later Show,
    /// upgrade and coin check.
    /// </summary>
    private Data.BuildingPlaceSaveData BuildingData;

    private LocalizationTextComponent nameText;
    private LocalizationTextComponent buildingLevelText;
    private LocalizationTextPicMixComponent buildingDesText;

    private Text upgradeCoinText;
    private LocalizationTextPicMixComponent nextLevelEffectDes;

    private Queue<SingleItemCtrl> allItemCtrlPool = new Queue<SingleItemCtrl>();
    /// <summary>
    /// Item controls currently in the cargo list, in display order; their count is where
    /// UpdateTruckCargoList resumes adding.
    /// </summary>
    private List<SingleItemCtrl> allShowingItemCtrls = new List<SingleItemCtrl>();
    private Transform cargoItemRoot;
    private LocalizationTextComponent cargoStatusHintText;

    private Button upgradeBtn;
    private Transform maxLevelHintTrans;
    private Transform nextLevelHintTrans;
    private GameObject lockPanel;

    private Image shiningBG;
    private Transform shiningStripe;
    /// <summary>
    /// Start and end markers of the stripe sweep played by Shining.
    /// </summary>
    private Transform[] shiningPoints = new Transform[2];

    public override void InitUI()
    {
        Transform root = parentUIView.transform;
        nameText = root.Find("Bg/NameBottom/Name").GetComponent<LocalizationTextComponent>();
        buildingLevelText = root.Find("Bg/LevelBottom/BuildingLevel").GetComponent<LocalizationTextComponent>();
        // The level text has a localized label at index 0 and a literal number at index 1, which
        // LoadTruckInfo replaces with the building level.
        buildingLevelText.SetTextFormat(new List<LocalizationTextData>(2) { new LocalizationTextData("LEVEL:", true), new LocalizationTextData("0", false) });
        buildingDesText = root.Find("Bg/BuildingDesBottom/BuildingDes").GetComponent<LocalizationTextPicMixComponent>();
        upgradeCoinText = root.Find("Bg/UpgradeBtn/CoinAmount").GetComponent<Text>();
        nextLevelEffectDes = root.Find("Bg/NextLevelInfo/EffectDes").GetComponent<LocalizationTextPicMixComponent>();

        cargoItemRoot = root.Find("Bg/CargoList/Mask/Content");
        cargoStatusHintText = root.Find("Bg/CargoList/Hint").GetComponent<LocalizationTextComponent>();

        upgradeBtn = root.Find("Bg/UpgradeBtn").GetComponent<Button>();
        // Clicks come through ClickCheck's event, and OnClickUpgradeBtn branches on interactable
        // itself, showing a coin hint when the button is disabled.
        upgradeBtn.GetComponent<ClickCheck>().OnClick.AddListener(OnClickUpgradeBtn);
        maxLevelHintTrans = root.Find("Bg/MaxLevelHint");
        nextLevelHintTrans = root.Find("Bg/NextLevelInfo");

        shiningBG = root.Find("Bg/ShiningBG").GetComponent<Image>();
        shiningStripe = root.Find("Bg/ShiningBG/ShiningStripe");
        shiningPoints[0] = root.Find("Bg/ShiningBG/stripePoint1").transform;
        shiningPoints[1] = root.Find("Bg/ShiningBG/stripePoint2").transform;

        lockPanel = root.Find("Bg/LockPanel").gameObject;
    }

    public override void Show()
    {
        if (BuildingData == null)
        {
            // The first placed building with this code is taken, so at least one must exist before
            // the panel opens; index 0 on an empty list throws.
            List<Data.BuildingPlaceSaveData> allTruckBuildings = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment).GetTargetBuildData("F201");
            BuildingData = allTruckBuildings[0];
        }

        parentUIView.gameObject.SetActive(true);
        // global:: is needed because the field BuildingData hides the BuildingData type inside
        // this class.
        global::BuildingData buildingData = DataManager.Instance.GetBuildingData(BuildingData.BuildingCode);
        nameText.SetTextFormat(new List<LocalizationTextData>(1) { new LocalizationTextData(buildingData.NameKey, true) });
        nameText.OnLocalization();

        // Below player level 2 only the name and the lock panel show, and nothing is subscribed or
        // loaded.
        if(Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel <PlayerModel>(Framework.Core.ModelFlag.Player).CurrentLevel < 2)
        {
            lockPanel.SetActive(true);
            return;
        }
        lockPanel.SetActive_Check(false);

        // Coin changes re-check whether the upgrade is affordable while the panel is open; Hide
        // removes this handler.
        Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(Framework.Core.SystemFlag.Player).OnCoinUpdateEvent += OnCoinUpdate;

        LoadTruckInfo();
        LoadTruckCargo();

        // The station controller is found from the building's code and reference position so the
        // cargo list can follow its product updates; Hide looks the controller up again to remove
        // the handler.
        Vector2Int buildingRefPos = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment).GetBuildingRefPos(BuildingData);
        ((TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(BuildingData.BuildingCode, buildingRefPos)).OnUpdateProductEvent += UpdateTruckCargoList;
    }

    public override void Hide()
    {
        Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(Framework.Core. SystemFlag.Player).OnCoinUpdateEvent -= OnCoinUpdate;

        // Cargo items go back to the pool so the next Show rebuilds the list from the model.
        RecycleAllItems();

        Data.BuildingPlaceSaveData buildingPlaceData = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment).GetTargetBuildData("F201")[0];
        Vector2Int buildingRefPos = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Framework.Core.ModelFlag.Environment).GetBuildingRefPos(buildingPlaceData);
        ((TruckStation)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingPlaceData.BuildingCode, buildingRefPos)).OnUpdateProductEvent -= UpdateTruckCargoList;
        SDKManager.Instance.RabbitFacilityUIClose(BuildingData);
        parentUIView.gameObject.SetActive(false);
    }

    private void OnCoinUpdate()
    {
        // Only need to care about it when the detail UI is showing
        BigInteger upgradeCost = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel - 1).CoinConsume.Value;

        // Upgrade rows are indexed from zero, so level 3 reads row 2, whose CoinConsume is the
        // price LoadTruckInfo puts on the button; the button enables only when the player can pay
        // it.
        upgradeBtn.interactable = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(Framework.Core.ModelFlag.Player).IsCoinEnough(upgradeCost);
    }

    private void UpdateTruckCargoList(bool isAdd)
    {
        var allCargos = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<TruckModel>(Framework.Core.ModelFlag.Truck).AllProductsInTruckShowToPlayer;

        if (isAdd)
        {
            if (allShowingItemCtrls.Count == 0)
            {
                // The status hint is cleared when the first item arrives; the full-load hint is
                // shown below once the cargo reaches capacity.
                cargoStatusHintText.text = string.Empty;
            }
            // Only model entries beyond those already shown are added; with 2 items showing and 5
            // in the model, indices 2, 3 and 4 get new controls.
            for (int i = allShowingItemCtrls.Count; i < allCargos.Count; i++)
            {
                SingleItemCtrl tempCtrl = GetSingleItemCtrl();
                tempCtrl.LoadItem(DataManager.Instance.GetProductData(allCargos[i]));
                tempCtrl.transform.SetSiblingIndex(allShowingItemCtrls.Count);
                allShowingItemCtrls.Add(tempCtrl);
            }
            // Full load as LoadTruckCargo shows it.
            if (allCargos.Count == DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel - 1).para)
            {
                cargoStatusHintText.SetTextFormat(new List<LocalizationTextData>(1) { new LocalizationTextData("TRUCKFULLLOAD", true) });
                cargoStatusHintText.OnLocalization();
            }
        }
        else
        {
            // Any non-add update empties the whole list and shows the waiting hint.
            RecycleAllItems();
            cargoStatusHintText.SetTextFormat(new List<LocalizationTextData>(1) { new LocalizationTextData("WAITINGCARRYCARGO", true) });
            cargoStatusHintText.OnLocalization();
        }
    }

    private void LoadTruckInfo()
    {
        SDKManager.Instance.RabbitFacilityUIOpen(BuildingData);

        // Maximum level and the current row are keyed by building code and PlaceTime;
        // BuildingLevel counts from one, hence the minus one.
        int maxLevel = DataManager.Instance.GetFacilityMaxLevel(BuildingData.BuildingCode, BuildingData.PlaceTime);
        FacilityUpgradeData currentLevelData = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel - 1);

        if (BuildingData.BuildingLevel == maxLevel)
        {
            SetMaxLevelStyle();
        }
        else
        {
            SetNextLevelStyle();
            FacilityUpgradeData nextLevelData = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel);
            LocalizationTextFormatCache formatCache = new LocalizationTextFormatCache(8);
            // Each gain line is added only when the next level raises that stat; capacity going
            // from 10 to 12 appends an icon quad tag, the localized label, " +" and "2".
            if (nextLevelData.para > currentLevelData.para)
            {
                formatCache.AppendFormat(new LocalizationTextData("<quad name=货车载货量图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("TRUCKCAPCITY", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.para - currentLevelData.para).ToString(), false));
            }
            if (nextLevelData.FacilityRabAmount - currentLevelData.FacilityRabAmount > 0)
            {
                formatCache.AppendFormat(new LocalizationTextData("<quad name=兔子数图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("RABBITAMOUNT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.FacilityRabAmount - currentLevelData.FacilityRabAmount).ToString(), false));
            }
            if (nextLevelData.RabbitCarryAmount - currentLevelData.RabbitCarryAmount > 0)
            {
                formatCache.AppendFormat(new LocalizationTextData("<quad name=搬运数图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("CARRYAMOUNT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.RabbitCarryAmount - currentLevelData.RabbitCarryAmount).ToString(), false));
            }

            nextLevelEffectDes.SetTextFormat(formatCache);
            nextLevelEffectDes.OnLocalization();

            // The current level's row holds the cost of the next upgrade.
            BigInteger UpgradePrice = currentLevelData.CoinConsume.Value;
            upgradeCoinText.text = Price.PriceTranslation(UpgradePrice);

            upgradeBtn.interactable = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(Framework.Core.ModelFlag.Player).IsCoinEnough(UpgradePrice);
        }
        // This method also runs as the upgrade callback, so the level, stats and flash background
        // refresh after each upgrade.
        buildingLevelText.ChangeTextFormat(1, BuildingData.BuildingLevel.ToString());
        buildingLevelText.OnLocalization();
        // The stats line always lists the three current values, each after its icon tag: capacity,
        // rabbit amount and carry amount.
        LocalizationTextFormatCache desFormat = new LocalizationTextFormatCache(6);
        desFormat.AppendFormat(new LocalizationTextData("   <quad name=货车载货量图标size=55width=1/> ", false));
        desFormat.AppendFormat(new LocalizationTextData((currentLevelData.para).ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("   <quad name=兔子数图标size=55width=1/> ", false));
        desFormat.AppendFormat(new LocalizationTextData((currentLevelData.FacilityRabAmount).ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("   <quad name=搬运数图标size=55width=1/> ", false));
        desFormat.AppendFormat(new LocalizationTextData((currentLevelData.RabbitCarryAmount).ToString(), false));
        buildingDesText.SetTextFormat(desFormat);
        buildingDesText.OnLocalization();

        // Alpha 0 hides the flash background until Shining fades it.
        shiningBG.color = shiningBG.color.WithCol(a: 0);
    }

    /// <summary>
    /// The max and next-level styles switch the same three objects in opposite ways: upgrade button
    /// and next-level info versus the max-level hint.
    /// </summary>
    private void SetMaxLevelStyle()
    {
        upgradeBtn.gameObject.SetActive(false);
        maxLevelHintTrans.gameObject.SetActive(true);
        nextLevelHintTrans.gameObject.SetActive(false);
    }

    private void SetNextLevelStyle()
    {
        upgradeBtn.gameObject.SetActive(true);
        maxLevelHintTrans.gameObject.SetActive(false);
        nextLevelHintTrans.gameObject.SetActive(true);
    }

    #region ButtonClick

    private void OnClickUpgradeBtn()
    {
        if (upgradeBtn.IsInteractable())
        {
            // The upgrade is handed to EnvironmentSystem with LoadTruckInfo as its callback, and
            // the flash starts at once without waiting for it.
            Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(Framework. Core.SystemFlag.Environment).UpgradeFacilityLevel(BuildingData, LoadTruckInfo);

            Shining();
        }
        else
        {
            Framework.SingletonDontDestroy<Framework.UIManager>.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("COINNOTENOUGH");
        }
    }

    private void Shining()
    {
        // Killing the background's tweens first lets a quick second click restart the fade from
        // the start.
        shiningBG.DOKill();
        shiningBG.Fade(1, 0, 0.5f);
        // Completing the killed sweep runs its reset, so a new sweep starts from the first point.
        shiningStripe.DOKill(true);
        // The stripe is reset to the first point after the sweep finishes, ready for the next
        // flash.
        shiningStripe.DOLocalMoveX(shiningPoints[1].localPosition.x, 0.4f).OnComplete(() => { shiningStripe.localPosition = shiningPoints[0].localPosition; });
    }
    #endregion

    #region BLL + TTL

    private void LoadTruckCargo()
    {
        List<string> allCargos = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<TruckModel>(Framework.Core.ModelFlag.Truck).AllProductsInTruckShowToPlayer;
        // An empty truck shows the waiting hint and creates no item controls.
        if (allCargos.Count == 0)
        {
            cargoStatusHintText.SetTextFormat(new List<LocalizationTextData>(1) { new LocalizationTextData("WAITINGCARRYCARGO", true) });
            cargoStatusHintText.OnLocalization();
            return;
        }

        FacilityUpgradeData currentData = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel - 1);
        // Full load is when the item count equals the current level's para, the value shown as
        // capacity; below that the hint is blank.
        if (allCargos.Count == currentData.para)
        {
            cargoStatusHintText.SetTextFormat(new List<LocalizationTextData>(1) { new LocalizationTextData("TRUCKFULLLOAD", true) });
            cargoStatusHintText.OnLocalization();
        }
        else
        {
            cargoStatusHintText.text = string.Empty;
        }

        for (int i = 0; i < allCargos.Count; i++)
        {
            SingleItemCtrl tempCtrl = GetSingleItemCtrl();
            tempCtrl.LoadItem(DataManager.Instance.GetProductData(allCargos[i]));
            // The sibling index keeps new controls in model order ahead of pooled inactive ones.
            tempCtrl.transform.SetSiblingIndex(allShowingItemCtrls.Count);
            allShowingItemCtrls.Add(tempCtrl);
        }
    }

    private SingleItemCtrl GetSingleItemCtrl()
    {
        if (allItemCtrlPool.Count > 0)
        {
            SingleItemCtrl tempCtrl = allItemCtrlPool.Dequeue();
            tempCtrl.gameObject.SetActive(true);
            return tempCtrl;
        }
        else
        {
            // A fresh control is instantiated under the cargo content when the pool is empty.
            return ResourceManager.Instance.LoadPrefabInstance("SingleItemCtrl", "Prefabs/UIPart", cargoItemRoot, true).GetComponent<SingleItemCtrl>();
        }
    }

    private void RecycleAllItems()
    {
        // Recycled controls are deactivated, queued and dropped from the showing list, whose count
        // then starts again from zero for the next load.
        if (allShowingItemCtrls.Count > 0)
        {
            for (int i = 0; i < allShowingItemCtrls.Count; i++)
            {
                allShowingItemCtrls[i].gameObject.SetActive(false);
                allItemCtrlPool.Enqueue(allShowingItemCtrls[i]);
            }
            allShowingItemCtrls.Clear();
        }
    }
    #endregion

}
