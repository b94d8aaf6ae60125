/*
 * Manages world-space UI over the map. It rescales registered UI objects with camera zoom and
 * shows one lack-of-material bubble per rabbit or production building. It also tracks build-time
 * panels per construction save and spawns short product and coin hints. Bubbles and panels come
 * from factories and sit in dictionaries keyed by their owner, so repeated show calls reuse the
 * same object. Entering layout editing or building placement hides all bubbles without removing
 * them, and leaving shows them again.
 */
using System;


using System.Collections.Generic;
using UnityEngine;
using Data;

using Framework;
using Framework.Core;

public class WorldUIManager : Singleton<WorldUIManager>
{
    #region WorldUIControl

    

    /// <summary>
    /// Every object added here is rescaled whenever the camera size changes, until RemoveWorldUI
    /// takes it out.
    /// </summary>
    private List<GameObject> allWorldUIParts = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
        // Only the object that is the singleton's Instance subscribes, so a second copy adds no
        // handler.
        if (this == Instance)
        {
            SingletonDontDestroy<CameraController>.Instance.OnCameraSizeChanged += OnCameraOrSizeChanged;
        }
    }
    public void AddWorldUI(GameObject gameObject)
    {
        allWorldUIParts.Add(gameObject);
        // The ratio of camera size to minimum size is clamped to 1..1.7, then its excess over 1 is
        // squared. A ratio of 1.5 gives 1 + 0.25 = 1.25, so a scale of 0.0125. At 1.7 it tops out
        // at 1.49.
        float scaleMulti = Mathf.Clamp(SingletonDontDestroy<CameraController>.Instance.MainCamera.orthographicSize / SingletonDontDestroy<CameraController>.Instance.CameraMinSize, 1f, 1.7f);
        scaleMulti = 1 + (scaleMulti - 1) * (scaleMulti - 1);
        gameObject.transform.localScale = Vector3.one * (0.01f * scaleMulti);
    }
    public void RemoveWorldUI(GameObject gameObject)
    {
        allWorldUIParts.Remove(gameObject);
    }
    private void OnCameraOrSizeChanged()
    {
        // Same formula as AddWorldUI, applied to every registered object.
        float scaleMulti = Mathf.Clamp(SingletonDontDestroy<CameraController>.Instance.MainCamera.orthographicSize / SingletonDontDestroy<CameraController>.Instance.CameraMinSize, 1f, 1.7f);
        scaleMulti = 1 + (scaleMulti - 1) * (scaleMulti - 1);
        for (int i = 0; i < allWorldUIParts.Count; i++)
        {
            allWorldUIParts[i].transform.localScale=Vector3.one*(0.01f*scaleMulti);
        }
    }

    /// <summary>
    /// Bubbles are only deactivated, and the dictionaries keep their entries so
    /// ExitEditLayoutOrAddBuildingStat can show them again.
    /// </summary>
    public void EnterEditLayoutOrAddBuildingStat()
    {
        HideAllBuildingLackMatBubbles();
        HideAllRabbitLackMatBubbles();
    }

    public void ExitEditLayoutOrAddBuildingStat()
    {
        RecoveryAllBuildingLackMatBubbles();
        RecoveryAllRabbitLackMatBubbles();
    }

    #endregion

    #region LackMatBubbleUI

    private Dictionary<Rabbit, LackMatBubbleUI> allShowingRabbitBubbles = new Dictionary<Rabbit, LackMatBubbleUI>();//作为兔子，可能会产生一次缺少多种buff时，可能会出现一种buff被替换或者气泡没有出现的情况，暂依照先到先得原则
    /// <summary>
    /// Keyed by building controller, so one building has at most one bubble.
    /// </summary>
    private Dictionary<BaseBuildingCtrl, LackMatBubbleUI> allShowingFacilityBubbles = new Dictionary<BaseBuildingCtrl, LackMatBubbleUI>();
    /// <summary>
    /// The bubble is created only on the first show, passing true to the factory. Later calls reuse
    /// it, load the new material and move it to the rabbit's bubble point.
    /// </summary>
    public void ShowLackMatBubbleForRabbit(Rabbit rabbit,string itemCode)
    {
        if (!allShowingRabbitBubbles.TryGetValue(rabbit,out LackMatBubbleUI lackMatBubbleUI))
        {
            lackMatBubbleUI = Singleton<FactoryManager>.Instance.LackMatBubbleUIFactory.GetInstance(new object[] { true });
            allShowingRabbitBubbles.Add(rabbit, lackMatBubbleUI);
        }
        lackMatBubbleUI.LoadLackMat(itemCode);
        lackMatBubbleUI.transform.position= rabbit.bubblePt.position;
    }
    public void ShowLackMatBubbleForRabbit(Rabbit rabbit, Sprite sprite)
    {
        if (!allShowingRabbitBubbles.TryGetValue(rabbit, out LackMatBubbleUI lackMatBubbleUI))
        {
            lackMatBubbleUI = Singleton<FactoryManager>.Instance.LackMatBubbleUIFactory.GetInstance(new object[] { true });
            allShowingRabbitBubbles.Add(rabbit, lackMatBubbleUI);
        }
        lackMatBubbleUI.LoadLackMat(sprite);
        lackMatBubbleUI.transform.position = rabbit.bubblePt.position;
    }
    public void HideLackMatBubbleForRabbit(Rabbit rabbit)
    {
        // Does nothing when the rabbit has no bubble.
        if (allShowingRabbitBubbles.TryGetValue(rabbit, out LackMatBubbleUI lackMatBubbleUI))
        {
            allShowingRabbitBubbles.Remove(rabbit);
            lackMatBubbleUI.CloseLackMatUI();
        }
    }
    private void HideAllRabbitLackMatBubbles()
    {
        foreach (var item in allShowingRabbitBubbles)
        {
            item.Value.gameObject.SetActive(false);
        }
    }
    private void RecoveryAllRabbitLackMatBubbles()
    {
        foreach (var item in allShowingRabbitBubbles)
        {
            item.Value.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The factory argument is the inverse of isLayoutPattern. The flag only matters when the
    /// bubble is first created; an existing bubble is reused as it is.
    /// </summary>
    public void ShowLackMatBubbleForBuilding(UsualProductionalFacility facility, string itemCode,bool isLayoutPattern = false)
    {
        if (!allShowingFacilityBubbles.TryGetValue(facility, out LackMatBubbleUI lackMatBubbleUI))
        {
            lackMatBubbleUI = Singleton<FactoryManager>.Instance.LackMatBubbleUIFactory.GetInstance(new object[]{!isLayoutPattern});
            allShowingFacilityBubbles.Add(facility, lackMatBubbleUI);
        }
        lackMatBubbleUI.LoadLackMat(itemCode);
        lackMatBubbleUI.transform.position = facility.GetFacilityLackMatBubblePoint();
    }
    public void ShowLackMatBubbleForBuilding(BuildingPlaceSaveData buildData, string lackMatCode, bool isLayoutParttern = false, bool isRemoveFacility = false)
    {
        Vector2Int pos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildData);
        // The controller at the building's reference position must be a UsualProductionalFacility,
        // or the cast throws. A removed facility is given the same flag as layout mode.
        UsualProductionalFacility productionalFacility=(UsualProductionalFacility)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildData.BuildingCode,pos);
        ShowLackMatBubbleForBuilding(productionalFacility, lackMatCode, isLayoutParttern || isRemoveFacility);
    }

    /// <summary>
    /// 布局变化时校正缺材料气泡UI的位置
    /// </summary>
    /// <param name="buildingCtrl"></param>
    public void VarifyLackMatBubbleUIPositionWhenChangeLayout(BaseBuildingCtrl buildingCtrl)
    {
        // Non-production controllers and buildings without a bubble are left alone.
        if (buildingCtrl is UsualProductionalFacility productionalFacility)
        {
            if (allShowingFacilityBubbles.TryGetValue(productionalFacility, out LackMatBubbleUI lackMatBubbleUI))
            {
                lackMatBubbleUI.transform.position = productionalFacility.GetFacilityLackMatBubblePoint();
            }
        }
    }

    /// <summary>
    /// 窗口打开时隐藏气泡UI
    /// </summary>
    /// <param name="buildingCtrl"></param>
    public void HideLackMatBubbleForBuilding(BaseBuildingCtrl buildingCtrl)
    {
        if (allShowingFacilityBubbles.TryGetValue(buildingCtrl, out LackMatBubbleUI lackMatBubbleUI))
        {
            // The entry is removed before closing, as for rabbits, so the building gets a new
            // bubble next time.
            allShowingFacilityBubbles.Remove(buildingCtrl);
            lackMatBubbleUI.CloseLackMatUI();
        }
    }
    public void HideLackMatBubbleForBuilding(BuildingPlaceSaveData buildData)
    {
        Vector2Int pos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildData);
        // Finds the controller the same way as the save-data overload of
        // ShowLackMatBubbleForBuilding.
        var buildingCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildData.BuildingCode, pos);
        HideLackMatBubbleForBuilding(buildingCtrl);
    }
    private void HideAllBuildingLackMatBubbles()
    {
        foreach (var item in allShowingFacilityBubbles)
        {
            item.Value.gameObject.SetActive(false);
        }
    }
    private void RecoveryAllBuildingLackMatBubbles()
    {
        foreach (var item in allShowingFacilityBubbles)
        {
            item.Value.gameObject.SetActive(true);
        }
    }


    #endregion

    #region BuildTimeUI

    /// <summary>
    /// Keyed by the construction save object, with one panel per construction in progress.
    /// </summary>
    private Dictionary<BuildSaveData, BuildTimeUI> allShowingBuildTimeUI = new Dictionary<BuildSaveData, BuildTimeUI>(3);

    public BuildTimeUI GetBuildTimeUI(string buildingCode)
    {
        // Returns the first panel whose save has this building code, or null if none does. Only
        // one match is ever returned.
        foreach (var item in allShowingBuildTimeUI)
        {
            if(item.Key.BuildingCode == buildingCode)
            {
                return item.Value;
            }
        }
        return null;
    }

    public void ShowBuildTimeUI(ConstructionHint hint, BuildingData buildingData, BuildSaveData saveData)
    {
        // The panel is centred over the building footprint: half of PlaceData's width and depth
        // times BlockSize, plus the shared world-UI offset. A 4 by 2 footprint gives (2, 0, 1)
        // blocks.
        BuildTimeUI buildTimeUI = Singleton<FactoryManager>.Instance.BuildTimeUIFactory.GetInstance(transform);
        buildTimeUI.Show(saveData, hint, new Vector3(buildingData.PlaceData[0] / 2f * EnvironmentManager.BlockSize, 0, buildingData.PlaceData[1] / 2f * EnvironmentManager.BlockSize)+UIManager.WorldUIOffset);
        // Dictionary.Add throws if this save already has a panel, so EndShowBuildTimeUI must run
        // before showing it again.
        allShowingBuildTimeUI.Add(saveData, buildTimeUI);
    }
    public void HideBuildTimeUI(BuildSaveData buildSaveData)
    {
        if (allShowingBuildTimeUI.TryGetValue(buildSaveData,out BuildTimeUI buildTimeUI))
        {
            // Hide and recover only switch the panel's info. The entry stays until
            // EndShowBuildTimeUI recycles it.
            buildTimeUI.HideAllInfo();
        }
    }
    public void RecoveryBuildTimeUI(BuildSaveData buildSaveData)
    {
        if (allShowingBuildTimeUI.TryGetValue(buildSaveData, out BuildTimeUI buildTimeUI))
        {
            buildTimeUI.RecoveryAllInfo();
        }
    }
    public void EndShowBuildTimeUI(BuildSaveData saveData)
    {
        if (allShowingBuildTimeUI.TryGetValue(saveData, out BuildTimeUI buildTimeUI))
        {
            Singleton<FactoryManager>.Instance.BuildTimeUIFactory.RecycleInstance(buildTimeUI);
            allShowingBuildTimeUI.Remove(saveData);
        }
    }

    #endregion

    #region Tips

    public void ShowProductHint(string itemCode,int amount,Vector3 position)
    {
        // Hints are not tracked here, so this manager never rescales or recycles them.
        Singleton<FactoryManager>.Instance.ProductHintFactory.GetInstance(new object[] { }).Show(position, itemCode, amount);
    }

    public void ShowCoinHint(Vector3 position, string value,int sourceType)
    {
        Singleton<FactoryManager>.Instance.CoinHintFactory.GetInstance(new object[] { }).Show(position,value, sourceType);
    }

    #endregion
}
