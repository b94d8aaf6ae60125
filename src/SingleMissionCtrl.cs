/*
 * One mission row. Awake caches child widgets by path and wires the claim button. LoadMissionInfo
 * fills the description, progress text, progress bar and reward text from a MissionHandler, and
 * enables the button only for a completed mission. A click asks MissionSystem to grant the reward,
 * then either plays a shine animation or hides the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using DG.Tweening;

public class SingleMissionCtrl : UnityEngine.MonoBehaviour
{
    public int MissionIndex { get { return missionIndex; } }
    public Button GainBtn { get { return gainBtn; } }

    private LocalizationTextComponent missionDesText;

    private Text missionProgressText;
    private Image missionProgressImg;

    private int missionIndex;

    private Button gainBtn;
    private LocalizationTextPicMixComponent rewardText;

    public Image shiningBG;
    public Transform shiningStrip;
    public Transform[] shiningStripPosx;

    private void Awake()
    {
        // -1 marks a row with no mission loaded; the click handler sets it back to -1 after use.
        missionIndex = -1;

        missionDesText = transform.Find("MissionDes").GetComponent<LocalizationTextComponent>();
        missionProgressText = transform.Find("ProgressBottom/ProgressText").GetComponent<Text>();
        missionProgressImg = transform.Find("ProgressBottom/ProgressImg").GetComponent<Image>();

        rewardText = transform.Find("RewardText").GetComponent<LocalizationTextPicMixComponent>();

        gainBtn = transform.Find("GainBtn").GetComponent<Button>();

        gainBtn.onClick.AddListener(OnClickGainBtn);
    }

    public void LoadMissionInfo(MissionHandler missionHandler)
    {
        missionIndex = missionHandler.MissionIndex;

        missionDesText.text = missionHandler.GetMissionDesContent();
        int currentProgress = missionHandler.GetMissionCurrentProgress();
        int targetProgress = missionHandler.GetMissionTargetProgress();
        missionProgressText.text = string.Format("{0}/{1}", currentProgress, targetProgress);
        // The bar fill is the completed fraction; for example, 3 of 5 gives 0.6. The float cast
        // stops the division from truncating to 0.
        missionProgressImg.fillAmount = (float)currentProgress / targetProgress;

        rewardText.text = MissionHandler.GetMissionRewardDes(DataManager.Instance.GetMissionData(missionIndex));

        gainBtn.interactable = missionHandler.IsMissionComplete;
    }

    private void OnClickGainBtn()
    {
        // The index is copied before the reset so that the reward request still uses the loaded
        // mission's index.
        int gainIndex = missionIndex;
        missionIndex = -1; //避免多次触发

        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // The button's world position is converted to screen space with the main camera and passed
        // along with the index.
        bool success = SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(Framework.Core.SystemFlag.Mission).GainMissionReward(gainIndex, SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(gainBtn.transform.position));
        if (success)
            Shining();
        else
        {
            transform.gameObject.SetActive(false);
        }
    }

    private void Shining()
    {
        shiningBG.DOKill(false);
        shiningBG.Fade(1, 0, 0.5f);

        shiningStrip.DOKill(false);
        // The strip slides to shiningStripPosx[1] in 0.4 seconds and then snaps back to
        // shiningStripPosx[0], so the array needs at least two entries.
        shiningStrip.DOMove(shiningStripPosx[1].position, 0.4f).OnComplete(() =>
        {
            shiningStrip.position = shiningStripPosx[0].position;
        });
    }
}
