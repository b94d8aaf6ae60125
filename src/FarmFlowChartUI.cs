/*
 * Flow chart view that passes chart and help-button visibility calls to its logic. It exposes
 * HideFarFlowChartEvent, which is raised only through InvokeHideFarFlowChartEvent.
 */
using System;
using Framework;

public class FarmFlowChartUI : UIView
{
    public event Action HideFarFlowChartEvent;
    
    protected override UILogic GetUILogic()
    {
        return new FarmFlowChartUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }

    public void ShowChartObj()
    {
        ((FarmFlowChartUI_UILogic) UILogic).ShowChartObj();
    }

    public void HideHelpBtn()
    {
        ((FarmFlowChartUI_UILogic) UILogic).HideHelpBtn();
    }

    public void ShowHelpBtn()
    {
        ((FarmFlowChartUI_UILogic) UILogic).ShowHelpBtn();
    }

    public void InvokeHideFarFlowChartEvent()
    {
        // The null-conditional invoke makes this call do nothing when there are no subscribers.
        HideFarFlowChartEvent?.Invoke();
    }
}
