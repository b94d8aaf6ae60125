/*
 * Runs a popup that offers coin and diamond rewards for watching rewarded ads. InitUI wires the
 * close and watch buttons and sets up two countdown texts. Show logs both ad placements, computes
 * the reward amounts and activates the view. Each Update call compares each ad's last-watch time
 * from AdTimeModel with the shared cooldown, then locks or unlocks its button and shows the
 * remaining time. A click plays a rewarded video, or grants the reward at once when the debugger's
 * skip flag is set; the completion callback hands the reward to AdTimeSystem.
 */
using Framework;
using Framework.Core;
using Framework.Debugger;
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class AdvertisePopoutWinUI_UILogic : UILogic
{
    private Text coinAmountText, diaAmountText;
    private Button coinAddBtn, diaAddBtn;
    private LocalizationTextComponent coinTimeText, diaTimeText;



    /// <summary>
    /// Coin reward fixed by SetBaseInfo when the popup is shown; the coin callback pays this stored
    /// value rather than recalculating it.
    /// </summary>
    private BigInteger coinAddValue;

    private AdTimeModel _adTimeModel;
    /// <summary>
    /// Fetched from the framework on first access and cached for later Update calls.
    /// </summary>
    private AdTimeModel AdTimeModel
    {
        get
        {
            if (_adTimeModel == null)
            {
                _adTimeModel = CALRENOFrame.Instance.Model.GetModel<AdTimeModel>(ModelFlag.AdTime);
            }
            return _adTimeModel;
        }
    }

    public override void InitUI()
    {
        Transform baseTF = parentUIView.transform;
        baseTF.Find("Bg/CloseBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.HideView(nameof(AdvertisePopoutWinUI));
        });
        coinAmountText = baseTF.Find("Bg/CoinAmount").GetComponent<Text>();
        coinAddBtn = baseTF.Find("Bg/WatchAdCoinBtn").GetComponent<Button>();
        coinAddBtn.onClick.AddListener(OnClickWatchAdAddCoin);
        diaAmountText = baseTF.Find("Bg/DiamondAmount").GetComponent<Text>();
        diaAddBtn = baseTF.Find("Bg/WatchAdDiaBtn").GetComponent<Button>();
        diaAddBtn.onClick.AddListener(OnClickWatchAdAddDia);

        coinTimeText = baseTF.Find("Bg/CoinTime").GetComponent<LocalizationTextComponent>();
        // Four slots: minutes number, localized MINUTES label, seconds number, SECONDS label;
        // SetSingleItemInfo addresses them by index 0 to 3.
        coinTimeText.SetTextFormat(new List<LocalizationTextData>
        {
            new LocalizationTextData("0"),
            new LocalizationTextData("MINUTES", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("SECONDS", true)
        });

        diaTimeText = baseTF.Find("Bg/DiaTime").GetComponent<LocalizationTextComponent>();
        diaTimeText.SetTextFormat(new List<LocalizationTextData>
        {
            new LocalizationTextData("0"),
            new LocalizationTextData("MINUTES", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("SECONDS", true)
        });
    }

    public override void Show()
    {
        SDKManager.Instance.RabbitShowAd("看广告得金币");
        SDKManager.Instance.RabbitShowAd("看广告得钻石");

        SetBaseInfo();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    private void SetBaseInfo()
    {
        // Reward is CalculateBakeryIncome(60) scaled by ADCoinRatio, with a floor of 1000: an
        // income of 300 at ratio 2 gives 600, which is raised to 1000.
        coinAddValue = Usual.CalculateBakeryIncome(60) * DataManager.Instance.SValue.ADCoinRatio;
        if (coinAddValue < 1000)
        {
            coinAddValue = 1000;
        }
        coinAmountText.text = "+" + Price.PriceTranslation(coinAddValue.ToString());
        diaAmountText.text = "+" + DataManager.Instance.SValue.AdDiaGet.ToString();
    }

    public void Update()
    {
        SetSingleItemInfo(AdTimeModel.CoinAdTimeRecord, coinAddBtn, coinTimeText);
        SetSingleItemInfo(AdTimeModel.DiaAdTimeRecord, diaAddBtn, diaTimeText);
    }

    private void SetSingleItemInfo(DateTime recordTime, Button btn, LocalizationTextComponent textComponent)
    {
        TimeSpan passTimeSpan = DateTime.Now - recordTime;
        // Remaining wait is AdCoolDown seconds minus the time since the record; for example, a 300
        // s cooldown with 130 s passed leaves 170 s.
        TimeSpan remainTimeSpan = new TimeSpan(0,0, DataManager.Instance.SValue.AdCoolDown) - passTimeSpan;
        // Zero or negative remaining means the cooldown is over, so the button is enabled and the
        // countdown cleared.
        if (remainTimeSpan.TotalSeconds <= 0)
        {
            btn.interactable = true;
            textComponent.text=string.Empty;
            return;
        }
        btn.interactable = false;

        // 170 s has TotalMinutes 2.83, so it shows 2 MINUTES 50 SECONDS; at 45 s the minutes
        // number is blanked and its label hidden, leaving 45 SECONDS.
        if (remainTimeSpan.TotalMinutes >= 1)
        {
            textComponent.ChangeTextFormat(0,remainTimeSpan.Minutes.ToString());
            textComponent.ChangeTextIsHide(1, false);
            textComponent.ChangeTextFormat(2, remainTimeSpan.Seconds.ToString());
            textComponent.ChangeTextIsHide(3, false);
        }
        else
        {
            textComponent.ChangeTextFormat(0, string.Empty);
            textComponent.ChangeTextIsHide(1,true);
            textComponent.ChangeTextFormat(2, remainTimeSpan.Seconds.ToString());
            textComponent.ChangeTextIsHide(3, false);
        }
        textComponent.OnLocalization();
    }

    private void OnClickWatchAdAddCoin()
    { 
        AudioManager.Instance.PlaySound("通用点击");

        // With the debugger flag set, the reward is granted directly, skipping both the ad and the
        // click-tracking call.
        if (DebuggerManager.Instance.Debugger.IsStepOverAdvertise)
        {
            OnCompleteWatchAdAddCoinAd();
            return;
        }
        SDKManager.Instance.RabbitClickAd("看广告得金币");
        // The reward is granted only through this completion callback.
        AdBase.Instance.ShowRewardedAdVideo(OnCompleteWatchAdAddCoinAd, "看广告得金币");
    }

    private void OnCompleteWatchAdAddCoinAd()
    {
        CALRENOFrame.Instance.System.GetSystem<AdTimeSystem>(SystemFlag.AdTime).AddCoinByWatchAd(coinAddValue);
    }

    private void OnClickWatchAdAddDia()
    {
        AudioManager.Instance.PlaySound("通用点击");

        if (DebuggerManager.Instance.Debugger.IsStepOverAdvertise)
        {
            OnCompleteWatchAdAddDiaAd();
            return;
        }
        SDKManager.Instance.RabbitClickAd("看广告得钻石");
        AdBase.Instance.ShowRewardedAdVideo(OnCompleteWatchAdAddDiaAd, "看广告得钻石");
    }

    private void OnCompleteWatchAdAddDiaAd()
    {
        // Diamond amount is read from AdDiaGet at completion time, unlike the coin amount stored
        // at Show.
        CALRENOFrame.Instance.System.GetSystem<AdTimeSystem>(SystemFlag.AdTime).AddDiaByWatchAd(DataManager.Instance.SValue.AdDiaGet);
    }
}
