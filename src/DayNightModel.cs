/*
 * Tracks whether it is day and how long the current phase has run, starting fresh or from a save.
 * Callers add time through Update and call SwitchDayNight once the 180 threshold is reached.
 */
using Data;
using Framework.Core;

using UnityEngine;

public class DayNightModel : ModelBase
{
    public bool IsDay;//是否白天
    public float Counter;//白天交替时间计时器

    public override ModelFlag ModelFlag => ModelFlag.DayNight;

    public DayNightModel()
    {
        IsDay = true;
        Counter = 0;
    }
    public DayNightModel(Save save)
    {
        var data=save.DayNightDataSave;
        this.IsDay = data.IsDay;
        this.Counter = data.Counter;
    }

    public void Update(float deltaTime)
    {
        Counter +=  deltaTime;
    }
    public bool IsReachSwitchCondition()
    {
        // Compares the summed deltaTime values against a fixed 180.
        return Counter>= 180f;
    }
    public void SwitchDayNight()
    {
        IsDay = !IsDay;
        Counter = 0;
    }
}
