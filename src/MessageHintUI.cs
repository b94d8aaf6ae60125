/*
 * Message popup view. ShowMessageHint hands a key to its logic, and any legal pointer click plays
 * the common click sound and hides the view without restoring other UI.
 */
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 提示信息弹窗，点击关闭
/// </summary>
public class MessageHintUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new MessageHintUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public void ShowMessageHint(string key)
    {
        ((MessageHintUI_UILogic) UILogic).ShowMessageHint(key);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("MessageHintUI");
    }
}
