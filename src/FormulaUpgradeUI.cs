/*
 * Formula upgrade panel view. It creates its UILogic, exposes the recommend button, and reloads
 * one product type's info by casting UILogic. A legal pointer click hides the panel and reshows
 * the bottom bar. Hide restores the top bar's other views, so the top bar comes back however the
 * panel is closed.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 配方升级界面。从底栏打开，关闭时恢复底栏和顶栏
/// </summary>
public class FormulaUpgradeUI : UIView, IPointerClickHandler
{
    /// <summary>
    /// 各类产品的图标（推荐升级处显示）
    /// </summary>
    public Dictionary<ProductType, Sprite> AllIcon;

    protected override UILogic GetUILogic()
    {
        return new FormulaUpgradeUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public RecommendButton GetRecommendBtn()
    {
        // The cast holds because GetUILogic always creates a FormulaUpgradeUI_UILogic.
        return ((FormulaUpgradeUI_UILogic) UILogic).RecommendUpgradeBtn;
    }

    public void ReloadFormulaInfo(ProductType productType)
    {
        ((FormulaUpgradeUI_UILogic) UILogic).ReloadInfo(productType);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FormulaUpgradeUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
    }

    /// <summary>
    /// 无论怎样关闭（点击外部、引导），顶栏都恢复完整
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.ShowOtherView();
    }
}
