/*
 * Popup view backed by OfflineResourceUI_UILogic that closes when a click lands on the view
 * itself. Such a click plays the common click sound, hides the view by its name, and then tells
 * OfflineIncomeSystem that the player closed it without collecting.
 */
using Framework;
using Framework.Core;
using UnityEngine.EventSystems;

/// <summary>
/// 离线收益领取弹窗。不领取就关闭时，收益保留，并显示离线收益入口
/// </summary>
public class OfflineResourceUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new OfflineResourceUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click from a pointer that Extension.IsPointerLegal rejects does nothing: no sound, no
        // hide, no notice to the system.
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("OfflineResourceUI");
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<OfflineIncomeSystem>(SystemFlag.OfflineIncome).PlayerCloseOfflineUINotCollect();
    }
}
