/*
 * Keeps day and night in step. Each frame the model advances, and when it reports its switch
 * condition, SwitchDayNight flips the model, plays the view transition and raises toDayEvent or
 * toNightEvent. At start the view is set directly to match the model, and no event fires then.
 */
using Framework;
using Framework.Core;
using UnityEngine;
using Model;

/// <summary>
/// 白天黑夜系统
/// </summary>
public class DayNightSystem : SystemBase
{
    private DayNightModel _dayNightModel;
    private DayNightView _dayNightView;


    public override SystemFlag SystemFlag => SystemFlag.DayNight;

    public event System.Action toNightEvent;
    public event System.Action toDayEvent;

    public DayNightSystem()
    {
        _dayNightModel = new DayNightModel();
        _dayNightView = new DayNightView();
        CALRENOFrame.Instance.Model.RegistModel(_dayNightModel);
        CALRENOFrame.Instance.View.RegistView(_dayNightView);
    }

    public DayNightSystem(Data.Save save)
    {
        _dayNightModel = new DayNightModel(save);
        _dayNightView = new DayNightView();
        CALRENOFrame.Instance.Model.RegistModel(_dayNightModel);
        CALRENOFrame.Instance.View.RegistView(_dayNightView);
    }

    protected override void OnUpdate(float deltaTime)
    {
        _dayNightModel.Update(deltaTime);
        // The check runs after Update, so a switch reached this frame happens in this frame.
        if (_dayNightModel.IsReachSwitchCondition())
        {
            SwitchDayNight();
        }
    }
    
    protected override void OnStartSystem() 
    {
        // SetDay/SetNight are used at start instead of SwitchToDay/SwitchToNight, and no event is
        // raised.
        if (_dayNightModel.IsDay)
        {
            _dayNightView.SetDay();
        }
        else
        {
            _dayNightView.SetNight();
        }
    }
    

    protected override void OnStopSystem() { }

    public void SwitchDayNight()
    {
        // The model flips first, so IsDay below reflects the new state. Day becomes night and
        // fires toNightEvent.
        _dayNightModel.SwitchDayNight();
        
        if (_dayNightModel.IsDay) 
        {
            _dayNightView.SwitchToDay();
            toDayEvent?.Invoke();
        }
        else
        {
            _dayNightView.SwitchToNight();
            toNightEvent?.Invoke();
        }
    }
}
