/*
 * Detail panel for one placed building. LoadBuildingData pushes the building record into the
 * logic, and CurrentBuildingData reads it back from there. Show also starts the UI animation, and
 * a legal click closes the panel. The public float fields are set in the Inspector and are not
 * read in this class.
 */
using Data;
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildingDetailUI : UIView,IPointerClickHandler
{
    public float FormulaPaddingX;
    public float FormulaListSpacingx;
    
    public Data.BuildingPlaceSaveData CurrentBuildingData => ((BuildingDetailUI_UILogic)UILogic).BuildingData;
    
    public UIAnimBase uiAnim;
    
    [Tooltip("放置了设施等级更新按钮后，公式按钮的锚点y值")]
    public float WithButtonFormulaBtnLocalPosX;
    
    protected override UILogic GetUILogic()
    {
        return new BuildingDetailUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public override void Show()
    {
        base.Show();
        // uiAnim must be assigned in the Inspector, because unlike BuildingInventoryUI this view
        // does not look it up in Init.
        uiAnim.StartUIAnim();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("BuildingDetailUI");
    }

    public void LoadBuildingData(BuildingPlaceSaveData buildingData)
    {
        ((BuildingDetailUI_UILogic) UILogic).LoadBuildingInfo(buildingData);
    }
}
