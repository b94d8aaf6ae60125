/*
 * Lists the player's missions in fixed slots, one SingleMissionCtrl per child of Bg. Slots are
 * matched by index to the mission model's array. While shown, the view subscribes to the mission
 * system's new-mission event and unsubscribes in Hide. A mission started while the view is open
 * fills the first empty slot.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class MissionUI_UILogic : UILogic
{
    private SingleMissionCtrl[] missionCtrls;

    public override void InitUI()
    {
        var bgTran = parentUIView.transform.Find("Bg");
        // The slot count comes from Bg's children, and LoadAllMissions indexes slots by the
        // model's array, so there must be at least as many children as missions.
        missionCtrls = new SingleMissionCtrl[bgTran.childCount];

        for (int i = 0; i < missionCtrls.Length; i++)
        {
            missionCtrls[i] = bgTran.GetChild(i).GetComponent<SingleMissionCtrl>();
        }
    }

    public override void Show()
    {
        // Each Show must be followed by a Hide before the next Show, because every Show adds
        // another subscription.
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(Framework.Core.SystemFlag.Mission).StartNewMissionEvent += OnStartNewMission;
        LoadAllMissions();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(Framework.Core.SystemFlag.Mission).StartNewMissionEvent -= OnStartNewMission;
        parentUIView.gameObject.SetActive(false);
    }

    public Button GetGainRewardBtn(int index)
    {
        return missionCtrls[index].GainBtn;
    }

    //A new mission started,update the information
    private void OnStartNewMission(MissionHandler missionHandler)
    {
        for (int i = 0; i < missionCtrls.Length; i++)
        {
            // A negative MissionIndex marks an empty slot; the return means only the first empty
            // slot takes the new mission.
            if (missionCtrls[i].MissionIndex < 0)
            {
                missionCtrls[i].LoadMissionInfo(missionHandler);
                return;
            }
        }
    }

    private void LoadAllMissions()
    {
        var missionModel = SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<MissionModel>(Framework.Core.ModelFlag.Mission);
        for (int i = 0; i < missionModel.Missions.Length; i++)
        {
            if (missionModel.Missions[i] == null)
            {
                // A null entry means no mission in that slot, so its control is hidden.
                missionCtrls[i].gameObject.SetActive(false);
            }
            else
            {
                missionCtrls[i].gameObject.SetActive_Check(true);
                missionCtrls[i].LoadMissionInfo(missionModel.Missions[i]);
            }
        }
    }
}
