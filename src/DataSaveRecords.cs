/*
 * Each record class holds a plain snapshot of one game model, and its static Get builds that
 * snapshot by fetching the model from the frame's model registry by its flag and copying its
 * current values into a new record. Nothing is cached: each call to Get reads the model again, so
 * the record reflects the model at that moment only.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Core;

/// <summary>
/// Saved music box state, copied from MusicBoxModel (AllUnlockedBGMs, CurrentBGM).
/// </summary>
[Serializable]
public class MusicBoxDataSave
{
    public List<string> AllUnlockedMusicBoxs;
    public string CurrentMusicBox;

    public static MusicBoxDataSave Get()
    {
        var musicBoxModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<MusicBoxModel>(ModelFlag.MusicBox);
        // The unlocked list is a new List built from the model's collection, so music unlocked
        // after this call does not change the saved record.
        return new MusicBoxDataSave
        {
            AllUnlockedMusicBoxs = new List<string>(musicBoxModel.AllUnlockedBGMs),
            CurrentMusicBox = musicBoxModel.CurrentBGM
        };
    }
}

/// <summary>
/// Saved day/night state, copied from DayNightModel.
/// </summary>
[Serializable]
public class DayNightDataSave
{
    public bool IsDay;
    public float Counter;

    public static DayNightDataSave Get()
    {
        var dayNightModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<DayNightModel>(ModelFlag.DayNight);
        return new DayNightDataSave
        {
            IsDay = dayNightModel.IsDay,
            Counter = dayNightModel.Counter
        };
    }
}

/// <summary>
/// Saved offline income, copied from OfflineIncomeModel (LastOfflineDate, OfflineIncomeAccu).
/// </summary>
[Serializable]
public class OfflineIncomeDataSave
{
    public TimeDataSave OfflineDate;
    public BigInt OfflineIncomeAccu;

    public static OfflineIncomeDataSave Get()
    {
        var offlineIncomeModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<OfflineIncomeModel>(ModelFlag.OfflineIncome);
        // The date is split into six integer fields down to the second, so sub-second ticks and
        // the DateTime Kind are not kept. The accumulated income is rebuilt with BigInt.Get from
        // its string form rather than stored as the model's own object.
        DateTime date = offlineIncomeModel.LastOfflineDate;
        return new OfflineIncomeDataSave
        {
            OfflineDate = new TimeDataSave
            {
                Year = date.Year,
                Month = date.Month,
                Day = date.Day,
                Hour = date.Hour,
                Minute = date.Minute,
                Second = date.Second
            },
            OfflineIncomeAccu = BigInt.Get(offlineIncomeModel.OfflineIncomeAccu.ToString())
        };
    }
}

/// <summary>
/// Saved missions, copied from MissionModel: the mission index in each slot (-1 for an empty slot),
/// MaxMissionCountPreLaunch and MaxMissionIndex.
/// </summary>
[Serializable]
public class MissionDataSave
{
    public int[] Missions;
    public int MaxMissionAmountPreLuanch;
    public int MaxMissionIndex;

    public static MissionDataSave Get()
    {
        var missionModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<MissionModel>(ModelFlag.Mission);
        // The array has one entry per model slot, so slot positions survive. For example, slots
        // holding missions with indices 3, none and 7 are saved as [3, -1, 7].
        int[] missions = new int[missionModel.Missions.Length];
        for (int i = 0; i < missions.Length; i++)
        {
            missions[i] = missionModel.Missions[i] != null ? missionModel.Missions[i].MissionIndex : -1;
        }
        return new MissionDataSave
        {
            Missions = missions,
            MaxMissionAmountPreLuanch = missionModel.MaxMissionCountPreLaunch,
            MaxMissionIndex = missionModel.MaxMissionIndex
        };
    }
}

/// <summary>
/// A local date and time, to the second.
/// </summary>
[Serializable]
public class TimeDataSave
{
    public int Year, Month, Day, Hour, Minute, Second;
}
