/*
 * Truck station detail view backed by TruckDetailUI_UILogic. Clicks from pointers that
 * Extension.IsPointerLegal rejects are ignored; any other click plays the common click sound and
 * hides the view by name.
 */
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 卡车站详情界面，点击空白处关闭
/// </summary>
public class TruckDetailUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new TruckDetailUI_UILogic();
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
        SingletonDontDestroy<UIManager>.Instance.HideView("TruckDetailUI");
    }
}
