/*
 * Guide dialogue view. LoadHint stores a one-shot end callback and has the logic load the hint for
 * a key. A legal click plays a sound, hides the view and fires the callback.
 */
using System;
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 引导对话框。点击后关闭，再通知引导这一步结束
/// </summary>
public class GuideDialogueUI : UIView, IPointerClickHandler
{
    private Action onHintEnd;

    protected override UILogic GetUILogic()
    {
        return new GuideDialogueUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }

    public void LoadHint(string key, Action onEnd)
    {
        onHintEnd = onEnd;
        ((GuideDialogueUI_UILogic) UILogic).LoadHint(key);
    }

    /// <summary>
    /// 先关闭再回调，回调里的下一步可能马上显示下一句对话
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("GuideDialogueUI");
        // The field is cleared before the call, so a LoadHint made inside the callback keeps its
        // new callback, and the old one can never fire twice.
        var endAction = onHintEnd;
        onHintEnd = null;
        endAction?.Invoke();
    }
}
