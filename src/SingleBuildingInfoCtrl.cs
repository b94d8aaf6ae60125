/*
 * One entry in the build list. LoadBuildingInfo fills it for a building that can still be built:
 * name, description, price, count out of max, build-point bonus and build time. It enables the
 * button only when isInteractive is true. LoadBuildingMax shows the building as finished, hiding
 * the button, time and points and showing the complete mark. A click asks EnvironmentSystem to
 * build and reports the code to SDKManager, or shows a message when coins were short. The caller
 * toggles the lock panel separately.
 */
using Framework;
using Framework.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SingleBuildingInfoCtrl : MonoBehaviour
{
    private Image buildingIconImg;
    private LocalizationTextComponent nameText;
    private Text coinText;
    private BuildingData currentData;
    private Button buildBtn;
    private Text existInfoText;
    private LocalizationTextComponent desText;
    private GameObject completeMark;
    /// <summary>
    /// Throws until a Load method has set currentData.
    /// </summary>
    public string BuildingCode => currentData.BuildingCode;
    public Button BuildBtn => buildBtn;
    /// <summary>
    /// Set only by LoadBuildingInfo; LoadBuildingMax leaves it unchanged because its button is
    /// hidden.
    /// </summary>
    private bool isCoinEnough;

    private Image coinImg;
    private Transform timeCostTrans;
    private LocalizationTextComponent timeText;
    private Transform facPointTrans;
    private Text facPointText;

    private Transform lockPanel;
    private LocalizationTextComponent unlockLevelText;

    private void Awake()
    {
        buildingIconImg = transform.Find("Icon").GetComponent<Image>();
        buildBtn = transform.Find("BuildBtn").GetComponent<Button>();
        // Listens on ClickCheck's OnClick rather than Button.onClick, so clicks arrive through
        // that component.
        buildBtn.GetComponent<ClickCheck>().OnClick.AddListener(OnClickBuildBtn);
        nameText = transform.Find("NameText").GetComponent<LocalizationTextComponent>();
        coinText = transform.Find("BuildBtn/Coin").GetComponent<LocalizationTextComponent>();
        existInfoText = transform.Find("ExistInfo").GetComponent<Text>();
        desText = transform.Find("DesText").GetComponent<LocalizationTextComponent>();
        completeMark = transform.Find("CompleteMark").gameObject;
        coinImg = transform.Find("BuildBtn/Coin/CoinImg").GetComponent<Image>();
        timeText = transform.Find("TimeCost/Time").GetComponent<LocalizationTextComponent>();
        timeCostTrans = transform.Find("TimeCost");
        facPointText = transform.Find("FacPoint/Point").GetComponent<Text>();
        facPointTrans = transform.Find("FacPoint");
        InitLockPanel();
    }

    public void LoadBuildingInfo(
        BuildingData buildData, string buildPriceStr,int timeCost,int facPointAd, int existAmount, int maxAmount,bool isInteractive)
    {
        // Both the click branch and the button's interactable state come from this one flag.
        isCoinEnough = isInteractive;
        currentData = buildData;
        nameText.SetTextFormat(
            new LocalizationTextData(buildData.NameKey, true));
        nameText.OnLocalization();
        desText.SetTextFormat(
            new LocalizationTextData(buildData.DesKey, true));
        desText.OnLocalization();
        coinText.text = buildPriceStr;
        // For example, 2 built of 5 shows "2/5".
        existInfoText.text = $"{existAmount}/{maxAmount}";
        // Turned back on here because LoadBuildingMax hides the button, time and points and shows
        // the complete mark. The same entry can switch between both modes.
        buildBtn.gameObject.SetActive_Check(true);
        completeMark.SetActive_Check(false);
        buildBtn.interactable = isInteractive;
        buildingIconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(buildData.BuildingIcon, "Sprites/BuildingIcon", true);
        facPointTrans.gameObject.SetActive_Check(true);
        facPointText.text = $"+{facPointAd}";
        timeCostTrans.gameObject.SetActive_Check(true);
        // Unlike the construction countdown, which keeps six slots and hides the unused ones, this
        // rebuilds the format with only the slots needed.
        timeText.SetTextFormat(GetTimeTextDatas(timeCost));
        timeText.OnLocalization();
    }

    /// <summary>
    /// Builds value/unit pairs for a duration and drops leading zero units. For example, 3725 gives
    /// 1 HOURS 2 MINUTES 5 SECONDS, 125 gives 2 MINUTES 5 SECONDS, and 45 gives 45 SECONDS. Zero
    /// gives the single pair 0 SECONDS. A capacity of 6 fits the longest case.
    /// </summary>
    private List<LocalizationTextData> GetTimeTextDatas(int seconds)
    {
        List<LocalizationTextData> listReturn = new List<LocalizationTextData>(6);
        int hour = seconds / 3600;
        if (hour > 0)
        {
            listReturn.Add(new LocalizationTextData(hour.ToString()));
            listReturn.Add(new LocalizationTextData("HOURS", true));
            int minute = (seconds - hour * 3600) / 60;
            listReturn.Add(new LocalizationTextData(minute.ToString()));
            listReturn.Add(new LocalizationTextData("MINUTES", true));
            int second = seconds - 3600 * hour - minute * 60;
            listReturn.Add(new LocalizationTextData(second.ToString()));
            listReturn.Add(new LocalizationTextData("SECONDS", true));
        }
        else
        {
            int minute = seconds / 60;
            if (minute > 0)
            {
                listReturn.Add(new LocalizationTextData(minute.ToString()));
                listReturn.Add(new LocalizationTextData("MINUTES", true));
                int second = seconds - 60 * minute;
                listReturn.Add(new LocalizationTextData(second.ToString()));
                listReturn.Add(new LocalizationTextData("SECONDS", true));
            }
            else
            {
                listReturn.Add(new LocalizationTextData(seconds.ToString()));
                listReturn.Add(new LocalizationTextData("SECONDS", true));
            }
        }
        return listReturn;
    }

    public void LoadBuildingMax(BuildingData buildData, int maxAmount)
    {
        currentData = buildData;
        nameText.SetTextFormat(
            new LocalizationTextData(buildData.NameKey, true));
        nameText.OnLocalization();
        // The price is cleared because the build button is hidden in this mode.
        coinText.text = string.Empty;
        // Shows the maximum on both sides, for example "5/5".
        existInfoText.text = $"{maxAmount}/{maxAmount}";
        buildBtn.gameObject.SetActive_Check(false);
        completeMark.SetActive_Check(true);
        desText.SetTextFormat(
            new LocalizationTextData(buildData.DesKey, true));
        desText.OnLocalization();
        buildingIconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(buildData.BuildingIcon, "Sprites/BuildingIcon", true);
        facPointTrans.gameObject.SetActive_Check(false);
        timeCostTrans.gameObject.SetActive_Check(false);
    }

    private void OnClickBuildBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // Builds only when the last LoadBuildingInfo said the player could pay; otherwise it shows
        // the COINNOTENOUGH message.
        if (isCoinEnough)
        {
            SingletonDontDestroy<CALRENOFrame>
.Instance
.System
.GetSystem<EnvironmentSystem>(SystemFlag.Environment)
.TryBuildNewBuilding(currentData);
            // Reports the chosen building code to SDKManager after the build request.
            SingletonDontDestroy<SDKManager>.Instance.RabbitBuildListSelect(currentData.BuildingCode);
        }
        else
            SingletonDontDestroy<UIManager>.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("COINNOTENOUGH");//提示余额不足
    }

    private void InitLockPanel()
    {
        lockPanel = transform.Find("LockPanel");
        unlockLevelText = transform.Find("LockPanel/UnlockLevel").GetComponent<LocalizationTextComponent>();
    }
    /// <summary>
    /// The lock panel covers the entry independently of the Load methods, and the caller shows or
    /// hides it. Its text uses the UNLOCKAFTERLEVEL key, with the level as the format argument.
    /// </summary>
    public void ShowLockPanel(int unlockLevel)
    {
        lockPanel.gameObject.SetActive(true);
        unlockLevelText.SetTextFormat(
            new LocalizationTextFormatData("UNLOCKAFTERLEVEL", true, unlockLevel)
        );
        unlockLevelText.OnLocalization();
    }
    public void HideLockPanel()
    {
        lockPanel.gameObject.SetActive(false);
    }
}
