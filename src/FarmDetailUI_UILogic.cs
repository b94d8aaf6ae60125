/*
 * Fills the farm detail panel from PlayerModel and the farm level table: current facility points
 * and formula amount, progress bars toward the next level, and the buildings that level unlocks.
 * Show reloads everything on each open, and Hide returns every unlock-building control to a pool,
 * so the next Show starts from an empty list. At the table's last level the panel shrinks to
 * MaxLevelHeight, hides the unlock section and fills both bars. Otherwise it uses
 * NotMaxLevelHeight and shows "have/need" counts. Two hint buttons open the facility-point and
 * formula-amount tips views on top of this panel.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Framework.Core;

public class FarmDetailUI_UILogic : UILogic
{
    #region Other Variables
    /// <summary>
    /// Controls displayed during the current Show. RecycleAllUnlockBuildingCtrls empties this list.
    /// </summary>
    private List<UnlockBuildingCtrl> allShowingUnlockBuildingCtrls = new List<UnlockBuildingCtrl>(8);
    /// <summary>
    /// Inactive controls kept for reuse, so a prefab is only instantiated when more rewards are
    /// shown than have ever been created.
    /// </summary>
    private Queue<UnlockBuildingCtrl> allUnlockBuildingPools = new Queue<UnlockBuildingCtrl>(8);
    #endregion

    #region Ctrl Parameters
    private FarmDetailUI parentUI;
    private RectTransform m_RectTransform;
    private Transform buildingUnlockRoot;
    private LocalizationTextComponent levelUpHintText;
    private Text facilityPointText;
    private Text formulaAmountText;
    private Text unlockBuildingHintText;
    private Image facPointProgressImg;
    private Image formulaAmountProgressImg;
    private LocalizationTextComponent currentLevelText;
    #endregion

    #region Base Methods
    public override void InitUI()
    {
        parentUI = parentUIView as FarmDetailUI;
        Transform tempTrans = parentUIView.transform;

        // LoadFarmDetail changes only the height of Bg, keeping its current width.
        m_RectTransform = tempTrans.Find("Bg").GetComponent<RectTransform>();
        levelUpHintText = tempTrans.Find("Bg/LevelUpHint").GetComponent<LocalizationTextComponent>();
        buildingUnlockRoot = tempTrans.Find("Bg/UnlockBuildingRoot");

        facilityPointText = tempTrans.Find("Bg/FacPointProgressText").GetComponent<Text>();
        facPointProgressImg = tempTrans.Find("Bg/FacPointProgress").GetComponent<Image>();
        formulaAmountText = tempTrans.Find("Bg/FormulaAmountProgressText").GetComponent<Text>();
        formulaAmountProgressImg = tempTrans.Find("Bg/FormulaAmountProgress").GetComponent<Image>();

        tempTrans.Find("Bg/FacPointHint").GetComponent<Button>().onClick.AddListener(OnClickPromoteFacPointBtn);
        tempTrans.Find("Bg/FormulaAmountHint").GetComponent<Button>().onClick.AddListener(OnPromoteFormulaAmountBtn);
        unlockBuildingHintText = tempTrans.Find("Bg/BuildingUnlockHint").GetComponent<Text>();
        currentLevelText = parentUIView.transform.Find("Bg/CurrentLevelHint").GetComponent<LocalizationTextComponent>();
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        LoadFarmDetail();
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmUIOpen();
    }

    public override void Hide()
    {
        // Recycling before deactivating leaves allShowingUnlockBuildingCtrls empty between opens.
        // Without it, the next LoadFarmDetail would add a second set of controls next to the old
        // ones.
        RecycleAllUnlockBuildingCtrls();
        parentUIView.gameObject.SetActive(false);
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmUIClose();
    }
    #endregion

    #region Other Methods
    private void LoadFarmDetail()
    {
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        int farmLevel = playerModel.CurrentLevel;
        int farmMaxLevel = DataManager.Instance.GetFarmMaxLevel();
        // Only an exact match takes the max-level layout. Any other level, including one above the
        // table's maximum, goes to the next-level branch.
        if (farmLevel == farmMaxLevel)
        {
            //如果当前等级已经是数据表中的最高等级，则不需要显示下一等级解锁的建筑
            facilityPointText.text = playerModel.GetPlayerFacilityPointSummary().ToString();
            formulaAmountText.text = playerModel.GetFormulaAmount().ToString();
            m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, parentUI.MaxLevelHeight);
            levelUpHintText.SetTextFormat(new LocalizationTextData("FARMREACHMAXLEVEL", true));
            levelUpHintText.OnLocalization();
            buildingUnlockRoot.gameObject.SetActive(false);
            unlockBuildingHintText.gameObject.SetActive(false);

            facPointProgressImg.fillAmount = 1;
            formulaAmountProgressImg.fillAmount = 1;

            currentLevelText.text = string.Empty;
        }
        else
        {
            m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, parentUI.NotMaxLevelHeight);
            buildingUnlockRoot.gameObject.SetActive(true);
            unlockBuildingHintText.gameObject.SetActive(true);
            levelUpHintText.SetTextFormat(new LocalizationTextData("NEXTLEVELNEED", true));
            levelUpHintText.OnLocalization();
            // The next level's requirements are read at farmLevel - 1, so at level 3 entry 2 is
            // read: its facRate and foodRate are the targets and its rewards are listed below.
            // FarmLevelUpUI reads this same entry with CurrentLevel - 2 once level 4 is reached.
            FarmLevel farmLevelData = DataManager.Instance.GetFarmLevel(farmLevel - 1);
            facilityPointText.text = string.Format("{0}/{1}", playerModel.GetPlayerFacilityPointSummary(), farmLevelData.facRate);
            formulaAmountText.text = string.Format("{0}/{1}", playerModel.GetFormulaAmount(), farmLevelData.foodRate);
            // Float division gives the bar fraction; for example, 30 of 120 points fills 0.25.
            // Image.fillAmount clamps anything above 1.
            facPointProgressImg.fillAmount = (float)playerModel.GetPlayerFacilityPointSummary() / farmLevelData.facRate;
            formulaAmountProgressImg.fillAmount = (float)playerModel.GetFormulaAmount() / farmLevelData.foodRate;
            // The level line is built from four parts: the CURRENTFARMLEVEL key flagged true, then
            // a quad tag, a space and the level number, which are all flagged false.
            List<LocalizationTextData> levelTextDatas = new List<LocalizationTextData>(4);
            levelTextDatas.Add(new LocalizationTextData("CURRENTFARMLEVEL", true));
            levelTextDatas.Add(new LocalizationTextData("<quad name=等级size=55width=1/>", false));
            levelTextDatas.Add(new LocalizationTextData(" ", false));
            levelTextDatas.Add(new LocalizationTextData(farmLevel.ToString(), false));
            currentLevelText.SetTextFormat(levelTextDatas);
            currentLevelText.OnLocalization();
            // rewardType and rewardNumber are parallel arrays. Entry i shows rewardType[i] with
            // count rewardNumber[i], so rewardNumber needs at least as many elements as
            // rewardType.
            if (farmLevelData.rewardType != null && farmLevelData.rewardType.Length > 0)
            {
                for (int i = 0; i < farmLevelData.rewardType.Length; i++)
                {
                    UnlockBuildingCtrl unlockBuildingCtrl = GetUnlockBuildingCtrl();
                    unlockBuildingCtrl.LoadBuilding(farmLevelData.rewardType[i], farmLevelData.rewardNumber[i]);
                    allShowingUnlockBuildingCtrls.Add(unlockBuildingCtrl);
                }
            }
        }
    }

    /// <summary>
    /// 从UnlockBuildingCtrl池中获取或实例化显示解锁建筑的组件
    /// </summary>
    /// <returns></returns>
    private UnlockBuildingCtrl GetUnlockBuildingCtrl()
    {
        // Pooled controls were already initialised when first created, so they only need
        // reactivating. New ones are instantiated under buildingUnlockRoot and get Init once.
        if (allUnlockBuildingPools.Count > 0)
        {
            UnlockBuildingCtrl t_UnlockBuildingCtrl = allUnlockBuildingPools.Dequeue();
            t_UnlockBuildingCtrl.gameObject.SetActive(true);
            return t_UnlockBuildingCtrl;
        }
        else
        {
            UnlockBuildingCtrl t_UnlockBuildingCtrl = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("UnlockBuildingCtrl", "Prefabs/UIPart", buildingUnlockRoot, true).GetComponent<UnlockBuildingCtrl>();
            t_UnlockBuildingCtrl.Init();
            return t_UnlockBuildingCtrl;
        }
    }

    /// <summary>
    /// 将正在显示的解锁建筑回收到池中
    /// </summary>
    private void RecycleAllUnlockBuildingCtrls()
    {
        // Recycled controls stay parented under buildingUnlockRoot and are handed out again in the
        // order they were queued.
        if (allShowingUnlockBuildingCtrls.Count > 0)
        {
            for (int i = 0; i < allShowingUnlockBuildingCtrls.Count; i++)
            {
                allShowingUnlockBuildingCtrls[i].gameObject.SetActive(false);
                allUnlockBuildingPools.Enqueue(allShowingUnlockBuildingCtrls[i]);
            }
            allShowingUnlockBuildingCtrls.Clear();
        }
    }

    /// <summary>
    /// 打开研发设施点中心界面
    /// </summary>
    private void OnClickPromoteFacPointBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // The tips view opens on the "Tips" layer without hiding this panel; the tips views' own
        // buttons close both.
        SingletonDontDestroy<UIManager>.Instance.ShowView<FacilityPointUpgradeUI>("FacilityPointUpgradeUI", "Tips");
    }

    /// <summary>
    /// 打开研发配方量中心界面
    /// </summary>
    private void OnPromoteFormulaAmountBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.ShowView<FormulaAmountUpgradeUI>("FormulaAmountUpgradeUI", "Tips");
    }
    #endregion
}
