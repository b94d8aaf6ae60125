/*
 * Works out coin income for the time the app was paused and lets the player collect it once or
 * doubled. Pausing records a timestamp in OfflineIncomeModel. Resuming computes income from that
 * timestamp unless the guide system is running, and then shows a hint through OfflineIncomeView.
 * The pause handler is attached to Game's pause event only while the system is started.
 */
using Framework;
using Data;
using System;
using UnityEngine;
using Framework.Core;
using System.Numerics;

public class OfflineIncomeSystem : SystemBase
{
    private OfflineIncomeModel _offlineIncomeModel;
    private OfflineIncomeView _offlineIncomeView;
    public override SystemFlag SystemFlag => SystemFlag.OfflineIncome;

    public OfflineIncomeSystem()
    {
        _offlineIncomeModel = new OfflineIncomeModel();
        _offlineIncomeView = new OfflineIncomeView();
        CALRENOFrame.Instance.Model.RegistModel(_offlineIncomeModel);
        CALRENOFrame.Instance.View.RegistView(_offlineIncomeView);
    }
    public OfflineIncomeSystem(Save save)
    {
        _offlineIncomeModel = new OfflineIncomeModel(save);
        _offlineIncomeView = new OfflineIncomeView();
        CALRENOFrame.Instance.Model.RegistModel(_offlineIncomeModel);
        CALRENOFrame.Instance.View.RegistView(_offlineIncomeView);
    }
    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnStartSystem()
    {
        // This subscription is paired with the removal in OnStopSystem, so a stopped system does
        // not react to pause changes.
        Game.Instance.OnAppPauseEvent += OnApplicationPause;
    }

    protected override void OnStopSystem()
    {
        Game.Instance.OnAppPauseEvent -= OnApplicationPause;
    }

    //监听应用暂停
    private void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus)
        {
            _offlineIncomeModel.RecordOfflineDate();
        }
        else
        {
            //检查引导状态,只有引导系统不在运行的时候才弹出离线收益界面
            if (!CALRENOFrame.Instance.System.GetSystem<GuideSystem>(SystemFlag.Guide).isSystemRunning)
                TryCalculateOfflineIncome();
        }
    }
    public void TryCalculateOfflineIncome()
    {
        TimeSpan interval = DateTime.Now - _offlineIncomeModel.LastOfflineDate;
        SValue sValue = DataManager.Instance.SValue;
        if (interval.TotalMinutes >= sValue.minOfflineMin)
        {

            // The away time is clamped to the configured minutes: with a minimum of 5 and a
            // maximum of 120, three hours away gives 10800 s, which is clamped to 7200.
            int seconds = Mathf.Clamp((int)interval.TotalSeconds, sValue.minOfflineMin * 60, sValue.maxOfflineMin * 60);
            BigInteger truckIncome = Usual.CalculateTruckIncome(seconds);
            BigInteger bakeryIncome = Usual.CalculateBakeryIncome(seconds);
            // The smaller of the truck and bakery incomes is scaled by the ratio pair using
            // BigInteger division, which truncates: 800 with a ratio of 1/2 gives 400.
            BigInteger min = (truckIncome> bakeryIncome?bakeryIncome:truckIncome) * sValue.offlineRewardRatio[0] / sValue.offlineRewardRatio[1];

            // Income that rounds down to zero or less is not stored, so no hint appears.
            if (min > 0)
            {
                _offlineIncomeModel.AccumulateOfflineIncome(min);
                _offlineIncomeView.ShowOfflineHint();
            }
        }
    }
    public void PlayerCollectOfflineIncome()
    {
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(_offlineIncomeModel.OfflineIncomeAccu,"离线收益");
        _offlineIncomeModel.ClearOfflineIncome();
        UIManager.Instance.HideView("OfflineIncomeUI");
    }
    public void PlayerCollectOfflineIncomeDouble()
    {
        // The doubled payout uses the same stored amount and clears it, just like the single
        // collect.
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(_offlineIncomeModel.OfflineIncomeAccu*2, "离线收益");
        _offlineIncomeModel.ClearOfflineIncome();
        UIManager.Instance.HideView("OfflineIncomeUI");
    }
    public void PlayerCloseOfflineUINotCollect()
    {
        UIManager.Instance.ShowView<OfflineIncomeUI>("OfflineIncomeUI","Normal");
    }
}
