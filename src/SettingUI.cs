/*
 * Settings view backed by SettingUI_UILogic. A click that lands on the view itself, from a pointer
 * that Extension.IsPointerLegal accepts, plays the common click sound and hides the view by its
 * name.
 */
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 设置界面，点击空白处关闭（关闭时保存设置）
/// </summary>
public class SettingUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new SettingUI_UILogic();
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
        SingletonDontDestroy<UIManager>.Instance.HideView("SettingUI");
    }
}
