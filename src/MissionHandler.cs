/*
 * Base for mission handlers. A mission's table row becomes a handler instance whose class is found
 * by name from its TaskType. StartMission sets the starting state, and a subclass calls
 * MissionComplete when its goal is met. MissionComplete reports the index to the mission system
 * and then runs the subclass's own OnMissionComplete hook. Subclasses also answer progress and
 * description queries.
 */
using Data;
using Framework;
using Framework.Core;
using System;

using System.Reflection;
using UnityEngine;

/// <summary>
/// 任务控制器基类，所有的任务控制器都继承自它
/// </summary>
public abstract class MissionHandler
{
    public int MissionIndex => missionIndex;
    protected int missionIndex;
    

    public bool IsMissionComplete => isMissionComplete;
    protected bool isMissionComplete;

    public MissionHandler(MissionData missionData, int missionIndex)
    {
        this.missionIndex = missionIndex;
    }

    /// <summary>
    /// 开始一个Mission判定
    /// </summary>
    public abstract void StartMission();
    /// <summary>
    /// Mission完成操作
    /// </summary>
    protected void MissionComplete()
    {
        // The mission system is told first, so the subclass hook runs only after the index is
        // reported.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(SystemFlag.Mission).MissionComplete(missionIndex);
        OnMissionComplete();
    }
    /// <summary>
    /// 具体的Mission完成操作
    /// </summary>
    protected abstract void OnMissionComplete();

    /// <summary>
    /// 获取Mission目标进度
    /// </summary>
    /// <returns></returns>
    public abstract int GetMissionTargetProgress();
    /// <summary>
    /// 获取Mission当前进度
    /// </summary>
    /// <returns></returns>
    public abstract int GetMissionCurrentProgress();
    /// <summary>
    /// 获取任务描述
    /// </summary>
    /// <returns></returns>
    public abstract string GetMissionDesContent();

    /// <summary>
    /// 强制完成(只是播报界面时用到，不实际完成一个任务)
    /// </summary>
    public abstract void ForceCompleteMission();

    #region Static

    public static MissionHandler GetMissionHandler(int missionIndex)
    {
        // Returns null when no mission data exists for the index, and no handler is built.
        MissionData missionData = DataManager.Instance.GetMissionData(missionIndex);
        if (missionData == null)
        {
            return null;
        }
        return GetMissionHandler(missionData, missionIndex);
    }
    public static MissionHandler GetMissionHandler(MissionData missionData,int missionIndex)
    {
        // The class name comes from TaskType, so TaskType 2 resolves to MissionHandler_2. The
        // class must live in the calling assembly and have a (MissionData, int) constructor.
        string str = $"MissionHandler_{ missionData.TaskType}";
        Type type = Assembly.GetCallingAssembly().GetType(str);
        ConstructorInfo constructorInfo = type.GetConstructor(new Type[] { typeof(MissionData), typeof(int) });
        MissionHandler instance = (MissionHandler)constructorInfo.Invoke(new object[] { missionData, missionIndex });
        if (instance == null)
        {
            throw new NullReferenceException("Create mission handler failed : " + str);
        }
        return instance;
    }

    public static string GetMissionRewardDes(MissionData missionData)
    {
        // Builds a rich-text string: a plus sign and the reward amount, then a quad tag naming the
        // reward type at size 25.
        return $"+{missionData.TaskReward}<quad name={missionData.RewardType}size=25width=1/>";
    }

    #endregion

}
