/*
 * Spawns and recycles pooled rabbit objects that work for placed buildings, grouping them by the
 * building save data they belong to. AddRabbit takes an instance from the rabbit factory, sets it
 * up from the building's upgrade data and places it at the building's spawn point. The group map
 * then drives the bulk hide, show and stop-moving calls, and recycling either by building or by
 * single rabbit.
 */
using Data;
using Framework;
using Framework.Core;
using System.Collections.Generic;
using UnityEngine;

public class RabbitManager : Singleton<RabbitManager>
{
    //用于保存运行中的工坊里的Rabbit
    private Dictionary<BuildingPlaceSaveData, List<Rabbit>> allRabbitsOnMaps=new Dictionary<BuildingPlaceSaveData, List<Rabbit>>();

    public Rabbit AddRabbit(BuildingPlaceSaveData buildingBelongTo, bool isStartImmediately)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(buildingBelongTo.BuildingCode);
        var go= Singleton<FactoryManager>.Instance.RabbitFactory.GetInstance(buildingData.RabbitPrefab,transform);
        // Upgrade data is looked up with BuildingLevel - 1, so a level-1 building reads entry 0.
        FacilityUpgradeData facilityUpgradeData = DataManager.Instance.GetFacilityUpgradeData(buildingBelongTo.BuildingCode, buildingBelongTo.PlaceTime, buildingBelongTo.BuildingLevel - 1);
        go.SetRabbitFacilityBelongTo(buildingBelongTo);
        go.SetRabbitCarryAmount(facilityUpgradeData.RabbitCarryAmount);
        // A rabbit that is not started at once is deactivated after SetPauseWhenDisable(false).
        // HideAndPauseAllRabbitsBehaviour passes true instead.
        if (isStartImmediately)
        {
            go.RabbitStart();
        }
        else
        {
            go.SetPauseWhenDisable(false);
            go.gameObject.SetActive(false);
        }
        if (allRabbitsOnMaps.TryGetValue(buildingBelongTo, out List<Rabbit> rabbits))
        {
            rabbits.Add(go);
        }
        else
        {
            // The first rabbit for a building creates its list, with room for 5.
            allRabbitsOnMaps[buildingBelongTo] = new List<Rabbit>(5) { go };
        }
        // The spawn point comes from the building controller found by code and by the reference
        // position stored in the environment model.
        Vector2Int pos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingBelongTo);
        BaseBuildingCtrl buildingCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingBelongTo.BuildingCode, pos);
        go.transform.position = buildingCtrl.GetRabbitSpawnPoint();
        return go;
    }
    /// <summary>
    /// 回收一个建筑上的所有Rabbit
    /// </summary>
    /// <param name="buildingData"></param>
    public void RecycleRabbit(BuildingPlaceSaveData buildingData)
    {
        if (allRabbitsOnMaps.TryGetValue(buildingData, out List<Rabbit> rabbits))
        {
            string prefabStr = DataManager.Instance.GetBuildingData(buildingData.BuildingCode).RabbitPrefab;
            for (int i = 0; i < rabbits.Count; i++)
            {
                Singleton<FactoryManager>.Instance.RabbitFactory.RecycleInstance(rabbits[i], prefabStr);
            }
            // The whole group is dropped after recycling, so a later AddRabbit for this building
            // starts a new list.
            allRabbitsOnMaps.Remove(buildingData);
        }
    }
    /// <summary>
    /// 仅仅回收单个Rabbit
    /// </summary>
    /// <param name="rabbit"></param>
    public void RecycleRabbit(Rabbit rabbit)
    {
        // A rabbit whose building has no group is left as it is and is not recycled.
        if (allRabbitsOnMaps.TryGetValue(rabbit.FacilityBelongTo, out List<Rabbit> rabbits))
        {
            rabbits.Remove(rabbit);//从群组剔除
            string prefabStr = DataManager.Instance.GetBuildingData(rabbit.FacilityBelongTo.BuildingCode).RabbitPrefab;
            Singleton<FactoryManager>.Instance.RabbitFactory.RecycleInstance(rabbit, prefabStr);
        }
    }

    /// <summary>
    /// 隐藏并终止所有兔子行为
    /// </summary>
    public void HideAndPauseAllRabbitsBehaviour()
    {
        foreach (var item in allRabbitsOnMaps)
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                item.Value[i].SetPauseWhenDisable(true);
                item.Value[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 显示并且恢复所有兔子的行为
    /// </summary>
    public void ShowAndResumeRabbitsBehaviour()
    {
        foreach (var item in allRabbitsOnMaps)
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                item.Value[i].gameObject.SetActive(true);
                item.Value[i].EnableBehaviourAI();//Enable默认重置状态
            }
        }
    }

    public void EndAllRabbitsMoveStatus()
    {
        foreach (var item in allRabbitsOnMaps)
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                item.Value[i].EndMoveStatus();
            }
        }
    }
}
