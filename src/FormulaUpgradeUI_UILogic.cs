/*
 * Runs a formula-upgrade panel with one Handler per product card (Bread, Cookie, Cake) and a
 * recommended-upgrade panel. InitUI builds the handlers from fixed child paths and sets up the
 * recommend panel, so it must run before Show. Show loads every card, picks the recommendation and
 * subscribes to the player's coin-update event, and Hide unsubscribes. A coin change only
 * re-evaluates whether each upgrade is affordable. An upgrade from a card or from the recommend
 * button goes through PlayerSystem, flashes that product's card and recomputes the recommendation.
 */
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

public class FormulaUpgradeUI_UILogic : UILogic
{
    private FormulaUpgradeUI parentUI;
    private Transform recommendPanel;
    private Text recommendCoinAmountText;
    private Image recommendIconImg;
    private LocalizationTextComponent recommendLevelText;
    private LocalizationTextPicMixComponent recommendDesText;
    private RecommendButton recommendUpgradeBtn;
    private Image recommendCoinImg;
    /// <summary>
    /// Cached affordability of the recommended upgrade, written by UpdateRecommendPanel and
    /// OnRecommendCoinUpdate. OnClickUpgradeRecommend reads it to choose between upgrading and
    /// showing the not-enough-coins hint.
    /// </summary>
    private bool isRecommendCoinEnough;
    private LocalizationTextComponent pressHintText;
    /// <summary>
    /// Product whose next upgrade is cheapest, chosen by UpdateRecommendPanel. Handlers compare
    /// their own type with it to decide whether their upgrade must refresh the recommend panel.
    /// </summary>
    private ProductType currentRecommendType;
    /// <summary>
    /// Filled in InitUI with exactly the three product types, so indexing it with any other type
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<ProductType, Handler> allHandlers;
    /// <summary>
    /// Description keys used by the recommend panel, matching the keys InitUI hands to each
    /// Handler. A product type missing here would throw when UpdateRecommendPanel indexes it.
    /// </summary>
    private static readonly Dictionary<ProductType, string> ProductTypePriceDesKeys = new Dictionary<ProductType, string>(3)
    {
        [ProductType.Bread] = "ALLBREADPRICEINCREASE",
        [ProductType.Cookie] = "ALLCOOKIEPRICEINCREASE",
        [ProductType.Cake] = "ALLCAKEPRICEINCREASE",
    };

    /// <summary>
    /// One product card. It shows the formula level, the upgrade cost and the price text, and
    /// covers the card with a lock panel while no formula of the type is unlocked. It also plays
    /// the shine effect after an upgrade.
    /// </summary>
    class Handler
    {
        private FormulaUpgradeUI_UILogic _logic;
        /// <summary>
        /// Shine strip X positions: a sweep animates to index 1 (-420), then snaps back to index 0
        /// (420) ready for the next flash.
        /// </summary>
        private int[] shiningStripPosx = new[] { 420, -420 };
        private LocalizationTextComponent levelText;
        private Text upgradeCoinText;
        private LocalizationTextComponent desText;
        private Button upgradeBtn;
        private Transform maxLevelHintTrans;
        private ProductType _productType;
        private Image shiningBG;
        private Transform shiningStrip;
        /// <summary>
        /// Set by LoadInfo and OnCoinUpdate, and checked by OnClickBtn before any upgrade is
        /// attempted.
        /// </summary>
        private bool isCoinEnough;
        private Image coinImg;
        private Transform[] shiningPoints = new Transform[2];
        private Transform lockPanel;

