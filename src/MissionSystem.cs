/*
 * Runs the mission flow on top of a MissionModel registered with the framework. It fills empty
 * mission slots from configured mission data, starts missions and raises StartNewMissionEvent for
 * each one started, pays rewards and toggles the mission button on MainBottomUI. Loading from a
 * save tops up slots when more missions are configured than at the last launch. GainMissionReward
 * pays the reward through a reflected method named after the reward type, completes the mission
 * and then tries to start the next mission index.
 */
using Data;
using Framework;
using Framework.Core;
using System;
using UnityEngine;

public class MissionSystem : SystemBase
{
    private MissionModel _missionModel;

    public event Action<MissionHandler> StartNewMissionEvent;

    public override SystemFlag SystemFlag => SystemFlag.Mission;

    public MissionSystem()
    {
        _missionModel = new MissionModel();
        CALRENOFrame.Instance.Model.RegistModel(_missionModel);
    }
    public MissionSystem(Save save)
    {
        _missionModel = new MissionModel(save);
        CALRENOFrame.Instance.Model.RegistModel(_missionModel);

        // The count stored at the last launch is passed in, so only missions configured since then
        // can fill empty slots.
        TryReplenishMission(_missionModel.MaxMissionCountPreLaunch);
    }
    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnStartSystem()
    {
    }

    protected override void OnStopSystem()
    {
    }

    public void StartAllMissionsOnStart()
    {
        // Missions restored from a save may already be complete, so the button is shown as soon as
        // any of them is.
        _missionModel.StartAllMissionOnStart();
        if (_missionModel.IsAnyMissionComplete())
        {
            UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").ShowMissionBtn();
        }
    }
    /// <summary>
    /// Adds at most the number of newly configured missions, capped by empty slots: with 12
    /// configured, preMaxAmount 10 and 3 null slots, 2 missions start at the indices after
    /// GetMissionMaxIndex. The stored count is updated only when a slot is empty.
    /// </summary>
    public void TryReplenishMission(int preMaxAmount)
    {
        int nullMissionContainSpaceAmount = 0;
        for (int i = 0; i < _missionModel.Missions.Length; i++)
        {
            if (_missionModel.Missions[i] == null)
            {
                nullMissionContainSpaceAmount++;
            }
        }

        if (nullMissionContainSpaceAmount > 0)
        {
            int maxMissionIndex = _missionModel.GetMissionMaxIndex();
            int replenishAmount = Mathf.Min(DataManager.Instance.GetMissionMaxAmount() - preMaxAmount, nullMissionContainSpaceAmount);
            if (replenishAmount > 0)
            {
                for (int i = 0; i < replenishAmount; i++)
                {
                    TryStartMission(++maxMissionIndex);
                }
            }

            _missionModel.MaxMissionCountPreLaunch = DataManager.Instance.GetMissionMaxAmount();
        }
    }
    public void MissionComplete(int missionIndex)
    {
        UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").ActiveMissionBtn();
    }
    public void ForceCompleteCurrentAllMissions()
    {
        _missionModel.ForceCompleteAllCurrentMissions();
        UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").ActiveMissionBtn();
    }
    public void ForceCompleteAllMissionRemain3()
    {
        // With 20 configured missions this clears everything, adds indices 19, 18 and 17, and then
        // force-completes them.
        int maxMissionIndex = DataManager.Instance.GetMissionMaxAmount();
        _missionModel.ClearAllMission();
        // TryAddNewMission neither starts the mission nor raises StartNewMissionEvent, so these
        // three are only stored before being completed.
        TryAddNewMission(maxMissionIndex - 1);
        TryAddNewMission(maxMissionIndex - 2);
        TryAddNewMission(maxMissionIndex - 3);

        ForceCompleteCurrentAllMissions();
    }
    public bool GainMissionReward(int missionIndex, Vector3 resourceStartScreenPos)
    {
        MissionData missionData = DataManager.Instance.GetMissionData(missionIndex);
        Type type = GetType();
        // The method is looked up as a static non-public method called MissionRewardProcess_ plus
        // the reward type, so each reward type needs a matching method in the reward region.
        type.GetMethod("MissionRewardProcess_" + missionData.RewardType, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { missionData, resourceStartScreenPos });

        // The highest index is read before this mission is completed, and the next mission is
        // taken from one past it.
        int maxMissionIndex = _missionModel.GetMissionMaxIndex();
        _missionModel.MissionComplete(missionIndex);

        int nexIndex = maxMissionIndex + 1;

        if (!TryStartMission(nexIndex))
        {
            // When no further mission data exists, the button is hidden once no mission is left
            // running.
            if (!_missionModel.IsAnyMissionGoingOn())
            {
                UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").HideMissionBtn();
            }
            return false;
        }
        else
        {
            // The button animation ends only when no other mission is waiting to be collected.
            if (!_missionModel.IsAnyMissionComplete())
            {
                UIManager.Instance.ForceGetView<MainBottomUI>("MainBottomUI").EndShowMissionBtnAnim();
            }
            return true;
        }

    }
    private void TryAddNewMission(int missionIndex)
    {
        MissionData _missionData = DataManager.Instance.GetMissionData(missionIndex);
        if (_missionData == null) return;
        MissionHandler _mission = MissionHandler.GetMissionHandler(_missionData, missionIndex);
        _missionModel.StartNewMission(_mission);
    }
    //尝试开启一项任务，会直接修改missionModel里的数据，只有在任务模块还没初始化的任务index才会在初始化时候调用
    public bool TryStartMission(int missionIndex)
    {
        MissionData _missionData = DataManager.Instance.GetMissionData(missionIndex);
        if (_missionData == null) return false;


        // The handler is stored in the model before it is started and before listeners are told,
        // so subscribers see a mission the model already holds.
        MissionHandler _mission = MissionHandler.GetMissionHandler(_missionData, missionIndex);
        _missionModel.StartNewMission(_mission);
        _mission.StartMission();
        StartNewMissionEvent?.Invoke(_mission);

        return true;
    }
    #region 任务奖励

    private static void MissionRewardProcess_金币(MissionData missionData,Vector3 resourceStartScreenPos)
    {
        Camera mainCamera = CameraController.Instance.MainCamera;
        // The reward value goes straight into the player's coins, and the collect effect flies
        // from the given screen point to the coin anchor on MainTopUI.
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(missionData.TaskReward.Value, "任务奖励");

        UIManager.Instance.ShowView<ResourceCollectUI>("ResourceCollectUI", "Tips").ShowResourceCollect(resourceStartScreenPos,
            mainCamera.WorldToScreenPoint(UIManager.Instance.GetView<MainTopUI>("MainTopUI").coinPt.position), 1);
    }
    private static void MissionRewardProcess_钻石(MissionData missionData, Vector3 resourceStartScreenPos)
    {
        Camera mainCamera = CameraController.Instance.MainCamera;
        // The reward value is cast to int for crystals, while coins take it as it is.
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCrystal((int)missionData.TaskReward.Value, "任务奖励");

        UIManager.Instance.ShowView<ResourceCollectUI>("ResourceCollectUI", "Tips").ShowResourceCollect(resourceStartScreenPos,
            mainCamera.WorldToScreenPoint(UIManager.Instance.GetView<MainTopUI>("MainTopUI").diaPt.position), 2);
    }
    #endregion
}
