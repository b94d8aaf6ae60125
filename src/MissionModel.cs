/*
 * Tracks the currently active missions in a fixed array of slots, where null marks a free slot. A
 * new mission takes the first free slot and may raise MaxMissionIndex. Completing a mission frees
 * the slot whose handler has that index. Loading from a Save rebuilds each handler from its stored
 * index, and a negative stored index becomes an empty slot.
 */
using Framework.Core;
using Framework;
using Data;

public class MissionModel : ModelBase
{
    public override ModelFlag ModelFlag { get { return ModelFlag.Mission; } }

    #region 数据属性
    /// <summary>
    /// The slot array. Its length is fixed when the model is constructed, and entries are set to
    /// null rather than removed.
    /// </summary>
    public MissionHandler[] Missions;
    public int MaxMissionCountPreLaunch;
    public int MaxMissionIndex;
    #endregion


    public MissionModel()
    {
        // A fresh game gets three slots. MaxMissionIndex keeps its default of 0.
        Missions = new MissionHandler[3];
        MaxMissionCountPreLaunch = DataManager.Instance.GetMissionMaxAmount();
    }

    public MissionModel(Save save)
    {       
        //准备数据引用
        MissionDataSave missionDataSave = save.MissionDataSave;

        //遍历添加任务索引
        Missions = new MissionHandler[missionDataSave.Missions.Length];
        for (int i = 0; i < Missions.Length; i++)
        {
            //创建完成状态的任务时读取不到，检测保底
            if(missionDataSave.Missions[i] >= 0)
            {
                Missions[i] = MissionHandler.GetMissionHandler(missionDataSave.Missions[i]);
            }
            else
            {
                Missions[i] = null;
            }
        }

        MaxMissionCountPreLaunch = missionDataSave.MaxMissionAmountPreLuanch;
        MaxMissionIndex = missionDataSave.MaxMissionIndex;
    }

    public void StartAllMissionOnStart()
    {
        for (int i = 0; i < Missions.Length; i++)
        {
            if (Missions[i] != null)
                Missions[i].StartMission();
        }
    }

    public void ForceCompleteAllCurrentMissions()
    {
        for (int i = 0; i < Missions.Length; i++)
        {
            if (Missions[i] != null)
                Missions[i].ForceCompleteMission();
        }
    }

    public void MissionComplete(int missionIndex)
    {

        for (int i = 0; i< Missions.Length; i++)
        {
            // Only the first slot holding this index is cleared. If no slot matches, the array is
            // unchanged.
            if (Missions[i] != null && Missions[i].MissionIndex == missionIndex)
            {
                Missions[i] = null;
                return;
            }
        }
    }

    public void StartNewMission(MissionHandler missionHandler)
    {
        for (int i = 0; i < Missions.Length; i++)
        {
            // When every slot is taken, the handler is not stored, yet MaxMissionIndex below is
            // still raised.
            if (Missions[i] == null)
            {
                Missions[i] = missionHandler;
                break;
            }
        }

        if(missionHandler.MissionIndex > MaxMissionIndex)
            MaxMissionIndex = missionHandler.MissionIndex;
    }

    public void ClearAllMission()
    {
        for (int i = 0; i < Missions.Length; i++)
        {
            Missions[i] = null;
        }
    }

    public bool IsAnyMissionComplete()
    {
        //检验条件是否满足
        for (int i = 0; i < Missions.Length; i++)
        {
            MissionHandler mH = Missions[i];
            // Returns true as soon as any occupied slot reports that its mission is complete.
            if (mH != null && mH.IsMissionComplete)
                return true;
        }

        return false;
    }

    public bool IsAnyMissionGoingOn()
    {
        for (int i = 0; i < Missions.Length; i++)
        {
            MissionHandler mH = Missions[i];
            // Any non-null slot counts as going on, even when its mission is already complete.
            if (mH != null)
                return true;
        }

        return false;
    }

    public int GetMissionMaxIndex()
    {
        return MaxMissionIndex;
    }


}