        public Handler(ProductType productType, FormulaUpgradeUI_UILogic logic, LocalizationTextComponent levelText, Text upgradeCoinText, LocalizationTextPicMixComponent desText,
                       string desKey, Button upgradeBtn, Transform maxLevelHintTrans, Transform shiningStrip, Image shiningBg, Image coinImg, Transform[] shiningPoints, Transform lockPanel)
        {
            _productType = productType;
            _logic = logic;
            this.levelText = levelText;
            // Two segments: a localized "LEVEL:" key and a raw slot at index 1 that LoadInfo fills
            // with the current level number.
            this.levelText.SetTextFormat(new List<LocalizationTextData>(2) { new LocalizationTextData("LEVEL:", true), new LocalizationTextData(string.Empty, false) });
            this.upgradeCoinText = upgradeCoinText;
            this.desText = desText;
            this.upgradeBtn = upgradeBtn;
            // Clicks arrive through the ClickCheck component on the button object, not through
            // Button.onClick. If that component is absent, GetComponent yields null and this line
            // throws.
            upgradeBtn.GetComponent<ClickCheck>().OnClick.AddListener(OnClickBtn);
            this.maxLevelHintTrans = maxLevelHintTrans;
            this.shiningPoints = shiningPoints;
            // Segments are the localized key, an inline coin-icon quad, and a raw value at index
            // 2. The "0" there is only a placeholder that LoadInfo overwrites with the translated
            // price.
            desText.SetTextFormat(new List<LocalizationTextData>(3)
            {
                new LocalizationTextData(desKey, true),
                new LocalizationTextData("<quad name=金币size=35width=1/>", false),
                new LocalizationTextData("0", false)
            });
            this.shiningBG = shiningBg;
            this.shiningStrip = shiningStrip;
            this.coinImg = coinImg;
            this.lockPanel = lockPanel;
        }

        public void LoadInfo()
        {
            // With no unlocked formula of this type only the lock panel is switched on, and the
            // level, cost and price texts keep whatever they showed before.
            if (SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetAllUnlockedProductFormulaAmount(_productType) > 0)
            {
                lockPanel.gameObject.SetActive(false);
                int currentLevel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFormulaLevel(_productType);
                levelText.ChangeTextFormat(1, currentLevel.ToString());
                levelText.OnLocalization();
                int maxLevel = DataManager.Instance.GetFormulaMaxLevel(_productType);
                // Level data is indexed by level minus one, so level 3 reads entry 2. Its
                // CoinConsume is shown and checked as the upgrade cost, and its ProductValue
                // becomes the price in the description.
                FormulaLevelData formulaLevelData = DataManager.Instance.GetFormulaLevelData(_productType, currentLevel - 1);
                isCoinEnough = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsCoinEnough(formulaLevelData.CoinConsume.Value);

                // At max level the upgrade button is hidden and the max-level hint shown; the cost
                // text is left as it was because it is no longer visible.
                if (maxLevel == currentLevel)
                {
                    upgradeBtn.gameObject.SetActive(false);
                    maxLevelHintTrans.gameObject.SetActive(true);
                    desText.ChangeTextFormat(2, Price.PriceTranslation(formulaLevelData.ProductValue.ValueStr));
                    desText.OnLocalization();
                }
                else
                {
                    upgradeBtn.gameObject.SetActive_Check(true);
                    // When the upgrade is unaffordable the coin icon drops to 60% alpha and the
                    // button is made non-interactable; when affordable both are restored.
                    coinImg.color = isCoinEnough ? Color.white : new Color(1f, 1f, 1f, 0.6f);
                    upgradeBtn.interactable = isCoinEnough;
                    maxLevelHintTrans.gameObject.SetActive_Check(false);
                    desText.ChangeTextFormat(2, Price.PriceTranslation(formulaLevelData.ProductValue.ValueStr));
                    desText.OnLocalization();
                    upgradeCoinText.text = Price.PriceTranslation(formulaLevelData.CoinConsume.ValueStr);
                }

                // Clears the shine background to fully transparent, so a reload does not leave a
                // half-finished flash visible.
                shiningBG.color = shiningBG.color.WithCol(a: 0);
            }
            else
            {
                lockPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Refreshes only affordability (icon alpha and button state), not level or texts. The
        /// panel calls it on every coin change while shown.
        /// </summary>
        public void OnCoinUpdate()
        {
            int currentLevel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFormulaLevel(_productType);
            FormulaLevelData formulaLevelData = DataManager.Instance.GetFormulaLevelData(_productType, currentLevel - 1);
            isCoinEnough = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsCoinEnough(formulaLevelData.CoinConsume.Value);
            coinImg.color = isCoinEnough ? Color.white : new Color(1f, 1f, 1f, 0.6f);
            upgradeBtn.interactable = isCoinEnough;
        }

        /// <summary>
        /// Order: click sound, coin gate, upgrade through PlayerSystem, shine, optional recommend
        /// refresh, then an SDK report with false because this is a single press.
        /// </summary>
        private void OnClickBtn()
        {
            SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

            if (!isCoinEnough)
            {
                SingletonDontDestroy<UIManager>.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("COINNOTENOUGH");
                return;
            }

            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).UpgradeFormulaLevel(_productType);
            OnFormulaUpgrade();

            // The recommend panel is recomputed here only when this card's product is the one
            // currently recommended.
            if (_logic.currentRecommendType == _productType)
            {
                _logic.UpdateRecommendPanel();
            }

            SingletonDontDestroy<SDKManager>.Instance.RabbitFormulaLevelUp(false);
        }

        public void OnFormulaUpgrade()
        {
            Shining();
        }

        /// <summary>
        /// DOKill on both targets stops running tweens, so repeated upgrades restart the flash
        /// instead of stacking. The background fades from 1 to 0 over 0.5 s. The strip slides to
        /// -420 in 0.4 s, then returns to 420 and hides.
        /// </summary>
        private void Shining()
        {
            shiningBG.DOKill(false);
            shiningBG.Fade(1, 0, 0.5f);

            shiningStrip.DOKill();
            shiningStrip.gameObject.SetActive(true);
            shiningStrip.DOLocalMoveX(shiningStripPosx[1], 0.4f).OnComplete(() =>
            {
                shiningStrip.localPosition = shiningStrip.localPosition.WithV3(x: shiningStripPosx[0]);
                shiningStrip.gameObject.SetActive(false);
            });
        }

        public void ReloadInfo()
        {
            LoadInfo();
        }
    }

