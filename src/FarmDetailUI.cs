/*
 * Farm detail popup that plays a sound and closes on a legal pointer click. MaxLevelHeight and
 * NotMaxLevelHeight are set in the Inspector and are not read in this class.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using View;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FarmDetailUI : UIView, IPointerClickHandler
{
    public float MaxLevelHeight;
    public float NotMaxLevelHeight;
    
    protected override UILogic GetUILogic()
    {
        return new FarmDetailUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        // Pointers that Extension.IsPointerLegal rejects are ignored, so the popup stays open.
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmDetailUI");
    }
}
