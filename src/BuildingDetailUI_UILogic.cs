/*
 * Drives the detail panel for one placed facility. InitUI looks up child widgets once by path and
 * wires the buttons. LoadBuildingInfo fills the panel from a save record and hooks the matching
 * world controller, and Hide unhooks the coin and facility events and returns the material widgets
 * to a pool. RefreshShowingData builds the level, description and next-level text, and it runs
 * again as the callback after an upgrade. While a producing facility is shown, a coroutine scales
 * the progress bar every frame.
 */
using Data;
using DG.Tweening;
using Framework;
using Framework.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingDetailUI_UILogic : UILogic
{
    #region Field
    /// <summary>
    /// Parent view cast to its concrete type; it supplies the padding and spacing that
    /// CalculateMatItemLocalX uses.
    /// </summary>
    private BuildingDetailUI _buildingDetailUI;

    private LocalizationTextComponent nameText;
    private LocalizationTextComponent buildingLevelText;
    private LocalizationTextPicMixComponent buildingDesText;
    private LocalizationTextPicMixComponent nextLevelEffectDes;
    private Transform formulaListRoot;
    private SingleItemCtrl productItemCtrl;
    private Text upgradeCoinText;
    private Button upgradeBtn;
    private Transform maxLevelHintTrans;
    private Transform nextLevelHintTrans;

    /// <summary>
    /// Hidden material widgets kept for reuse across openings of the panel; 4 is only the starting
    /// capacity.
    /// </summary>
    private Queue<SingleItemCtrl> allMatItemCtrlPools = new Queue<SingleItemCtrl>(4);
    /// <summary>
    /// Material widgets now on screen, keyed by product code. UpdateMats indexes this with the keys
    /// the production model returns, so LoadMaterials must have filled it with the same keys.
    /// </summary>
    private Dictionary<string, SingleItemCtrl> allShowingMatItemCtrls = new Dictionary<string, SingleItemCtrl>(4);

    /// <summary>
    /// Set by LoadBuildingInfo and read by OnCoinUpdate, Hide and the click handlers, so
    /// LoadBuildingInfo must run before any of them.
    /// </summary>
    public BuildingPlaceSaveData BuildingData { get; private set; }

    /// <summary>
    /// World controller of the shown building; Hide uses it to remove the event handlers that
    /// LoadBuildingInfo added.
    /// </summary>
    public BaseBuildingCtrl BuildingCtrl { get; private set; }
    private Button changeFormulaBtn;
    private Transform formulaPanel;
    #endregion

    #region Method
    /// <summary>
    /// Each widget is found by a fixed hierarchy path; if a child is renamed, Find returns null and
    /// the following GetComponent call throws.
    /// </summary>
    public override void InitUI()
    {
        _buildingDetailUI = parentUIView as BuildingDetailUI;
        Transform _uiTrans = parentUIView.transform;
        nameText = _uiTrans.Find("Bg/NameBottom/Name").GetComponent<LocalizationTextComponent>();
        buildingLevelText = _uiTrans.Find("Bg/LevelBottom/BuildingLevel").GetComponent<LocalizationTextComponent>();
        // The level text has two parts: the localized label, and slot 1, which RefreshShowingData
        // later replaces with the level number.
        buildingLevelText.SetTextFormat(new List<LocalizationTextData>(2)
        {
            new LocalizationTextData("LEVEL:",true),
            new LocalizationTextData("0",false)
        });
        buildingDesText = _uiTrans.Find("Bg/BuildingDesBottom/BuildingDes").GetComponent<LocalizationTextPicMixComponent>();
        nextLevelEffectDes = _uiTrans.Find("Bg/NextLevelInfo/EffectDes").GetComponent<LocalizationTextPicMixComponent>();
        formulaListRoot = _uiTrans.Find("Bg/FormulaPanel/FormulaList");
        productItemCtrl = _uiTrans.Find("Bg/FormulaPanel/Product").GetComponent<SingleItemCtrl>();
        upgradeCoinText = _uiTrans.Find("Bg/UpgradeBtn/CoinAmount").GetComponent<Text>();
        upgradeBtn = _uiTrans.Find("Bg/UpgradeBtn").GetComponent<Button>();
        // OnClickUpgradeBtn checks interactability itself and shows a coin hint when the button is
        // off.
        upgradeBtn.GetComponent<ClickCheck>().OnClick.AddListener(OnClickUpgradeBtn);
        maxLevelHintTrans = _uiTrans.Find("Bg/MaxLevelHint");
        nextLevelHintTrans = _uiTrans.Find("Bg/NextLevelInfo");
        formulaPanel = _uiTrans.Find("Bg/FormulaPanel");
        changeFormulaBtn = _uiTrans.Find("Bg/FormulaPanel/ChangeFormulaBtn").GetComponent<Button>();
        changeFormulaBtn.onClick.AddListener(OnClickChangeFormulaBtn);

        shiningBG = _uiTrans.Find("Bg/ShiningBG").GetComponent<Image>();
        shiningStripe = _uiTrans.Find("Bg/ShiningBG/ShiningStripe");
        // Index 1 is where the stripe's sweep ends, and index 0 is where Shining puts the stripe
        // back afterwards.
        shiningPoints[0] = _uiTrans.Find("Bg/ShiningBG/stripePoint1");
        shiningPoints[1] = _uiTrans.Find("Bg/ShiningBG/stripePoint2");

        progressImgTrans = _uiTrans.Find("Bg/FormulaPanel/Progress");
        lockPanel = _uiTrans.Find("Bg/LockPanel").gameObject;
    }




    /// <summary>
    /// Subscribes to coin changes so the upgrade button follows the balance; Hide removes the
    /// handler, so each Show must be paired with a Hide or the handler runs twice.
    /// </summary>
    public override void Show()
    {
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnCoinUpdateEvent += OnCoinUpdate;
        parentUIView.gameObject.SetActive(true);

        // A player level of 1 shows the lock panel over the detail; level 2 or higher hides it.
        if (CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).CurrentLevel < 2)
        {
            lockPanel.SetActive(true);
        }
        else{
            lockPanel.SetActive_Check(false);
        }
    }

    /// <summary>
    /// Undoes what Show and LoadBuildingInfo set up: the coin handler, the shown material widgets
    /// and the facility event handlers.
    /// </summary>
    public override void Hide()
    {
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnCoinUpdateEvent -= OnCoinUpdate;
        // Emptying the shown-widget dictionary here keeps the next LoadMaterials from adding a
        // duplicate product key.
        RecycleAllItemCtrls();

        if (BuildingCtrl is UsualProductionalFacility facility)
        {
            facility.UpdateMatEvent -= UpdateMats;
            facility.UpdateProductEvent -= UpdateProdcut;
        }

        // Reports the close with the same save record that LoadBuildingInfo reported on open.
        SDKManager.Instance.RabbitFacilityUIClose(BuildingData);

        parentUIView.gameObject.SetActive(false);
    }


    /// <summary>
    /// Upgrade data is indexed by level minus one, so a level-1 facility reads entry 0, the same
    /// entry whose cost RefreshShowingData displays.
    /// </summary>
    private void OnCoinUpdate()
    {
        var upgradeConsume = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel-1).CoinConsume.Value;
        upgradeBtn.interactable = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsCoinEnough(upgradeConsume);
    }


    /// <summary>
    /// BuildingData is assigned before the refresh and load steps because all of them read it. The
    /// controller is then found by building code plus the reference position that the environment
    /// model computes.
    /// </summary>
    public void LoadBuildingInfo(BuildingPlaceSaveData buildingData)
    {
        SDKManager.Instance.RabbitFacilityUIOpen(buildingData);

        BuildingData = buildingData;
        RefreshShowingData();
        LoadMaterials();
        LoadProduct();
        Vector2Int refPos = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
        BuildingCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);

        // Only this facility type raises material and product events and reports production
        // progress; for any other building the progress bar is flattened to zero width.
        if (BuildingCtrl is UsualProductionalFacility facility)
        {
            facility.UpdateMatEvent += UpdateMats;
            facility.UpdateProductEvent += UpdateProdcut;
            parentUIView.StartCoroutine(Update_IE());
        }
        else
        {
            progressImgTrans.localScale = new Vector3(0, 1, 1);
        }
    }

    /// <summary>
    /// Filled in InitUI and read by Shining.
    /// </summary>
    private Transform[] shiningPoints = new Transform[2];



    /// <summary>
    /// Has no exit condition and writes the facility's progress straight into the x scale, so a
    /// progress of 0.5 draws half the full width. Unity stops the coroutine when Hide deactivates
    /// the view's GameObject.
    /// </summary>
    private IEnumerator Update_IE()
    {
        var facility = BuildingCtrl as UsualProductionalFacility;

        while (true)
        {
            progressImgTrans.localScale = new Vector3(facility.GetFacilityProduceProgress(), 1, 1);
            yield return null;
        }
    }

    /// <summary>
    /// Only updates amounts on widgets that already exist; a material code that LoadMaterials did
    /// not add would raise a missing-key error.
    /// </summary>
    private void UpdateMats()
    {
        var matInfos = CALRENOFrame.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetFacilityMaterials(BuildingData);
        foreach (var matInfo in matInfos)
        {
            allShowingMatItemCtrls[matInfo.Key].SetItemAmount(matInfo.Value);
        }
    }
    private void UpdateProdcut()
    {
        int productNum = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFacilityProductShowToPlayerAmount(BuildingData);
        productItemCtrl.SetItemAmount(productNum);
    }


    /// <summary>
    /// Also serves as the callback after an upgrade, so it has to rebuild everything that depends
    /// on the level. It hides the change-formula button and sets the formula panel's x position to
    /// 0.
    /// </summary>
    private void RefreshShowingData()
    {
        var showingBuildData = DataManager.Instance.GetBuildingData(BuildingData.BuildingCode);
        nameText.SetTextFormat(new List<LocalizationTextData>(1)
        {
            new LocalizationTextData(showingBuildData.NameKey, true)
        });
        nameText.OnLocalization();
        changeFormulaBtn.gameObject.SetActive(false);
        var pos = formulaPanel.localPosition; pos.x = 0;
        formulaPanel.localPosition = pos;

        int maxLevel = DataManager.Instance.GetFacilityMaxLevel(BuildingData.BuildingCode, BuildingData.PlaceTime);
        var showingUpgradeData = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel - 1);
        // With a max level of 5, a level-5 facility gets the max-level style and skips both the
        // next-level text and the cost text.
        if (BuildingData.BuildingLevel == maxLevel)
        {
            //facility level has reached the max
            SetMaxLevelStyle();
        }
        else
        {
            SetNextLevelStyle();

            #region Next level effect
            // Index BuildingLevel is one past the current entry, so this holds the next level's
            // stats.
            var nextLevelData = DataManager.Instance.GetFacilityUpgradeData(BuildingData.BuildingCode, BuildingData.PlaceTime, BuildingData.BuildingLevel);
            var formatCache = new LocalizationTextFormatCache(8);
            // Each stat is appended only when the next level raises it; for example, WorkRate
            // going from 3 to 5 appends " +2". Stats that stay the same or fall are left out, so
            // the text is empty if nothing grows.
            if (nextLevelData.WorkRate > showingUpgradeData.WorkRate)
            {
                // The false flag marks literal text such as this inline quad tag, and true marks
                // keys like PRODUCEEFFICIENT that are localized.
                formatCache.AppendFormat(new LocalizationTextData("  <quad name=生产速度图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("PRODUCEEFFICIENT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.WorkRate - showingUpgradeData.WorkRate).ToString(), false));
            }
            if (nextLevelData.CostRate > showingUpgradeData.CostRate)
            {
                formatCache.AppendFormat(new LocalizationTextData("  <quad name=产量图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("PRODUCTIVITY", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.CostRate - showingUpgradeData.CostRate).ToString(), false));
            }
            if (nextLevelData.FacilityRabAmount - showingUpgradeData.FacilityRabAmount > 0)
            {
                formatCache.AppendFormat(new LocalizationTextData("  <quad name=兔子数图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("RABBITAMOUNT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.FacilityRabAmount - showingUpgradeData.FacilityRabAmount).ToString(), false));
            }
            if (nextLevelData.RabbitCarryAmount - showingUpgradeData.RabbitCarryAmount > 0)
            {
                formatCache.AppendFormat(new LocalizationTextData("  <quad name=搬运数图标size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("CARRYAMOUNT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.RabbitCarryAmount - showingUpgradeData.RabbitCarryAmount).ToString(), false));
            }

            if(nextLevelData.facRate - showingUpgradeData.facRate > 0)
            {
                formatCache.AppendFormat(new LocalizationTextData("  <quad name=设施评分size=55width=1/>", false));
                formatCache.AppendFormat(new LocalizationTextData("FACILITYPOINT", true));
                formatCache.AppendFormat(new LocalizationTextData(" +", false));
                formatCache.AppendFormat(new LocalizationTextData((nextLevelData.facRate - showingUpgradeData.facRate).ToString(), false));
            }

            nextLevelEffectDes.SetTextFormat(formatCache);
            nextLevelEffectDes.OnLocalization();
            #endregion

            #region Upgrade consume
            // The cost comes from the current level's entry. OnCoinUpdate repeats the same
            // affordability check whenever the coin balance changes.
            var consume = showingUpgradeData.CoinConsume.Value;
            upgradeCoinText.text = Price.PriceTranslation(consume);
            upgradeBtn.interactable = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsCoinEnough(consume);
            #endregion
        }

        buildingLevelText.ChangeTextFormat(1, BuildingData.BuildingLevel.ToString());
        buildingLevelText.OnLocalization();

        // The facility score shown is the build data for PlaceTime minus one plus the current
        // upgrade entry; for example, 10 plus 4 shows 14.
        var lastBuildData = DataManager.Instance.GetFacilityBuildData(BuildingData.BuildingCode, BuildingData.PlaceTime - 1);
        var desFormat = new LocalizationTextFormatCache(10);
        desFormat.AppendFormat(new LocalizationTextData("  <quad name=生产速度图标size=55width=1/> ", false));      desFormat.AppendFormat(new LocalizationTextData(showingUpgradeData.WorkRate.ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("  <quad name=产量图标size=55width=1/> ", false));          desFormat.AppendFormat(new LocalizationTextData(showingUpgradeData.CostRate.ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("  <quad name=兔子数图标size=55width=1/> ", false));        desFormat.AppendFormat(new LocalizationTextData(showingUpgradeData.FacilityRabAmount.ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("  <quad name=搬运数图标size=55width=1/> ", false));        desFormat.AppendFormat(new LocalizationTextData(showingUpgradeData.RabbitCarryAmount.ToString(), false));
        desFormat.AppendFormat(new LocalizationTextData("  <quad name=设施评分size=55width=1/> ", false));        desFormat.AppendFormat(new LocalizationTextData((lastBuildData.facRate+showingUpgradeData.facRate).ToString(), false));
        buildingDesText.SetTextFormat(desFormat);
        buildingDesText.OnLocalization();

        // Sets the shine image's alpha to 0 so it stays invisible until Shining fades it.
        shiningBG.color = shiningBG.color.WithCol(a: 0);
    }

    /// <summary>
    /// Counterpart of SetNextLevelStyle; the two toggle the same three objects in opposite ways.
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
    /// <summary>
    /// If the model returns null, no widgets are shown. Each widget's lack hint turns on only when
    /// the storehouse holds none of that material and no placed building produces it. A widget's
    /// slot is the number of widgets already shown, so materials sit at slots 0, 1, 2 in the order
    /// they are listed.
    /// </summary>
    private void LoadMaterials()
    {
        var matInfos = CALRENOFrame.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetFacilityMaterials(BuildingData);
        var environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        var playerModel = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        if (matInfos != null)
        {
            foreach(var matInfo in matInfos)
            {
                var itemCtrl = GetSingleItemCtrl();
                // The lambda captures matInfo.Key; since C# 5 a foreach variable is new on each
                // pass, so each widget gets its own product code.
                itemCtrl.LoadItem(DataManager.Instance.GetProductData(matInfo.Key), matInfo.Value, () => OnClickMatItem(matInfo.Key));
                bool isStoreHouseRemain = playerModel.IsStoreHouseMatRemain(matInfo.Key);
                bool hasFacilityProduce = environmentModel.GetTargetBuildDataByProduct(matInfo.Key)!=null;
                itemCtrl.SetLackHintActive(!isStoreHouseRemain && !hasFacilityProduce);
                itemCtrl.transform.localPosition = new Vector3(CalculateMatItemLocalX(allShowingMatItemCtrls.Count), 0, 0);
                allShowingMatItemCtrls.Add(matInfo.Key,itemCtrl);
            }
        }

    }

    /// <summary>
    /// With padding 20, spacing 100 and index 1, x is 20 + 100 × 1.5 = 170, which is the centre of
    /// the second slot.
    /// </summary>
    private float CalculateMatItemLocalX(int index)
    {
        return _buildingDetailUI.FormulaPaddingX + _buildingDetailUI.FormulaListSpacingx * (index + 0.5f);
    }
    /// <summary>
    /// If a placed building produces the material, the panel closes and the camera focuses on that
    /// building. Otherwise the panel closes, layout editing starts, and the inventory list opens
    /// with the recycle and inventory buttons hidden.
    /// </summary>
    private void OnClickMatItem(string productCode)
    {
        var environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
        BuildingPlaceSaveData targetBuildingData = environmentModel.GetTargetBuildDataByProduct(productCode);
        if (targetBuildingData!=null)
        {
            UIManager.Instance.HideView(nameof(BuildingDetailUI));
            Vector2Int refPos = environmentModel.GetBuildingRefPos(targetBuildingData);
            Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(targetBuildingData.BuildingCode, refPos).ShowInfoWhenNormal();
            SingletonDontDestroy<CameraController>.Instance.FocusBuilding(targetBuildingData);
        }
        else
        {
            UIManager.Instance.HideView(nameof(BuildingDetailUI));
            CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).StartEditLayout();
            UIManager.Instance.ShowView<BuildingInventoryUI>(nameof(BuildingInventoryUI), "Tips");
            EditLayoutUI editLayoutUI = UIManager.Instance.GetView<EditLayoutUI>(nameof(EditLayoutUI));
            editLayoutUI.HideRecycleBtn();
            editLayoutUI.HideBuildingInventoryBtn();
        }
    }

    /// <summary>
    /// Reactivates a pooled widget when one is available; otherwise it creates a new prefab
    /// instance under the formula list.
    /// </summary>
    private SingleItemCtrl GetSingleItemCtrl()
    {
        if (allMatItemCtrlPools.Count > 0)
        {
            var itemCtrl = allMatItemCtrlPools.Dequeue();
            itemCtrl.gameObject.SetActive(true);
            return itemCtrl;
        }
        else
        {
            return ResourceManager.Instance.LoadPrefabInstance("SingleItemCtrl", "Prefabs/UIPart", formulaListRoot, true).GetComponent<SingleItemCtrl>();
        }
    }
    /// <summary>
    /// Deactivates each shown widget and queues it; the dictionary is cleared after the loop
    /// because it cannot be changed while it is being enumerated.
    /// </summary>
    private void RecycleAllItemCtrls()
    {
        if (allShowingMatItemCtrls.Count > 0)
        {
            foreach(var itemCtrl in allShowingMatItemCtrls)
            {
                itemCtrl.Value.gameObject.SetActive(false);
                allMatItemCtrlPools.Enqueue(itemCtrl.Value);
            }
            allShowingMatItemCtrls.Clear();
        }
    }





    /// <summary>
    /// The product widget is a single fixed child, so it is reloaded in place and never pooled.
    /// </summary>
    private void LoadProduct()
    {
        int amount = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFacilityProductShowToPlayerAmount(BuildingData);
        productItemCtrl.LoadItem(DataManager.Instance.GetProductData(BuildingData.ProductCode), amount, OnClickProductItem);
    }

    private void OnClickProductItem()
    {

    }


    private void OnClickChangeFormulaBtn()
    {
        CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).TryChangeFacilityProductFormula(BuildingData);
    }
    /// <summary>
    /// Starts the upgrade with RefreshShowingData as its callback, and begins the shine effect
    /// straight away without waiting for the callback.
    /// </summary>
    private void OnClickUpgradeBtn()
    {


        if (upgradeBtn.IsInteractable())
        {
            CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UpgradeFacilityLevel(BuildingData, RefreshShowingData);
            Shining();

        }
        else
        {
            UIManager.Instance.ShowView<MessageHintUI>(nameof(MessageHintUI), "Tips")
                .ShowMessageHint("COINNOTENOUGH");
        }
    }




    private Image shiningBG;
    private Transform shiningStripe;
    private Transform progressImgTrans;
    private GameObject lockPanel;

    /// <summary>
    /// DOKill stops any running tweens first, so repeated upgrades restart the effect rather than
    /// stacking it. The stripe slides to the end point in 0.4 seconds and then jumps back to the
    /// start point.
    /// </summary>
    private void Shining()
    {
        shiningBG.DOKill(false);
        shiningBG.Fade(1, 0, 0.5f);

        shiningStripe.DOKill(false);
        shiningStripe.DOLocalMoveX(shiningPoints[1].localPosition.x, 0.4f).
            OnComplete(() => { shiningStripe.localPosition = shiningPoints[0].localPosition; });
    }
    #endregion
}
