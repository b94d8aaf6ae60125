/*
 * Full-screen guide overlay view whose methods all forward to its GuideClickHintUI_UILogic. They
 * register and remove click regions, show or hide the positioned hint and the masked hint, and
 * toggle raycasting. Legal pointer clicks go to the logic's OnClick.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 引导点击提示层：覆盖全屏，点击交给 UILogic 分发到各点击区域；遮罩按屏幕比例计算，所以不做安全区适配
/// </summary>
public class GuideClickHintUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new GuideClickHintUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    /// <summary>
    /// Each cast relies on GetUILogic always returning a GuideClickHintUI_UILogic.
    /// </summary>
    public void AddRegion(GuideClickHintUI_UILogic.Region region)
    {
        ((GuideClickHintUI_UILogic) UILogic).AddRegion(region);
    }

    public void RemoveRegion(GuideClickHintUI_UILogic.Region region)
    {
        ((GuideClickHintUI_UILogic) UILogic).RemoveRegion(region);
    }

    public void ShowGuideClickHint(Vector3 position)
    {
        ((GuideClickHintUI_UILogic) UILogic).ShowGuideClickHint(position);
    }

    public void HideGuideClickHint()
    {
        ((GuideClickHintUI_UILogic) UILogic).HideGuideClickHint();
    }

    public void ShowMaskClickHint(Vector2 screenPos, Vector2 regionSize)
    {
        ((GuideClickHintUI_UILogic) UILogic).ShowMaskClickHint(screenPos, regionSize);
    }

    public void HideMaskClickHint()
    {
        ((GuideClickHintUI_UILogic) UILogic).HideMaskClickHint();
    }

    public void SetRaycastActive(bool active)
    {
        ((GuideClickHintUI_UILogic) UILogic).SetRaycastActive(active);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Pointers rejected by Extension.IsPointerLegal are dropped here, so they never reach any
        // region.
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        ((GuideClickHintUI_UILogic) UILogic).OnClick(eventData);
    }
}