    /// <summary>
    /// The view is cast to FormulaUpgradeUI because UpdateRecommendPanel reads its AllIcon sprites.
    /// Every card lives under Bg/&lt;Product&gt;Formula with the same child names, and any missing
    /// path fails here.
    /// </summary>
    public override void InitUI()
    {
        Transform panelTrans = parentUIView.transform;
        parentUI = (FormulaUpgradeUI)parentUIView;

        allHandlers = new Dictionary<ProductType, Handler>(3)
        {
            { ProductType.Bread, new Handler(ProductType.Bread, this,
                panelTrans.Find("Bg/BreadFormula/Level").GetComponent<LocalizationTextComponent>(),
                panelTrans.Find("Bg/BreadFormula/UpgradeBtn/CoinAmount").GetComponent<Text>(),
                panelTrans.Find("Bg/BreadFormula/Des").GetComponent<LocalizationTextPicMixComponent>(),
                "ALLBREADPRICEINCREASE",
                panelTrans.Find("Bg/BreadFormula/UpgradeBtn").GetComponent<Button>(),
                panelTrans.Find("Bg/BreadFormula/MaxLevelHint"),
                panelTrans.Find("Bg/BreadFormula/ShiningStrip"),
                panelTrans.Find("Bg/BreadFormula/ShiningBG").GetComponent<Image>(),
                panelTrans.Find("Bg/BreadFormula/UpgradeBtn/Coin").GetComponent<Image>(),
                new []
                {
                    panelTrans.Find("Bg/BreadFormula/stripePoint1").transform,
                    panelTrans.Find("Bg/BreadFormula/stripePoint2").transform
                },
                panelTrans.Find("Bg/BreadFormula/LockPanel")
                )
            },

            { ProductType.Cookie, new Handler(ProductType.Cookie, this,
                panelTrans.Find("Bg/CookieFormula/Level").GetComponent<LocalizationTextComponent>(),
                panelTrans.Find("Bg/CookieFormula/UpgradeBtn/CoinAmount").GetComponent<Text>(),
                panelTrans.Find("Bg/CookieFormula/Des").GetComponent<LocalizationTextPicMixComponent>(),
                "ALLCOOKIEPRICEINCREASE",
                panelTrans.Find("Bg/CookieFormula/UpgradeBtn").GetComponent<Button>(),
                panelTrans.Find("Bg/CookieFormula/MaxLevelHint"),
                panelTrans.Find("Bg/CookieFormula/ShiningStrip"),
                panelTrans.Find("Bg/CookieFormula/ShiningBG").GetComponent<Image>(),
                panelTrans.Find("Bg/CookieFormula/UpgradeBtn/Coin").GetComponent<Image>(),
                new []
                {
                    panelTrans.Find("Bg/CookieFormula/stripePoint1").transform,
                    panelTrans.Find("Bg/CookieFormula/stripePoint2").transform
                },
                panelTrans.Find("Bg/CookieFormula/LockPanel")
                )
            },

            { ProductType.Cake, new Handler(ProductType.Cake, this,
                panelTrans.Find("Bg/CakeFormula/Level").GetComponent<LocalizationTextComponent>(),
                panelTrans.Find("Bg/CakeFormula/UpgradeBtn/CoinAmount").GetComponent<Text>(),
                panelTrans.Find("Bg/CakeFormula/Des").GetComponent<LocalizationTextPicMixComponent>(),
                "ALLCAKEPRICEINCREASE",
                panelTrans.Find("Bg/CakeFormula/UpgradeBtn").GetComponent<Button>(),
                panelTrans.Find("Bg/CakeFormula/MaxLevelHint"),
                panelTrans.Find("Bg/CakeFormula/ShiningStrip"),
                panelTrans.Find("Bg/CakeFormula/ShiningBG").GetComponent<Image>(),
                panelTrans.Find("Bg/CakeFormula/UpgradeBtn/Coin").GetComponent<Image>(),
                new []
                {
                    panelTrans.Find("Bg/CakeFormula/stripePoint1").transform,
                    panelTrans.Find("Bg/CakeFormula/stripePoint2").transform
                },
                panelTrans.Find("Bg/CakeFormula/LockPanel")    
                )
            },
        };

        // Runs after the handlers exist; until then the recommend fields are null, and
        // UpdateRecommendPanel relies on them.
        InitRecommendPanel();
    }

