/*
 * A notice view with no safe-area adjustment that plays a sound and hides itself when a legal
 * pointer clicks it.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;

public class AgeNoteUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new AgeNoteUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks from pointers that Extension.IsPointerLegal rejects are ignored, so neither the
        // sound nor the hide happens.
        if (!Extension.IsPointerLegal(eventData.pointerId))
            return;
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("AgeNoteUI");
    }
}
