/*
 * Drives a panel for finishing a building's construction early. InitUI caches the name, progress
 * bar, countdown text and both buttons. SetBaseInfo fills in the building name, and Update, given
 * the same save data, redraws the progress, the hours-minutes-seconds countdown and the crystal
 * cost. The finish button is enabled only while PlayerModel.Crystal covers that cost. Its handler
 * reads that state to either finish through the parent BuildTimeSpeedUpUI or show a not-enough
 * hint. The ad button speeds up construction through the parent after a rewarded video, or
 * directly when the debugger skip flag is set.
 */
using Framework;
using Framework.Core;
using Framework.Debugger;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildTimeSpeedUpUI_UILogic : UILogic
{
    private PlayerModel _playerModel;

    /// <summary>
    /// Cost text color when Crystal is below the cost; EnoughColor is used otherwise.
    /// </summary>
    private static readonly Color NotEnoughColor = "BD2A19FF".HexColorToColor();
    private static readonly Color EnoughColor = "65361BFF".HexColorToColor();

    private BuildTimeSpeedUpUI parentUI;

    private LocalizationTextComponent facNameText, timeText;
    private Image timeProgressImg;

    private Text diamondAmountText;

    private Button completeBtn;

    public Button CompleteBtn => completeBtn;

    private PlayerModel PlayerModel
    {
        get
        {
            if (_playerModel == null)
            {
                _playerModel = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
            }
            return _playerModel;
        }
    }

    public override void InitUI()
    {
        // The cast requires the owning view to be a BuildTimeSpeedUpUI; parentUI is used by both
        // the diamond and the ad path.
        parentUI = (BuildTimeSpeedUpUI)parentUIView;
        Transform baseTF = parentUIView.transform;

        facNameText = baseTF.Find("Bg/FacName").GetComponent<LocalizationTextComponent>();
        timeProgressImg = baseTF.Find("Bg/TimeBottom/TimeProgress").GetComponent<Image>();

        timeText = baseTF.Find("Bg/Time").GetComponent<LocalizationTextComponent>();
        // Six slots: hours, HOURS label, minutes, MINUTES label, seconds, SECONDS label, addressed
        // by index 0 to 5 in Update.
        timeText.SetTextFormat(new List<LocalizationTextData>
        {
            new LocalizationTextData("0"),
            new LocalizationTextData("HOURS", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("MINUTES", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("SECONDS", true)
        });

        diamondAmountText = baseTF.Find("Bg/CompleteBtn/DiamondAmount").GetComponent<Text>();
        completeBtn = baseTF.Find("Bg/CompleteBtn").GetComponent<Button>();
        // Listens on ClickCheck rather than Button.onClick; OnClickCompleteBtn then checks
        // interactability itself to choose between finishing and the hint.
        completeBtn.GetComponent<ClickCheck>().OnClick.AddListener(OnClickCompleteBtn);

        baseTF.Find("Bg/WatchAdBtn").GetComponent<Button>().onClick.AddListener(OnClickWatchAdBtn);
    }

    public override void Show()
    {
        SDKManager.Instance.RabbitShowAd("加速建筑建造");

        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void SetBaseInfo(Data.BuildSaveData buildSaveData)
    {
        BuildingData data = DataManager.Instance.GetBuildingData(buildSaveData.BuildingCode);
        facNameText.SetTextFormat(new LocalizationTextData(data.NameKey, true));
        facNameText.OnLocalization();
    }

    public void Update(Data.BuildSaveData buildSaveData)
    {
        // Fraction of build time elapsed, from 0 to 1, used as the bar's fill.
        timeProgressImg.fillAmount = buildSaveData.PassBuildTime / buildSaveData.TotalBuildTime;

        // Fractional elapsed seconds are dropped before subtracting: a total of 4000 with 250.7
        // passed leaves 3750, which is split below into 1 h, 2 min and 30 s.
        int remainSeconds = buildSaveData.TotalBuildTime - (int)buildSaveData.PassBuildTime;
        int hour = remainSeconds / 3600;
        int minute = (remainSeconds - hour * 3600) / 60;
        int second = remainSeconds - hour * 3600 - minute * 60;

        // Leading units that are zero are blanked and their labels hidden, so 3750 s shows all
        // three units while 90 s shows 1 MINUTES 30 SECONDS.
        if (hour>0)
        {
            timeText.ChangeTextFormat(0, hour.ToString());
            timeText.ChangeTextIsHide(1, false);
            timeText.ChangeTextFormat(2, minute.ToString());
            timeText.ChangeTextIsHide(3, false);
            timeText.ChangeTextFormat(4, second.ToString());
            timeText.ChangeTextIsHide(5, false);
        }
        else
        {
            timeText.ChangeTextFormat(0, string.Empty);
            timeText.ChangeTextIsHide(1, true);

            if (minute>0)
            {
                timeText.ChangeTextFormat(2, minute.ToString());
                timeText.ChangeTextIsHide(3, false);
                timeText.ChangeTextFormat(4, second.ToString());
                timeText.ChangeTextIsHide(5, false);
            }
            else
            {
                timeText.ChangeTextFormat(0, string.Empty);
                timeText.ChangeTextIsHide(1, true);

                timeText.ChangeTextFormat(2, string.Empty);
                timeText.ChangeTextIsHide(3, true);
                timeText.ChangeTextFormat(4, second.ToString());
                timeText.ChangeTextIsHide(5, false);
            }
        }
        timeText.OnLocalization();

        int costDiamond = Usual.GetBuildSpeedUpCrystalAmount(remainSeconds);

        diamondAmountText.text = costDiamond.ToString();
        // Color and interactable state use the same comparison, so the button is enabled exactly
        // when the text shows EnoughColor.
        diamondAmountText.color = PlayerModel.Crystal >= costDiamond ? EnoughColor : NotEnoughColor;
        completeBtn.interactable = PlayerModel.Crystal >= costDiamond;
    }

    private void OnClickCompleteBtn()
    {
        AudioManager.Instance.PlaySound("通用点击");

        // This is the interactable state that Update last set from the crystal check.
        if (completeBtn.IsInteractable())
        {
            parentUI.CompleteConstructByUsingDiamond();
        }
        else
        {
            UIManager.Instance.ShowView<MessageHintUI>(nameof(MessageHintUI), "Tips").ShowMessageHint("DIAMONDNOTENOUGH");
        }
    }

    private void OnClickWatchAdBtn()
    {
        AudioManager.Instance.PlaySound("通用点击");

        if (DebuggerManager.Instance.Debugger.IsStepOverAdvertise)
        {
            OnCompleteWatchAddSpeedUpBuildAd();
            return;
        }
        SDKManager.Instance.RabbitClickAd("加速建筑建造");
        // The speed-up happens only in the completion callback passed here.
        AdBase.Instance.ShowRewardedAdVideo(OnCompleteWatchAddSpeedUpBuildAd, "加速建筑建造");
    }
    private void OnCompleteWatchAddSpeedUpBuildAd()
    {
        parentUI.SpeedUpByWatchingAd();
    }
}
