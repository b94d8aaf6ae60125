/*
 * Shows a countdown above a building under construction, next to its ConstructionHint. Init finds
 * the child widgets and sets up a six-slot text format. Show supplies the save data, the target
 * and the offset. From then on, Update redraws the fill bar and the remaining time and moves the
 * panel every frame. Update reads _buildSaveData and followTarget, so Show must run before the
 * first frame the component is enabled. The speed-up button hands the same save data to a
 * BuildTimeSpeedUpUI view.
 */
using Data;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class BuildTimeUI : MonoBehaviour
{
    private LocalizationTextComponent timeText;
    private Text hintText;
    private Image clockIcon;
    private ConstructionHint followTarget;
    private Vector3 followOffset;
    private Button speedUpBtn;
    public Button SpeedUpBtn => speedUpBtn;
    private Transform timeProgressBottom;
    private Image timePrgressImg;
    private BuildSaveData _buildSaveData;

    public void Init()
    {
        timeText = transform.Find("TimeText").GetComponent<LocalizationTextComponent>();
        hintText = transform.Find("UnderConstruction").GetComponent<Text>();
        clockIcon = transform.Find("Clock").GetComponent<Image>();
        speedUpBtn = transform.Find("SpeedUpBtn").GetComponent<Button>();
        speedUpBtn.onClick.AddListener(OnClickSpeedUp);
        // Slots alternate value and unit: 0, 2 and 4 hold the hour, minute and second numbers, and
        // 1, 3 and 5 hold the localization keys flagged true. Update edits these indices directly,
        // so this order must not change.
        timeText.SetTextFormat(
            new LocalizationTextData("0"),
            new LocalizationTextData("HOURS", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("MINUTES", true),
            new LocalizationTextData("0"),
            new LocalizationTextData("SECONDS", true)
        );
        timeProgressBottom = transform.Find("TimeBottom");
        timePrgressImg = timeProgressBottom.Find("TimeProgress").GetComponent<Image>();
    }

    private void Update()
    {
        // Share of the build already passed; for example, 30 of 120 seconds fills the bar to 0.25.
        timePrgressImg.fillAmount = _buildSaveData.PassBuildTime / _buildSaveData.TotalBuildTime;
        // Remaining whole seconds, split below into units; for example, 3725 gives hour 1, minute
        // 2, second 5.
        int totalSeconds = _buildSaveData.TotalBuildTime - (int)_buildSaveData.PassBuildTime;
        int hour = totalSeconds / 3600;
        int minute = (totalSeconds - hour * 3600) / 60;
        int second = totalSeconds - hour * 3600 - minute * 60;
        if (hour > 0)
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
            // Under an hour, the hour number is blanked and its unit hidden, so 125 seconds shows
            // only 2 minutes 5 seconds. Under a minute, the seconds pair is all that stays, as
            // with 45 seconds.
            timeText.ChangeTextFormat(0, string.Empty);
            timeText.ChangeTextIsHide(1, true);
            if (minute > 0)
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
        // Called once per frame, after all the slot edits above, so the text is rebuilt from the
        // final slot values.
        timeText.OnLocalization();
        // Follows the target every frame, so a moving hint carries the panel with it.
        transform.position = followOffset + followTarget.transform.position;
    }

    private void OnClickSpeedUp()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // Hands this building's save data to the speed-up view, which is opened with "Tips" as its
        // second argument.
        SingletonDontDestroy<UIManager>
            .Instance
            .ShowView<BuildTimeSpeedUpUI>("BuildTimeSpeedUpUI", "Tips")
            .LoadBuildSaveData(_buildSaveData);
    }

    public void Show(BuildSaveData buildSaveData, ConstructionHint target, Vector3 followOffset)
    {
        _buildSaveData = buildSaveData;
        this.followOffset = followOffset;
        followTarget = target;
    }

    /// <summary>
    /// Hides the five child widgets but not this object, so Update keeps running and positioning.
    /// RecoveryAllInfo turns the same five back on.
    /// </summary>
    public void HideAllInfo()
    {
        timeText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);
        clockIcon.gameObject.SetActive(false);
        speedUpBtn.gameObject.SetActive(false);
        timeProgressBottom.gameObject.SetActive(false);
    }
    public void RecoveryAllInfo()
    {
        timeText.gameObject.SetActive(true);
        hintText.gameObject.SetActive(true);
        clockIcon.gameObject.SetActive(true);
        speedUpBtn.gameObject.SetActive(true);
        timeProgressBottom.gameObject.SetActive(true);
    }
}