    public override void Show()
    {
        // Cards are loaded before the recommendation is computed. Each Show adds one OnCoinUpdate
        // subscription, which the matching Hide removes.
        LoadAllData();
        UpdateRecommendPanel();
        SingletonDontDestroy<SDKManager>.Instance.RabbitFormulaUIOpen();
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnCoinUpdateEvent += OnCoinUpdate;
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        SingletonDontDestroy<SDKManager>.Instance.RabbitFormulaUIClose();
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnCoinUpdateEvent -= OnCoinUpdate;
        parentUIView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coin-change callback, active only between Show and Hide. It re-evaluates every card, then
    /// the recommended upgrade.
    /// </summary>
    private void OnCoinUpdate()
    {
        foreach (var pair in allHandlers)
        {
            pair.Value.OnCoinUpdate();
        }

        OnRecommendCoinUpdate();
    }

    private void LoadAllData()
    {
        foreach (var pair in allHandlers)
        {
            pair.Value.LoadInfo();
        }
    }

    /// <summary>
    /// Full reload of one card through Handler.LoadInfo. Throws KeyNotFoundException for a product
    /// type without a handler.
    /// </summary>
    public void ReloadInfo(ProductType productType)
    {
        allHandlers[productType].ReloadInfo();
    }

    public RecommendButton RecommendUpgradeBtn => recommendUpgradeBtn;

    private void InitRecommendPanel()
    {
        Transform panelTrans = parentUIView.transform;

        recommendPanel = panelTrans.Find("Bg/RecommendedFormula");
        recommendCoinAmountText = recommendPanel.Find("UpgradeBtn/CoinAmount").GetComponent<Text>();
        recommendIconImg = recommendPanel.Find("Bottom/Icon").GetComponent<Image>();
        recommendLevelText = recommendPanel.Find("Level").GetComponent<LocalizationTextComponent>();
        recommendLevelText.SetTextFormat(new List<LocalizationTextData>(2) { new LocalizationTextData("LEVEL:", true), new LocalizationTextData(string.Empty, false) });
        recommendDesText = recommendPanel.Find("Des").GetComponent<LocalizationTextPicMixComponent>();
        recommendUpgradeBtn = recommendPanel.Find("UpgradeBtn").GetComponent<RecommendButton>();
        // PressEvent supplies a flag for continuous pressing, which OnClickUpgradeRecommend
        // forwards to the SDK report.
        recommendUpgradeBtn.PressEvent += OnClickUpgradeRecommend;
        recommendCoinImg = recommendPanel.Find("UpgradeBtn/Coin").GetComponent<Image>();
        pressHintText = panelTrans.Find("Bg/RecommendedFormula/UpgradeBtn/Hint").GetComponent<LocalizationTextComponent>();
    }

    /// <summary>
    /// Among products whose formula is not at max level, it picks the one with the lowest
    /// current-level CoinConsume. The strict less-than keeps the earlier entry on ties, so costs
    /// 500, 300, 300 pick the second. An empty list hides the panel and hint and leaves
    /// currentRecommendType unchanged.
    /// </summary>
    private void UpdateRecommendPanel()
    {
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        var allNotMaxLevelProductType = playerModel.GetNotMaxLevelProductFormula();

        if (allNotMaxLevelProductType.Count > 0)
        {
            pressHintText.gameObject.SetActive_Check(true);
            recommendPanel.gameObject.SetActive_Check(true);
            currentRecommendType = allNotMaxLevelProductType[0];
            int grade = playerModel.GetFormulaLevel(currentRecommendType);
            var formulaLevelData = DataManager.Instance.GetFormulaLevelData(currentRecommendType, grade - 1);
            var minConsume = formulaLevelData.CoinConsume.Value;

            if (allNotMaxLevelProductType.Count > 1)
            {
                for (int i = 1; i < allNotMaxLevelProductType.Count; i++)
                {
                    int gradeTemp = playerModel.GetFormulaLevel(allNotMaxLevelProductType[i]);
                    var formulaLevelDataTemp = DataManager.Instance.GetFormulaLevelData(allNotMaxLevelProductType[i], gradeTemp - 1);

                    if (formulaLevelDataTemp.CoinConsume.Value < minConsume)
                    {
                        currentRecommendType = allNotMaxLevelProductType[i];
                        grade = gradeTemp;
                        formulaLevelData = formulaLevelDataTemp;
                        minConsume = formulaLevelDataTemp.CoinConsume.Value;
                    }
                }
            }

            // The player's coins are checked against the winner's cost, and the panel is dimmed
            // and made non-interactive exactly like a product card.
            isRecommendCoinEnough = playerModel.IsCoinEnough(formulaLevelData.CoinConsume.Value);
            recommendCoinImg.color = isRecommendCoinEnough ? Color.white : new Color(1f, 1f, 1f, 0.6f);
            recommendUpgradeBtn.IsInteractive = isRecommendCoinEnough;
            recommendLevelText.ChangeTextFormat(1, grade.ToString());
            recommendLevelText.OnLocalization();
            recommendCoinAmountText.text = Price.PriceTranslation(formulaLevelData.CoinConsume.ValueStr);
            recommendIconImg.sprite = parentUI.AllIcon[currentRecommendType];
            // The whole description format is rebuilt, not just the value slot, because the
            // recommended product and therefore its key can change between calls.
            recommendDesText.SetTextFormat(new List<LocalizationTextData>(3)
            {
                new LocalizationTextData(ProductTypePriceDesKeys[currentRecommendType], true),
                new LocalizationTextData("<quad name=金币size=35width=1/>", false),
                new LocalizationTextData(Price.PriceTranslation(formulaLevelData.ProductValue.ValueStr), false)
            });
            recommendDesText.OnLocalization();
        }
        else
        {
            recommendPanel.gameObject.SetActive(false);
            pressHintText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// While enough coins are cached it upgrades the recommended product and flashes that product's
    /// card. It then re-picks the recommendation, since the costs have changed, and reports the
    /// press type to the SDK.
    /// </summary>
    private void OnClickUpgradeRecommend(bool isContinusly)
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        if (isRecommendCoinEnough)
        {
            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).UpgradeFormulaLevel(currentRecommendType);
            allHandlers[currentRecommendType].OnFormulaUpgrade();
            UpdateRecommendPanel();
            SingletonDontDestroy<SDKManager>.Instance.RabbitFormulaLevelUp(isContinusly);
        }
        else
        {
            SingletonDontDestroy<UIManager>.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("COINNOTENOUGH");
        }
    }

    /// <summary>
    /// Re-checks affordability for the already chosen product only. It does not re-pick, so a coin
    /// change never switches which product is recommended.
    /// </summary>
    private void OnRecommendCoinUpdate()
    {
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        int grade = playerModel.GetFormulaLevel(currentRecommendType);
        var formulaLevelData = DataManager.Instance.GetFormulaLevelData(currentRecommendType, grade - 1);
        isRecommendCoinEnough = playerModel.IsCoinEnough(formulaLevelData.CoinConsume.Value);
        recommendCoinImg.color = isRecommendCoinEnough ? Color.white : new Color(1f, 1f, 1f, 0.6f);
        recommendUpgradeBtn.IsInteractive = isRecommendCoinEnough;
    }
}
