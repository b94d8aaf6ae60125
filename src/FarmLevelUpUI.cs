/*
 * Level-up hint view that raises FarmLevelUpHintHideEvent each time it hides, after the base hide
 * has run.
 */
using System;
using Framework;

public class FarmLevelUpUI : UIView
{
    public event Action FarmLevelUpHintHideEvent;
    
    protected override UILogic GetUILogic()
    {
        return new FarmLevelUpUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public override void Hide()
    {
        base.Hide();
        // Does nothing when no handler is subscribed.
        FarmLevelUpHintHideEvent?.Invoke();
    }
}
