/*
 * Gives placed facilities their rabbits, pairing each RabbitView call that creates or removes
 * rabbit objects with the matching RabbitModel bookkeeping. After adding rabbits or removing a
 * facility's rabbits, the model's total is pushed to the view, except when the first
 * AddRabbitForFacility overload is called with updateAmount false. At startup, AddRabbitOnStart
 * walks all placed buildings as a coroutine, one building per frame, with that update turned off.
 * The remaining methods pass pause, resume, movement, carry amount and lack-material calls on to
 * the view, the model or single rabbits.
 */
using System.Collections;
using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using Model;
using UnityEngine;
using View;

public class RabbitSystem : SystemBase
{
    private RabbitView _rabbitView;
    private RabbitModel _rabbitModel;
    
    public override SystemFlag SystemFlag => SystemFlag.Rabbit;
    protected override void OnUpdate(float deltaTime)
    {
        
    }

    public RabbitSystem()
    {
        _rabbitModel = new RabbitModel();
        _rabbitView = new RabbitView();
        
        CALRENOFrame.Instance.Model.RegistModel(_rabbitModel);
        CALRENOFrame.Instance.View.RegistView(_rabbitView);
    }
    
    protected override void OnStartSystem()
    {
        
    }

    protected override void OnStopSystem()
    {
        
    }

    /// <summary>
    /// 设施图文件读取后初始化兔子
    /// </summary>
    /// <returns></returns>
    public IEnumerator AddRabbitOnStart()
    {
        // Passes the values of the placed-building dictionary to AddRabbitForFacilities; the
        // caller must run the returned enumerator, for example with StartCoroutine.
        yield return AddRabbitForFacilities(CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave.AllPlacedBuildings.Values);
    }

    public IEnumerator AddRabbitForFacilities(Dictionary<int,BuildingPlaceSaveData>.ValueCollection allBuildings)
    {
        // Yielding null after each building spreads the work over frames, so 40 buildings take
        // about 40 frames. The dictionary must not change while the loop is running, because the
        // next MoveNext would then throw InvalidOperationException.
        foreach (BuildingPlaceSaveData buildData in allBuildings)
        {
            AddRabbitForFacility(buildData, false, false, false);
            yield return null;
        }
    }

    /// <summary>
    /// 为设施添加兔子
    /// </summary>
    /// <param name="buildData"></param>
    public void AddRabbitForFacility(BuildingPlaceSaveData buildData, bool isInLayoutPattern, bool isShowVfx, bool updateAmount = true)
    {
        // A building whose static InitRabbitAmount is 0 never gets rabbits. Otherwise the count
        // comes from FacilityRabAmount in the upgrade row for the current level (level 1 reads
        // index 0); a value of 3 creates three rabbits, each made in the view and then recorded in
        // the model.
        if (DataManager.Instance.GetBuildingData(buildData.BuildingCode).InitRabbitAmount == 0)
        {
            return;
        }
        FacilityUpgradeData upgradeData = 
            DataManager.Instance.GetFacilityUpgradeData(buildData.BuildingCode, buildData.PlaceTime, buildData.BuildingLevel - 1);
        for (int i = 0; i < upgradeData.FacilityRabAmount; i++)
        {
            Rabbit rabbit = _rabbitView.AddRabbitForFacility(buildData, isInLayoutPattern, isShowVfx);
            _rabbitModel.AddRabbitForFacility(buildData, rabbit);
        }

        if (updateAmount)
        {
            _rabbitView.UpdateRabbitAmount(_rabbitModel.GetRabbitAmount());
        }
    }

    /// <summary>
    /// Adds an explicit count without the InitRabbitAmount check, always outside layout pattern,
    /// and always pushes the total; an amount of 0 or less creates nothing but still pushes it.
    /// </summary>
    public void AddRabbitForFacility(BuildingPlaceSaveData buildData, int amount, bool isShowVfx)
    {
        for (int i = 0; i < amount; i++)
        {
            Rabbit rabbit = _rabbitView.AddRabbitForFacility(buildData, false, isShowVfx);
            _rabbitModel.AddRabbitForFacility(buildData, rabbit);
        }
        _rabbitView.UpdateRabbitAmount(_rabbitModel.GetRabbitAmount());
    }

    /// <summary>
    /// 当设施被移除时
    /// </summary>
    /// <param name="buildData"></param>
    public void OnFacilityBeRemoved(BuildingPlaceSaveData buildData)
    {
        // Uses the same InitRabbitAmount check as adding, so facilities that never get rabbits are
        // skipped; the view removes its rabbits before the model drops them, and then the total is
        // refreshed.
        if (DataManager.Instance.GetBuildingData(buildData.BuildingCode).InitRabbitAmount == 0)
        {
            return;
        }
        _rabbitView.OnFacilityBeRemoved(buildData);
        _rabbitModel.OnFacilityBeRemoved(buildData);
        _rabbitView.UpdateRabbitAmount(_rabbitModel.GetRabbitAmount());
    }

    /// <summary>
    /// Unlike the facility-level methods, this does not push a new rabbit total to the view.
    /// </summary>
    public void RecycleRabbit(Rabbit rabbit)
    {
        _rabbitView.RecycleRabbit(rabbit);
        _rabbitModel.RecycleRabbit(rabbit);
    }

    public void RabbitShowLackMatAction(Rabbit rabbit)
    {
        // Acts only on the given rabbit's animation and bubble; the model is not touched.
        rabbit.SetLackMatIdleAnim();
        rabbit.ShowLackMatBubble();
    }

    public void RabbitAfterLackMatAction(Rabbit rabbit)
    {
        rabbit.HideLackMatBubble();
    }

    public void SetFacilityRabbitCarryAmount(BuildingPlaceSaveData buildingData, int carryAmount)
    {
        // Only the model is updated here; nothing is sent to the view.
        _rabbitModel.SetFacilityRabbitCarryAmount(buildingData, carryAmount);
    }

    /// <summary>
    /// 场景中兔子暂停表现(进入编辑模式时，暂停一切表现)
    /// </summary>
    public void HideAndPauseRabbitsBehaviour()
    {
        _rabbitView.HideAndPauseAllRabbitsBehaviour();
    }

    /// <summary>
    /// 场景中兔子恢复表现
    /// </summary>
    public void ShowAndResumeRabbitsBehaviour()
    {
        _rabbitView.ShowAndResumeRabbitsBehaviour();
    }

    public void EndAllRabbitsMoveStatus()
    {
        _rabbitView.EndAllRabbitsMoveStatus();
    }
}
