/*
 * Popup with no safe-area adjustment that plays a sound and closes itself on a legal pointer
 * click; all other behaviour is in FormulaAmountUpgradeUI_UILogic.
 */
using Framework;
using UnityEngine.EventSystems;

public class FormulaAmountUpgradeUI : UIView,IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new FormulaAmountUpgradeUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        // Pointers that Extension.IsPointerLegal rejects leave the popup open and silent.
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FormulaAmountUpgradeUI");
    }

}
