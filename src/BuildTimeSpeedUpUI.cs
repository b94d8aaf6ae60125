/*
 * Lets the player finish or speed up a building that is under construction. LoadBuildSaveData
 * gives the build record to both this view and its logic. Update then refreshes the logic each
 * frame and closes the view once the record reports completion. The diamond and ad actions pass
 * the same record to BuildSystem, and a legal click anywhere on the view closes it.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildTimeSpeedUpUI : UIView, IPointerClickHandler
{
    private BuildTimeSpeedUpUI_UILogic _uiLogic;
    private BuildSaveData _buildSaveData;
    
    protected override UILogic GetUILogic()
    {
        _uiLogic = new BuildTimeSpeedUpUI_UILogic();
        return _uiLogic;
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("BuildTimeSpeedUpUI");
    }

    /// <summary>
    /// Must run after GetUILogic has created _uiLogic and before the first Update, because Update
    /// calls IsComplete on _buildSaveData with no null check.
    /// </summary>
    public void LoadBuildSaveData(BuildSaveData buildSaveData)
    {
        _buildSaveData = buildSaveData;
        _uiLogic.SetBaseInfo(buildSaveData);
    }

    private void Update()
    {
        //建筑已经建造完成，自动关闭
        if (_buildSaveData.IsComplete())
        {
            // Returning right after hiding means a finished build never reaches the logic refresh
            // below.
            SingletonDontDestroy<UIManager>.Instance.HideView("BuildTimeSpeedUpUI");
            return;
        }
        _uiLogic.Update(_buildSaveData);
    }

    /// <summary>
    /// 使用钻石直接完工
    /// </summary>
    public void CompleteConstructByUsingDiamond()
    {
        CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).
            CompleteConstructByUsingDiamond(_buildSaveData);
    }

    /// <summary>
    /// 看广告加速建造
    /// </summary>
    public void SpeedUpByWatchingAd()
    {
        CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).
            SpeedUpConstructByWatchAd(_buildSaveData);
    }

    public Button GetCompleteBtn()
    {
        // Casts the base UILogic property rather than using _uiLogic, and throws
        // InvalidCastException if that object is not a BuildTimeSpeedUpUI_UILogic.
        return ((BuildTimeSpeedUpUI_UILogic) UILogic).CompleteBtn;
    }
}
