/*
 * Runs the top bar, which shows level, coin, crystal, rabbit count, facility points and formula
 * count, plus a level progress fill. Show pulls every value from the player and rabbit models, and
 * other code can push single values through the public Update methods. Progress is the share of
 * facility points between the previous farm level's facRate threshold and the current one's.
 * UpdateLevel and UpdateFacitlityPoint both compute it. Tapping the level, facility points or
 * formula count opens the farm detail view; the coin and crystal icons both open the same ad
 * popup.
 */
using DG.Tweening;
using Framework;
using Framework.Core;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class MainTopUI_UILogic : UILogic
{
    private Text levelText;
    private Text coinText;
    private Text crystalText;
    private Text rabbitAmountText;
    private Text facilityPointText;
    private Text formulaAmountText;
    private Image levelProgressImg;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        levelText = tran.Find("Level/Level").GetComponent<Text>();
        coinText = tran.Find("PlayerInfoPanel/Bottom/Coin/Text").GetComponent<Text>();
        crystalText = tran.Find("PlayerInfoPanel/Bottom/Crystal/Text").GetComponent<Text>();
        rabbitAmountText = tran.Find("PlayerInfoPanel/Bottom/RabbitAmount/Text").GetComponent<Text>();
        facilityPointText = tran.Find("FacilityPoint/Rate").GetComponent<Text>();
        formulaAmountText = tran.Find("FormulaAmount/Amount").GetComponent<Text>();

        // All three tap areas share one handler, so each opens the same farm detail view.
        tran.Find("Level").GetComponent<ClickCheck>().OnClick.AddListener(ShowFarmDetalUI);
        tran.Find("FacilityPoint").GetComponent<ClickCheck>().OnClick.AddListener(ShowFarmDetalUI);
        tran.Find("FormulaAmount").GetComponent<ClickCheck>().OnClick.AddListener(ShowFarmDetalUI);

        tran.Find("SettingBtn").GetComponent<Button>().onClick.AddListener(OnClickSettingBtn);
        tran.Find("PlayerInfoPanel/Bottom/Coin/Icon").GetComponent<ClickCheck>().OnClick.AddListener(OnClickAddCoinBtn);
        tran.Find("PlayerInfoPanel/Bottom/Crystal/Icon").GetComponent<ClickCheck>().OnClick.AddListener(OnClickAddDiamondBtn);

        levelProgressImg = tran.Find("Level/Progress").GetComponent<Image>();
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);

        var playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        UpdateLevel(playerModel.CurrentLevel);
        UpdateCoin(playerModel.Coin);
        UpdateCrystal(playerModel.Crystal);
        UpdateRabbitAmount(SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<Model.RabbitModel>(ModelFlag.Rabbit).GetRabbitAmount());

        // This also rewrites the progress fill that UpdateLevel just set, from the same facility
        // point total.
        UpdateFacitlityPoint(playerModel.GetPlayerFacilityPointSummary());

        UpdateFormulaAmount(playerModel.GetFormulaAmount());
    }

    private void ShowFarmDetalUI()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.ShowView<FarmDetailUI>("FarmDetailUI");
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void UpdateLevel(int level)
    {
        levelText.text = level.ToString();
        // Levels start at 1, so the table row for the current level is level - 1.
        var curFarmLevel = Framework.DataManager.Instance.GetFarmLevel(level - 1);
        // At level 1 there is no previous row, so the lower threshold is 0.
        var lastFarmLevel = level > 1 ? Framework.DataManager.Instance.GetFarmLevel(level - 2).facRate : 0;
        // Example: previous facRate 100, current facRate 250, facility points 175 gives (175 -
        // 100) / (250 - 100) = 0.5; the float cast stops integer division from truncating it to 0.
        var progress = (float)(SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetPlayerFacilityPointSummary() - lastFarmLevel) / (curFarmLevel.facRate - lastFarmLevel);
        levelProgressImg.fillAmount = progress;
    }

    public void UpdateCoin(BigInteger bigInt)
    {
        // The coin total is a BigInteger, so it is formatted through Price.PriceTranslation
        // instead of ToString.
        coinText.text = Price.PriceTranslation(bigInt);
    }

    public void UpdateCrystal(int crystal)
    {
        crystalText.text = crystal.ToString();
    }
    public void UpdateRabbitAmount(int amount)
    {
        rabbitAmountText.text = amount.ToString();
    }

    public void UpdateFacitlityPoint(int facilityPoint)
    {
        facilityPointText.text = facilityPoint.ToString();
        // The level comes from the player model, not from a parameter, so the fill always uses the
        // stored current level.
        var level = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).CurrentLevel;
        var levelInfo = Framework.DataManager.Instance.GetFarmLevel(level - 1);
        var lastFarmLevel = level > 1 ? Framework.DataManager.Instance.GetFarmLevel(level - 2).facRate : 0;
        // Same formula as UpdateLevel, but it uses the facility point value passed in instead of
        // reading it from the model.
        var progress = (float)(facilityPoint - lastFarmLevel) / (levelInfo.facRate - lastFarmLevel);
        levelProgressImg.fillAmount = progress;
    }

    public void UpdateFormulaAmount(int amount)
    {
        formulaAmountText.text = amount.ToString();
    }

    private void OnClickSettingBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.ShowView<SettingUI>("SettingUI", "Tips");
    }

    private void OnClickAddCoinBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.ShowView<AdvertisePopoutWinUI>("AdvertisePopoutWinUI", "Tips");
    }

    private void OnClickAddDiamondBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // Opens the same popup as the coin icon.
        SingletonDontDestroy<UIManager>.Instance.ShowView<AdvertisePopoutWinUI>("AdvertisePopoutWinUI", "Tips");
    }
}
