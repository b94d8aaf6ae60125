/*
 * Toolbar view for layout editing. Its show and hide methods for the recycle, complete and
 * building-inventory buttons each pass a true or false flag to the logic. Other views also toggle
 * these buttons; for example, BuildingInventoryUI shows the inventory and complete buttons again
 * when it closes.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class EditLayoutUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new EditLayoutUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }

    public override void Show()
    {
        base.Show();
        // Every Show starts with the recycle button hidden, whatever state it was in when the view
        // was last shown.
        HideRecycleBtn();
    }

    public void ShowRecycleBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetRecycleBtnActiveStatus(true);
    }

    public void HideRecycleBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetRecycleBtnActiveStatus(false);
    }

    public void ShowCompleteBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetCompleteBtnActiveStatus(true);
    }

    public void HideCompleteBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetCompleteBtnActiveStatus(false);
    }

    public void ShowBuildingInventoryBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetBuildingInventoryBtnActiveStatus(true);
    }

    public void HideBuildingInventoryBtn()
    {
        ((EditLayoutUI_UILogic)UILogic).SetBuildingInventoryBtnActiveStatus(false);
    }
}
