/*
 * Lets the player pick a production formula for a building.
 * ProductionSystem.TryChangeFacilityProductFormula shows this view and calls LoadAllFormulas with
 * the building record and the unlocked formula codes, which are passed on unchanged to the logic.
 * A legal click closes the view. The list padding and spacing fields are Inspector values.
 */
using System.Collections.Generic;
using Data;
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChooseFormulaUI : UIView, IPointerClickHandler
{
    public float ListTopPadding;
    public float ListBottomPadding;
    public float ListSpacingY;
    
    protected override UILogic GetUILogic()
    {
        return new ChooseFormulaUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public void LoadAllFormulas(BuildingPlaceSaveData buildingData, List<string> allFormulas)
    {
        ((ChooseFormulaUI_UILogic) UILogic).LoadAllFormulas(buildingData, allFormulas);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("ChooseFormulaUI");
    }
}
